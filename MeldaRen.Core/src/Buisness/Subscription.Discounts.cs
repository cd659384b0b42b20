/*
 * Works out the prices, discounts and next collection date for a subscription type, and also holds
 * smaller subscription operations that mostly pass straight to the data layer. PopulateSubDicounts
 * first asks FetchDiscounts for one applicable discount. It then takes either a regular path,
 * which splits the price into one-off, introductory and first-regular parts through a
 * DiscountCalculator, or a fixed-member-price path. It ends by filling the product lists through
 * AddProductDetails. FilterSubsOnProductStatus builds a member cache under a fresh Guid, uses it
 * for every row lookup, and deletes it at the end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MeldaRen.Core.Buisness.BaseObjects;
using MeldaRen.Core.Business;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Constants.Subscriptions;
using MeldaRen.Core.Data;
using MeldaRen.Core.HelperClasses;
using MeldaRen.Core.Interfaces;
using MeldaRen.Core.Properties;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.ResultObjects;

namespace MeldaRen.Core.Buisness
{
    public partial class Subscription : BaseBusinessObject, ISubscriptions
    {
        /// <summary>
        /// Writes every computed figure into subscriptionType and returns the details object it
        /// priced from. The DiscountCalculator is reused for several categories, so each
        /// GetDiscountedPrice call comes right after a SetCorrectDiscountByCategory call for the
        /// category being priced (one-off, introductory or regular).
        /// </summary>
        private SubscriptionDetailsResult PopulateSubDicounts(string appId,
            Transport.ResultObjects.SubscriptionType subscriptionType,
            SubscriptionDetailsParameters param,
            bool useEFT,
            DateTime? collectionRunDate,
            string validatedPromoCode = "")
        {
            // May return null when no discount applies; the calculator, the fixed-price test and
            // the promo-code echo below all accept that.
            var subscriptionTypesDiscount = this.FetchDiscounts(
                param.SubId,
                appId,
                param.SiteId,
                param.StartDate,
                validatedPromoCode);
            var discountCalc = new DiscountCalculator(subscriptionTypesDiscount);

            var IsFixedPricing = false;
            // Fixed pricing needs a discount whose DiscountTypeRegular exactly equals the
            // lower-cased enum name; the == test is ordinal, so a stored value in any other casing
            // takes the regular path.
            if (subscriptionTypesDiscount != null &&

                subscriptionTypesDiscount.DiscountTypeRegular ==
                DiscountType.FixMemberPrice.ToString().ToLower())
            {
                IsFixedPricing = true;
            }
            SubscriptionDetailsResult sub;
            if (!IsFixedPricing)
            {
                sub = GetDiscountedSubDetails(param, validatedPromoCode, 2, 0, false, false);
                // The regular path returns no fixed-price block.
                subscriptionType.SubscriptionFixPriceDetails = null;
                // lTotal is only used when the first charged span is longer than one regular
                // period.
                var lTotal = GetPrice(sub.lstMrmSubProducts, sub.SelectedDate, sub.SelectedEndDate, sub.subStartDay,
                    sub.durationType,
                    sub.duration, sub.proRata, sub.SubStartMonth);

                //If useEFT=false then  NextDebitDate=this.subs.NextDebitDate and that is what 
                //should be sent back as next collection date.
                if (!useEFT)
                {
                    subscriptionType.NextCollectionDate = sub.NextDebitDate;
                }
                else
                {
                    var eftSettings = new EFTDatesSettingsHelper(param.SiteId);
                    // An explicit collection run date wins; otherwise the site's next direct debit
                    // date is used.
                    subscriptionType.NextCollectionDate = collectionRunDate ?? eftSettings.NextDirectDebitDate;
                }
                // One-off price is the sum of the undiscounted prices of one-off products; the
                // discount is applied separately further down.
                subscriptionType.PriceOneOff = Math.Round(sub.SubscriptionProducts.
                    Where(e => e.IsOneOff).Select(e => e.OriginalProductPrice).Sum(), 2);
                // Pro-rata is the final price less the startup fee, e.g. FinalPrice 45.50 and
                // startupFee 20 give 25.50.
                subscriptionType.PriceProRata = Math.Round(sub.FinalPrice - sub.startupFee, 2);
                subscriptionType.Price = Math.Round(sub.SubscriptionProducts.OriginalSubscriptionRenewalPrice, 2);
                subscriptionType.PriceTotal = Math.Round(sub.FinalPrice, 2);
                // The renewal discount is original minus discounted renewal price, e.g. 40 and 30
                // give 10.
                subscriptionType.DiscountPriceAmount = Math.Round(sub.SubscriptionProducts.OriginalSubscriptionRenewalPrice - sub.SubscriptionProducts.SubscriptionRenewalPrice, 2);
                subscriptionType.DiscountedPrice =
                    Math.Round(sub.SubscriptionProducts.SubscriptionRenewalPrice, 2);
                // A discount-until date is reported only when the renewal discount is nonzero.
                subscriptionType.PriceDiscountedUntil = subscriptionType.DiscountPriceAmount == 0 ? default(DateTime?) : sub.SubscriptionProducts.DiscountUntilDate;

                discountCalc.SetCorrectDiscountByCategory(DiscountCategory.OneOff);
                subscriptionType.DiscountedPriceOneOff =
                    Math.Round(
                        discountCalc.GetDiscountedPrice((decimal)subscriptionType.PriceOneOff), 2);
                subscriptionType.DiscountPriceOneOffAmount =
                    Math.Round((decimal)subscriptionType.PriceOneOff - (decimal)subscriptionType.DiscountedPriceOneOff, 2);

                discountCalc.SetCorrectDiscountByCategory(DiscountCategory.Introductory);
                // When there is no discount, 0 is passed as the until-unit.
                var proRataEndDate = discountCalc.GetProRataEndDate(sub.SelectedDate,
                    subscriptionTypesDiscount == null ? 0 : subscriptionTypesDiscount.DiscountUntilUnit,
                    sub.durationType, sub.duration, sub.subStartDay, sub.SubStartMonth, sub.cutOffDay,
                    sub.CutOffMonth);
                subscriptionType.IntroductoryPriceUntil = proRataEndDate;
                // This is the first value for the introductory price; the long-first-span branch
                // replaces it.
                subscriptionType.IntroductoryPrice = Math.Round((decimal)subscriptionType.PriceProRata, 2);

                subscriptionType.DiscountedIntroductoryPrice =
                   Math.Round(discountCalc.
                        GetDiscountedPrice((decimal)subscriptionType.PriceProRata), 2);
                subscriptionType.DiscountIntroductoryPriceAmount =
                    Math.Round((decimal)subscriptionType.IntroductoryPrice - (decimal)subscriptionType.DiscountedIntroductoryPrice, 2);
                subscriptionType.AllowDuplicate = sub.AllowDuplicateSubscriptions;

                //now calculate no of days in the regular pricing to determine actual first price
                var noOfDays = 0;
                // noOfDays is the number of days from the selected date to the first day of the
                // month that lies duration months after the selected date's month. For example,
                // the 10th of a 30-day month with duration 1 gives 21. Any other duration type
                // leaves 0.
                switch (sub.durationType)
                {
                    case (int)DurationType.Months:
                        var firstDateOfMonth = new DateTime(sub.SelectedDate.Year, sub.SelectedDate.Month, 1);
                        var cur = firstDateOfMonth.AddMonths(sub.duration);
                        noOfDays = cur.Subtract(sub.SelectedDate).Days;
                        break;
                    case (int)DurationType.Days:
                        noOfDays = sub.duration;
                        break;
                }

                discountCalc.SetCorrectDiscountByCategory(DiscountCategory.Regular);
                // When the first charged span is longer than noOfDays, it covers one full regular
                // period plus an introductory part. With noOfDays at 0, any positive span takes
                // this branch.
                if (sub.SelectedEndDate.Subtract(sub.SelectedDate).Days > noOfDays)
                {
                    // The first regular period is priced at the undiscounted renewal price, and
                    // the regular discount is then applied to it.
                    subscriptionType.FirstRegularPrice =
                        Math.Round(sub.SubscriptionProducts.OriginalSubscriptionRenewalPrice, 2);
                    subscriptionType.DiscountedFirstRegularPrice =
                        discountCalc.
                        GetDiscountedPrice((decimal)subscriptionType.FirstRegularPrice);
                    subscriptionType.DiscountFirstRegularPriceAmount =
                        Math.Round((decimal)subscriptionType.FirstRegularPrice - (decimal)subscriptionType.DiscountedFirstRegularPrice, 2);
                    subscriptionType.FirstRegularPriceUntil = sub.SelectedEndDate;

                    discountCalc.SetCorrectDiscountByCategory(DiscountCategory.Introductory);
                    // The introductory part is what remains of the total after the one-off and
                    // first-regular parts. For example, lTotal 95, one-off 20 and first regular 40
                    // give 35.
                    subscriptionType.IntroductoryPrice = (decimal?)((decimal?)lTotal - (decimal?)subscriptionType.PriceOneOff) - (decimal?)subscriptionType.FirstRegularPrice;
                    subscriptionType.DiscountedIntroductoryPrice =
                        Math.Round(discountCalc.
                            GetDiscountedPrice(
                                (decimal)subscriptionType.IntroductoryPrice), 2);
                    subscriptionType.DiscountIntroductoryPriceAmount =
                        Math.Round((decimal)subscriptionType.IntroductoryPrice - (decimal)subscriptionType.DiscountedIntroductoryPrice, 2);
                    subscriptionType.AllowDuplicate = sub.AllowDuplicateSubscriptions;
                }
                else
                {
                    // When the span fits within one period, there is no separate first regular
                    // block, so all four fields are cleared.
                    subscriptionType.FirstRegularPrice = (decimal?)null;
                    subscriptionType.DiscountedFirstRegularPrice = (decimal?)null;
                    subscriptionType.DiscountFirstRegularPriceAmount = (decimal?)null;
                    subscriptionType.FirstRegularPriceUntil = (DateTime?)null;
                }
            }
            else
            {
                // The fixed-price path prices from GetSubScriptionDetails instead of
                // GetDiscountedSubDetails.
                sub = GetSubScriptionDetails(subscriptionType.SubTypeId, param.StartDate, "STAND", param.MemberId,param.SiteId);
                subscriptionType.PriceOneOff = sub.startupFee;
                subscriptionType.PriceProRata = (sub.FinalPrice - sub.startupFee);
                // Price is the sum of product prices less the startup fee. The same figure becomes
                // FixPrice below.
                subscriptionType.Price = ((decimal)sub.lstMrmSubProducts.Sum(e => e.Price) - sub.startupFee);
                subscriptionType.PriceTotal = sub.FinalPrice;
                // Next collection starts from the end date of the first period, counted from the
                // requested start date.
                subscriptionType.NextCollectionDate =
                    (DateTime?)
                        getEndDate(sub.duration, (DurationType)sub.durationType, sub.subStartDay, sub.cutOffDay,
                            param.StartDate, sub.SubStartMonth, sub.CutOffMonth, false);
                subscriptionType.AllowDuplicate = sub.AllowDuplicateSubscriptions;
                //If useEFT=false then  NextDebitDate=this.subs.NextDebitDate and that is what 
                //should be sent back as next collection date.
                if (!useEFT)
                {
                    // Without EFT, collection falls on the day after the period end date.
                    subscriptionType.NextCollectionDate = subscriptionType.NextCollectionDate.Value.AddDays(1); //Add one day
                }
                else
                {
                    var eftSettings = new EFTDatesSettingsHelper(param.SiteId);
                    subscriptionType.NextCollectionDate = collectionRunDate ?? eftSettings.NextDirectDebitDate;
                }

                // subscriptionTypesDiscount is non-null here because fixed pricing is only chosen
                // when it exists. FixPriceUntil stays null for a perpetual discount.
                subscriptionType.SubscriptionFixPriceDetails = new FixPriceDetails()
                {
                    FixIsPerpetual = subscriptionTypesDiscount.IsPerpetual,
                    FixPrice = (decimal)sub.lstMrmSubProducts.Sum(e => e.Price) - sub.startupFee,
                    Reason = subscriptionTypesDiscount.Reason,
                    FixPriceUntil = (subscriptionTypesDiscount.IsPerpetual ? default(DateTime?) :
                        discountCalc.
                            GetDiscountUntilDate(param.StartDate,
                                subscriptionTypesDiscount.DiscountUntilUnit, sub.durationType,
                                sub.duration,
                                sub.subStartDay, sub.SubStartMonth, sub.cutOffDay, sub.CutOffMonth))
                };
            }

            // FetchDiscounts stamps PromotionCodeApplied when a promotion supplied the discount.
            // Otherwise an empty string is returned rather than null.
            if (subscriptionTypesDiscount != null &&
                !string.IsNullOrEmpty(subscriptionTypesDiscount.PromotionCodeApplied))
            {
                subscriptionType.DiscountPromotionCodeApplied = subscriptionTypesDiscount.PromotionCodeApplied;
            }
            else
            {
                subscriptionType.DiscountPromotionCodeApplied = "";
            }
            // Both branches pass the product list of the priced details; AddProductDetails
            // enumerates it, so it must not be null.
            this.AddProductDetails(subscriptionType, sub.lstMrmSubProducts);

            return sub;
        }

        /// <summary>
        /// Maps each product into a transport Product and sorts it by OneOffPaymentInd: only the
        /// value 1 counts as one-off, and any other value goes to the subscription products. Both
        /// lists on the subscription are replaced, not appended to.
        /// </summary>
        private void AddProductDetails(Transport.ResultObjects.SubscriptionType subscription, IEnumerable<SubscriptionProductResult> products)
        {
            List<Transport.ResultObjects.SubscriptionType.Product> oneOffProducts = new List<Transport.ResultObjects.SubscriptionType.Product>();
            List<Transport.ResultObjects.SubscriptionType.Product> subscriptionProducts = new List<Transport.ResultObjects.SubscriptionType.Product>();
            foreach (SubscriptionProductResult subscriptionProduct in products)
            {
                Transport.ResultObjects.SubscriptionType.Product product = new Transport.ResultObjects.SubscriptionType.Product()
                {
                    Id = subscriptionProduct.ProductID,
                    Price = subscriptionProduct.Price,
                    Description = subscriptionProduct.Description,
                    SecondLanguageDescription = subscriptionProduct.SecondLanguageDescription,
                    KioskComments = subscriptionProduct.KioskComments,
                    WebComments = subscriptionProduct.WebComments
                };

                if (subscriptionProduct.OneOffPaymentInd == 1)
                {
                    oneOffProducts.Add(product);

                }
                else
                {
                    subscriptionProducts.Add(product);
                }
            }

            subscription.OneOffProducts = oneOffProducts;
            subscription.SubscriptionProducts = subscriptionProducts;

        }

        /// <summary>
        /// Checks nothing when the site has no direct debit date module configured, or when it
        /// yields no upcoming dates. Otherwise it throws unless collectionRunDate matches, by
        /// calendar date, one of the next noOfEFTDates debit dates that falls strictly after
        /// startDate.
        /// </summary>
        private void ValidateCollectionRunDate(DateTime collectionRunDate, string siteID, int noOfEFTDates, DateTime startDate)
        {
            EFTDatesSettingsHelper eftSettings = new EFTDatesSettingsHelper(siteID);
            if (eftSettings.IsDirectDebitDateModuleConfigured())
            {
                IList<DateTime> dates = eftSettings.GetNextDirectDebitDates(noOfEFTDates);
                if (dates.Count <= 0) return;
                // Times of day are ignored on both sides. The error message lists every fetched
                // date, including any on or before the start date that could not be accepted.
                if (!dates.ToList().Exists(a => a.Date > startDate.Date && a.Date == collectionRunDate.Date))
                    throw new Exception(string.Format(
                        "Invalid CollectionRunDate: '{0}', Valid Dates: '{1}'.",
                        collectionRunDate.Date, string.Join(", ", dates.Select(a => a.Date.ToString("dd/MM/yyyy")).ToArray())));
            }
        }

        /// <summary>
        /// To remove any subs from table that return 0 subproducts from GetSubScriptionDetails call
        /// </summary>
        /// <param name="subsTable"></param>
        /// <param name="member"></param>
        public void FilterSubsOnProductStatus(ref DataTable subsTable, Member member,string siteID)
        {
            // A new Guid keys the member subscriptions cache for this call only, and the same key
            // is passed to every GetSubScriptionDetails call and to the final delete.
            var productsCacheKey = Guid.NewGuid();
            Business.Subscriptions subscriptions = new Business.Subscriptions();
            subscriptions.CreateMemberSubscriptionsCache(productsCacheKey, member.MemberId, DateTime.Now);
            Subscription sub = new Subscription();
            // DataRow.Delete marks a row as Deleted instead of removing it, and AcceptChanges
            // after the loop drops the marked rows.
            foreach (DataRow row in subsTable.Rows)
            {
                // Each row's ID is priced as of today at the member's price level, using the
                // shared cache.
                var result = sub.GetSubScriptionDetails(row["ID"].ToString(), DateTime.Today, member.PriceLevelId, member.MemberId, true,
                    productsCacheKey, false, siteID);
                // A subscription with no products is removed.
                if (result.lstMrmSubProducts == null || !(result.lstMrmSubProducts.Count > 0))
                {
                    row.Delete();
                    continue;
                }

                /*
              * If any of the products of a subscription is disallowed for the member, remove subscription from table
              */
                if (result.lstMrmSubProducts.Count(det => det.PurchaseAllowed == false) > 0)
                {
                    row.Delete();
                    continue;
                }

                // A subscription is also removed when any of its products fails the product
                // restriction check for this member today. The first failure stops the inner loop.
                var isDisallowedThroughProdRestriction = false;

                foreach (var subProduct in result.lstMrmSubProducts)
                {

                    ProductRestrictions prdRes = new ProductRestrictions(subProduct.ProductID);
                    if (prdRes == null)
                        continue;

                    SlotDetailedStatus status = default(SlotDetailedStatus);
                    // The detailed status returned through out is not used after this call.
                    if (prdRes.IsProductAllowedOnRestriction(member, DateTime.Today, out status, false) == false)
                    {
                        isDisallowedThroughProdRestriction = true;
                        break;
                    }
                }

                if (isDisallowedThroughProdRestriction)
                {
                    row.Delete();
                    continue;
                }

            }
            // Commits the deletions, so callers get a table that holds only the remaining rows.
            subsTable.AcceptChanges();

            // Releases the cache created at the start of the method.
            subscriptions.DeleteMemberSubscriptionsCache(productsCacheKey, member.MemberId);
        }

        /// <summary>
        /// Returns false when the data layer returns DBNull or a value that cannot become an int.
        /// Otherwise it returns true and leaves the converted value in response, so callers read
        /// the outcome from response.
        /// </summary>
        public bool CanAssignSubTypeToMember(int memberId, string subTypeId, DateTime startDate, out int response)
        {
            object boolReturnValue = null;
            bool boolOutValue = true;
            response = 0;
            Data.Subscriptions subscriptions = new Data.Subscriptions();
            boolReturnValue = subscriptions.CanAssignSubTypeToMember(memberId, subTypeId, startDate);
            if (boolReturnValue is DBNull)
            {
                return false;
            }
            try
            {

                // Convert.ToInt32 turns, for example, a boxed long 1 or the string "1" into 1. A
                // non-numeric string raises FormatException, and a non-convertible object raises
                // InvalidCastException.
                response = Convert.ToInt32(boolReturnValue);
            }
            catch (FormatException)
            {
                return false;
            }
            catch (InvalidCastException)
            {
                return false;
            }

            return boolOutValue;
        }

        /// <summary>
        /// This overload returns the data layer's int result as is, with no DBNull or conversion
        /// handling.
        /// </summary>
        public int CanAssignSubTypeToMember(int memberId, string subTypeId, DateTime startDate, string paymentMethodId,
            byte checkLinkedMember)
        {
            Data.Subscriptions subscriptions = new Data.Subscriptions();
            int boolReturnValue = subscriptions.CanAssignSubTypeToMember(memberId, subTypeId, startDate, paymentMethodId, checkLinkedMember);
            return boolReturnValue;
        }

        /// <summary>
        /// Same handling as CanAssignSubTypeToMember, but it asks about assigning to a linked
        /// member.
        /// </summary>
        public bool CanAssignSubTypeToLinkedMember(int memberId, string subTypeId, DateTime startDate, out int response)
        {
            object boolReturnValue = null;
            bool boolOutValue = true;
            response = 0;
            Data.Subscriptions subscriptions = new Data.Subscriptions();
            boolReturnValue = subscriptions.CanAssignSubTypeToLinkedMember(memberId, subTypeId, startDate);
            if (boolReturnValue is DBNull)
            {
                return false;
            }
            try
            {

                response = Convert.ToInt32(boolReturnValue);
            }
            catch (FormatException)
            {
                return false;
            }
            catch (InvalidCastException)
            {
                return false;
            }

            return boolOutValue;
        }

        public Dictionary<string, SubTypeGroupDescription> GetValidListOfSubTypeGroups(string applicationId, string siteIds)
        {
            var subscriptions = new Data.Subscriptions();
            return subscriptions.GetValidSubTypeGroups(applicationId, siteIds);
        }

        /// <summary>
        /// Fills only the missing product list, priced at the details' own SubId and SelectedDate
        /// with no cache. It changes the passed object and returns that same instance; all other
        /// fields of the fetched result are dropped.
        /// </summary>
        public SubscriptionDetailsResult PopulateSubDetails(SubscriptionDetailsResult partiallyPopulatedDetails, string priceLevelID, int memberID, string siteID)
        {
            SubscriptionDetailsResult populatedResult = default(SubscriptionDetailsResult);
            if (partiallyPopulatedDetails.lstMrmSubProducts == null)
            {
                populatedResult = this.GetSubScriptionDetails(partiallyPopulatedDetails.SubId, partiallyPopulatedDetails.SelectedDate, priceLevelID, memberID, false, Guid.Empty, false, siteID);
                partiallyPopulatedDetails.lstMrmSubProducts = populatedResult.lstMrmSubProducts;
            }
            return partiallyPopulatedDetails;
        }

        public int DeleteUnVerifiedSubscriptions(List<string> siteList, int minutesForCutOff, int pcId, string userId, int minutesForLogging, int eventIdForLogging)
        {
            Data.Subscriptions subscriptions = new Data.Subscriptions();
            return subscriptions.DeleteUnVerifiedSubscriptions(siteList, minutesForCutOff, pcId, userId, minutesForLogging, eventIdForLogging);
        }

        public List<SubscriptionDetailsResult> GetUnVerifiedSubscriptions(List<string> siteList, int minutesForCutOff)
        {
            Data.Subscriptions subscriptions = new Data.Subscriptions();
            return subscriptions.GetUnVerifiedSubscriptions(siteList, minutesForCutOff);

        }

        public List<SubscriptionDetailsResult> GetUnVerifiedSubscriptionsSalesInvoices(List<string> siteList, int minutesForCutOff)
        {
            Data.Subscriptions subscriptions = new Data.Subscriptions();
            return subscriptions.GetUnVerifiedSubscriptionsSalesInvoices(siteList, minutesForCutOff);

        }
        public SubscriptionDetails GetActivityUsedSubscription(int memberId, string activityId, DateTime bookingDateTime)
        {
            Data.Subscriptions subscriptions = new Data.Subscriptions();
            return subscriptions.GetActivityUsedSubscription(memberId, activityId, bookingDateTime);
        }



        public bool UpdateSubscriptionsUsageRemaining(string subTypeId, int subscriptionRef,
                                                                  int memberId, int? usageRemaining)
        {
            // Uses the SubscriptionData instance when one is set and falls back to a new data
            // object otherwise.
            ISubscriptionData data = SubscriptionData ?? new Data.Subscriptions();
            return data.UpdateSubscriptionsUsageRemaining(subTypeId, subscriptionRef, memberId, usageRemaining);
        }
        public bool AddFixedPriceSubscriptionProducts(decimal fixPrice, string productId, int subscriptionReference)
        {
            Data.Subscriptions subscriptions = new Data.Subscriptions();
            return subscriptions.AddFixedPriceSubscriptionProducts(fixPrice, productId, subscriptionReference);
        }

        /// <summary>
        /// Returns at most one discount, or null when nothing is found or nothing matches.
        /// </summary>
        public Transport.SubscriptionTypesDiscount FetchDiscounts(string subId, string appId, string siteid,
            DateTime? startDate = default(DateTime?), string promoCode = "")
        {
            Transport.SubscriptionTypesDiscount search = new Transport.SubscriptionTypesDiscount()
            {
                SubTypeID = subId,
                AppID = appId,
                SiteID = siteid,
                IsActive = true
            };
            List<Transport.SubscriptionTypesDiscount> result;

            Data.Promotions promotions = new Data.Promotions();
            Promotion promotion = null;
            // A promotion is looked up only when a promo code is given.
            if (!string.IsNullOrEmpty(promoCode))
            {
                promotion = promotions.GetPromotionBySubtypeIdWithDiscounts(subId, promoCode, true, appId,
                    startDate);
            }


            // Promotion discounts replace the configured ones only when the promotion is active
            // and has at least one discount. Otherwise the configured discounts matching the sub
            // type, app, site and active flag are used.
            if (promotion != null && promotion.DiscountsAssigned.Count > 0 && promotion.Active)
            {
                result = promotion.DiscountsAssigned;
                foreach (var subtypeDiscount in result)
                {
                    // Each promotion discount is tagged with the promotion's ID and the code,
                    // which PopulateSubDicounts later echoes back.
                    subtypeDiscount.PromotionId = promotion.ID;
                    subtypeDiscount.PromotionCodeApplied = promoCode;
                }
            }
            else
            {
                result = this.SubscriptionTypesDiscount.GetSubscriptionTypesDiscounts(search);
            }


            // Candidates must match the site or have no site. The first tier holds discounts whose
            // start and end dates cover startDate, where a null bound is open, or every site match
            // when startDate is null. The best one is ordered by SiteID descending, which puts
            // site-specific entries ahead of blank ones, then by lowest Id. If the first tier is
            // empty, the method falls back to discounts starting after startDate that have a
            // SubStartDate, choosing the earliest SubStartDate. For example, with startDate on the
            // 10th, a site discount running from the 1st to the 31st beats a blank-site open-ended
            // one.
            Transport.SubscriptionTypesDiscount lSubscriptionTypesDiscount = result == null ? null :
                 result.Count(p => (p.SiteID == siteid || string.IsNullOrEmpty(p.SiteID)) &&
                          (((p.StartDate <= startDate || p.StartDate ==
                          null)//Give precedence to start dates previous or current to subscription start.
                          && ((p.EndDate >= startDate) || p.EndDate == null)) //Give precedence to discount end dates current to subscription start.
                          || !startDate.HasValue)) > 0 ?//Give precedence to no discount dates and discounts that end on same day of subscription start.
                 result.Where(p => (p.SiteID == siteid || string.IsNullOrEmpty(p.SiteID)) &&
                (((p.StartDate <= startDate || p.StartDate ==
                               null)//Give precedence to start dates previous or current to subscription start.
                               && ((p.EndDate >= startDate) || p.EndDate == null)) //Give precedence to discount end dates current to subscription start.
                               || !startDate.HasValue)).//Give precedence to no discount dates and discounts that end on same day of subscription start.
                OrderByDescending(r => r.SiteID).ThenBy(d => d.Id).
                FirstOrDefault() :
                result.Where(p => (p.SiteID == siteid || string.IsNullOrEmpty(p.SiteID)) &&
                     (p.StartDate > startDate || !startDate.HasValue) && p.SubStartDate != null).//Give precedence to discounts that start after subscription start or no discount dates.
                OrderByDescending(c => c.SiteID).ThenBy(p => p.SubStartDate).ThenBy(d => d.Id).//Give precedence to discount entries with a start date.
                FirstOrDefault();
            return lSubscriptionTypesDiscount;
        }

        /// <summary>
        /// Passes the site, member, group, price level and gender filters straight to the data
        /// layer.
        /// </summary>
        public List<SubscriptionDetailsResult> GetSubScriptionTypeDetails(string siteID, int memberId, string subTypeGroupId, string priceLevelId, int genderId)
        {
            Data.Subscriptions subscriptions = new Data.Subscriptions();
            return subscriptions.GetSubScriptionTypeDetails(siteID, memberId, subTypeGroupId, priceLevelId, genderId);
        }

        public List<SubscriptionOneOffProducts> GetSubscriptionOneOffProducts(string subTypeId)
        {
            return this.SubscriptionTypesDiscount.GetSubscriptionOneOffProducts(subTypeId);
        }

        public List<ProductSubscriptionTypesDiscount> GetProductSubscriptionTypesDiscounts(int subTypeDiscountId)
        {
            return this.SubscriptionTypesDiscount.GetProductSubscriptionTypesDiscounts(subTypeDiscountId);
        }
    }
}
