namespace MeldaRen.Core.Constants
{
    /// <summary>
    /// Values of a subscription's link indicator (linkInd). They are passed as plain numbers to
    /// the data layer, so they are constants, not an enum.
    /// </summary>
    public static class LinkMemberType
    {
        /// <summary>
        /// The subscription is held through a link to another member's subscription.
        /// </summary>
        public const int Linked = 1;
    }
}
