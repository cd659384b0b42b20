/*
 * Subscription availability and pricing queries for a member at a site: each method delegates
 * fetching to a new Subscriptions instance, then fills in or filters SubscriptionType results. The
 * GetAvailableSubscriptions overloads funnel into the ten-argument version, which loads the
 * member, optionally narrows by sub type ids, works out which subs get a promo code, and then
 * prices each sub. Pricing comes either from GetSubScriptionDetails or, when an appId is given,
 * from PopulateSubDicounts. The overload taking adhereToPlus2ProRataLogic stores that flag in a
 * field before delegating, so it stays set on this instance for later pricing calls.
 */
using System;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Constants;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using MeldaRen.Core.Data;
using MeldaRen.Core.Buisness.BaseObjects;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.HelperClasses;

namespace MeldaRen.Core.Buisness
{
    public partial class Subscription : BaseBusinessObject, ISubscriptions
    {
        /// <summary>
        /// A subscription counts as usage based only when _MaximumUsage is positive; a value of 0
        /// or below gives false.
        /// </summary>
        public bool IsUsageSub()
        {
            bool TrueOrFalse = false;

            if (_MaximumUsage > 0)
                TrueOrFalse = true;

            return TrueOrFalse;
        }

        /// <summary>
        /// Returns whatever Subscriptions reports; nothing in this object's own state is used.
        /// </summary>
        public List<SubscriptionTypeGroup> GetAllSubscriptionTypeGroups()
        {
            Subscriptions subscriptions = new Subscriptions();
            return subscriptions.GetAllSubscriptionTypeGroups();
        }

        #region getting subscription Date
        
        /// <summary>
        /// Turns the site ids into an XML site list and queries online subscriptions across all of
        /// them in one call. A null or empty array returns an empty DataTable without querying.
        /// </summary>
        public DataTable GetOnLineSubscriptions(int memberId, string[] onlineSites)
        {
            if (onlineSites == null || onlineSites.Length == 0)
                return new DataTable();
            else
            {
                StringBuilder query = new StringBuilder();

                query.Append("<root>");
                foreach (string site in onlineSites)
                {
                    // Each id is trimmed and inserted as it is, so sites " A ", "B" produce
                    // <root><site sid="A" /><site sid="B" /></root>.
                    query.Append(string.Format("<site sid=\"{0}\" />", site.Trim()));
                }
                query.Append("</root>");
                return GetOnLineSubscriptionsTable(query.ToString(), memberId);
            }
        }

        /// <summary>
        /// Passes a single site id where the array overload passes the XML list; both reach the
        /// same Subscriptions call.
        /// </summary>
        public DataTable GetSubscriptions(int memberId, string siteID)
        {
            Subscriptions subscriptions = new Subscriptions();
            DataTable dt = subscriptions.GetOnLineSubscriptionsTable(siteID, memberId);

            return dt;

        }

        /// <summary>
        /// Forwards the site id to the same private helper used for the XML site list.
        /// </summary>
        public DataTable GetOnLineSubscriptions(int memberId, string siteID)
        {
            return GetOnLineSubscriptionsTable(siteID, memberId);
        }


        /// <summary>
        /// The siteList argument may be either a single site id or the XML root built by the array
        /// overload.
        /// </summary>
        private DataTable GetOnLineSubscriptionsTable(string siteList, int memberId)
        {
            Subscriptions subscriptions = new Subscriptions();
            DataTable dt = subscriptions.GetOnLineSubscriptionsTable(siteList, memberId);

            return dt;
        }

        #endregion


        /// <summary>
        /// Returns true only when the reported status is "1", and either payment checks are off or
        /// there is a positive transaction count with a non-empty message.
        /// </summary>
        public bool IsSubscriptionEnabled(string siteid, bool checkPayement)
        {
            bool canSubscribe = false;
            Subscriptions subscription = new Subscriptions();
            string stringStatus, message, transactions;
            subscription.IsSubscriptionEnabled(siteid, checkPayement, out stringStatus, out message, out transactions);

            // transactions is parsed with Convert.ToInt32, so it must hold a number or be null
            // (null converts to 0) for this check to complete.
            if ((stringStatus == "1") && Convert.ToInt32(transactions) > 0 && (message.Length > 0))
                canSubscribe = true;
            else if (stringStatus == "1" && !checkPayement)
                canSubscribe = true;

            return canSubscribe;


        }

        /// <summary>
        /// Lists the subs the member may take at the site and gives each a flat price, with no
        /// pro-rata or start date logic.
        /// </summary>
        public List<Transport.ResultObjects.SubscriptionType> GetAvailableSubscriptions(int memberId, string siteId, bool webBookableOnly)
        {
            // The using block disposes the Subscriptions instance after both the availability
            // lookup and the price lookup have run.
            using (var subscriptions = new Subscriptions())
            {
                var availableSubs = subscriptions.GetAvailableSubscriptions(memberId, siteId, webBookableOnly, null, false, false, "", null, false);
                var subTypeIds = availableSubs.Select(sub => sub.SubTypeId).ToArray(); //ToArray used to convert it to string []
                // Prices are fetched in one call for all the sub type ids and come back keyed by
                // SubTypeId.
                var prices = subscriptions.GetSubscriptionPrices(subTypeIds, memberId, siteId, null);

                foreach (var availableSub in availableSubs)
                {
                    if (prices.ContainsKey(availableSub.SubTypeId))
                    {
                        availableSub.Price = prices[availableSub.SubTypeId];
                    }
                    else
                    {
                        //Default the price of the subscription to zero if no price is returned.
                        availableSub.Price = 0M;
                    }
                }
                return availableSubs;
            }
        }

        /// <summary>
        /// Returns configured sub types from the given groups, keeping only those that also appear
        /// in the member's available list for startDate. Prices are left as the configuration
        /// returns them.
        /// </summary>
        public List<Transport.ResultObjects.SubscriptionType> GetAvailableSubscriptionsWithoutPrice(List<string> subTypeGroupIds, int memberId, string siteId, bool webBookableOnly, DateTime startDate, string priceLevelId = "", bool? filterCorporateSubscriptions = null, bool upgradeDowngrade = false)
        {
            using (var subscriptions = new Subscriptions())
            {
                var configSubTypes = subscriptions.GetAllSubscriptionTypes(subTypeGroupIds);
                var availableSubs = subscriptions.GetAvailableSubscriptions(memberId, siteId, webBookableOnly, startDate, true, true, priceLevelId, filterCorporateSubscriptions, upgradeDowngrade);

                // A configured type is dropped when no available sub shares its SubTypeId; the
                // survivors keep the order of the configured list.
                configSubTypes.RemoveAll(d => availableSubs.Count(e => e.SubTypeId == d.SubTypeId) == 0);

                return configSubTypes;
            }
        }

        /// <summary>
        /// Prices each available sub from the current pro-rata subscription details for
        /// startDateTime and sets its next collection date. The member must exist, because its
        /// priceLevelId is needed for pricing.
        /// </summary>
        public List<Transport.ResultObjects.SubscriptionType> GetAvailableSubscriptions(int memberId, string siteId, bool webBookableOnly, DateTime startDateTime)
        {
            var member = GetMembersData().Retrieve(memberId);
            if (member == null)
            {
                throw new ArgumentException(string.Format("Member ID : {0} doesnot exists", memberId), "MemberID");
            }

            var sub = new Subscriptions();
            // The availability lookup itself gets no start date here; startDateTime is used only
            // for pricing and dates.
            var availableSubs = sub.GetAvailableSubscriptions(memberId, siteId, webBookableOnly, null, false, false, "", null, false);
            foreach (var sd in availableSubs)
            {
                //Calculting Price for coming period based on pro-rata logic
                var subDetail = GetSubScriptionDetails(sd.SubTypeId, startDateTime, member.priceLevelId, memberId, siteId);
                // Example: startupFee 20, FinalPrice 65 and product prices 30 + 50 give
                // PriceOneOff 20, PriceProRata 45, Price 60 and PriceTotal 65.
                sd.PriceOneOff = subDetail.startupFee;
                sd.PriceProRata = subDetail.FinalPrice - subDetail.startupFee;
                sd.Price = (subDetail.lstMrmSubProducts.Sum(e => e.Price) - subDetail.startupFee);
                sd.PriceTotal = subDetail.FinalPrice;
                // getEndDate gives the last day of the first period, and the next line moves one
                // day on so the next collection falls on the day after that period ends.
                sd.NextCollectionDate = getEndDate(subDetail.duration, (Constants.Subscriptions.DurationType)subDetail.durationType, subDetail.subStartDay, subDetail.cutOffDay, startDateTime, subDetail.SubStartMonth, subDetail.CutOffMonth, false);
                sd.NextCollectionDate = sd.NextCollectionDate.Value.AddDays(1);
            }
            return availableSubs;
        }

        /// <summary>
        /// Passes an empty include list, which the full overload treats as no filter.
        /// </summary>
        public List<Transport.ResultObjects.SubscriptionType> GetAvailableSubscriptions(int memberId, string siteId, bool webBookableOnly, DateTime startDateTime, bool? useEFTDateModule, DateTime? collectionRunDate, int noOfEFTDates)
        {
            return GetAvailableSubscriptions(memberId, siteId, webBookableOnly, startDateTime, useEFTDateModule, collectionRunDate, noOfEFTDates, new string[0]);
        }

        /// <summary>
        /// Passes a null appId and an empty promo code; the empty-string argument resolves to the
        /// overload whose last two parameters are strings.
        /// </summary>
        public List<Transport.ResultObjects.SubscriptionType> GetAvailableSubscriptions(int memberId, string siteId, bool webBookableOnly, DateTime startDateTime, bool? useEFTDateModule, DateTime? collectionRunDate, int noOfEFTDates, IEnumerable<string> subTypeIdsToInclude)
        {
            return GetAvailableSubscriptions(memberId, siteId, webBookableOnly, startDateTime, useEFTDateModule, collectionRunDate, noOfEFTDates, subTypeIdsToInclude, null, "");
        }

        public List<Transport.ResultObjects.SubscriptionType> GetAvailableSubscriptions(int memberId, string siteId, bool webBookableOnly, DateTime startDateTime, bool? useEFTDateModule, DateTime? collectionRunDate, int noOfEFTDates, IEnumerable<string> subTypeIdsToInclude, string appId, bool adhereToPlus2ProRataLogic, string promoCode = "")
        {
            // The field is set before delegating and is not reset afterwards, so later pricing on
            // this instance still sees it.
            this._adhereToPlus2ProRataLogic = adhereToPlus2ProRataLogic;
            return GetAvailableSubscriptions(memberId, siteId, webBookableOnly, startDateTime, useEFTDateModule, collectionRunDate, noOfEFTDates, subTypeIdsToInclude, appId, promoCode);
        }

        /// <summary>
        /// Checks whether an existing sub can renew into startDate. It needs AutoRenew, a valid
        /// start on or before startDate, and EFT or External collection. It also needs one of three
        /// things: no renewal stop date, a stop date on or after startDate, or a stop date after
        /// SubValidEnd together with a next cycle end on or after startDate.
        /// </summary>
        private static bool SubCanAutoRenew(DateTime startDate, ValidSubscriptionForMember validSub)
        {
            // Example: SubValidEnd 28 Feb, monthly duration 1, stop date 10 Mar and start date 15
            // Mar. The stop date is before the start date, but it is after 28 Feb and the next
            // cycle ends 28 Mar, so the result is true.
            return 
                validSub.AutoRenew
                &&
                //sub start date
                validSub.SubValidStart.Date <= startDate.Date
                &&
                (validSub.CollectionInterfaceInd == Constants.Subscriptions.CollectionInterfaceInd.External || validSub.CollectionInterfaceInd == Constants.Subscriptions.CollectionInterfaceInd.EFT)
                &&
                (
                    //automatic renewal end date
                    (
                        validSub.RenewalStopDate.HasValue
                        &&
                        validSub.RenewalStopDate.Value.Date >= startDate.Date
                    )
                    ||
                    (
                        !validSub.RenewalStopDate.HasValue
                        ||
                        (
                            validSub.RenewalStopDate.Value.Date > validSub.SubValidEnd.Date
                            &&
                            validSub.SubValidStart.Date <= startDate.Date 
                            &&                            
                            NextCycleEndDate(validSub) >= startDate.Date
                        )
                    )
                    ||
                    !validSub.RenewalStopDate.HasValue
                );
        }

        /// <summary>
        /// Adds one further period of the sub's duration to SubValidEnd and returns the date part.
        /// Example: weekly with Duration 2 adds 14 days.
        /// </summary>
        private static DateTime NextCycleEndDate(ValidSubscriptionForMember validSub)
        {
            if (validSub.DurationType == Constants.Subscriptions.DurationType.Monthly)
            {
                DateTime temp = validSub.SubValidEnd;
                // AddMonths clamps to the end of the month, so 31 Jan plus one month gives 28 or
                // 29 Feb.
                temp = temp.AddMonths(validSub.Duration);
                return temp.Date;
            }
            else if (validSub.DurationType == Constants.Subscriptions.DurationType.Weekly)
            {
                DateTime temp = validSub.SubValidEnd;
                temp = temp.AddDays(validSub.Duration * 7);
                return temp.Date;
            }
            else if (validSub.DurationType == Constants.Subscriptions.DurationType.Daily)
            {
                DateTime temp = validSub.SubValidEnd;
                temp = temp.AddDays(validSub.Duration);
                return temp.Date;
            }
            else
                return validSub.SubValidEnd;
        }

        /// <summary>
        /// Reads straight from the subscription data layer with no further filtering or pricing.
        /// </summary>
        public List<Transport.ResultObjects.SubscriptionType> GetValidMemberSubscription(int memberId, DateTime startDateTime) 
        {
            ISubscriptionData sd = GetSubscriptionData();
            return sd.GetValidMemberSubscription(memberId, startDateTime);
        }

        /// <summary>
        /// Full pricing path: it fetches subs available from startDateTime, narrows them to
        /// subTypeIdsToInclude when that list is non-empty, and prices each one. Without an appId
        /// it uses subscription details directly; with an appId it goes through
        /// PopulateSubDicounts. An unknown memberId throws ArgumentException.
        /// </summary>
        public List<Transport.ResultObjects.SubscriptionType> GetAvailableSubscriptions(int memberId, string siteId, bool webBookableOnly, DateTime startDateTime, bool? useEFTDateModule, DateTime? collectionRunDate, int noOfEFTDates, IEnumerable<string> subTypeIdsToInclude, string appId, string promoCode = "")
        {
            var member = GetMembersData().Retrieve(memberId);
            if (member == null)
            {
                throw new ArgumentException(string.Format("Member ID : {0} doesnot exists", memberId), "MemberID");
            }
            var subscriptions = new Subscriptions();
            var availableSubs = subscriptions.GetAvailableSubscriptions(memberId, siteId, webBookableOnly, startDateTime, false, false, "", null, false);
            
            // A null or empty include list keeps every available sub; otherwise a new list holds
            // only the matching SubTypeIds.
            var filteredSubs = (subTypeIdsToInclude != null && subTypeIdsToInclude.Count() > 0) ?
                                new List<Transport.ResultObjects.SubscriptionType>(availableSubs.Where(s => subTypeIdsToInclude.Contains(s.SubTypeId))) : availableSubs;

            // Only the local variable is cleared; with no filter, filteredSubs still refers to the
            // same list.
            availableSubs = null;

            var promos = new Promotions();
            var promoSubTypes = new List<string>();

            // Only sub types tied to the promo are handed the promo code later; every other sub is
            // priced with an empty code.
            if (!string.IsNullOrEmpty(promoCode))
                promoSubTypes = promos.GetSubTypeIdsAssociatedWithPromo(promoCode, appId);


            // When the EFT date module is requested, subs are priced only if the site has both the
            // direct debit date module and set debit dates enabled; otherwise the list is returned
            // as fetched.
            if (useEFTDateModule.HasValue && useEFTDateModule.Value)
            {
                MeldaRen.Core.HelperClasses.EFTDatesSettingsHelper eftDateHelper = new EFTDatesSettingsHelper(siteId);

                // A debit date is required: it comes from collectionRunDate or from the site's
                // configured next direct debit date, and having neither throws.
                if (!collectionRunDate.HasValue && !eftDateHelper.NextDirectDebitDate.HasValue)
                {
                    throw new Exception("Either supply collectionRunDate or configure EFTNextCollectionDate");
                }

                // A supplied collectionRunDate takes priority over the site's configured date.
                var debitDate = collectionRunDate.HasValue ? collectionRunDate.Value : eftDateHelper.NextDirectDebitDate.Value;
                if (eftDateHelper.DirectDebitDateModule && eftDateHelper.UseSetDirectDebitDates)
                {
                    foreach (var sd in filteredSubs)
                    {
                        var tempPromoCode = promoSubTypes.Contains(sd.SubTypeId) ? promoCode : "";
                        SubscriptionDetailsResult sub;
                        // Only daily subs are priced against the debit date; other durations use
                        // the same period-end dates as the non-EFT path.
                        if (sd.DurationType == Constants.Subscriptions.DurationType.Daily)
                        {
                            // The run date is checked against the site, noOfEFTDates and
                            // startDateTime only when the caller supplied one.
                            if (collectionRunDate.HasValue)
                            {
                                ValidateCollectionRunDate(collectionRunDate.Value, siteId, noOfEFTDates, startDateTime);
                            }

                            if (string.IsNullOrEmpty(appId))
                            {
                                sub = GetSubScriptionDetails(sd.SubTypeId, startDateTime, member.priceLevelId, memberId, siteId, debitDate);

                                sd.PriceOneOff = sub.startupFee;
                                sd.PriceProRata = sub.FinalPrice - sub.startupFee;
                                sd.Price = (sub.lstMrmSubProducts.Sum(e => e.Price) - sub.startupFee);
                                sd.PriceTotal = sub.FinalPrice;
                                // For daily subs the next collection is the debit date itself
                                // rather than the day after the first period ends.
                                sd.NextCollectionDate = (collectionRunDate != null ? collectionRunDate : eftDateHelper.NextDirectDebitDate);
                                AddProductDetails(sd, sub.lstMrmSubProducts);
                            }
                            else
                            {
                                Transport.ResultObjects.SubscriptionDetailsParameters subscriptionDetailsParameters = new Transport.ResultObjects.SubscriptionDetailsParameters { SubId = sd.SubTypeId, StartDate = startDateTime, PriceLevelId = member.priceLevelId, MemberId = memberId, SiteId = siteId, AppId = appId, AdjustStartAndDebitDate = true, UseEFTDateModule = useEFTDateModule, CollectionRunDate = collectionRunDate };
                                subscriptionDetailsParameters.SubId = sd.SubTypeId;
                                // The true flag and collectionRunDate carry the EFT context into
                                // discount pricing, unlike the non-EFT branch, which passes false
                                // and null.
                                PopulateSubDicounts(appId, sd, subscriptionDetailsParameters, true, collectionRunDate, tempPromoCode);
                            }
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(appId))
                            {
                                sub = GetSubScriptionDetails(sd.SubTypeId, startDateTime, member.priceLevelId, memberId, siteId);

                                sd.PriceOneOff = sub.startupFee;
                                sd.PriceProRata = sub.FinalPrice - sub.startupFee;
                                sd.Price = (sub.lstMrmSubProducts.Sum(e => e.Price) - sub.startupFee);
                                sd.PriceTotal = sub.FinalPrice;
                                // As in the simpler overload, the next collection is the day after
                                // the first period ends.
                                sd.NextCollectionDate = getEndDate(sub.duration, (Constants.Subscriptions.DurationType)sub.durationType, sub.subStartDay, sub.cutOffDay, startDateTime, sub.SubStartMonth, sub.CutOffMonth, false);
                                sd.NextCollectionDate = sd.NextCollectionDate.Value.AddDays(1);

                                AddProductDetails(sd, sub.lstMrmSubProducts);
                            }
                            else
                            {
                                Transport.ResultObjects.SubscriptionDetailsParameters subscriptionDetailsParameters = new Transport.ResultObjects.SubscriptionDetailsParameters { SubId = sd.SubTypeId, StartDate = startDateTime, PriceLevelId = member.priceLevelId, MemberId = memberId, SiteId = siteId, AppId = appId, AdjustStartAndDebitDate = true, UseEFTDateModule = useEFTDateModule, CollectionRunDate = collectionRunDate };
                                subscriptionDetailsParameters.SubId = sd.SubTypeId;
                                PopulateSubDicounts(appId, sd, subscriptionDetailsParameters, true, collectionRunDate, tempPromoCode);
                            }
                        }
                    }
                }
            }
            else
            {
                // Without the EFT module every sub is priced; startDateTime alone drives the
                // pro-rata amounts.
                foreach (var sd in filteredSubs)
                {
                    var tempPromoCode = promoSubTypes.Contains(sd.SubTypeId) ? promoCode : "";
                    if (string.IsNullOrEmpty(appId))
                    {
                        var sub = GetSubScriptionDetails(sd.SubTypeId, startDateTime, member.priceLevelId, memberId, siteId);

                        sd.PriceOneOff = sub.startupFee;
                        sd.PriceProRata = sub.FinalPrice - sub.startupFee;
                        sd.Price = (sub.lstMrmSubProducts.Sum(e => e.Price) - sub.startupFee);
                        sd.PriceTotal = sub.FinalPrice;
                        sd.NextCollectionDate = getEndDate(sub.duration, (Constants.Subscriptions.DurationType)sub.durationType, sub.subStartDay, sub.cutOffDay, startDateTime, sub.SubStartMonth, sub.CutOffMonth, false);
                        sd.NextCollectionDate = sd.NextCollectionDate.Value.AddDays(1);

                        AddProductDetails(sd, sub.lstMrmSubProducts);
                    }
                    else
                    {
                        Transport.ResultObjects.SubscriptionDetailsParameters subscriptionDetailsParameters = new Transport.ResultObjects.SubscriptionDetailsParameters { SubId = sd.SubTypeId, StartDate = startDateTime, PriceLevelId = member.priceLevelId, MemberId = memberId, SiteId = siteId, AppId = appId, AdjustStartAndDebitDate = true, UseEFTDateModule = useEFTDateModule, CollectionRunDate = collectionRunDate };
                        subscriptionDetailsParameters.SubId = sd.SubTypeId;
                        PopulateSubDicounts(appId, sd, subscriptionDetailsParameters, false,null, tempPromoCode);
                    }                
                }
            }
            // Returns the filtered list; the SubscriptionType objects are changed in place by the
            // pricing above.
            return filteredSubs;
        }
    }
}
