/*
 * Loads a subscription's dated future price changes once, when the object is built, and answers
 * date questions against them. The constructor uses the subscription's price level, or the default
 * when that is empty. It asks the ISubscriptions object for changes in the first type group, keyed
 * by subscription id. It keeps only this subscription's dated entries, sorted by date. The other
 * methods read that list to find the last change, the price in force on a collection date, and
 * whether a date is within or past a change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MeldaRen.Core.Buisness;
using MeldaRen.Core.Business;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.ResultObjects;

namespace MeldaRen.Core.HelperClasses
{
    class DetailedSubscriptionPriceChanges
    {
        /// <summary>
        /// Stays null when no changes exist for this subscription.
        /// </summary>
        private List<FuturePriceChange> _priceChanges;

        public DetailedSubscriptionPriceChanges(ISubscriptions subBO, SubscriptionDetailsResult sub, string defaultPriceLevel)
        {
            var priceType = string.Empty;
            priceType = !string.IsNullOrEmpty(sub.SubscriptionPriceLevel) ? sub.SubscriptionPriceLevel : defaultPriceLevel;
            var priceChanges = subBO.GetFuturePriceChanges(sub.SubscriptionTypeGroups.FirstOrDefault(), priceType);
            if (priceChanges != null && priceChanges.Count() > 0)
            {
                if (priceChanges.ContainsKey(sub.SubId))
                {

                    // Sorting in ascending order lets LastOrDefault in GetChangedPrice pick the
                    // latest change on or before a given date.
                    _priceChanges = priceChanges[sub.SubId].Where(pc => pc.FuturePriceChangeDate.HasValue).OrderBy(pc => pc.FuturePriceChangeDate).ToList();
                }
            }
        }

        public DateTime? GetLastChange()
        {
            if (_priceChanges != null && _priceChanges.Any())
            {
                // Returns the latest change date.
                return _priceChanges.Max(p => p.FuturePriceChangeDate);
            }
            return null;
        }

        internal IEnumerable<SubscriptionProductDetail> GetChangedPrice(IEnumerable<SubscriptionProductDetail> nonOneOffNonProRataProducts, DateTime collectionDate)
        {
            // With changes dated D1 before D2 and a collection date between them, D1's price is
            // used.
            var latesPrice = _priceChanges.LastOrDefault(pc => pc.FuturePriceChangeDate <= collectionDate);
            if (latesPrice != null)
            {
                // All the products are replaced by one synthetic product whose original and
                // adjusted prices both equal the future price.
                return new[] { new SubscriptionProductDetail("priceChange") { OriginalProductPrice = latesPrice.FuturePrice, AdjustedPrice = latesPrice.FuturePrice } };
            }
            return nonOneOffNonProRataProducts;
        }

        /// <summary>
        /// The window covers every date up to the last change and the following month less one
        /// hour.
        /// </summary>
        public bool IsWithinPriceChangePeriod(DateTime collection, DateTime? lastPriceChange)
        {
            if (lastPriceChange != null && (collection <= lastPriceChange))
            {
                return true;
            }

            if (lastPriceChange != null && (collection > lastPriceChange))
            {
                // For a change at midnight on day 10, the window ends just before 23:00 on day 9
                // of the next month.
                return collection < lastPriceChange.Value.AddMonths(1).AddHours(-1);
            }
            return false;
        }

        public bool HasPriceChanged(DateTime collection)
        {
            // Reading .Value cannot fail, because the constructor kept only entries that have a
            // date.
            return _priceChanges != null && _priceChanges.Any(pc => collection >= pc.FuturePriceChangeDate.Value);
        }
    }
}
