/*
 * Builds subscription details for pricing and sign-up, and hands add, roll and end-date requests
 * to a new Data.Subscriptions instance created in each call. GetDiscountedSubDetails is the main
 * path. It loads the subscription and its products with per-product override prices through one of
 * the two "WithoutPrice" loaders, then picks a discount (supplied, corporate or fetched
 * promotion). It then recomputes the end and next debit dates, may snap them to configured EFT
 * dates, and prices the products through GetDiscountedPrice. GetSubScriptionTypeDetails lists
 * subscription types with any matching active type discount applied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MeldaRen.Core.Utilities;

using BaseObjects = MeldaRen.Core.Buisness.BaseObjects;
using Constants = MeldaRen.Core.Constants;
using Data = MeldaRen.Core.Data;
using Helpers = MeldaRen.Core.HelperClasses;
using Interfaces = MeldaRen.Core.Interfaces;
using Transport = MeldaRen.Core.Transport;
using Utils = MeldaRen.Core.Utilities;

namespace MeldaRen.Core.Buisness
{
	public partial class Subscription : BaseObjects.BaseBusinessObject, ISubscriptions
	{
		#region Subscription Types Discount

		/// <summary>
		/// The three product-level discount methods in this region add no logic and return whatever
		/// SubscriptionTypesDiscount returns.
		/// </summary>
		public Transport.ProductSubscriptionTypesDiscount GetSubscriptionTypesDiscountsForProduct(int subTypeDiscountId, string productId)
		{
			return SubscriptionTypesDiscount.GetSubscriptionTypesDiscountsForProduct(subTypeDiscountId, productId);
		}

		public bool SaveProductSubscriptionTypeDiscount(Transport.ProductSubscriptionTypesDiscount productDiscount)
		{
			return SubscriptionTypesDiscount.SaveProductSubscriptionTypeDiscount(productDiscount);
		}

		public bool DeleteAllProductSubscriptionTypeDiscounts(int subTypeDiscountId)
		{
			return SubscriptionTypesDiscount.DeleteAllProductSubscriptionTypeDiscounts(subTypeDiscountId);
		}

		#endregion

		/// <summary>
		/// The data layer receives a literal 0 just before siteid; the id it returns is handed back
		/// unchanged.
		/// </summary>
		public int AddSubscirption(Transport.ResultObjects.SubscriptionDetailsResult subDetails, string siteid, int memberId, string priceLevelId, string userid, DateTime earliestEndDate, int? pcId, string originalPriceLevelId, string originalStatusId)
		{
			Data.Subscriptions subData = new Data.Subscriptions();
			int subId = 0;
			subId = subData.AddSubscirption(subDetails, 0, siteid, memberId, priceLevelId, userid, earliestEndDate, pcId, originalPriceLevelId, originalStatusId);
			return subId;
		}

		/// <summary>
		/// Shortest overload: forwards with AdjustStartAndDebitDate set to false and no one-off
		/// price overrides.
		/// </summary>
		public Transport.ResultObjects.SubscriptionDetailsResult GetSubDetailsWithoutPrice(string subID, ref DateTime startDate, string priceLevelID, int memberID, bool useCache, ref Guid uniqueID, bool renewRequested, string siteID, bool showSites, bool useMemberPriceLevel, bool checkWebPurchaseIndicator, bool useRealCutOff = false)
		{
			return GetSubDetailsWithoutPrice(subID, ref startDate, priceLevelID, memberID, useCache, ref uniqueID, renewRequested, siteID, showSites, useMemberPriceLevel, checkWebPurchaseIndicator, false, useRealCutOff);
		}

		/// <summary>
		/// Forwards with a null one-off list, so no product price is overridden.
		/// </summary>
		public Transport.ResultObjects.SubscriptionDetailsResult GetSubDetailsWithoutPrice(string subID, ref DateTime startDate, string priceLevelID, int memberID, bool useCache, ref Guid uniqueID, bool renewRequested, string siteID, bool showSites, bool useMemberPriceLevel, bool checkWebPurchaseIndicator, bool AdjustStartAndDebitDate, bool useRealCutOff = false)
		{
			return GetSubDetailsWithoutPrice(subID, ref startDate, priceLevelID, memberID, useCache, ref uniqueID, renewRequested, siteID, showSites, useMemberPriceLevel, checkWebPurchaseIndicator, AdjustStartAndDebitDate, null, useRealCutOff);
		}

		/// <summary>
		/// Loads the subscription with price level and status, fixes the working price level,
		/// computes SelectedEndDate and NextDebitDate from startDate, then fetches each product's
		/// override details at that price level and date. Although startDate and uniqueID are ref
		/// parameters, this method only reads them.
		/// </summary>
		public Transport.ResultObjects.SubscriptionDetailsResult GetSubDetailsWithoutPrice(string subID, ref DateTime startDate, string priceLevelID, int memberID, bool useCache, ref Guid uniqueID, bool renewRequested, string siteID, bool showSites, bool useMemberPriceLevel, bool checkWebPurchaseIndicator, bool AdjustStartAndDebitDate, List<Transport.ResultObjects.VariablePricedOneOffs> oneOffs, bool useRealCutOff = false)
		{
			Data.Subscriptions subData = new Data.Subscriptions();
			Transport.ResultObjects.SubscriptionDetailsResult subDetails = subData.GetSubScriptionDetailsWithPLandStatus(subID, showSites, checkWebPurchaseIndicator);

			string currentPriceLevelId = string.Empty;
			// With useMemberPriceLevel false, the subscription's own price level wins and
			// priceLevelID is only a fallback. For example, if the subscription has level "B" and
			// the caller passes "A", "B" is used. With the flag true, the caller's level is always
			// used.
			if (!useMemberPriceLevel)
			{
				currentPriceLevelId = string.IsNullOrEmpty(subDetails.SubscriptionPriceLevel) ? priceLevelID : subDetails.SubscriptionPriceLevel;
			}
			else
			{
				currentPriceLevelId = priceLevelID;
			}

			if (renewRequested)
			{
				// On renewal, products flagged OneOffPaymentInd == 1 are removed before the
				// pricing loop, so they get no price details and are not returned.
				subDetails.lstMrmSubProducts.RemoveAll(p => p.OneOffPaymentInd == 1);
			}

			subDetails.SelectedDate = startDate;
			// The end date comes from the duration, duration type, start day/month and cut-off
			// day/month, counted from the start date just stored in SelectedDate.
			subDetails.SelectedEndDate = this.getEndDate(subDetails.duration, (Constants.Subscriptions.DurationType)subDetails.durationType, subDetails.subStartDay, subDetails.cutOffDay, subDetails.SelectedDate, subDetails.SubStartMonth, subDetails.CutOffMonth, useRealCutOff); //calculate end date		

			bool hasNextDebitDateBeenAdjusted = false;
			// The adjusted flag filled by GetNextDebitDate is not read again in this method.
			subDetails.NextDebitDate = GetNextDebitDate(AdjustStartAndDebitDate, subDetails.SelectedEndDate, ref hasNextDebitDateBeenAdjusted, subDetails); //get the next debit date for the sub based on the end date.

			//Loop through products in subscription and add product price details
			for (int i = 0; i < subDetails.lstMrmSubProducts.Count; i++)
			{
				// The element is read into a local, passed by ref and stored back at the same
				// index. This keeps any object that SetSubscriptionProductDetailsOnOverride
				// assigns to prod in the list.
				Transport.ResultObjects.SubscriptionProductResult prod = subDetails.lstMrmSubProducts[i];

				Product productOverrideDetails = null;
				// A new Product is created for each product to run the override lookup for that
				// ProductID at quantity 1.
				Product productData = new Product();
				// run GetProductDetails stored proc
				productOverrideDetails = productData.GetProductDetailsOnOverride(prod.ProductID, 1, currentPriceLevelId, startDate, memberID, false, useCache, uniqueID, siteID);
				// Only the first one-off entry whose ProductId matches is used; later duplicates
				// are ignored. An override sets Price from that entry, clears PriceChangeDate and
				// marks the product PriceOverridden before the validity check below.
				if (oneOffs != null)
				{
					if (oneOffs.Where(a => a.ProductId == productOverrideDetails.ProductID).Count() > 0)
					{
						productOverrideDetails.Price = (double)oneOffs.Where(a => a.ProductId == productOverrideDetails.ProductID).Select(a => a.Price).First();
						productOverrideDetails.PriceChangeDate = null;
						prod.PriceOverridden = true;
					}
				}
				// product has to be within product validity range
				SetSubscriptionProductDetailsOnOverride(ref prod, productOverrideDetails, startDate);
				subDetails.lstMrmSubProducts[i] = prod;
			}
			return subDetails;
		}

		/// <summary>
		/// Same flow as the main GetSubDetailsWithoutPrice, with inputs taken from the request
		/// object. The one difference is how the end date is calculated for non-downgrades.
		/// </summary>
		public Transport.ResultObjects.SubscriptionDetailsResult GetChangeMembershipSubDetailsWithoutPrice(Transport.QueryObjects.ChangeMembershipSubDetailsRequest request,
			                                                                                                    ref DateTime startDate,                                                                                                 
																																																																					            ref Guid uniqueID)
		{
			Data.Subscriptions subData = new Data.Subscriptions();
			Transport.ResultObjects.SubscriptionDetailsResult subDetails = subData.GetSubScriptionDetailsWithPLandStatus(request.SubId, request.ShowSites, request.CheckWebPurchaseIndicator);

			string currentPriceLevelId = string.Empty;
			// Same price-level rule as the main loader, with the branches written the other way
			// round: the member flag selects the request's level; otherwise the subscription's own
			// level is preferred.
			if (request.UseMemberPriceLevel)
			{
				currentPriceLevelId = request.PriceLevelId;
			}
			else
			{
				currentPriceLevelId = string.IsNullOrEmpty(subDetails.SubscriptionPriceLevel) ? request.PriceLevelId : subDetails.SubscriptionPriceLevel;
			}

			if (request.RenewRequested)
			{
				subDetails.lstMrmSubProducts.RemoveAll(p => p.OneOffPaymentInd == 1);
			}

			subDetails.SelectedDate = startDate;
			// A downgrade keeps the subscription's cut-off day and cut-off month in the end-date
			// calculation; any other membership change passes 0 for both, so no cut-off is
			// applied.
			if (request.IsDowngrade)
			  subDetails.SelectedEndDate = this.getEndDate(subDetails.duration, (Constants.Subscriptions.DurationType)subDetails.durationType, subDetails.subStartDay, subDetails.cutOffDay, subDetails.SelectedDate, subDetails.SubStartMonth, subDetails.CutOffMonth, request.UseRealCutOff); //calculate end date		
      else
			  subDetails.SelectedEndDate = this.getEndDate(subDetails.duration, (Constants.Subscriptions.DurationType)subDetails.durationType, subDetails.subStartDay, 0, subDetails.SelectedDate, subDetails.SubStartMonth, 0, request.UseRealCutOff); //calculate end date		

			bool hasNextDebitDateBeenAdjusted = false;
			// The next debit date is derived from whichever end date the branch above produced.
			subDetails.NextDebitDate = GetNextDebitDate(request.AdjustStartAndDebitDate, subDetails.SelectedEndDate, ref hasNextDebitDateBeenAdjusted, subDetails); //get the next debit date for the sub based on the end date.

			//Loop through products in subscription and add product price details
			for (int i = 0; i < subDetails.lstMrmSubProducts.Count; i++)
			{
				// Written back at the same index after the by-ref call below, as in the main
				// loader.
				Transport.ResultObjects.SubscriptionProductResult prod = subDetails.lstMrmSubProducts[i];

				Product productOverrideDetails = null;
				Product productData = new Product();
				// run GetProductDetails stored proc
				productOverrideDetails = productData.GetProductDetailsOnOverride(prod.ProductID, 1, currentPriceLevelId, startDate, request.MemberId, false, request.UseCache, uniqueID, request.SiteId);
				// First matching one-off override wins, clearing PriceChangeDate and flagging
				// PriceOverridden.
				if (request.OneOffs != null)
				{
					if (request.OneOffs.Where(a => a.ProductId == productOverrideDetails.ProductID).Count() > 0)
					{
						productOverrideDetails.Price = (double)request.OneOffs.Where(a => a.ProductId == productOverrideDetails.ProductID).Select(a => a.Price).First();
						productOverrideDetails.PriceChangeDate = null;
						prod.PriceOverridden = true;
					}
				}
				// product has to be within product validity range
				SetSubscriptionProductDetailsOnOverride(ref prod, productOverrideDetails, startDate);
				subDetails.lstMrmSubProducts[i] = prod;
			}
			return subDetails;
		}

		/// <summary>
		/// Bitwise flag test: true only when every bit in statusToCheck is set in Status. If Status
		/// holds A|B, checking A gives true and checking A|C gives false. Checking a zero value
		/// always gives true.
		/// </summary>
		public bool HasStatus(Constants.SubscriptionStatus statusToCheck)
		{
			return (this.Status & statusToCheck) == statusToCheck;
		}

		/// <summary>
		/// Forwards with no override payment method.
		/// </summary>
		public Transport.ResultObjects.AddedSubsInvoiceDetail AddSubscription(Transport.SubscriptionParameters subscriptionParameters, DateTime? earliestEndDate, DateTime? renewalStopDate, bool? primaryPays)
		{
			return AddSubscription(subscriptionParameters, earliestEndDate, renewalStopDate, primaryPays, null);
		}

		public Transport.ResultObjects.AddedSubsInvoiceDetail AddSubscription(Transport.SubscriptionParameters subscriptionParameters, DateTime? earliestEndDate, DateTime? renewalStopDate, bool? primaryPays, string overridePaymentMethod)
		{
			Data.Subscriptions subData = new Data.Subscriptions();
			// All arguments are packed into one AddSubscriptionParameters object for the data
			// layer.
			return subData.AddSubscription(new Transport.AddSubscriptionParameters(subscriptionParameters, earliestEndDate, renewalStopDate, primaryPays, overridePaymentMethod));
		}

		/// <summary>
		/// Fixed-price variant: the perpetual flag, fixed-until date and reason go to the data
		/// layer unchanged alongside the normal add arguments.
		/// </summary>
		public Transport.ResultObjects.AddedSubsInvoiceDetail AddSubscriptionWithFixedPrice(Transport.SubscriptionParameters subscriptionParameters, DateTime? earliestEndDate, DateTime? renewalStopDate,
			                                                                                  bool? primaryPays, bool fixIsPerpetual, DateTime? fixedPriceUntil, string reason, string overridePaymentMethod)
		{
			Data.Subscriptions subData = new Data.Subscriptions();
			return subData.AddSubscriptionWithFixPrice(subscriptionParameters, earliestEndDate, renewalStopDate, primaryPays, fixIsPerpetual, fixedPriceUntil, reason, overridePaymentMethod);
		}

		/// <summary>
		/// Nullable endDate and autoRenewInd are passed through as given; the data layer's
		/// success/failure message is returned directly.
		/// </summary>
		public Transport.SuccessFailureWithMessage SetSubscriptionEndDate(int subscriptionRef, int memberId, DateTime? endDate, bool? autoRenewInd)
		{
			var subData = new Data.Subscriptions();
			return subData.SetSubscriptionEndDate(subscriptionRef, memberId, endDate, autoRenewInd);
		}

		/// <summary>
		/// The data layer fills subscriptionReference through the out parameter; pcId defaults to
		/// 11000 and payingMemberId to null when omitted.
		/// </summary>
		public int AddSubscription(Transport.SubscriptionParameters subscriptionParameters, out int subscriptionReference, int? payingMemberId = null, int pcId = 11000)
		{
			Data.Subscriptions subData = new Data.Subscriptions();
			int subId = 0;
			subId = subData.AddSubscription(subscriptionParameters, out subscriptionReference, payingMemberId, pcId);
			return subId;
		}

		public int AddSubscription(Transport.SubscriptionParameters subscriptionParameters)
		{
			int ignored;
			// The reference produced by the fuller overload is discarded, and the default
			// payingMemberId and pcId apply.
			return AddSubscription(subscriptionParameters, out ignored);
		}

		public int RollSubscription(Transport.SubscriptionParameters subscriptionParameters)
		{
			Data.Subscriptions subData = new Data.Subscriptions();

			// Previous start and end dates take precedence when present; otherwise the dates
			// selected on the subscription details are used for the roll.
			DateTime startDate = subscriptionParameters.PreviousStartDate.HasValue ? subscriptionParameters.PreviousStartDate.Value : subscriptionParameters.SubscriptionDetails.SelectedDate;
			DateTime endDate = subscriptionParameters.PreviousEndDate.HasValue ? subscriptionParameters.PreviousEndDate.Value : subscriptionParameters.SubscriptionDetails.SelectedEndDate;

			// The roll is always requested with UsageRenewSetting.Roll, a literal 0, the flag true
			// and the full parameter object.
			var subId = subData.RollSubscription(subscriptionParameters.SubscriptionDetails, subscriptionParameters.SubscriptionRef, 0, subscriptionParameters.SiteId, subscriptionParameters.MemberId,
																																							 subscriptionParameters.PriceLevelId, startDate, endDate, subscriptionParameters.UserId,
																																							 Constants.Subscriptions.UsageRenewSetting.Roll, subscriptionParameters.OriginalPriceLevelId, subscriptionParameters.OriginalStatusId, true,
																																							 subscriptionParameters.PayingMemberId, subscriptionParameters);
			return subId;
		}

		/// <summary>
		/// Lists subscription types for a site, member, group, price level and gender, and attaches
		/// at most one active type discount to each. A null or empty result returns an empty list
		/// without loading discounts.
		/// </summary>
		public List<Transport.ResultObjects.SubscriptionDetailsResult> GetSubScriptionTypeDetails(Transport.SubscriptionTypeParams subscriptionTypeParams)
		{
			List<Transport.ResultObjects.SubscriptionDetailsResult> lstSubDetails = new List<Transport.ResultObjects.SubscriptionDetailsResult>();
			List<Transport.SubscriptionTypesDiscount> subTypesDiscounts = null;
			List<Transport.ResultObjects.SubscriptionDetailsResult> subscriptionsList = null;
			Data.Subscriptions subData = new Data.Subscriptions();
			subscriptionsList = subData.GetSubScriptionTypeDetails(subscriptionTypeParams.SiteId, subscriptionTypeParams.MemberId, subscriptionTypeParams.SubTypeGroupId, subscriptionTypeParams.PriceLevelId, subscriptionTypeParams.GenderId, subscriptionTypeParams.UseSubTypePriceLevel);

			if (subscriptionsList == null || subscriptionsList.Count == 0)
			{
				return lstSubDetails;
			}

			subTypesDiscounts = SubscriptionTypesDiscount.GetSubscriptionTypesDiscounts(new Transport.SubscriptionTypesDiscount { AppID = subscriptionTypeParams.AppId });

			foreach (var sub in subscriptionsList)
			{
				// The returned FinalPrice includes the one-off fee, so the fee is subtracted here.
				// After this, FinalPrice holds the recurring price only.
				Transport.ResultObjects.SubscriptionDetailsResult copyOfSub = sub;
				//subScription oneo-off fee should be out of the box, final price always returned with one-off. So minus it
				copyOfSub.FinalPrice -= copyOfSub.OneOffFee;

				// A site-specific discount is tried first. Date bounds are inclusive and a missing
				// bound is open: a discount whose EndDate equals the requested StartDate still
				// matches.
				Transport.SubscriptionTypesDiscount subTypeDiscount = subTypesDiscounts.FirstOrDefault(w => w.IsActive == true &&
																																								w.SiteID == subscriptionTypeParams.SiteId &&
																																								w.SubTypeID == copyOfSub.SubId &&
																																								(!w.StartDate.HasValue || w.StartDate <= subscriptionTypeParams.StartDate) &&
																																								(!w.EndDate.HasValue || w.EndDate >= subscriptionTypeParams.StartDate));

				// find generic promo for this membership at this club if none with a specific date found
				if (subTypeDiscount == null)
					subTypeDiscount = subTypesDiscounts.FirstOrDefault(w => w.IsActive == true &&
																																  w.SubTypeID == copyOfSub.SubId &&
																																	string.IsNullOrEmpty(w.SiteID) &&
																																  (!w.StartDate.HasValue || w.StartDate <= subscriptionTypeParams.StartDate) &&
																																  (!w.EndDate.HasValue || w.EndDate >= subscriptionTypeParams.StartDate));



				// With neither a site-specific nor a generic (empty SiteID) discount, the type is
				// returned with HasPromotion false and its prices untouched apart from the one-off
				// subtraction.
				if (subTypeDiscount == null)
				{
					copyOfSub.HasPromotion = false;
					lstSubDetails.Add(copyOfSub);
					continue;
				}

				copyOfSub.Discount = subTypeDiscount;
				// Both lookups require IsActive == true, so at this point HasPromotion is true and
				// IsPerpetual copies the discount's own value.
				copyOfSub.HasPromotion = subTypeDiscount.IsActive.HasValue && subTypeDiscount.IsActive.Value;
				copyOfSub.IsPerpetual = subTypeDiscount.IsActive.HasValue && subTypeDiscount.IsActive.Value ? subTypeDiscount.IsPerpetual : false;

				var discountCalc = new DiscountCalculator(subTypeDiscount);

				// If the calculator has no DiscountsInfo, Discount and HasPromotion stay set but
				// no fee is changed. Otherwise the startup fee and the one-off fee (via
				// CalculateDiscountedOneOffs) are discounted first.
				if (discountCalc.DiscountsInfo != null)
				{
					//----Adjust startup fee with POS discount
					copyOfSub.startupFee = discountCalc.GetDiscountedPrice(copyOfSub.startupFee);

					//----Adjust one-off fee with POS discount	
					copyOfSub.OneOffFee = CalculateDiscountedOneOffs(subTypeDiscount, copyOfSub, subscriptionTypeParams.MemberId, subscriptionTypeParams.PriceLevelId);

					//----Adjust recurring fee (subscription price) with POS discount	
					if (discountCalc.DiscountsInfo.IsRegularDiscountApplied(sub.autoRenew))
					{
						// The calculator is switched to the Regular category before pricing the
						// recurring fee. DiscountedFinalPrice is set only when a regular discount
						// applies for this autoRenew value. IsRegularDiscountApplied below also
						// needs autoRenew == 1 and a regular type other than "none".
						discountCalc.SetCorrectDiscountByCategory(DiscountCategory.Regular);
						copyOfSub.DiscountedFinalPrice = discountCalc.GetDiscountedPrice(copyOfSub.FinalPrice);
					}

					//---Index to check if Discount was applied when remembership is auto and if Discount is not None
					copyOfSub.IsRegularDiscountApplied = sub.autoRenew == 1 && discountCalc.DiscountsInfo.IsRegularDiscountApplied(sub.autoRenew) &&
																							 discountCalc.DiscountsInfo.DiscountTypeRegular != null && discountCalc.DiscountsInfo.DiscountTypeRegular.ToLower() != "none";
				}

				lstSubDetails.Add(copyOfSub);
			}
			return lstSubDetails;
		}

		/// <summary>
		/// Main pricing entry point. It loads details (change-of-membership or normal), chooses a
		/// discount, settles the start, end and next debit dates, applies EFT date settings, then
		/// prices all products. req.AdjustStartAndDebitDate may be set to true on the caller's
		/// object.
		/// </summary>
		public Transport.ResultObjects.SubscriptionDetailsResult GetDiscountedSubDetails(Transport.ResultObjects.SubscriptionDetailsParameters req, string promoCode = "", int decimalPlaces = 2, int corporateContactId = 0, bool finiteCorporateDiscount = false, bool useRealCutOff = false)
		{
		  Guid uniqueId = new Guid();
		  DateTime selectedDate = req.StartDate;
		  Transport.ResultObjects.SubscriptionDetailsResult subDetails;

		  // set the subscription details
		  if (req.IsChangeOfMembership)
		  {
		    // The web-purchase indicator check is always off here, as it is in the normal branch
		    // below.
		    var changeMembershipRequest = new Transport.QueryObjects.ChangeMembershipSubDetailsRequest { SubId = req.SubId, PriceLevelId = req.PriceLevelId,
		      MemberId = req.MemberId, UseCache = req.UseCache, RenewRequested = req.RenewRequested, SiteId = req.SiteId, ShowSites = req.ShowSites,
		      UseMemberPriceLevel = req.UseMemberPriceLevel, CheckWebPurchaseIndicator = false, AdjustStartAndDebitDate = req.AdjustStartAndDebitDate,
		      OneOffs = req.OneOffOverrides, UseRealCutOff = useRealCutOff, IsDowngrade = req.IsDowngrade };
		    subDetails = GetChangeMembershipSubDetailsWithoutPrice(changeMembershipRequest, ref selectedDate, ref uniqueId);
		  }
		  else
		  {
		    subDetails = This.GetSubDetailsWithoutPrice(req.SubId, ref selectedDate, req.PriceLevelId, req.MemberId, req.UseCache, ref uniqueId, req.RenewRequested, req.SiteId, req.ShowSites, req.UseMemberPriceLevel, false, req.AdjustStartAndDebitDate, req.OneOffOverrides, useRealCutOff);
		  }
      // get discounts
		  Transport.SubscriptionTypesDiscount discount = null;
		  IEnumerable<Transport.ProductSubscriptionTypesDiscount> oneOffDiscounts = null;
		  
		  // Discount precedence: an explicit AdditionalDiscount first, then a corporate discount
		  // when corporateContactId > 0. Only the corporate path also supplies per-product one-off
		  // discounts.
		  if (req.AdditionalDiscount != null)
      {
		    discount = req.AdditionalDiscount;
		  }
		  else
		  {
		    if (corporateContactId > 0)
		    {
		      CorporateDiscounts corporateDiscounts = new CorporateDiscounts();
		      CorporateDiscounts.DiscountLength discountLength = CorporateDiscounts.DiscountLength.Perpetual;
		      // when the membership start date is before the renewal date
          // the 12 month discount is calculated off the renewal date
		      if (finiteCorporateDiscount)
		      {
		        // selectedDate is still the requested start date here, because neither loader
		        // reassigns it. With cutOffDay 20, a start on the 25th gives TwelveMonth and a
		        // start on the 10th gives Yearly.
		        discountLength = (selectedDate.Day >= subDetails.cutOffDay)
		          ? CorporateDiscounts.DiscountLength.TwelveMonth
		          : CorporateDiscounts.DiscountLength.Yearly;
		      }

		      CorporateDiscount corporateDiscount = corporateDiscounts.GetCorporateDiscount(corporateContactId, req.SubId, subDetails.lstMrmSubProducts, discountLength);
		      if (corporateDiscount != null)
		      {
		        discount = corporateDiscount.RegularDiscount;
		        oneOffDiscounts = corporateDiscount.OneOffDiscounts;
		      }
		    }
		  }

		  // Promotion lookup by code happens only when no discount was chosen above and this is
		  // not a change of membership. It uses the original requested start date.
		  if (discount == null && !req.IsChangeOfMembership)
		  {
		    discount = This.FetchDiscounts(req.SubId, req.AppId, req.SiteId, req.StartDate, promoCode);
		  }

      // adjust the sub dates if the promotion specified a subscription start date after the existing start date
		  if (discount != null && discount.SubStartDate.HasValue && discount.SubStartDate.Value > selectedDate)
		  {
		    // A promotion with a later subscription start moves the start forward and forces date
		    // adjustment, which GetNextDebitDate below then receives.
		    req.AdjustStartAndDebitDate = true;
		    selectedDate = discount.SubStartDate.Value;
		  }

      // set further parameters
		  if (subDetails.collectionInterface == (int)Constants.Collections.CollectionInterfaces.CollectionDCC)
		  {
		    // The pro-rata charge point is copied only for the DCC collection interface; the
		    // one-off charge point is always copied.
		    subDetails.ChargeProRataOn = req.ChargeProRataOn;
		  }

		  subDetails.ChargeOneOffFeeOn = req.ChargeOneOffFeeOn;

		  // adjust the end date if needed
		  AdjustEndDate(req, selectedDate, ref subDetails);

      // In case of change of membership if user has selected end date manually
		  if (req.EndDate.HasValue)
		  {
		    // A manually chosen end date replaces whatever AdjustEndDate produced. It is set
		    // before the next debit date is recomputed, so the debit date follows it.
		    subDetails.SelectedEndDate = req.EndDate.Value;
		  }

		  bool hasNextDebitDateBeenAdjusted = false;
		  subDetails.NextDebitDate = GetNextDebitDate(req.AdjustStartAndDebitDate, subDetails.SelectedEndDate,
		    ref hasNextDebitDateBeenAdjusted, subDetails); //get the next debit date for the sub based on the end date.

		  // SelectedDate is updated only now, after the debit date. The EFT step below reads it as
		  // the start date.
		  subDetails.SelectedDate = selectedDate;
      UseEFTDateModuleSettingsIfAny(ref subDetails, req);

		  decimal proRataPrice = 0;
		  decimal startupFee = 0;
		  bool isPerpetual = false;
		  DateTime? discountUntilDate = null;
      // calculate any discount application end date.
		  if (discount != null)
		  {
	      // Only a non-perpetual discount gets an end date, calculated from the subscription's
	      // duration, start and cut-off settings. A perpetual one leaves discountUntilDate null.
	      isPerpetual = discount.IsPerpetual;
		    if (!discount.IsPerpetual)
		    {
		      var discountCalc = new DiscountCalculator(discount);
		      discountUntilDate = discountCalc.GetDiscountUntilDate(subDetails.SelectedDate, discount.DiscountUntilUnit,
		        subDetails.durationType, subDetails.duration, subDetails.subStartDay, subDetails.SubStartMonth, subDetails.cutOffDay, subDetails.CutOffMonth);
		    }
		  }

		  var hasUpfront = 0;
			List<Transport.ResultObjects.SubscriptionProductResult> upFrontProductList = null;
			List<Transport.ResultObjects.SubscriptionProductResult> chargeOnFirstDDProductList = null;

		  // calculate subscription products including the membership fee & tax on the subscription start/end dates
			// * end date is now inclusive
		  Transport.ResultObjects.SubscriptionProducts prods = GetDiscountedPrice(subDetails.lstMrmSubProducts,
		    subDetails.SelectedDate, subDetails.SelectedEndDate, subDetails.subStartDay,
		    subDetails.cutOffDay == 0 ? -1 : subDetails.cutOffDay,  subDetails.durationType, subDetails.duration, subDetails.proRata,
		    subDetails.SubStartMonth, discount, subDetails.autoRenew, out proRataPrice, out startupFee, discountUntilDate, out hasUpfront, ref upFrontProductList, ref chargeOnFirstDDProductList, subDetails.ChargeOneOffFeeOn, subDetails.ChargeProRataOn, 
		    (DateTime)subDetails.NextDebitDate, req.IsSubscriptionViewOrRenewSelected, req.AppId == "Meldaren360FrontOfHouse", decimalPlaces, oneOffDiscounts, useRealCutOff);
      // The GetDiscountedPrice call above receives cutOffDay as -1 when it is 0. It casts
      // NextDebitDate to DateTime, so that value must be set by now or the cast throws. It also
      // gets a flag that is true only for one specific AppId.
      prods.IsPerpetual = isPerpetual;
      prods.DiscountUntilDate = discountUntilDate;

		  // set output
		  subDetails.FinalPrice = prods.SubscriptionPrice;
		  // FinalPrice has just been replaced by the computed SubscriptionPrice. The pro-rata
		  // price and startup fee come from GetDiscountedPrice's out values.
		  subDetails.proRataPrice = proRataPrice;
		  subDetails.startupFee = startupFee;
		  subDetails.SubscriptionProducts = prods;
      subDetails.Discount = discount;
			subDetails.UpFrontStartupProduct = upFrontProductList;
			subDetails.ChargedOnFirstDDProduct = chargeOnFirstDDProductList;
			// Upfront charging is reported when GetDiscountedPrice counted at least one upfront
			// item.
			subDetails.IsUpfrontCharged = hasUpfront > 0;
		  return subDetails;
		}

		/// <summary>
		/// Acts only when UseEFTDateModule is true, the duration is monthly and collection is DCC.
		/// It throws if the run date is missing or MinValue, the module is not configured, the
		/// count setting is empty, or the run date is not among the retrieved dates after the
		/// start. If no EFT dates come back, the dates are left unchanged.
		/// </summary>
		private void UseEFTDateModuleSettingsIfAny(ref Transport.ResultObjects.SubscriptionDetailsResult subDetails, Transport.ResultObjects.SubscriptionDetailsParameters req)
		{
		  // Override Sub Dates calculated end date to fix upto next/earliest bank date defined in EFTDates AppSetting if DCC and Monthly.
		  var siteID = req.SiteId;
		  var useEFTDateModule = req.UseEFTDateModule;
		  var collectionRunDate = req.CollectionRunDate;
		  if (useEFTDateModule.HasValue && useEFTDateModule.Value && subDetails.durationType == (int)Constants.Subscriptions.DurationType.Month &&
					subDetails.collectionInterface == (int)Constants.Collections.CollectionInterfaces.CollectionDCC)
		  {
			  if (collectionRunDate.HasValue && collectionRunDate.Value > DateTime.MinValue)
			  {
				  var directDebitDateHelper = new Helpers.EFTDatesSettingsHelper(siteID);

				  if (directDebitDateHelper.IsDirectDebitDateModuleConfigured())
				  {
						#region Debit Bank Schedule
						var appConfigHelper = new Helpers.AppConfigHelper();
						// The setting is read under the lower-cased key for the calling AppId. A
						// non-numeric value makes Convert.ToInt32 throw.
						var noOfEFTDatestoRetrieveInMonths = appConfigHelper.GetWebConfigValue("NumberOfEFTDates".ToLower(),
							"MWSEFTDates",
							req.AppId);
						if (string.IsNullOrEmpty(noOfEFTDatestoRetrieveInMonths))
						  throw new Exception("Unable to read no of EFTDates configuration.");

						var eftdates = directDebitDateHelper.GetNextDirectDebitDates(Convert.ToInt32(noOfEFTDatestoRetrieveInMonths));
						if (eftdates.Count > 0)
						{
						  var startDate = subDetails.SelectedDate;
						  // The run date must be one of the retrieved EFT dates and fall strictly
						  // after the start date. With a start on the 3rd and a run date on the
						  // 15th, the end date becomes the 14th and the next debit date becomes
						  // the run date.
						  if (eftdates.ToList().Exists(a => a.Date > startDate.Date && a.Date == collectionRunDate.Value.Date))
						  {
						    subDetails.SelectedEndDate = eftdates
						      .OrderBy(a => a.Date)
						      .Where(a => a.Date > startDate.Date && a.Date == collectionRunDate.Value.Date)
						      .First()
						      .AddDays(-1);
						    subDetails.NextDebitDate = collectionRunDate;
						  }
						  else
						  {
							  throw new Exception("Invalid CollectionRunDate.");
						  }
						}
						#endregion
				  }
				  else
				  {
					  throw new Exception(String.Format("DirectDebitDateModule not Configured for site: '{0}'.", siteID));
					}
			  }
			  else
			  {
	        throw new Exception("Valid CollectionRunDate required.");
				}
		  }
		}

		/// <summary>
		/// A null parameter object returns an empty list. Otherwise subscriptions are loaded using
		/// the class's Now value with the grace and earliest-renewal periods, and each one is
		/// passed to SetRenewalSubscriptionDetails before return.
		/// </summary>
		public List<Transport.SubscriptionDetails> GetMemberSubscriptions(Transport.ResultObjects.SubscriptionDetailsParameters subDetailsParams)
		{
			List<Transport.SubscriptionDetails> memberSubList = new List<Transport.SubscriptionDetails>();
			if (subDetailsParams != null)
			{
				var subData = new Data.Subscriptions();
				memberSubList = subData.GetSubscriptions(subDetailsParams.MemberId, subDetailsParams.ShowExpiredSubscriptionPeriod, subDetailsParams.ShowPrioritySubscriptions, Now, subDetailsParams.GracePeriod, subDetailsParams.EarliestRenewalPeriod);

				foreach (var memberSubscription in memberSubList)
				{
					SetRenewalSubscriptionDetails(subDetailsParams, memberSubscription);
				}
			}
			return memberSubList;
		}
	}
}
