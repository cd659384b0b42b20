namespace MeldaRen.Core.MemberReference
{
    /// <summary>
    /// Location indicators for sales raised through the member reference (away from a till).
    /// Passed on as plain numbers, so they are constants.
    /// </summary>
    public static class LocationInd
    {
        /// <summary>
        /// Raised off site, e.g. from a link sent to the member.
        /// </summary>
        public const int Offsite = 1;
    }
}
