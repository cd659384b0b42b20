namespace MeldaRen.Core.Constants.MemberLink
{
    /// <summary>
    /// Byte enum with implicit values from Bookings (0) to AllowNewRequests (2).
    /// </summary>
    public enum MemberLinkRestrictionType : byte
    {
        Bookings,
        ShowInfo,
        AllowNewRequests
    }

    public enum LinkStatus : byte
    {
        Pending, // must be first since it used to be known as Unlinked and was the default enum value
        Linked,
        Broken
    }

    /// <summary>
    /// All is 99, set outside the range of the real link types (0-2) so it cannot collide with one
    /// of them when it is used as a match-any value.
    /// </summary>
    public enum LinkType : byte
    {
        Buddy,
        Subscription,
        Corporate,
        All = 99
    }

    /// <summary>
    /// Implicit values; Unavailable (0) is the default.
    /// </summary>
    public enum MemberLinkStatus : byte
    {
        Unavailable,
        Available,
        Busy
    }
}
