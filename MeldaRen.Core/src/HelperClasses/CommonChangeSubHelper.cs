/*
 * Gathers the data steps used when a membership subscription is cancelled, frozen or changed. It
 * reads subscription and member details, records member actions, and runs the cancel, undo, delete
 * and freeze stored procedures through the parameter methods inherited from BaseDataObject. Each
 * procedure call first resets the shared parameter list, then sets its inputs, then executes. The
 * freeze procedures return a DataSet that the matching Write…EventLog method turns into event log
 * entries. When a freeze is modified, AdjustSubDatesForFreezeModification works out new end dates
 * for each subscription, writes them through UpdateSubDates and logs what changed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MeldaRen.Core.Business;
using MeldaRen.Core.Buisness;
using MeldaRen.Core.Constants.Subscriptions;
using MeldaRen.Core.Data;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.LoyaltyLink.StoredProcedure;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.QueryObjects;
using MeldaRen.Core.Transport.ResultObjects;
using Members = MeldaRen.Core.Data.Members;
using Correspondences = MeldaRen.Core.Data.Correspondences;

namespace MeldaRen.Core.HelperClasses
{
    /// <summary>
    /// Inherits BaseDataObject for its stored-procedure parameter list. Every method that calls a
    /// procedure here starts with ResetParameters, so parameters from an earlier call on the same
    /// instance are not carried over.
    /// </summary>
    public class CommonChangeSubHelper : BaseDataObject, ICommonChangeSubHelper
    {
        /// <summary>
        /// When non-null, this members data source is used in place of a new Members instance in
        /// each member lookup and update below.
        /// </summary>
        private IMembersData _memberData;
        /// <summary>
        /// Backing field for EventLogHelper, which fills it with an EventLog on first read if it is
        /// still null.
        /// </summary>
        private IEventLogData _eventLogHelper;

        /// <summary>
        /// Connection settings are stored only by the six-argument constructor; the parameterless
        /// constructor leaves them null, and _useTrustedSecurity false.
        /// </summary>
        private string _dbName = null;
        private string _serverName = null;
        private string _userId = null;
        private string _password = null;
        private bool _useTrustedSecurity = false;
        private string _applicationName = null;

        public CommonChangeSubHelper() { }

        public CommonChangeSubHelper(string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
        {
            _dbName = dbName;
            _serverName = serverName;
            _userId = userId;
            _password = password;
            _useTrustedSecurity = useTrustedSecurity;
            _applicationName = applicationName;
        }

        #region Setup
        /// <summary>
        /// Returns an empty CancellationSubscriptionDetails when the subscription or its member
        /// cannot be retrieved; otherwise copies the subscription's dates and flags and derives the
        /// duration type and the start day.
        /// </summary>
        public CancellationSubscriptionDetails GetSubscriptionDetails(int subscriptionReference)
        {
            var subDetailsResult = new CancellationSubscriptionDetails();

            ISubscriptionData subscriptionData = new Data.Subscriptions();

            var originalSub = subscriptionData.Retrieve(subscriptionReference);

            if (originalSub != null)
            {
                IMembersData memberData = new Members();

                var member = memberData.Retrieve(originalSub.MemberId);

                if (member != null)
                {
                    ISubscriptions subscriptions = new Buisness.Subscription();

                    // If the subscription has no start date, the renewal lookup uses the current
                    // time as its start date.
                    var parameters = new SubscriptionDetailsParameters
                    {
                        SubDetails = originalSub,
                        SubTypeId = originalSub.SubTypeId,
                        MemberId = originalSub.MemberId,
                        PriceLevelId = member.priceLevelId,
                        SiteId = originalSub.SiteID,
                        StartDate = originalSub.StartDate ?? DateTime.Now,
                    };

                    // Of the renewal details, only subStartDay is read, to choose the start day
                    // below.
                    var subDetails = subscriptions.GetRenewalSubscriptionDetails(parameters);

                    subDetailsResult.StartDate = originalSub.StartDate;
                    subDetailsResult.CreationDate = originalSub.CreationDate;
                    subDetailsResult.EarliestEndDate = originalSub.EarliestEndDate;
                    subDetailsResult.Duration = originalSub.Duration;
                    subDetailsResult.RenewalStopDate = originalSub.RenewalStopDate;
                    subDetailsResult.SubTypeDescription = originalSub.Description;
                    subDetailsResult.SubTypeID = originalSub.SubTypeId;

                    // Daily maps to Day, Monthly to Month, and any other duration type to NotSet.
                    if (originalSub.DurationTypeInd == DurationType.Daily)
                    {
                        subDetailsResult.DurationType = NoticeDurationType.Day;
                    }
                    else if (originalSub.DurationTypeInd == DurationType.Monthly)
                    {
                        subDetailsResult.DurationType = NoticeDurationType.Month;
                    }
                    else
                    {
                        subDetailsResult.DurationType = NoticeDurationType.NotSet;
                    }

                    // A positive subStartDay from the renewal details wins. Otherwise the day of
                    // OriginalStartDate is used, so an original start of 15 March gives 15. If
                    // neither applies, StartDay keeps its default.
                    if (subDetails.subStartDay > 0)
                    {
                        subDetailsResult.StartDay = subDetails.subStartDay;
                    }
                    else
                    {
                        if (originalSub.OriginalStartDate != null)
                        {
                            subDetailsResult.StartDay = originalSub.OriginalStartDate.Value.Day;
                        }
                    }

                    // The notice period is copied only when it is present and IsExists reports
                    // true; otherwise the result keeps its default.
                    if (originalSub.CancellationNoticePeriod != null && originalSub.CancellationNoticePeriod.IsExists())
                    {
                        subDetailsResult.CancellationNoticePeriod = originalSub.CancellationNoticePeriod;
                    }

                    subDetailsResult.AutoRenewInd = originalSub.AutoRenewInd;
                    subDetailsResult.EndDate = originalSub.EndDate;
                }
            }

            return subDetailsResult;
        }

        public MemberDetails GetMemberDetails(int memberId)
        {
            IMembersData memberData = _memberData ?? new Members();
            var member = memberData.Retrieve(memberId);
            return member;
        }

        /// <summary>
        /// Reads the member's actions through a Member built on an empty MemberDetails; the id
        /// passed in selects the actions.
        /// </summary>
        public List<MemberAction> GetMemberActions(int memberId)
        {
            IMembersData memberData = _memberData ?? new Members();
            IMember memberSales = new Member(new MemberDetails(), memberData);
            return memberSales.GetMemberAction(memberId);
        }

        /// <summary>
        /// Keeps at most one action per type per calendar day. A matching action is reused and its
        /// id returned. The action is updated only when its selection text differs, ignoring case.
        /// Otherwise a new action is added and its id comes back through actionId.
        /// </summary>
        public void SaveMemberAction(List<MemberAction> existingMemberActions, ActionType actionType,
            string actionTypeSelection, DateTime actionDate, int memberId, string userId, out int actionId)
        {

            var existingAction = FindExistingMemberAction(existingMemberActions, actionType, actionDate);

            if (existingAction != null)
            {

                actionId = existingAction.ActionID;

                if (!existingAction.ActionTypeSelection.Equals(actionTypeSelection, StringComparison.OrdinalIgnoreCase))
                {
                    IMembersData memberData = _memberData ?? new Members();
                    var member = memberData.Retrieve(memberId);
                    IMember memberSales = new Member(new MemberDetails(), memberData);
                    // The update is stored against the member's current SiteId, read just above.
                    memberSales.UpdateMemberAction(memberId, existingAction.ActionID, actionDate, actionType, member.SiteId,
                        actionTypeSelection, userId);
                }
                return;
            }
            IMembersData memberindata = _memberData ?? new Members();
            var members = memberindata.Retrieve(memberId);
            IMember membersales = new Member(new MemberDetails(), memberindata);
            // Zero is passed as the action id for the new action; the id that was added is
            // returned through actionId.
            membersales.AddMemberAction(memberId, 0, actionDate, actionType, members.SiteId, actionTypeSelection, userId, out actionId);
        }

        public void SaveMembersActionsAssociations(int actionId, AssociationType associationType, string additionalInfo)
        {
            ResetParameters();
            SetInputParameter("@ActionId", SqlDbType.Int, actionId);
            // The association type enum is sent as an Int parameter.
            SetInputParameter("@AssociationType", SqlDbType.Int, associationType);
            SetInputParameter("@AdditionalInfo", SqlDbType.NVarChar, additionalInfo);

            ExecuteNonQuery("GCUSP_SaveMembersActionsAssociations");
        }

        /// <summary>
        /// Sets the status on the caller's MemberDetails object and saves the whole object, so
        /// every other field on it is written back as it stands.
        /// </summary>
        public void SetMemberStatus(string statudId, MemberDetails memberDetails)
        {
            IMembersData memberData = _memberData ?? new Members();
            memberDetails.StatusId = statudId;
            memberData.UpdateMember(memberDetails);
        }

        /// <summary>
        /// Like SetMemberStatus, this changes the passed object and saves all of its fields.
        /// </summary>
        public void SetMemberPriceLevel(string priceLevelId, MemberDetails memberDetails)
        {
            IMembersData memberData = _memberData ?? new Members();
            memberDetails.priceLevelId = priceLevelId;
            memberData.UpdateMember(memberDetails);
        }

        /// <summary>
        /// Returns the first action of the given type whose date has the same short-date text, so
        /// the time of day is ignored. A null or empty list gives null, as does no match.
        /// </summary>
        public MemberAction FindExistingMemberAction(List<MemberAction> existingMemberActions, ActionType actionType, DateTime actionDate)
        {
            MemberAction memberAction = null;
            if (existingMemberActions != null && existingMemberActions.Any())
            {
                memberAction =
                    existingMemberActions.Where(
                        a => a.ActionType == actionType && a.ActionDate.ToShortDateString() == actionDate.ToShortDateString())
                        .FirstOrDefault();
            }
            return memberAction;
        }

        #endregion

        #region Update
        /// <summary>
        /// Removes every action of the member dated on or after cancellationDate. The comparison
        /// includes the time, so with a cutoff of 10 June 00:00 an action at 10 June 09:00 is
        /// removed and one on 9 June is kept.
        /// </summary>
        public void DeleteMemberActions(int memberId, DateTime cancellationDate)
        {
            IMember memberSales;
            IMembersData memberData = _memberData ?? new Members();
            var member = memberData.Retrieve(memberId);
            memberSales = new Member(new MemberDetails(), memberData);
            List<MemberAction> allMemberActions = memberSales.GetMemberAction(memberId);

            // ToList takes a snapshot of the matches before removing any of them.
            foreach (var itemsToDelete in allMemberActions.Where(p => p.ActionDate >= cancellationDate).ToList())
            {
                memberSales.RemoveMemberActionsById(memberId, itemsToDelete.ActionID);
            }
        }

        public void DoCancelSub(int subscriptionReference, DateTime? cancellationDate, bool cancelInCoolingOffPeriod)
        {
            ResetParameters();
            SetInputParameter("@SubscriptionRef", SqlDbType.Int, subscriptionReference);
            SetInputParameter("@CancelInCoolingOffPeriod", SqlDbType.Bit, cancelInCoolingOffPeriod);

            //Only add if not nulls for stored proc defaults
            if (!cancelInCoolingOffPeriod)
                if (cancellationDate.HasValue && !(cancellationDate.Value.Year < 1899))
                {
                    SetInputParameter("@CancellationDate", SqlDbType.DateTime, cancellationDate);
                }

            ExecuteNonQuery("GCUSP_CancelSubscription");
        }

        /// <summary>
        /// Uses the same cancel procedure, but always sends the cancellation date and also sends
        /// the change-of-membership flag.
        /// </summary>
        public void ChangeMembershipCancelSubscription(ChangeMembershipCancelSubRequest changeMembershipCancelSubRequest)
        {
            ResetParameters();
            SetInputParameter("@SubscriptionRef", SqlDbType.Int, changeMembershipCancelSubRequest.SubscriptionRef);
            SetInputParameter("@CancelInCoolingOffPeriod", SqlDbType.Bit, changeMembershipCancelSubRequest.IsInCoolingOffPeriod);
            SetInputParameter("@CancellationDate", SqlDbType.DateTime, changeMembershipCancelSubRequest.CancellationDate);
            SetInputParameter("@IsChangeOfMembership", SqlDbType.Bit, changeMembershipCancelSubRequest.IsChangeOfMembership);
            ExecuteNonQuery("GCUSP_CancelSubscription");
        }

        /// <summary>
        /// Deletes the sub.
        /// </summary>
        /// <param name="subscriptionRef">The subscription reference.</param>
        public void DeleteSub(int subscriptionRef)
        {
            // Runs the cancel procedure with @DeleteSubscription set to 1 and sends no date or
            // cooling-off parameter.
            ResetParameters();
            SetInputParameter("@SubscriptionRef", SqlDbType.Int, subscriptionRef);
            SetInputParameter("@DeleteSubscription", SqlDbType.Bit, 1);
            ExecuteNonQuery("GCUSP_CancelSubscription");
        }

        /// <summary>
        /// Reads the subscription details before the undo procedure runs, so the RenewalStopDate
        /// used is the one the subscription had before the undo. Member actions on or after that
        /// date are then removed.
        /// </summary>
        public UndoCancelSubResponse UndoCancelSub(UndoCancelSubRequest request)
        {
            var response = new UndoCancelSubResponse { Result = new SuccessFailureWithMessage { SuccessFailure = SuccessFailure.Success, ErrorMessage = "" } };
            // This read is outside the try block, so an exception here is thrown to the caller
            // instead of being turned into a Failure response.
            var subDetailsResult = GetSubscriptionDetails(request.SubscriptionRef);
            try
            {
                ResetParameters();
                SetInputParameter("@SubscriptionRef", SqlDbType.Int, request.SubscriptionRef);
                ExecuteNonQuery("GCUSP_UndoCancelSubscription");
                if (subDetailsResult.RenewalStopDate != null)
                {
                    DeleteMemberActions(request.MemberId, subDetailsResult.RenewalStopDate.Value);
                }
                return response;
            }
            catch (Exception e)
            {
                response.Result.ErrorMessage = e.Message;
                response.Result.SuccessFailure = SuccessFailure.Failure;
                return response;
            }
        }

        /// <summary>
        /// Returns the procedure's DataSet unchanged; WriteUndoFreezeEventLog reads its first three
        /// tables.
        /// </summary>
        public DataSet UndoFreezeContact(ModifyFreezeContactRequest request)
        {
            ResetParameters();
            SetInputParameter("@MemberId", SqlDbType.Int, request.MemberId);
            return ExecuteDataSet("GCUSP_UndoFreezeContact");
        }

        /// <summary>
        /// The freeze dates are sent as SQL Date values with the time removed, and a null date is
        /// left out. AdditionalInfo is always sent. The returned DataSet is the input to
        /// WriteModifyFreezeEventLog.
        /// </summary>
        public DataSet ModifyFreezeContact(ModifyFreezeContactRequest request)
        {
            ResetParameters();
            SetInputParameter("@MemberId", SqlDbType.Int, request.MemberId);
            if (request.FreezeEndDate.HasValue)
                SetInputParameter("@FreezeEndDate", SqlDbType.Date, request.FreezeEndDate.Value.Date);
            if (request.OriginalFreezeEndDate.HasValue)
                SetInputParameter("@OriginalFreezeEndDate", SqlDbType.Date, request.OriginalFreezeEndDate.Value.Date);
            if (request.FreezeStartDate.HasValue)
                SetInputParameter("@FreezeStartDate", SqlDbType.Date, request.FreezeStartDate.Value.Date);
            SetInputParameter("@AdditionalInfo", SqlDbType.NVarChar, request.AdditionalInfo);
            return ExecuteDataSet("GCUSP_ModifyFreezeContact");
        }

        /// <summary>
        /// Sends an end date only when it has a value; an omitted date leaves the procedure's
        /// default.
        /// </summary>
        public void FreezeContact(int subscriptionRef, DateTime? earliestEndDate, DateTime? endDate)
        {
            ResetParameters();
            SetInputParameter("@SubscriptionRef", SqlDbType.Int, subscriptionRef);
            if (earliestEndDate.HasValue && earliestEndDate.HasValue)
            {
                SetInputParameter("@EarliestEndDate", SqlDbType.DateTime, earliestEndDate.Value);
            }
            if (endDate.HasValue && endDate.HasValue)
            {
                SetInputParameter("@EndDate", SqlDbType.DateTime, endDate.Value);
            }
            ExecuteNonQuery("GCUSP_FreezeContact");
        }

        /// <summary>
        /// Stores the field's default value on the member. A date field whose default is a special
        /// date function (DefaultTypeInd Options) gets the date that function gives from today, as
        /// when a new member's defaults are set.
        /// </summary>
        public void SetMemberUserField(UserFieldDetails userFieldItem, int memberId)
        {
            // By default the field's DefaultValue is stored as it is.
            string value = userFieldItem.DefaultValue;
            if (userFieldItem.TypeInd == Constants.UserFieldTypeInd.Date && userFieldItem.DefaultTypeInd == Constants.UserFieldTypeInd.Options)
            {
                var userField = new Business.UserField(userFieldItem);
                // The calculated date is stored as text in dd/MM/yyyy form.
                value = userField.DoSpecialDateCalculation(userField, DateTime.Now).ToString("dd/MM/yyyy");
            }

            IMembersData memberData = _memberData ?? new Members();
            memberData.SaveMemberUserField(memberId, new LoyaltyLink.BusinessObjects.MemberUserField
            {
                ID = (short)userFieldItem.UserFieldId,
                Val = value
            });
        }

        /// <summary>
        /// Adds the correspondence item to the member; an unset raised date becomes now.
        /// </summary>
        public void RaiseCorrespondence(CorrespondenceDetails correspondenceItem, int memberId)
        {
            var correspondence = new CorrespondenceDetail
            {
                MemberID = memberId,
                CorrespondenceType = correspondenceItem.Type,
                ActivateDate = correspondenceItem.ActivateDate,
                LastActionDate = correspondenceItem.LastActionDate,
                RaisedDate = correspondenceItem.RaisedDate == DateTime.MinValue ? DateTime.Now : correspondenceItem.RaisedDate,
                ReminderDate = correspondenceItem.ReminderDate,
                TerminateDate = correspondenceItem.TerminateDate,
                NextActionDate = correspondenceItem.NextActionDate,
                Conclusion = correspondenceItem.Conclusion,
                Details = correspondenceItem.Details,
                FileName = correspondenceItem.FileName,
                HandlerUserID = correspondenceItem.HandlerUserID,
                RaisedByUserID = correspondenceItem.RaisedByUserID,
                LastActionUserId = correspondenceItem.RaisedByUserID,
                Subject = correspondenceItem.Subject,
                Priority = correspondenceItem.Priority
            };
            new Correspondences().Add(correspondence);
        }

        /// <summary>
        /// Raises an invoice for the product (its price times its quantity) to the member at the
        /// member's site.
        /// </summary>
        public void SellProductToMember(SaleDetails.SoldProduct cancellationFee, int memberId)
        {
            // The member's SiteId is passed for both site arguments of the invoice.
            var member = GetMemberDetails(memberId);
            new SaleDetails().InsertSalesInvoiceAndSalesInvoiceProducts(new[] { cancellationFee }, memberId, 0, member.SiteId, member.SiteId,
                cancellationFee.Price * cancellationFee.Quantity, string.Empty, DateTime.Now, string.Empty, null);
        }
        #endregion

        #region Log
        public void WriteToPlus2EventLog(CancelSubRequest request)
        {

        }

        /// <summary>
        /// Logs what an undone freeze removed or changed. Table 0 holds deleted member actions
        /// (code 425), table 1 holds deleted sales invoices (code 4), and table 2 holds
        /// subscription allocations whose dates changed (code 3). Nothing is logged for a null or
        /// empty DataSet.
        /// </summary>
        public void WriteUndoFreezeEventLog(ModifyFreezeContactRequest request, DataSet ds)
        {
            if (ds != null && ds.Tables.Count > 0)
            {
                var eventLog = new EventLog(this);
                if (ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
                {
                    const int eventCodeMactionDeleted = 425;
                    const string eventDescription = "Freeze Action Deleted - Member action for {0} removed successfully for member:{1}";
                    foreach (DataRow row in ds.Tables[0].Rows)
                    {
                        // Action type 0 is Price Level, 1 is Status and 2 is Site; any other value
                        // leaves the name empty in the description.
                        var actionType = Convert.ToInt32(row["ActionType"].ToString());
                        var actionTypeString = string.Empty;
                        if (actionType == 0)
                            actionTypeString = "Price Level";
                        else if (actionType == 1)
                            actionTypeString = "Status";
                        else if (actionType == 2)
                            actionTypeString = "Site";
                        var description = string.Format(eventDescription, actionTypeString, request.MemberId);
                        eventLog.WriteEventLog(request.SiteId, eventCodeMactionDeleted, request.UserId, request.PcId,
                        request.MemberId, 0, description, "MembersActions", null, null, null);
                    }
                }
                if (ds.Tables[1] != null && ds.Tables[1].Rows.Count > 0)
                {
                    const int eventCodeProductInvoiceDeleted = 4;
                    const string eventDescription = "Freeze Action Deleted - Product sales invoice {0} deleted.";
                    foreach (DataRow row in ds.Tables[1].Rows)
                    {
                        var sId = Convert.ToInt32(row["ID"].ToString());
                        var description = string.Format(eventDescription, sId);
                        eventLog.WriteEventLog(request.SiteId, eventCodeProductInvoiceDeleted, request.UserId, request.PcId, request.MemberId, 0, description,
                            "SalesInvoices", null, null, null);
                    }
                }
                if (ds.Tables[2] != null && ds.Tables[2].Rows.Count > 0)
                {
                    const int eventCodeSubAllocModified = 3;
                    const string eventDescription = "Freeze Action Deleted - {0}-{1} was modified.";
                    foreach (DataRow row in ds.Tables[2].Rows)
                    {
                        // Each null date column is kept as null, and a null on either side of a
                        // pair suppresses that pair's entry below.
                        var subType = row["SubType"].ToString();
                        var subTypeDescription = row["SubTypeDesc"].ToString();
                        DateTime? originalEarliestEndDate = null;
                        DateTime? originalEndDate = null;
                        DateTime? earliestEndDate = null;
                        DateTime? endDate = null;
                        if (!row.IsNull("Original_EarliestEndDate"))
                            originalEarliestEndDate = Convert.ToDateTime(row["Original_EarliestEndDate"]);
                        if (!row.IsNull("EarliestEndDate"))
                            earliestEndDate = Convert.ToDateTime(row["EarliestEndDate"]);

                        if (!row.IsNull("EndDate"))
                            endDate = Convert.ToDateTime(row["EndDate"]);
                        if (!row.IsNull("Original_EndDate"))
                            originalEndDate = Convert.ToDateTime(row["Original_EndDate"]);

                        var description = string.Format(eventDescription, subType, subTypeDescription);
                        // An entry is written only when both earliest end dates exist and differ.
                        // The current date is passed before the original one.
                        if (earliestEndDate != null && originalEarliestEndDate != null && earliestEndDate != originalEarliestEndDate)
                            eventLog.WriteEventLog(request.SiteId, eventCodeSubAllocModified, request.UserId, request.PcId,
                            request.MemberId, 0, description, "Subscription Allocation", "Earliest End Date", earliestEndDate.Value.ToString("dd/MM/yyyy"),
                            originalEarliestEndDate.Value.ToString("dd/MM/yyyy"));
                        // The end date check works the same way, again passing the current date
                        // before the original one.
                        if (originalEndDate != null && endDate != null && originalEndDate != endDate)
                            eventLog.WriteEventLog(request.SiteId, eventCodeSubAllocModified, request.UserId, request.PcId,
                            request.MemberId, 0, description, "Subscription Allocation", "End Date", endDate.Value.ToString("dd/MM/yyyy"),
                            originalEndDate.Value.ToString("dd/MM/yyyy"));
                    }
                }
            }
        }

        /// <summary>
        /// Logs the result of a modified freeze. In table 0, each row flagged IsDeleted is logged
        /// as a deletion (code 425) and every other row as an update (code 424) with its old and
        /// new action dates. Table 1 holds deleted sales invoices (code 4). Table 2 holds member
        /// fields that changed (code 3).
        /// </summary>
        public void WriteModifyFreezeEventLog(ModifyFreezeContactRequest request, DataSet ds)
        {
            if (ds != null && ds.Tables.Count > 0)
            {
                var eventLog = new EventLog(this);
                if (ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
                {
                    const int eventCodeMactionDeleted = 425;
                    const string eventDeleteDescription = "Freeze Action Deleted - Member action for {0} removed successfully for member:{1}";
                    const int eventCodeMactionUpdated = 424;
                    const string eventUpdatedDescription = "Freeze Action Modified - Member action for {0} updated successfully for member:{1}";
                    foreach (DataRow row in ds.Tables[0].Rows)
                    {
                        var actionType = Convert.ToInt32(row["ActionType"]);
                        // ActionDate and NewActionDate are converted for every row, including rows
                        // flagged as deleted.
                        bool isDeleted = Convert.ToBoolean(row["IsDeleted"]);
                        DateTime actionDate = Convert.ToDateTime(row["ActionDate"]);
                        DateTime newActionDate = Convert.ToDateTime(row["NewActionDate"]);
                        var actionTypeString = string.Empty;
                        if (actionType == 0)
                            actionTypeString = "Price Level";
                        else if (actionType == 1)
                            actionTypeString = "Status";
                        else if (actionType == 2)
                            actionTypeString = "Site";

                        if (isDeleted)
                        {
                            var description = string.Format(eventDeleteDescription,  actionTypeString, request.MemberId);
                            eventLog.WriteEventLog(request.SiteId, eventCodeMactionDeleted, request.UserId, request.PcId,
                            request.MemberId, 0, description, "MembersActions", null, null, null);
                        }
                        else
                        {
                            var description = string.Format(eventUpdatedDescription, actionTypeString, request.MemberId);
                            eventLog.WriteEventLog(request.SiteId, eventCodeMactionUpdated, request.UserId, request.PcId,
                                request.MemberId, 0, description, "MembersActions", "ActionDate", actionDate.ToString("dd/MM/yyyy"),
                                newActionDate.ToString("dd/MM/yyyy"));
                        }
                    }
                }
                if (ds.Tables[1] != null && ds.Tables[1].Rows.Count > 0)
                {
                    const int eventCodeProductInvoiceDeleted = 4;
                    const string eventDescription = "Freeze Action Modified - Product sales invoice {0} deleted.";
                    foreach (DataRow row in ds.Tables[1].Rows)
                    {
                        var sId = Convert.ToInt32(row["ID"]);
                        var description = string.Format(eventDescription, sId);
                        eventLog.WriteEventLog(request.SiteId, eventCodeProductInvoiceDeleted, request.UserId, request.PcId, request.MemberId, 0, description,
                            "SalesInvoices", null, null, null);
                    }
                }
                if (ds.Tables[2] != null && ds.Tables[2].Rows.Count > 0)
                {
                    const int eventCodeOtherDetailsModified = 3;
                    // One description is shared by every table 2 entry; the field name and the old
                    // and new values tell the entries apart.
                    var description = string.Format("Freeze Action Modified - Member {0} modified", request.MemberId);
                    foreach (DataRow row in ds.Tables[2].Rows)
                    {
                        var oldData = row["OldData"].ToString();
                        var newData = row["NewData"].ToString();
                        // The values are compared as text, and a row whose old and new text match
                        // is not logged.
                        if (oldData != newData)
                        {
                            var fieldName = string.Empty;
                            var actionType = Convert.ToInt32(row["ActionType"]);
                            if (actionType == 0)
                                fieldName = "Price Level";
                            else if (actionType == 1)
                                fieldName = "Status";
                            else if (actionType == 2)
                                fieldName = "Site";

                            eventLog.WriteEventLog(request.SiteId, eventCodeOtherDetailsModified, request.UserId, request.PcId,
                                request.MemberId, 0, description, "Members", fieldName, oldData, newData);

                        }
                    }
                }
            }
        }

        public Business.Subscriptions GetMemberSubscriptions(int memberId)
        {
            return new Business.Subscriptions(memberId);
        }

        public IEventLogData EventLogHelper
        {
            get
            {
                // Creates an EventLog bound to this helper the first time it is read; the setter
                // can replace it.
                _eventLogHelper = _eventLogHelper ?? new EventLog(this);
                return _eventLogHelper;
            }
            set { _eventLogHelper = value; }
        }
        #endregion

        #region Functions
        /// <summary>
        /// For each of the member's subscriptions, recalculates its dates against the modified
        /// freeze, saves them and logs any change. A subscription that does not auto-renew has its
        /// EndDate moved by a number of days. An auto-renewing one has its EarliestEndDate moved by
        /// a number of months.
        /// </summary>
        public void AdjustSubDatesForFreezeModification(ModifyFreezeContactRequest request, Business.Subscriptions subscriptions)
        {
            var eventLog = new EventLog(this);
            const int eventCodeSubAllocModified = 3;
            const string eventDescription = "Freeze Action Modified - {0}-{1} was modified.";

            foreach (Buisness.Subscription subscription in subscriptions)
            {
                //Adjust the subscriptions to be affected by the Modified Freeze
                if (!subscription.AutoRenewInd)
                {
                    // The day-based calculation reads the subscription's current EndDate and
                    // OriginalEndDate, because the original date is what gets shifted.
                    var subDates = GetModifyFreezeSubDatesForNonContinuous(subscription.StartDate, subscription.EndDate,
                        subscription.OriginalEndDate, request.FreezeStartDate,
                        request.FreezeEndDate);
                    subDates.SubRef = subscription.SubscriptionRef;
                    UpdateSubDates(subDates);

                    var description = string.Format(eventDescription, subscription.SubTypeId,
                        subscription.Description);
                    // The entry is written only when both end dates exist and differ, passing the
                    // old date before the new one.
                    if (subDates.EndDate != null && subscription.EndDate != null && subDates.EndDate != subscription.EndDate)
                        eventLog.WriteEventLog(request.SiteId, eventCodeSubAllocModified, request.UserId, request.PcId,
                        request.MemberId, 0, description, "Subscription Allocation", "End Date", subscription.EndDate.Value.ToString("dd/MM/yyyy"), subDates.EndDate.Value.ToString("dd/MM/yyyy"));
                }
                else
                {
                    // Both freeze dates must have values here, since .Value is read without a
                    // check. The month count covers only the part of the freeze that falls inside
                    // the subscription's start and renewal stop dates.
                    var freezeDuration = GetFreezeDuration(subscription.StartDate, subscription.RenewalStopDate,
                        request.FreezeStartDate.Value.Date, request.FreezeEndDate.Value.Date);
                    var subDates = GetModifyFreezeSubDatesForContinuous(subscription.OriginalEarliestEndDate,
                        request.FreezeStartDate,
                        request.FreezeEndDate, freezeDuration);
                    subDates.SubRef = subscription.SubscriptionRef;
                    UpdateSubDates(subDates);
                    var description = string.Format(eventDescription, subscription.SubTypeId,
                        subscription.Description);
                    if (subDates.EarliestEndDate != null && subscription.EarliestEndDate != null && subDates.EarliestEndDate != subscription.EarliestEndDate)
                        eventLog.WriteEventLog(request.SiteId, eventCodeSubAllocModified, request.UserId, request.PcId,
                        request.MemberId, 0, description, "Subscription Allocation", "Earliest End Date",
                        subscription.EarliestEndDate.Value.ToString("dd/MM/yyyy"), subDates.EarliestEndDate.Value.ToString("dd/MM/yyyy"));
                }
            }
        }

        /// <summary>
        /// Clips the freeze to the subscription period and counts its months. An open subscription
        /// end is treated as DateTime.MaxValue, and subStartDate must have a value. The four cases
        /// are: the freeze lies inside the subscription; the freeze covers the whole subscription;
        /// the freeze starts inside the subscription and runs past its end; or the subscription
        /// starts inside the freeze. A freeze that does not overlap gives 0.
        /// </summary>
        internal static int GetFreezeDuration(DateTime? subStartDate, DateTime? subEndDate, DateTime freezeStartDate, DateTime freezeEndDate)
        {
            int result = 0;
            DateTime? effectiveStartDate = null;
            DateTime? effectiveEndDate = null;

            DateTime calculatedSubStartDate = subStartDate.Value;
            DateTime calculatedSubEndDate = subEndDate.HasValue ? subEndDate.Value : DateTime.MaxValue;

            // For example, a subscription from 1 Jan with no end and a freeze from 10 Mar to 9 Apr
            // takes this branch and counts 1 month.
            if (freezeStartDate >= calculatedSubStartDate && freezeEndDate <= calculatedSubEndDate)
            {
                effectiveStartDate = freezeStartDate;
                effectiveEndDate = freezeEndDate;
            }
            else if (freezeStartDate < calculatedSubStartDate && freezeEndDate > calculatedSubEndDate)
            {
                effectiveStartDate = calculatedSubStartDate;
                effectiveEndDate = calculatedSubEndDate;
            }
            else if (freezeStartDate >= calculatedSubStartDate && freezeStartDate < calculatedSubEndDate)
            {
                effectiveStartDate = freezeStartDate;
                effectiveEndDate = calculatedSubEndDate;
            }
            else if (calculatedSubStartDate >= freezeStartDate && calculatedSubStartDate < freezeEndDate)
            {
                effectiveStartDate = calculatedSubStartDate;
                effectiveEndDate = freezeEndDate;
            }
            if (effectiveStartDate != null && effectiveEndDate != null)
            {
                result = GetFreezeDuration(effectiveStartDate.Value, effectiveEndDate.Value);
            }
            return result;
        }

        /// <summary>
        /// Counts the month steps from the start date that fall on or before the end date, using
        /// AddOneMonth. From 10 Mar to 9 Apr: 10 Mar counts, and 10 Apr is not before 10 Apr, so
        /// the result is 1. From 10 Mar to 10 Apr the result is 2. The same start and end day gives
        /// 1, and an end before the start gives 0.
        /// </summary>
        public static int GetFreezeDuration(DateTime freezeStartDate, DateTime freezeEndDate)
        {
            int result = 0;
            for (var date = freezeStartDate; date < freezeEndDate.AddDays(1); date = AddOneMonth(date))
            {
                result++;
            }
            return result;
        }

        internal static DateTime AddOneMonth(DateTime date)
        {
            // A month-end date stays at the month end. 30 Apr becomes 31 May, though AddMonths
            // alone would give 30 May. 31 Jan becomes 28 Feb in a non-leap year, and 28 Feb then
            // becomes 31 Mar. Any other date keeps its day, so 15 Jun becomes 15 Jul.
            var tempDate = date.AddMonths(1);
            //If we are on the last day of the month we need the last day of the new month
            var tempDay = DateTime.DaysInMonth(date.Year, date.Month) == date.Day ? DateTime.DaysInMonth(tempDate.Year, tempDate.Month) : tempDate.Day;
            return new DateTime(tempDate.Year, tempDate.Month, tempDay);
        }

        /// <summary>
        /// Writes end dates when either OriginalEndDate or EndDate is set. EarliestEndDate is
        /// written only when both are null. A null value is not sent, so the procedure leaves that
        /// column to its default handling.
        /// </summary>
        private void UpdateSubDates(SubDates subDates)
        {
            if (subDates.OriginalEndDate != null || subDates.EndDate != null)
            {
                ResetParameters();
                SetInputParameter("@SubscriptionRef", SqlDbType.Int, subDates.SubRef);
                if (subDates.OriginalEndDate != null && subDates.OriginalEndDate != null)
                    if (subDates.OriginalEndDate == DateTime.MinValue)
                        SetInputParameter("@OriginalEndDate", SqlDbType.DateTime, DBNull.Value);
                    else
                        SetInputParameter("@OriginalEndDate", SqlDbType.DateTime, subDates.OriginalEndDate.Value);
                if (subDates.EndDate != null && subDates.EndDate != null)
                    SetInputParameter("@EndDate", SqlDbType.DateTime, subDates.EndDate.Value);
                ExecuteNonQuery("GCUSP_UpdateSubscriptionDates");
            }
            else if (subDates.EarliestEndDate != null && subDates.EarliestEndDate != null)
            {
                ResetParameters();
                SetInputParameter("@SubscriptionRef", SqlDbType.Int, subDates.SubRef);
                if (subDates.EarliestEndDate != null && subDates.EarliestEndDate != null)
                    SetInputParameter("@EarliestEndDate", SqlDbType.DateTime, subDates.EarliestEndDate.Value);
                ExecuteNonQuery("GCUSP_UpdateSubscriptionDates");

            }
        }

        /// <summary>
        /// Counts the freeze in days, starting from the later of the subscription start and the
        /// freeze start; a null start makes the comparison false, so the freeze start is used. The
        /// day difference excludes the end day, so 1 Mar to 31 Mar gives 30. subStartDate and
        /// freezeEndDate must have values.
        /// </summary>
        internal SubDates GetModifyFreezeSubDatesForNonContinuous(DateTime? subStartDate, DateTime? subEndDate,
            DateTime? subOriginalEndDate, DateTime? freezeStartDate, DateTime? freezeEndDate)
        {
            int freezeDuration = 0;
            SubDates subDates;
            if (subStartDate > freezeStartDate)
            {
                freezeDuration = (freezeEndDate.Value - subStartDate.Value).Days;
            }
            else
            {
                freezeDuration = (freezeEndDate.Value - freezeStartDate.Value).Days;
            }
            subDates = new SubDates();
            // With an original end of 31 Dec and that 30-day freeze, EndDate becomes 30 Jan. If
            // the subscription starts after the freeze ends, EndDate is the original end,
            // unshifted. With no original end, EndDate stays null.
            if (subOriginalEndDate != null) //The original sub must have rolled to renew usless the enddate is null
                if (subStartDate.Value > freezeEndDate.Value)
                    subDates.EndDate = subOriginalEndDate;
                else
                    subDates.EndDate = subOriginalEndDate.Value.AddDays(freezeDuration);

            //If subStartdate is after freeze end date then freeze had no effect so null originalEnddate
            if (subStartDate.Value > freezeEndDate && subOriginalEndDate != null)
                subDates.OriginalEndDate = DateTime.MinValue;
            else if (subStartDate.Value <= freezeEndDate && (subOriginalEndDate == null || subOriginalEndDate.Value == DateTime.MinValue))
                subDates.OriginalEndDate = subEndDate;
            else
                subDates.OriginalEndDate = subOriginalEndDate;
            return subDates;
        }

        /// <summary>
        /// Moves the original earliest end date forward by whole months using a month-end anchor.
        /// 31 Mar plus 1 month goes to 1 Apr, then 1 May, then back one day to 30 Apr. If the
        /// original date or either freeze date is null, EarliestEndDate stays null, and
        /// UpdateSubDates then writes nothing.
        /// </summary>
        internal SubDates GetModifyFreezeSubDatesForContinuous(DateTime? subOriginalEarliestEndDate, DateTime? freezeStartDate,
            DateTime? freezeEndDate, int freezeDuration)
        {
            var subDates = new SubDates();
            if (subOriginalEarliestEndDate != null && subOriginalEarliestEndDate != null)
            {
                if (freezeStartDate != null && freezeStartDate != null &&
                    freezeEndDate != null && freezeEndDate != null)
                    subDates.EarliestEndDate = subOriginalEarliestEndDate.Value.AddDays(1).AddMonths(freezeDuration).AddDays(-1);
            }
            return subDates;
        }

        #endregion
    }
}
