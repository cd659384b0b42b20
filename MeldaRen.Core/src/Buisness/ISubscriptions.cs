/*
 * Declares the subscription contract: reading types, groups and details, pricing and discounts,
 * adding, rolling and ending member subscriptions, clearing unverified ones and changing
 * membership. Many operations come as overload families in which each longer form adds trailing
 * options. For example, GetAvailableSubscriptions gains EFT date settings, included type ids, an
 * application id and a promo code. Several overloads pass a start date and a Guid by ref, so the
 * implementation may change them for the caller. The SubscriptionTypesDiscount, This and
 * AdhereToPlus2ProRataLogic properties are settable on an instance.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using MeldaRen.Core.Business;
using MeldaRen.Core.Constants.Subscriptions;
using MeldaRen.Core.Interfaces;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.QueryObjects;
using MeldaRen.Core.Transport.ResultObjects;

#endregion Using Public Namespaces

namespace MeldaRen.Core.Buisness
{
	

	public interface ISubscriptions
	{
		#region DataObject methods

		List<SubscriptionTypeGroup> GetAllSubscriptionTypeGroups();

		IEnumerable<string> GetAllSubTypeIds();

		/// <summary>
		/// Three-argument form; a later overload adds price level and gender, and another takes a
		/// SubscriptionTypeParams object instead.
		/// </summary>
		List<SubscriptionDetailsResult> GetSubScriptionTypeDetails(
			string siteId,
			int memberId,
			string subTypeGroupId);

		/// <summary>
		/// Full form of GetSubScriptionDetails; the two shorter overloads take only the sub id,
		/// with or without showSites.
		/// </summary>
		SubscriptionDetailsResult GetSubScriptionDetails(
			string subID,
			DateTime startDate,
			string priceLevelID,
			int memberID,
			string siteID,
			bool showSites);

		SubscriptionDetailsResult GetSubScriptionDetails(
			string subId,
			bool showSites);

		SubscriptionDetailsResult GetSubScriptionDetails(
			string subId);

		/// <summary>
		/// Returns a dictionary of subscription types and their descriptions
		/// filtered by both the application ID via the 
		/// SubscriptionTypeTypeTaskJoin and the site ids in the SiteIds string via the
		/// SubscriptionTypeSiteJoin.
		/// </summary>
		/// <param name="applicationId"></param>
		/// <param name="siteIds"></param>
		Dictionary<string, SubTypeGroupDescription> GetValidListOfSubTypeGroups(
			string applicationId,
			string siteIds);

		/// <summary>
		/// Separate from the AddSubscription overloads: it takes a prepared
		/// SubscriptionDetailsResult, an earliest end date, a nullable pc id and the original price
		/// level and status ids.
		/// </summary>
		int AddSubscirption(
			SubscriptionDetailsResult subDetails,
			string siteid,
			int memberId,
			string priceLevelId,
			string userid,
			DateTime earliestEndDate,
			int? pcId,
			string originalPriceLevelId,
			string originalStatusId);

		int AddSubscription(SubscriptionParameters subcription);

		/// <summary>
		/// Only overload with an out subscriptionReference; payingMemberId defaults to null and
		/// pcId to 11000 when omitted.
		/// </summary>
		int AddSubscription(SubscriptionParameters subcription, out int subscriptionReference, int? payingMemberId = null, int pcId = 11000);

		SubscriptionDetailsResult PopulateSubDetails(
			SubscriptionDetailsResult partiallyPopulatedDetails,
			string priceLevelID,
			int memberID,
			string siteID);

		List<SubscriptionDetailsResult> GetSubScriptionTypeDetails(
			string siteID,
			int memberId,
			string subTypeGroupId,
			string priceLevelId,
			int genderId);

		List<SubscriptionDetailsResult> GetSubScriptionTypeDetails(
			SubscriptionTypeParams subscriptionTypeParams);

		/// <summary>
		/// Returns a list of valid renewals and upgrades for the specified member in the links account
		/// </summary>
		/// <param name="memberId"> The member id</param>
		/// <returns>A list of <see cref="MemberSubscriptionTypeGroup"/></returns>
		List<MemberSubscriptionTypeGroup> GetValidSubscriptionTypesForLinksOnly(int memberId);

		/// <summary>
		/// Returns a list of valid renewals and upgrades for the specifed member and the members links account
		/// </summary>
		/// <param name="memberId">The member id</param>
		/// <returns>A list of <see cref="MemberSubscriptionTypeGroup"/></returns>
		List<MemberSubscriptionTypeGroup> GetValidSubscriptionTypesForMemberAndLinks(
			int memberId);

		/// <summary>
		/// Takes duration, unit, start-up type, fixed start day and month and cut-off day and month
		/// as separate values beside the selected date, and returns a single DateTime.
		/// </summary>
		DateTime getEarliestEndDate(
			int durationUnitType,
			int duarationSubType,
			SubUnitType unitType,
			SubStartupType startupType,
			DurationType durationType,
			int fixedSubStartDay,
			int cutOffDay,
			DateTime SelectedDate,
			int fixedSubStartMonth,
			int cutOffMonth);

        /// <summary>
        /// Same leading parameters as the six-argument GetSubScriptionDetails, plus
        /// useMemberPriceLevel.
        /// </summary>
        SubscriptionDetailsResult GetSubScriptionDetailsWithPLandStatus(
            string subID,
            DateTime startDate,
            string priceLevelID,
            int memberID,
            string siteID,
            bool showSites,
            bool useMemberPriceLevel);

		bool CanSubBePurchasedForPriceLevel(string subId, string priceLevelId);

		SubRestriction CheckSubscriptionValid(int genderId, string priceLevelId, string subId);

		/// <summary>
		/// siteList and minutesForCutOff match GetUnVerifiedSubscriptions below; the remaining
		/// arguments carry pc, user and logging settings, and an int comes back.
		/// </summary>
		int DeleteUnVerifiedSubscriptions(
				List<string> siteList,
				int minutesForCutOff,
				int pcId,
				string userId,
				int minutesForLogging,
				int eventIdForLogging);

		List<SubscriptionDetailsResult> GetUnVerifiedSubscriptions(
				List<string> siteList,
				int minutesForCutOff);

		List<Transport.ResultObjects.SubscriptionType> GetAvailableSubscriptions(
				int memberId,
				string siteId,
				bool webBookableOnly,
				DateTime startDateTime);

		List<Transport.ResultObjects.SubscriptionType> GetAvailableSubscriptions(
				int memberId,
				string siteId,
				bool webBookableOnly,
				DateTime startDateTime,
				bool? useEFTDateModule,
				DateTime? collectionRunDate,
				int noOfEFTDates);

		List<Transport.ResultObjects.SubscriptionType> GetAvailableSubscriptions(
				int memberId,
				string siteId,
				bool webBookableOnly,
				DateTime startDateTime,
				bool? useEFTDateModule,
				DateTime? collectionRunDate,
				int noOfEFTDates,
				IEnumerable<string> subTypeIdsToInclude);

		List<Transport.ResultObjects.SubscriptionType> GetAvailableSubscriptions(
				int memberId, 
				string siteId, 
				bool webBookableOnly,
				DateTime startDateTime, 
				bool? useEFTDateModule, 
				DateTime? collectionRunDate,
				int noOfEFTDates, 
				IEnumerable<string> subTypeIdsToInclude,
				string appId,
				string promoCode = "");

		/// <summary>
		/// Takes adhereToPlus2ProRataLogic per call, in addition to the AdhereToPlus2ProRataLogic
		/// property on the interface.
		/// </summary>
		List<Transport.ResultObjects.SubscriptionType> GetAvailableSubscriptions(
				int memberId,
				string siteId,
				bool webBookableOnly,
				DateTime startDateTime,
				bool? useEFTDateModule,
				DateTime? collectionRunDate,
				int noOfEFTDates,
				IEnumerable<string> subTypeIdsToInclude,
				string appId,
				bool adhereToPlus2ProRataLogic,
				string promocode = "");

		/// <summary>
		/// Only req is required; the rest default to an empty promo code, 2 decimal places,
		/// corporate contact 0 and both flags false.
		/// </summary>
		SubscriptionDetailsResult GetDiscountedSubDetails(
			SubscriptionDetailsParameters req,
			string promoCode = "",
			int decimalPlaces = 2,
			int corporateContactId = 0,
			bool finiteCorporateDiscount = false,
			bool useRealCutOff = false);

		ISubscriptionTypesDiscount SubscriptionTypesDiscount { get; set; }

		ISubscriptions This { get; set; }

		bool AdhereToPlus2ProRataLogic { get; set; }

		/// <summary>
		/// startDate and guid are passed by ref, so the implementation may overwrite both and the
		/// caller then sees the new values.
		/// </summary>
		SubscriptionDetailsResult GetSubDetailsWithoutPrice(
			string subId,
			ref DateTime startDate,
			string priceLevelId,
			int memberId,
			bool useCache,
			ref Guid guid,
			bool renewRequested,
			string siteId,
			bool showSites,
			bool useMemberPriceLevel,
			bool checkWebPurchaseInd,
			bool useRealCutOff = false);

		/// <summary>
		/// With twelve positional arguments C# binds the previous overload, reading the twelfth
		/// bool as useRealCutOff. To reach AdjustStartAndDebitDate, pass all thirteen arguments or
		/// name it.
		/// </summary>
		SubscriptionDetailsResult GetSubDetailsWithoutPrice(
			string subId,
			ref DateTime startDate,
			string priceLevelId,
			int memberId,
			bool useCache,
			ref Guid guid,
			bool renewRequested,
			string siteId,
			bool showSites,
			bool useMemberPriceLevel,
			bool checkWebPurchaseInd,
			bool AdjustStartAndDebitDate,
			bool useRealCutOff = false);

		SubscriptionDetailsResult GetSubDetailsWithoutPrice(
			string subId,
			ref DateTime startDate,
			string priceLevelId,
			int memberId,
			bool useCache,
			ref Guid guid,
			bool renewRequested,
			string siteId,
			bool showSites,
			bool useMemberPriceLevel,
			bool checkWebPurchaseInd,
			bool AdjustStartAndDebitDate,
			List<VariablePricedOneOffs> variableOneOffs,
			bool useRealCutOff = false);

		/// <summary>
		/// A request object replaces the long parameter list, but the start date and unique id
		/// still travel by ref.
		/// </summary>
		SubscriptionDetailsResult GetChangeMembershipSubDetailsWithoutPrice(
			ChangeMembershipSubDetailsRequest request,
			ref DateTime startDate,
			ref Guid uniqueID);

		/// <summary>
		/// Returns the Transport.SubscriptionTypesDiscount class, not the
		/// ISubscriptionTypesDiscount held in the property; start date and promo code are optional.
		/// </summary>
		Transport.SubscriptionTypesDiscount FetchDiscounts(
			string SubID,
			string appId,
			string siteid,
			DateTime? startDate = null,
			string promoCode = "");

		List<SubscriptionDetails> GetMemberSubscriptions(
			SubscriptionDetailsParameters subDetailsParams);

		SubscriptionDetailsResult GetRenewalSubscriptionDetails(
			SubscriptionDetailsParameters subDetailsParams);

		SubscriptionDetailsResult GetDiscountedRenewalSubscriptionDetails(
			SubscriptionDetailsParameters subDetailsParams);

		int RollSubscription(SubscriptionParameters subscriptionParameters);

		SuccessFailureWithMessage SetSubscriptionEndDate(
			int subscriptionRef,
			int memberId,
			DateTime? endDate,
			bool? autoRenewInd);

		Dictionary<string, List<FuturePriceChange>> GetFuturePriceChanges(
			string subId,
			string priceLevelId);

		List<string> GetGroupIds(string subTypeId);

		bool AddSubscriptionIsPermitted(
			SubscriptionParameters subscription,
			DateTime? earliestEndDate,
			DateTime? renewalStopDate,
			bool? primaryPays,
			out string errorMessage);

		/// <summary>
		/// Returns one decimal and hands back proRataPrice and startupFee through out parameters,
		/// from the product list, start and end dates, duration and proRata.
		/// </summary>
		decimal GetPrice(
			List<SubscriptionProductResult> lstMrmSubProducts,
			DateTime SelectedDate,
			DateTime SelectedEndDate,
			int duration,
			int proRata,
			out decimal proRataPrice,
			out decimal startupFee);

		void UpdateNewMembershipEmailSent(int subref);

		int AddSubscriptionToLink(
			SubscriptionDetails subDetails,
			int memberId,
			string siteID);

		ChangeMembershipUpdateResponse ChangeMembership(ChangeMembershipUpdateRequest request);

		#endregion
	}
}
