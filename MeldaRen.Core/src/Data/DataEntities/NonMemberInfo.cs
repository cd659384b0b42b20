namespace MeldaRen.Core.Data.DataEntities
{
    /// <summary>
    /// This class holds the non member info object data.
    /// </summary>
    public sealed class NonMemberInfo
    {
        /// <summary>
        /// Gets or sets the non member first name.
        /// </summary>
        public string NonMemberFirstName { get; set; }

        /// <summary>
        /// Gets or sets the non member last name.
        /// </summary>
        public string NonMemberLastName { get; set; }

        /// <summary>
        /// Gets or sets the non member price level.
        /// </summary>
        public string NonMemberPriceLevel { get; set; }

        /// <summary>
        /// Gets or sets the member non member info.
        /// </summary>
        public string Info { get; set; }
        /// <summary>
        /// Gets or sets the information on whether to override the subscription discount for non member.
        /// </summary>
        public bool OverrideSubscriptionRestriction { get; set; }
    }
}
