/*
 * Holds a member's subscriptions as a list and adds filtering, ordering and collection-schedule
 * logic around them, handing storage to the data layer. Constructors given a member id fill the
 * list from the data layer, and the filters build new lists that hold the same subscription
 * objects. GetMemberSubscriptionsWithDetails is the main path: it loads each subscription, sets a
 * renewal window for non-EFT collection, builds a schedule by walking successive end dates and
 * looking up the regular amount for each date, applies any corporate discount, and can trim
 * repeated trailing amounts. The injected data object, when set, serves member loading and
 * regular-amount lookups, while the other queries always create their own.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MeldaRen.Core.Data;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Buisness;
using MeldaRen.Core.Buisness.EntryPoint;
using MeldaRen.Core.Constants;
using System.Data;
using System.Data.SqlClient;
using Restrictions = MeldaRen.Core.Buisness.EntryPoint.Restrictions;
using CorporateDiscounts = MeldaRen.Core.Buisness.CorporateDiscounts;

namespace MeldaRen.Core.Business
{
    /// <summary>
    /// Derives from List so callers can enumerate, sort and add directly; entries built here wrap
    /// the records returned by the data layer in a business Subscription.
    /// </summary>
    public class Subscriptions : List<MeldaRen.Core.Buisness.Subscription>
    {
        /// <summary>
        /// Optional data source; when it is null, each method that reads it creates a new
        /// Data.Subscriptions instead. Only the constructors set it.
        /// </summary>
        private MeldaRen.Core.Data.ISubscriptionData SubscriptionsData;

        public Subscriptions(int memberId)
            : this(memberId, null)
        { }

        /// <summary>
        /// Wraps each record the data layer returns for the member in a business Subscription,
        /// keeping the returned order.
        /// </summary>
        public Subscriptions(int memberId, ISubscriptionData subscriptionsData)
        {
            SubscriptionsData = subscriptionsData;
            var subsdata = SubscriptionsData ?? new MeldaRen.Core.Data.Subscriptions();

            foreach (var sub in subsdata.GetMemberSubscriptions(memberId))
                base.Add(new MeldaRen.Core.Buisness.Subscription(sub));
				
        }

        /// <summary>
        /// Same as the member constructor, but the data query is also given the site id.
        /// </summary>
        public Subscriptions(int memberId, ISubscriptionData subscriptionsData, string siteId)
        {
            SubscriptionsData = subscriptionsData;
            var subsdata = SubscriptionsData ?? new MeldaRen.Core.Data.Subscriptions();

            foreach (var sub in subsdata.GetMemberSubscriptionsBySiteId(memberId, siteId))
                base.Add(new MeldaRen.Core.Buisness.Subscription(sub));

        }

        /// <summary>
        /// Empty list with no data source; methods that need data fall back to a new
        /// Data.Subscriptions.
        /// </summary>
        public Subscriptions()
        {
        }

        /// <summary>
        /// Empty list whose later lookups, such as GetMemberSubscriptionsWithDetails and the
        /// regular-amount queries, use the given source.
        /// </summary>
        public Subscriptions(ISubscriptionData subscriptionData)
        {
            SubscriptionsData = subscriptionData;
        }

        /// <summary>
        /// Sorts this list in place with CompareSubs, so the subscription that ends earliest comes
        /// first.
        /// </summary>
        public void SortSubToUseFirst()
        {
            Sort(CompareSubs);
        }

        /// <summary>
        /// As a side effect, reorders this list through SortSubToUseFirst, then keeps usage
        /// subscriptions whose type has at least one row in activitySubsTable with MaximumUsage
        /// above zero; the result keeps the sorted order.
        /// </summary>
        public Subscriptions filterMemberUsageSubsOnActivitySubs(DataTable activitySubsTable)
        {
            Subscriptions filteredSubs = new Subscriptions();
            SortSubToUseFirst();
            foreach (MeldaRen.Core.Buisness.Subscription sub in this)
            {
                if (!sub.IsUsageSub())
                    continue;
                // Single quotes are doubled to escape the value inside the DataTable filter
                // string, and a null type id is matched as an empty string. Example: a type id of
                // A'B becomes 'A''B'.
                string filter = string.Format("MaximumUsage > 0 AND SubTypeID = '{0}'", (sub.SubTypeId ?? string.Empty).Replace("'", "''"));
                DataRow[] filteredRows = activitySubsTable.Select(filter);
                if (filteredRows.Length == 0)
                    continue;
                filteredSubs.Add(sub);
            }
            return filteredSubs;
        }

        /// <summary>
        /// Keeps the subscriptions whose SubTypeId equals the ID of any permitted entry, in this
        /// list's order; an empty permittedSubs gives an empty result. The ID sequence is
        /// enumerated again for each subscription.
        /// </summary>
        public Subscriptions FilterMemberSubsOnPermittedSubs(Restrictions permittedSubs)
        {
            Subscriptions memberSubs = new Subscriptions();
            memberSubs.AddRange(this
                .Select(sub => new
                {
                    sub,
                    permittedSubID = permittedSubs.Select(res => res.ID)
                })
                .Where(a => a.permittedSubID.Contains(a.sub.SubTypeId))
                .Select(a => a.sub));
            return memberSubs;
        }

        /// <summary>
        /// Used for a filtered search of the subscriptions
        /// </summary>
        public Subscriptions FilterEntrypointSubs(FilterType filter, DateTime? startDateTime = null, DateTime? endDateTime = null)
        {
            return FilterEntrypointSubs(this, filter, startDateTime, endDateTime);
        }

        internal static Subscriptions FilterEntrypointSubs(List<MeldaRen.Core.Buisness.Subscription> list, FilterType filter, DateTime? startDateTime, DateTime? endDateTime)
        {
            // Returns null, not an empty list, for a null or empty input and for FilterType.None,
            // so callers must check for null. Current needs startDateTime, and Valid, ValidOverlap
            // and ValidAndCapacity need both dates; a null value throws InvalidOperationException.
            if (list == null || list.Count <= 0) return null;
            var subs = new Subscriptions();
            subs.Clear();
            switch (filter)
            {
                case FilterType.None:
                    subs = null;
                    break;
                case FilterType.CheckAtEntry:
                    subs.AddRange(list.Where(sub => sub.CheckExpiryDateInd == true));
                    break;
                case FilterType.Current:
                    // Only startDateTime is tested here; endDateTime plays no part in this filter.
                    subs.AddRange(list.Where(sub => sub.IsCurrentSub(startDateTime.Value)));
                    break;
                case FilterType.Valid:
                    subs.AddRange(list.Where(sub => sub.IsValid(startDateTime.Value, endDateTime.Value)));
                    break;
                case FilterType.ValidOverlap:
                    // Takes the same two dates as Valid but calls IsAnyPartValid instead of
                    // IsValid.
                    subs.AddRange(list.Where(sub => sub.IsAnyPartValid(startDateTime.Value, endDateTime.Value)));
                    break;
                case FilterType.AddedOrAdjusted:
                    // The list holds the member's allocated subscriptions, each one added or since
                    // adjusted, so all of them are taken.
                    subs.AddRange(list);
                    break;
                case FilterType.ValidAndCapacity:
                    // Valid for the whole span and with usage left; a sub with no usage limit
                    // always has capacity.
                    subs.AddRange(list.Where(sub => sub.IsValid(startDateTime.Value, endDateTime.Value) && (!sub.IsUsage || sub.UsageRemaining > 0)));
                    break;
            }

            return subs;
        }

        /// <summary>
        /// Compares function used in sorting subscriptions.
        /// Returns 1 if sub1 has expiring later than sub2, 
        /// -1 if sub1 expires before sub2 , or compare on 
        /// usage remaining.
        /// </summary>
        public static int CompareSubs(MeldaRen.Core.Buisness.Subscription sub1, MeldaRen.Core.Buisness.Subscription sub2)
        {
            // Orders by end date ascending, then start date, then remaining usage, so the
            // subscription that runs out soonest sorts first. Example: two subs with the same end
            // and start dates and 3 versus 7 uses left give -1, putting the 3-use sub ahead. A
            // null date on a compared sub throws InvalidOperationException.
            if (sub1.EndDate.Value < sub2.EndDate.Value)
                return -1;
            if (sub1.EndDate.Value > sub2.EndDate.Value)
                return 1;
            if (sub1.StartDate.Value < sub2.StartDate.Value)
                return -1;
            if (sub1.StartDate.Value > sub2.StartDate.Value)
                return 1;
            if (sub1.UsageRemaining < sub2.UsageRemaining)
                return -1;
            if (sub1.UsageRemaining > sub2.UsageRemaining)
                return 1;
            return 0;
        }

        /// <summary>
        /// Both cache calls use a new Data.Subscriptions whatever the injected source is; they are
        /// virtual so a subclass can replace them.
        /// </summary>
        public virtual bool CreateMemberSubscriptionsCache(Guid uniqueId, int memberId, DateTime selectedDateTime)
        {
            var subs = new MeldaRen.Core.Data.Subscriptions();
            return subs.CreateMemberSubscriptionsCache(uniqueId, memberId, selectedDateTime);
        }

        public virtual bool DeleteMemberSubscriptionsCache(Guid uniqueID, int memberID)
        {
            var subs = new MeldaRen.Core.Data.Subscriptions();
            return subs.DeleteMemberSubscriptionsCache(uniqueID, memberID);
        }

        /// <summary>
        /// These type lookups do not depend on the list contents or on the injected source.
        /// </summary>
        public List<MeldaRen.Core.Transport.ResultObjects.SubscriptionType> GetAllSubscriptionTypes()
        {
            return new MeldaRen.Core.Data.Subscriptions().GetAllSubscriptionTypes();
        }

        public List<MeldaRen.Core.Transport.ResultObjects.SubscriptionType> GetAllSubscriptionTypes(List<string> subscriptionTypeGroupIds)
        {
            return new MeldaRen.Core.Data.Subscriptions().GetAllSubscriptionTypes(subscriptionTypeGroupIds);
        }

        public List<MeldaRen.Core.Transport.ResultObjects.SubscriptionTypeGroup> GetAllSubscriptionTypeGroups()
        {
            return new MeldaRen.Core.Data.Subscriptions().GetAllSubscriptionTypeGroups();
        }

        /// <summary>
        /// Returns amount rows for the member at collectionDate, which GetSubscriptionRegularAmount
        /// searches by SubscriptionRef.
        /// </summary>
        public List<SubscriptionRegularAmounts> GetSubscriptionRegularDdAmounts(int memberId, DateTime collectionDate)
        {
            var subsdata = SubscriptionsData ?? new MeldaRen.Core.Data.Subscriptions();
            return subsdata.GetSubscriptionRegularDdAmounts(memberId, collectionDate);
        }

        public List<SubscriptionRegularAmounts> GetSubscriptionRegularAmounts(int memberId, DateTime collectionDate, bool ddOnly, bool returnExpiredSubAmount = false)
        {
            
            var subsdata = SubscriptionsData ?? new MeldaRen.Core.Data.Subscriptions();

            // returnExpiredSubAmount switches to GetSubscriptionRegularAmountsWithExpiredSubs;
            // ddOnly is passed through unchanged either way.
            if (returnExpiredSubAmount)
                return subsdata.GetSubscriptionRegularAmountsWithExpiredSubs(memberId, collectionDate, ddOnly);
            else
                return subsdata.GetSubscriptionRegularAmounts(memberId, collectionDate, ddOnly);
        }

        

        /// <summary>
        /// Builds a new list, leaving this one untouched, with a collection schedule on each of the
        /// member's subscriptions. globalEarliestRenewal and globalGracePeriod are fallbacks for
        /// subscriptions with no value of their own, and collectionType together with getByType
        /// decides which subscriptions are kept.
        /// </summary>
        public Subscriptions GetMemberSubscriptionsWithDetails(int memberId, int numberOfCollections, bool useCorporateScheme = false, int? globalEarliestRenewal = 0, int? globalGracePeriod = 0, MeldaRen.Core.Constants.Subscriptions.mwsCollectionTypes collectionType = MeldaRen.Core.Constants.Subscriptions.mwsCollectionTypes.EFT, bool getByType = false, bool collectionsUptoStablePrice = false, bool returnExpiredSubAmount = false)
        {
            var memberSubs = new Subscriptions();
            var subsdata = SubscriptionsData ?? new MeldaRen.Core.Data.Subscriptions();

            int corporateMemberId = 0;

            // The member is loaded only when useCorporateScheme is set, to read its corporate id;
            // an id of zero leaves discounts off.
            if (useCorporateScheme)
            {
                var member = new MeldaRen.Core.Buisness.Member(memberId);
                corporateMemberId = member.CorporateID;
            }

            foreach (var sub in subsdata.GetMemberSubscriptions(memberId))
            {
                var subscription = new MeldaRen.Core.Buisness.Subscription(sub);

                var subIsCorrectCollType = DoCollectionTypeAndCollectionInterfaceMatch(collectionType, subscription);

                // Without getByType every subscription is kept, but one whose interface does not
                // match collectionType still gets no collections from the calculation below, so
                // its schedule stays empty.
                if (getByType && !subIsCorrectCollType)
                    continue;


                // The renewal window is set only for non-EFT subscriptions and is based on the
                // detail record's end date; a null end date throws here.
                if(subscription.CollectioninterfaceInd != MeldaRen.Core.Constants.Subscriptions.CollectionInterfaceInd.EFT)
                {
                    subscription.EarliestRenewal = GetEarliestRenewalDate(sub.EndDate.Value, sub.EarliestRenewalDuration, globalEarliestRenewal);
                    subscription.LatestRenewal = GetLatestRenewalDate(sub.EndDate.Value, sub.GracePeriod, globalGracePeriod);
                }

                // Each subscription gets a new list, which the calculation appends to.
                subscription.Collections = new List<Collection>();
                if (collectionsUptoStablePrice == false)
                {
                    CalculateNextCollectionDatesAndAmountUsingSubscriptionStartDate(sub, subscription, numberOfCollections, corporateMemberId, collectionType, returnExpiredSubAmount);
                }
                else
                {
                    // Asks for 100 collections so the trimming step can find where the amount
                    // stops changing; for non-EFT the calculation caps this at one.
                    CalculateNextCollectionDatesAndAmountUsingSubscriptionStartDate(sub, subscription, 100, corporateMemberId, collectionType, returnExpiredSubAmount);
                    if (subscription.Collections.Count > 0)
                        CollectionsUptoStablePrice(subscription);

                }

                // When no collection was produced, NextCollectionDate and NextCollectionAmount are
                // left as they were.
                if (subscription.Collections != null && subscription.Collections.Count > 0)
                {
                    subscription.NextCollectionDate = subscription.Collections.First().Date;
                    subscription.NextCollectionAmount = subscription.Collections.First().Amount;
                }


                memberSubs.Add(subscription);
            }

            return memberSubs;
        }

        /// <summary>
        /// Deletes each reference separately, so one failure does not stop the rest. The result has
        /// one entry per reference, in input order, and a failed entry carries the message returned
        /// by the data layer.
        /// </summary>
        public List<DeletedSubscription> DeleteMemberSubscriptions(int memberId, string userId, int pCId, string[] subscriptionRefs)
        {
            var deletedSubscriptions = new List<DeletedSubscription>();
            MeldaRen.Core.Data.Subscriptions subscriptionData = new MeldaRen.Core.Data.Subscriptions();
            MeldaRen.Core.Data.BaseObjects.BaseDataObject.ReturnValue returnValue;

            string message = string.Empty;

            foreach (var subscriptionRef in subscriptionRefs)
            {
                returnValue = subscriptionData.DeleteSubscriptionForMember(memberId,userId,pCId, subscriptionRef, out message);

                if (returnValue == MeldaRen.Core.Data.BaseObjects.BaseDataObject.ReturnValue.Success)
                {
                    deletedSubscriptions.Add(new DeletedSubscription() { SubscriptionRef = subscriptionRef, SubscriptionRemoved = true , MessageResult = "Successfully Removed"});
                }
                else
                {
                    deletedSubscriptions.Add(new DeletedSubscription() { SubscriptionRef = subscriptionRef, SubscriptionRemoved = false, MessageResult = message });
                }
            }

            return deletedSubscriptions;
        }

        /// <summary>
        /// Trims trailing collections whose amount equals the last one, keeping the first of that
        /// run, so the schedule ends once the price is stable. Example: 50, 60, 60, 60 becomes 50,
        /// 60. The caller ensures at least one collection exists.
        /// </summary>
        private void CollectionsUptoStablePrice(Subscription subscription)
        {
            decimal lastNextCollection = subscription.Collections.Last().Amount;

            for (int i = subscription.Collections.Count - 2; i > -1; i--)
            {
                // Removing index i+1 while walking downward keeps index i valid for the next
                // comparison.
                if (lastNextCollection == subscription.Collections[i].Amount)
                    subscription.Collections.RemoveAt(i + 1);
                else
                    return;

            }
            return;
        }

        /// <summary>
        /// An EFT request matches only EFT-interface subscriptions, Manual matches every other
        /// interface, and All matches everything; the collection calculation gates on the same
        /// test.
        /// </summary>
        private bool DoCollectionTypeAndCollectionInterfaceMatch(MeldaRen.Core.Constants.Subscriptions.mwsCollectionTypes collectionType, Subscription subscription)
        {
            bool eFTCorrect = (collectionType == MeldaRen.Core.Constants.Subscriptions.mwsCollectionTypes.EFT) && (subscription.CollectioninterfaceInd == MeldaRen.Core.Constants.Subscriptions.CollectionInterfaceInd.EFT);
            bool manualCorrect = (collectionType == MeldaRen.Core.Constants.Subscriptions.mwsCollectionTypes.Manual) && (subscription.CollectioninterfaceInd != MeldaRen.Core.Constants.Subscriptions.CollectionInterfaceInd.EFT);
            bool allCorrect = (collectionType == MeldaRen.Core.Constants.Subscriptions.mwsCollectionTypes.All);
            bool correctType = eFTCorrect || manualCorrect || allCorrect;
            return correctType;
        }

        private DateTime GetEarliestRenewalDate(DateTime endDate, int? subEarliestRenewal, int? globalEarliestRenewal)
        {
            // A null or zero subscription value falls back to the global one, and a null global
            // counts as zero days. Example: a null sub value with a global of 14 gives the end
            // date minus 14 days.
            int? earliestRenewal = (subEarliestRenewal != 0 && subEarliestRenewal != null) ? subEarliestRenewal : globalEarliestRenewal;
            return endDate.AddDays(-1 * (earliestRenewal ?? default(int)));
        }

        private DateTime GetLatestRenewalDate(DateTime endDate, int? subGracePeriod, int? globalGracePeriod)
        {
            // Same fallback as the earliest renewal, but the days are added. Example: a sub value
            // of 7 with a global of 30 gives the end date plus 7 days.
            int? gracePeriod = (subGracePeriod != 0 && subGracePeriod != null) ? subGracePeriod : globalGracePeriod;
            return endDate.AddDays(gracePeriod ?? default(int));
        }


        /// <summary>
        /// This populates the subscription with the number of collections specified from the date provided.
        /// </summary>
        /// <param name="details">Subscription Details</param>
        /// <param name="subscription">Business Subscription</param>
        /// <param name="numberOfCollections">Number of collections to get</param>
        private void CalculateNextCollectionDatesAndAmountUsingSubscriptionStartDate(SubscriptionDetails details, Subscription subscription, int numberOfCollections, int corporateMemberId, MeldaRen.Core.Constants.Subscriptions.mwsCollectionTypes collectionType = MeldaRen.Core.Constants.Subscriptions.mwsCollectionTypes.EFT, bool returnExpiredSubAmount = false)
        {
            // The type's period rules (duration, start and cut-off days and months) drive
            // getEndDate for the schedule. The whole calculation is skipped, leaving Collections
            // empty, when the interface does not match collectionType or numberOfCollections is
            // zero or less.
            SubscriptionDetailsResult subscriptionDetails = subscription.GetSubScriptionDetails(details.SubTypeId);
            bool all = (collectionType == MeldaRen.Core.Constants.Subscriptions.mwsCollectionTypes.All);
            bool eftCorrect = (collectionType == MeldaRen.Core.Constants.Subscriptions.mwsCollectionTypes.EFT) && (subscription.CollectioninterfaceInd == MeldaRen.Core.Constants.Subscriptions.CollectionInterfaceInd.EFT);
            bool manualCorrect = (collectionType == MeldaRen.Core.Constants.Subscriptions.mwsCollectionTypes.Manual) && (subscription.CollectioninterfaceInd != MeldaRen.Core.Constants.Subscriptions.CollectionInterfaceInd.EFT);
            if ((all || eftCorrect || manualCorrect) && numberOfCollections > 0)
            {
                var lastEndDate = DateTime.MinValue;

                //if corporateMemberId has value then fetch Corporate Memberdetails
                bool hqPays = false;
                DiscountCalculator calculator = null;
                // A corporate discount is looked up only for a positive corporate id; when none is
                // found the calculator stays null and amounts are used as returned.
                if (corporateMemberId > 0) {
                    CorporateDiscounts discounts = new CorporateDiscounts();
                    var corporateDiscount = discounts.GetCorporateDiscount(corporateMemberId, details.SubTypeId, subscriptionDetails.lstMrmSubProducts, CorporateDiscounts.DiscountLength.Perpetual);

                    //Set Calculator
                    if (corporateDiscount != null)
                    {
                        calculator = new DiscountCalculator(corporateDiscount.RegularDiscount);
                        calculator.SetCorrectDiscountByCategory(DiscountCategory.Regular);
                    }
                
                }

                // A non-EFT subscription gets exactly one collection.
                if (subscription.CollectioninterfaceInd != MeldaRen.Core.Constants.Subscriptions.CollectionInterfaceInd.EFT)
                {
                    numberOfCollections = 1;
                }

                DateTime earliestEndDate = DateTime.MinValue;
                // Each pass finds the next period end, collects on the day after it, and feeds
                // that day back as the start of the following pass.
                for (int i = 0; i < numberOfCollections; i++)
                {
                    // A non-EFT subscription with an end date collects the day after that end
                    // date.
                    if (subscription.CollectioninterfaceInd != MeldaRen.Core.Constants.Subscriptions.CollectionInterfaceInd.EFT && subscription.EndDate != null)
                    {
                        earliestEndDate = subscription.EndDate.Value;
                    }
                    else
                    {
                        // The first pass starts from the subscription start date and later passes
                        // start from the previous collection date held in lastEndDate; a non-EFT
                        // subscription with no end date also comes here.
                        earliestEndDate = subscription.getEndDate(subscriptionDetails.duration, (MeldaRen.Core.Constants.Subscriptions.DurationType)subscriptionDetails.durationType, subscriptionDetails.subStartDay, subscriptionDetails.cutOffDay, lastEndDate != DateTime.MinValue ? lastEndDate : subscription.StartDate.Value, subscriptionDetails.SubStartMonth, subscriptionDetails.CutOffMonth, false);
                    }

                    DateTime nextCollectionDate = earliestEndDate.AddDays(1);
                    lastEndDate = nextCollectionDate;
                    var collection = new Collection();
                            
                    // Each collection makes its own data-layer query for the member's amounts at
                    // that date.
                    var subscriptionRegularAmount = GetSubscriptionRegularAmount(subscription, nextCollectionDate, collectionType, returnExpiredSubAmount);

                    //Apply corporate discount if applicable
                    if (calculator != null && subscriptionRegularAmount != null) {
                        // The discount applies only to DirectDebitPrice; InvoiceTotal is added
                        // back undiscounted, and the sum replaces the returned Amount.
                        subscriptionRegularAmount.Amount = calculator.GetDiscountedPrice(subscriptionRegularAmount.DirectDebitPrice) + subscriptionRegularAmount.InvoiceTotal;
                    }

                    collection.Date = nextCollectionDate;
                    // When no amount row matches, the collection is still added with a zero amount
                    // instead of the date being skipped.
                    collection.Amount = subscriptionRegularAmount != null ? subscriptionRegularAmount.Amount : 0.0M;

                    subscription.Collections.Add(collection);
                }
            }
        }

        private SubscriptionRegularAmounts GetSubscriptionRegularAmount(Subscription subscription, DateTime nextCollectionDate, MeldaRen.Core.Constants.Subscriptions.mwsCollectionTypes collectionType = MeldaRen.Core.Constants.Subscriptions.mwsCollectionTypes.EFT, bool returnExpiredSubAmount = false)
        {
            SubscriptionRegularAmounts subscriptionRegularAmount;
            // EFT subscriptions use the direct-debit query unless Manual is requested; everything
            // else uses the general query with ddOnly false and honours returnExpiredSubAmount.
            // Returns null when no row has this SubscriptionRef.
            if (collectionType != MeldaRen.Core.Constants.Subscriptions.mwsCollectionTypes.Manual && subscription.CollectioninterfaceInd == MeldaRen.Core.Constants.Subscriptions.CollectionInterfaceInd.EFT)
            {
                var subscriptionRegularDdAmounts = GetSubscriptionRegularDdAmounts(subscription.MemberId, nextCollectionDate);
                subscriptionRegularAmount = subscriptionRegularDdAmounts.FirstOrDefault(e => e.SubscriptionRef == subscription.SubscriptionRef);
            }
            else
            {
                
                var ddOnly = false;
                var subscriptionRegularAmounts = GetSubscriptionRegularAmounts(subscription.MemberId, nextCollectionDate, ddOnly, returnExpiredSubAmount);
                subscriptionRegularAmount = subscriptionRegularAmounts.FirstOrDefault(e => e.SubscriptionRef == subscription.SubscriptionRef);
            }
            return subscriptionRegularAmount;
        }

        public List<MembershipChangeHistoryDetails> GetMembershipChangeHistoryDetails(int memberId)
        {
            // Both history lookups go straight to a new Data.Subscriptions and ignore both the
            // list and the injected source.
            Data.Subscriptions subs = new Data.Subscriptions();
            var ret = subs.GetMembershipChangeHistoryDetails(memberId);
            return ret;
        }

        public List<MembersInitialSubPaymentDetails> GetMembersInitialSubPayments(int memberId,int subscriptionRef)
        {
            Data.Subscriptions subs = new Data.Subscriptions();
            var ret = subs.GetMembersInitialSubPayments(memberId, subscriptionRef);
            return ret;
        }

    }
}
