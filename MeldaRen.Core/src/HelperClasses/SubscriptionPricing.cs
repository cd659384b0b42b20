/*
 * Holds one priced subscription offer with its term, dates, eligibility and prices. Price maps
 * each collection key to the elements charged at that point. The "now" key holds what is payable
 * immediately, and the other keys hold later collections. PayNow and TotalPayNow read the "now"
 * entry, while Collections returns every other entry. All three return empty results when Price is
 * null or lacks the key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MeldaRen.Core.Transport;

namespace MeldaRen.Core.HelperClasses
{
    public class SubscriptionPricing
    {
        public string Id;
        public string Description;
        public string WebComments;
        public int Duration;
        public durationType durationType;
        public int NoOfStartDays;
        public bool IsConcession;
        public string ConcessionMessage;
        public int? MaxAge;
        public int? MinAge;
        public string DiscountDescription;
        public DateTime StartDate;
        public bool IsAdjustedStartDate;
        public DateTime EndDate;
        public DateTime? EarliestEndDate;
        public decimal ListPrice;
        public string PromotionCodeApplied;
        public string PriceLevel;
        public collectionType CollectionType;
        /// <summary>
        /// Can be null; the methods below guard against that rather than throwing.
        /// </summary>
        public Dictionary<string, IEnumerable<PriceElement>> Price;
        
        public decimal TotalPayNow()
        {
            // Elements of 30.00 and 5.00 under "now" give a total of 35.00, and a missing entry
            // gives 0.
            return PayNow().Sum(pe => pe.Amount);
        }

        public IEnumerable<PriceElement> PayNow()
        {
            if (Price != null && Price.ContainsKey(Strings.Now))
            {
                return Price[Strings.Now];
            }
            return new PriceElement[0];
        }

        public IEnumerable<KeyValuePair<string, IEnumerable<PriceElement>>> Collections()
        {
            if (Price != null)
            {
                // The results follow the dictionary's enumeration order, which is not sorted by
                // key.
                return Price.Where(kvp => kvp.Key != Strings.Now);
            }
            return new KeyValuePair<string, IEnumerable<PriceElement>>[0];
        }

        /// <summary>
        /// None has the same text as the "none" literal compared in PerpetualDiscountApplies.
        /// </summary>
        public class Strings
        {
            public const string ProRataCurrent = "pro-rata current";
            public const string ProRataNext = "pro-rata next";
            public const string NonOneOff = "regular";
            public const string Now = "now";
            public const string None = "none";
        }

    }
}
