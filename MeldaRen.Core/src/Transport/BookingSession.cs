/*
 * Carries one bookable session: its activity, site, times, capacity, price and waiting-list state,
 * with optional party details. The sale status can only be set through SetSaleStatus, which
 * converts a nullable integer code into the SaleStatuses enum. AdditionalPartyDetails describes
 * one price level within a party.
 */
using System;
using System.Collections.Generic;
using MeldaRen.Core.Buisness;

namespace MeldaRen.Core.Transport
{
    public class BookingSession
    {
        /// <summary>
        /// Values are fixed explicitly so stored integer codes keep mapping to the same members;
        /// renumbering would change what existing codes passed to SetSaleStatus mean.
        /// </summary>
        public enum SaleStatuses
        {
            Unpaid = 0,
            PartPaid = 1,
            Paid = 2,
            Void = 3,
            PartCredited = 4,
            PaidButPartCredited = 5,
            Credited = 6,
            CreditNote = 7,
            Pending = 8
        }

        public int BookingId { get; set; }
        public string ActivityId { get; set; }
        public string ActivityDescription { get; set; }
        public string ActivityWebComments { get; set; }
        public string SiteId { get; set; }
        public string SiteDescription { get; set; }
        public string ActivityGroupId { get; set; }
        public string ActivityGroupDescription { get; set; }
        public DateTime StartTimeUTC { get; set; }
        public DateTime EndTimeUTC { get; set; }
        public string ImageURL { get; set; }
        public int MaxBookees { get; set; }
        public int SlotsAvailable { get; set; }
        public SaleStatuses? SaleStatus { get; private set; }
        public int? BookingRef { get; set; }
        public string ResourceId { get; set; }
        public string ResourceDescription { get; set; }
        public int WaitingListCount { get; set; }
        public int? WaitingListPosition { get; set; }
        public decimal Price { get; set; }
        public int WaitingListInd { get; set; }
        public bool PaidBySub { get; set; }
        public List<Product> ProductDetailsForParty { get; set; }
        public List<AdditionalPartyDetails> AdditionalPartyDetails { get; set; }

        /// <summary>
        /// Clears the status first, so a null code leaves it null. The cast has no range check, so
        /// 9 gives the unnamed value (SaleStatuses)9.
        /// </summary>
        public void SetSaleStatus(int? saleStatus)
        {
            SaleStatus = null;

            if (saleStatus.HasValue)
                SaleStatus = (SaleStatuses)saleStatus.Value;
        }
    }

    public class AdditionalPartyDetails
    {
        public bool KeyBookeeInd { get; set; }
        public string PriceLevelID { get; set; }
        public int Quantity { get; set; }
        public decimal PriceLevelCost { get; set; }
        public string Description { get; set; }
    }
}
