/*
 * Declares subscription data access for members. It covers listing and retrieving subscriptions by
 * member, reference or site, querying subscription types, regular payment amounts, future price
 * changes, products and swipe details. It also covers a few writes, such as usage updates, email
 * flags and BPM job scheduling. The interface extends IBaseDataObject, so each implementation also
 * reports its database and server names. Results come back either as typed lists from the
 * Transport namespaces or as raw DataTable and DataSet objects that callers read by column.
 */
using MeldaRen.Core.Business;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.ResultObjects;
using System;
using System.Collections.Generic;
using System.Data;
using SubscriptionType = MeldaRen.Core.Transport.ResultObjects.SubscriptionType;

namespace MeldaRen.Core.Data
{
    public interface ISubscriptionData : IBaseDataObject
    {
        List<SubscriptionDetails> GetMemberSubscriptions(int memberId);

        DataSet GetSubscriptionsForPlo(int memberId, DateTime dateFrom, DateTime dateTo, bool includeDetail, bool includePlo);

        bool UpdateSubscriptionsUsageRemaining(string subTypeId, int subscriptionRef, int memberId, int? usageRemaining);

        DataTable GetValidSubscriptionsByMemeberId(int memberId);

        DataTable GetTimeBandsAssociateWithSubscriptions(string subTypeIdsCsv, DateTime dateFrom, DateTime dateTo);

        List<SubscriptionRegularAmounts> GetSubscriptionRegularDdAmounts(int memberId, DateTime collectionDate);

        List<SubscriptionRegularAmounts> GetSubscriptionRegularAmounts(int memberId, DateTime collectionDate, bool ddOnly);

        List<SubscriptionRegularAmounts> GetSubscriptionRegularAmountsWithExpiredSubs(int memberId, DateTime collectionDate, bool ddOnly);

        List<string> GetGroupIds(string subTypeId);

        SubscriptionSwipeDetails GetSubscriptionSwipeDetails(int subscriptionRef);

        SubscriptionDetails Retrieve(int subscriptionRef);

        string ValidateSubTypeGroupsAsString(string[] subTypeGroups, int maximum);

        List<Subscriptions.PriceChangeRow> GetFuturePriceChanges(string subTypeGroupId, string priceLevelId);

        /// <summary>
        /// SubscriptionType in these signatures is the Transport.ResultObjects type selected by the
        /// alias in the using block, not any other SubscriptionType in scope.
        /// </summary>
        List<SubscriptionType> GetValidMemberSubscription(int memberId, DateTime? startDate = null);

        List<SubscriptionType> GetValidMemberSubscriptionByDate(int memberId, DateTime? startDate = null);

        List<SubscriptionType> GetAllSubscriptionTypes(List<string> subscriptionTypeGroupIds);

        /// <summary>
        /// Besides the bool result, the out errorMessage gives the caller text, and every
        /// implementation must assign it on each return path before returning.
        /// </summary>
        bool AddSubscriptionIsPermitted(SubscriptionParameters subscription, DateTime? earliestEndDate, DateTime? renewalStopDate, bool? primaryPays, out string errorMessage);

        List<SubscriptionDetails> GetMemberSubscriptionsBySiteId(int memberId, string siteId);

        List<SubscriptionType> GetCorporateMemberSubscriptions(int memberId);

        SubscriptionDetailsResult GetSubScriptionDetailsWithPLandStatus(string subId, bool showSites, bool checkWebPurchaseInd);

        SubscriptionProducts GetSubscriptionProducts(int subRef);

        FixedPriceSubscriptionProducts GetFixedPriceSubscriptionProducts(int subRef);

        List<SubscriptionType> GetAllSubscriptionTypesWithEmail(string searchText);

        List<SubscriptionType> GetAllSubscriptionTypesWithEmail();

        void UpdateNewMembershipEmailSent(int subref);

        /// <summary>
        /// Here bpmJobConfigId is optional and nullable, while AddChangeMembershipBPMJobStep
        /// requires a non-null int for the same parameter.
        /// </summary>
        int AddChangeMembershipBPMJob(DateTime scheduleDate, string spParameter, int? bpmJobConfigId = null);

        bool AddChangeMembershipBPMJobStep(string spParameter, int bpmJobConfigId);
    }
}
