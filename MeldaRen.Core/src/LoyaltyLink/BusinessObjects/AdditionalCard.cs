/*
 * Holds one extra card for a member: the card's type and description, its ID, and nullable flags
 * for multiple-card support and deletion.
 */
namespace MeldaRen.Core.LoyaltyLink.BusinessObjects
{
    using MeldaRen.Core.Constants;
    using System;

    [Serializable]
    public class AdditionalCard
    {
        public string CardTypeID { get; set; }
        public string CardTypeDescription { get; set; }
        public bool? SupportsMultiples { get; set; }
        public string CardId { get; set; }
        public bool? Delete { get; set; }

    }
}
