/*
 * Declares the lower-level steps that subscription changes are built from. It covers reading
 * subscription and member details, recording member actions and their associations, setting
 * status, price level and user fields, and cancelling, deleting or freezing subscriptions. The
 * undo-freeze and modify-freeze operations return a DataSet of the same type the matching
 * Write...EventLog methods accept, so one result can go straight into the other. The event log
 * data source is a settable property.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MeldaRen.Core.Business;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Data;

using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.QueryObjects;
using Subscriptions = MeldaRen.Core.Business.Subscriptions;

namespace MeldaRen.Core.HelperClasses
{
    public interface ICommonChangeSubHelper
    {
        CancellationSubscriptionDetails GetSubscriptionDetails(int subscriptionReference);

        MemberDetails GetMemberDetails(int memberId);

        List<MemberAction> GetMemberActions(int memberId);

        /// <summary>
        /// Takes the member's existing actions, such as GetMemberActions returns, and hands back
        /// the new action's id through an out parameter; SaveMembersActionsAssociations takes that
        /// id as its first argument.
        /// </summary>
        void SaveMemberAction(List<MemberAction> existingMemberActions, ActionType actionType, string actionTypeSelection, DateTime actionDate, int memberId, string userId, out int actionId);

        void SaveMembersActionsAssociations(int actionId, AssociationType associationType, string additionalInfo);

        void SetMemberStatus(string statudId, MemberDetails memberDetails);

        void SetMemberPriceLevel(string priceLevelId, MemberDetails memberDetails);

        /// <summary>
        /// Looks up by action type and date within a list the caller supplies.
        /// </summary>
        MemberAction FindExistingMemberAction(List<MemberAction> existingMemberActions, ActionType actionType, DateTime actionDate);

        void DeleteMemberActions(int memberId, DateTime cancellationDate);

        /// <summary>
        /// cancellationDate is nullable, and cancelling within the cooling-off period is a separate
        /// flag.
        /// </summary>
        void DoCancelSub(int subscriptionReference, DateTime? cancellationDate, Boolean cancelInCoolingOffPeriod);

        void DeleteSub(int subscriptionRef);

        Transport.ResultObjects.UndoCancelSubResponse UndoCancelSub(UndoCancelSubRequest request);

        DataSet UndoFreezeContact(ModifyFreezeContactRequest request);

        DataSet ModifyFreezeContact(ModifyFreezeContactRequest request);

        void FreezeContact(int subscriptionRef, DateTime? earliestEndDate, DateTime? endDate);

        void SetMemberUserField(UserFieldDetails userFieldItem, int memberId);

        void RaiseCorrespondence(CorrespondenceDetails correspondenceItem, int memberId);

        void SellProductToMember(SaleDetails.SoldProduct cancellationFee, int memberId);

        void WriteToPlus2EventLog(CancelSubRequest request);

        void WriteUndoFreezeEventLog(ModifyFreezeContactRequest request, DataSet ds);

        void WriteModifyFreezeEventLog(ModifyFreezeContactRequest request, DataSet ds);

        Subscriptions GetMemberSubscriptions(int memberId);

        void ChangeMembershipCancelSubscription(ChangeMembershipCancelSubRequest changeMembershipCancelSubRequest);

        /// <summary>
        /// Settable, so a caller can replace the event log data source.
        /// </summary>
        IEventLogData EventLogHelper { get; set; }

        /// <summary>
        /// Takes the freeze request together with the member's subscriptions, of the type
        /// GetMemberSubscriptions returns.
        /// </summary>
        void AdjustSubDatesForFreezeModification(ModifyFreezeContactRequest request, Subscriptions subscriptions);
    }
}
