/*
 * Cancels and freezes a member's subscriptions and works out the dates offered for those actions.
 * CancelSub either deletes a subscription created the same day in its cooling-off period or
 * records a cancellation. It then applies member price level and status changes, fees,
 * correspondence, user fields and dated member actions. FreezeContact extends the earliest end
 * dates or end dates of qualifying subscriptions and schedules member actions for the freeze start
 * and for the day after it ends. The date methods step forward from a start date with
 * GetNextCollectionDateByMonths or GetNextCollectionDateByDays, filtering candidates by request
 * date, earliest end date, notice and minimum/maximum periods. ModifyFreezeContact prices renewals
 * through GetMembershipFeeCharges and writes sales invoices when a freeze is shortened, and all
 * member, subscription and log access goes through the lazily built CommonHelper.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MeldaRen.Core.Buisness;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Transport.QueryObjects;
using MeldaRen.Core.LoyaltyLink.StoredProcedure;
using MeldaRen.Core.Data;
using SystemConfigurations = MeldaRen.Core.Data.SystemConfigurations;
using SaleInvoices = MeldaRen.Core.Data.SaleInvoices;

namespace MeldaRen.Core.HelperClasses
{
    /// <summary>
    /// Public methods take request objects and report outcomes through response objects. Many
    /// internal date methods depend only on their arguments, DateTime.Today or
    /// CommonChangeSubHelper static helpers. ProcessSubscriptions and the FreezeContactFor methods
    /// write through CommonHelper.
    /// </summary>
    public class ChangeSubHelper : IChangeSubHelper
    {
        internal ISubscriptionData SubscriptionData;
        /// <summary>
        /// Invoice writer used by ChargeMembershipFee. When it is null, a new SaleInvoices instance
        /// is created for each subscription charged, so assigning it lets a caller supply its own
        /// ISaleInvoicesData.
        /// </summary>
        internal ISaleInvoicesData SalesInvoiceData;
        /// <summary>
        /// Source of the default payment method and the next sales invoice number in
        /// ChargeMembershipFee. When it is null, a new SystemConfigurations instance is used for
        /// that call.
        /// </summary>
        internal ISystemConfigurations SystemConfigurationData;
        internal IMemberBasket MemberBasketData;
        /// <summary>
        /// Backing field of CommonHelper. It stays null until the property is first read or
        /// assigned.
        /// </summary>
        private ICommonChangeSubHelper _commonHelper;
        /// <summary>
        /// The six connection settings below are read only by CommonHelper when it builds a
        /// CommonChangeSubHelper. Nothing else in this class uses them.
        /// </summary>
        private string _dbName = null;
        private string _serverName = null;
        private string _userId = null;
        private string _password = null;
        private bool _useTrustedSecurity = false;
        private string _applicationName = null;

        /// <summary>
        /// Leaves every connection setting at null or false. The CommonHelper setter can supply the
        /// helper instead of the default one built from these values.
        /// </summary>
        public ChangeSubHelper() { }
        /// <summary>
        /// Only stores the settings. No helper is created until CommonHelper is first read, and
        /// these settings have no effect once a helper has been assigned.
        /// </summary>
        public ChangeSubHelper(string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
        {
            this._dbName = dbName;
            this._serverName = serverName;
            this._userId = userId;
            this._password = password;
            this._useTrustedSecurity = useTrustedSecurity;
            this._applicationName = applicationName;
        }

        /// <summary>
        /// Runs the whole cancellation in one try block. The subscription is deleted or cancelled
        /// first, then cooling-off member changes, fees, correspondence, user fields and member
        /// actions follow in that order. Any exception stops the remaining steps and is reported as
        /// Failure with only its message; writes already made stay in place. isChangeOfMembership
        /// only chooses which CommonHelper call records the cancellation.
        /// </summary>
        public CancelSubResponse CancelSub(CancelSubRequest request, bool isChangeOfMembership = false)
        {
            string errorMessage = null;
            CancellationSubscriptionDetails subDetails = null;
            // The subscription is read once here and reused below for the creation date and log
            // text. When it is missing, the else branch at the end returns a failure before any
            // write.
            if (IsValidCancelSubRequest(request, out errorMessage, out subDetails))
            {
                // Result on this response is written below without being created in this method,
                // unlike the failure branch at the end, which assigns a new
                // SuccessFailureWithMessage.
                CancelSubResponse response = new CancelSubResponse();
                try
                {
                    // Reused for each event log text in this method. It is overwritten before
                    // every write, so no message carries over.
                    string eventLogMessage = string.Empty;

                    // Becomes true only when the subscription is deleted. The later member action
                    // steps test it, so nothing further is scheduled after a deletion.
                    bool isCancelled = false;

                    // Deletion needs both conditions: the subscription was created on today's
                    // date, and the request says it is in cooling off. A subscription created
                    // yesterday and cancelled in cooling off is not deleted but cancelled through
                    // the else branch. A null CreationDate also takes the else branch.
                    if (subDetails.CreationDate.HasValue && subDetails.CreationDate.Value.Date == DateTime.Today
                        && request.IsInCoolingOffPeriod)
                    {
                        // The type id and description are captured before DeleteSub so the log
                        // text can still name the subscription. For example, "12 - Monthly" gives
                        // "12 - Monthly cancelled in the cooling-off period."
                        string subDetailsDesc = string.Format("{0} - {1}", subDetails.SubTypeID, subDetails.SubTypeDescription);

                        CommonHelper.DeleteSub(request.SubscriptionRef);
                        isCancelled = true;
                        //Log the cooling off cancellation event
                        eventLogMessage = string.Format("{0} cancelled in the cooling-off period.", subDetailsDesc);
                        // The deletion is logged against the member and site under table
                        // "Subscription Allocation", with empty field, old and new values.
                        CommonHelper.EventLogHelper.WriteEventLog(request.SiteId, (int)LogType.MeldaRen360_SUBSCRIPTION_DELETED
                            , request.UserId, request.PcId, request.MemberId, 0, eventLogMessage
                            , "Subscription Allocation", string.Empty, string.Empty, string.Empty);
                    }
                    else
                    {
                        // If it's a change of membership, a check is performed when setting the EED to ensure it is not before the creation date of the sub.
                        // As the web service is invoked after the EED is set and this check has already been done, we need a separate stored procedure for SOC subs.
                        if (isChangeOfMembership)
                        {
                            // Carries the same reference, cancellation date and cooling-off flag
                            // as the incoming request, with IsChangeOfMembership fixed to true.
                            var changeOfSubRequest = new ChangeMembershipCancelSubRequest
                                                         {
                                                             SubscriptionRef = request.SubscriptionRef,
                                                             CancellationDate = request.CancellationEffectiveDate,
                                                             IsChangeOfMembership = true,
                                                             IsInCoolingOffPeriod = request.IsInCoolingOffPeriod
                                                         };
                            // Set EED and set cancellation details
                            CommonHelper.ChangeMembershipCancelSubscription(changeOfSubRequest);
                        }
                        else
                        {
                            // Normal path: records the cancellation with the requested effective
                            // date and passes the cooling-off flag through unchanged.
                            CommonHelper.DoCancelSub(request.SubscriptionRef, request.CancellationEffectiveDate, request.IsInCoolingOffPeriod);
                        }
                    }

                    // These flags become true when the cooling-off configuration supplied a value,
                    // even if the member already had it. When true, they stop
                    // PriceLevelIdToday/StatusIdToday and the after-cancellation member action for
                    // that property, so a cooling-off value is not followed by a second change of
                    // the same kind.
                    bool priceLevelStatus = false;
                    bool statusStatus = false;

                    //Check the membership cancel price level and status if it is in cooling-off period

                    var member = CommonHelper.GetMemberDetails(request.MemberId);
                    // Values read before any change in this method. They are logged as the old
                    // value and compared with the configured cooling-off values. The member is
                    // loaded even when the subscription was deleted.
                    string PriceLevel = member.priceLevelId;
                    string Status = member.StatusId;

                    // Cooling-off member changes apply whenever the request flag is set, whether
                    // the subscription was deleted or only cancelled.
                    if (request.IsInCoolingOffPeriod)
                    {
                        //Get price level and status configured for cancelling membership
                        string cooledOffPriceLevelId = string.Empty;
                        string cooledOffStatusId = string.Empty;
                        // Settings come from the "MembershipSettings" entry of the
                        // "Meldaren360FrontOfHouse" configuration. If that entry is absent, both
                        // ids stay empty and no cooling-off member change is made.
                        var aHelper = new AppConfigHelper();
                        var appConfig = aHelper.GetAppConfigurations("Meldaren360FrontOfHouse");
                        var appConfigMembershipSettings = appConfig.ApplicationConfigurations.Where(p => p.Name == "MembershipSettings").FirstOrDefault();
                        if (appConfigMembershipSettings != null)
                        {
                            // A missing property yields the default empty string, which the
                            // IsNullOrEmpty checks below treat as not configured.
                            cooledOffPriceLevelId = aHelper.GetPropertyValue<string>(appConfigMembershipSettings.AppConfigurationProperties, "MembershipCancelPriceLevel", "");
                            cooledOffStatusId = aHelper.GetPropertyValue<string>(appConfigMembershipSettings.AppConfigurationProperties, "MembershipCancelStatus", "");
                        }

                        //if valid price level found && must not be same as current
                        if (!string.IsNullOrEmpty(cooledOffPriceLevelId))
                        {
                            // The comparison ignores case through ToLower, so a configured "gold"
                            // against a current "GOLD" counts as unchanged: there is no update and
                            // no log, but priceLevelStatus still becomes true. PriceLevel must be
                            // non-null here for ToLower.
                            if (PriceLevel.ToLower() != cooledOffPriceLevelId.ToLower())
                            {
                                // The log records the old and new price level ids under table
                                // "Members", field "Price Level ID".
                                CommonHelper.SetMemberPriceLevel(cooledOffPriceLevelId, member);

                                eventLogMessage = "Subscription cancelled in the cooling-off period.";
                                CommonHelper.EventLogHelper.WriteEventLog(request.SiteId, (int)LogType.OBDEREN_MEMBER_PRICE_LEVEL_CHANGED
                                    , request.UserId, request.PcId, request.MemberId, 0, eventLogMessage
                                    , "Members", "Price Level ID", PriceLevel, cooledOffPriceLevelId);
                            }
                            // Set outside the inner check so that a price level that already
                            // matches still blocks the later price level steps.
                            priceLevelStatus = true;
                        }

                        //if valid status found && must not be same as current
                        if (!string.IsNullOrEmpty(cooledOffStatusId))
                        {
                            // Same rule as the price level: a case-insensitive match leaves the
                            // status as it is but still marks it as handled.
                            if (Status.ToLower() != cooledOffStatusId.ToLower())
                            {
                                CommonHelper.SetMemberStatus(cooledOffStatusId, member);

                                eventLogMessage = "Subscription cancelled in the cooling-off period.";
                                CommonHelper.EventLogHelper.WriteEventLog(request.SiteId, (int)LogType.OBDEREN_MEMBER_STATUS_CHANGED
                                    , request.UserId, request.PcId, request.MemberId, 0, eventLogMessage
                                    , "Members", "Status ID", Status, cooledOffStatusId);
                            }
                            // Set even when no status change was needed, which blocks
                            // StatusIdToday and StatusIdAfterCancellation below.
                            statusStatus = true;
                        }
                    }//end if IsInCoolingOffPeriod check

                    // Confirm cancellation fees, allocated correspondence, and any fields that the cancellation levies
                    if (request.CancellationFees != null && request.CancellationFees.Length > 0)
                    {
                        // Each fee product is sold to the member in array order, one CommonHelper
                        // call per product. A null or empty array skips this step.
                        foreach (SaleDetails.SoldProduct product in request.CancellationFees)
                        {
                            CommonHelper.SellProductToMember(product, request.MemberId);
                        }
                    }

                    // Correspondence items are raised one per entry against the member, in array
                    // order.
                    if (request.CorrespondenceItems != null && request.CorrespondenceItems.Length > 0)
                    {
                        foreach (CorrespondenceDetails corrDetail in request.CorrespondenceItems)
                            CommonHelper.RaiseCorrespondence(corrDetail, request.MemberId);
                    }

                    // Each user field in the request is set on the member. These three loops run
                    // for deleted and cancelled subscriptions alike.
                    if (request.UserFieldItems != null && request.UserFieldItems.Length > 0)
                    {
                        foreach (UserFieldDetails user in request.UserFieldItems)
                            CommonHelper.SetMemberUserField(user, request.MemberId);
                    }

                    // Check for incoming Member Action Properties being present. Skip if isInCoolingOffPeriod is true and statusFlag of particular MA was match ( i.e. Not changed by cooling off changes previously else it will be added twice )
                    if (request.PriceLevelIdToday != null && priceLevelStatus == false && isCancelled == false)
                    {
                        // Applied immediately and without an event log entry. It applies only when
                        // cooling off did not already set a price level and the subscription was
                        // not deleted.
                        CommonHelper.SetMemberPriceLevel(request.PriceLevelIdToday, member);
                    }

                    if (request.StatusIdToday != null && statusStatus == false && isCancelled == false)
                    {
                        // Status counterpart of the price level step above, with the same three
                        // conditions and no event log entry.
                        CommonHelper.SetMemberStatus(request.StatusIdToday, member);
                    }

                    // Current member actions are fetched once and handed to both SaveMemberAction
                    // calls below.
                    var memberActions = CommonHelper.GetMemberActions(request.MemberId);

                    // Compare the member actions to the list of midnight functions, and setup those new ones
                    // Skip if isInCoolingOffPeriod is true and statusFlag of particular MA was match ( i.e. Not changed by cooling off changes previously else it will be added twice )
                    if (!string.IsNullOrEmpty(request.PriceLevelIdAfterCancellation) && priceLevelStatus == false && request.CancellationEffectiveDate != null && isCancelled == false)
                    {
                        // Required by SaveMemberAction's out parameter but not read afterwards in
                        // this block.
                        int resultId;
                        // The action is dated the day after the cancellation effective date, so
                        // the new price level starts once the cancelled period has ended. For
                        // example, an effective date of 31 March gives an action on 1 April. The
                        // null check on CancellationEffectiveDate in the condition guards the
                        // .Value read here.
                        CommonHelper.SaveMemberAction(memberActions, ActionType.PriceLevel, request.PriceLevelIdAfterCancellation, request.CancellationEffectiveDate.Value.AddDays(1), request.MemberId, request.UserId, out resultId);
                        // Logged as a member action creation under table "MembersActions", with
                        // the price level id in the message.
                        CommonHelper.EventLogHelper.WriteEventLog(request.SiteId, (int)LogType.OBDEREN_MEMBER_ACTION_CREATED
                                    , request.UserId, request.PcId, request.MemberId, 0, string.Format("Price Level added: {0}", request.PriceLevelIdAfterCancellation)
                                    , "MembersActions", "", "", "");
                    }

                    if (!string.IsNullOrEmpty(request.StatusIdAfterCancellation) && statusStatus == false && request.CancellationEffectiveDate != null && isCancelled == false)
                    {
                        int resultId;
                        // Same day-after rule as the price level action: an effective date of 30
                        // June schedules the status for 1 July.
                        CommonHelper.SaveMemberAction(memberActions, ActionType.Status, request.StatusIdAfterCancellation, request.CancellationEffectiveDate.Value.AddDays(1), request.MemberId, request.UserId, out resultId);
                        CommonHelper.EventLogHelper.WriteEventLog(request.SiteId, (int)LogType.OBDEREN_MEMBER_ACTION_CREATED
                                    , request.UserId, request.PcId, request.MemberId, 0, string.Format("Status added: {0}", request.StatusIdAfterCancellation)
                                    , "MembersActions", "", "", "");
                    }

                    // Success is reported only after every step above has completed without an
                    // exception.
                    response.Result.ErrorMessage = null;
                    response.Result.SuccessFailure = SuccessFailure.Success;
                    return response;
                }
                catch (Exception ex)
                {
                    // Only the exception message is returned. The exception type and stack are not
                    // kept in the response.
                    response.Result.ErrorMessage = ex.Message;
                    response.Result.SuccessFailure = SuccessFailure.Failure;
                    return response;
                }
            }
            else
            {
                // A validation failure returns a fresh response whose Result carries the message
                // from IsValidCancelSubRequest.
                SuccessFailureWithMessage sfm = new SuccessFailureWithMessage();
                sfm.ErrorMessage = errorMessage;
                sfm.SuccessFailure = SuccessFailure.Failure;
                return new CancelSubResponse() { Result = sfm };
            }
        }

        /// <summary>
        /// Delegates entirely to CommonHelper. No validation or logging happens in this class for
        /// an undo.
        /// </summary>
        public UndoCancelSubResponse UndoCancelSub(UndoCancelSubRequest request)
        {
            return CommonHelper.UndoCancelSub(request);
        }

        /// <summary>
        /// The only check is that the subscription exists. errorMessage is empty on success, and
        /// subDetails is returned so CancelSub does not read the subscription again.
        /// </summary>
        private bool IsValidCancelSubRequest(CancelSubRequest request, out string errorMessage
            , out CancellationSubscriptionDetails subDetails)
        {
            //Get the sub being cancelled
            subDetails = CommonHelper.GetSubscriptionDetails(request.SubscriptionRef);
            if (subDetails == null)
            {
                errorMessage = "Subscription not found";
                return false;
            }
            errorMessage = "";
            return true;
        }

        /// <summary>
        /// A null request returns null rather than a failed response. Otherwise the subscription is
        /// looked up and the internal overload does the work, including the not-found case.
        /// </summary>
        public GetCancellationEffectiveDateResponse GetCancellationEffectiveDate(
            GetCancellationEffectiveDateRequest request)
        {
            if (request != null)
            {
                //Get the sub being cancelled
                CancellationSubscriptionDetails subscriptionDetails = CommonHelper.GetSubscriptionDetails(request.SubscriptionRef);
                return GetCancellationEffectiveDate(request, subscriptionDetails);
            }
            return null;
        }

        /// <summary>
        /// Chooses between three calculations: monthly with a notice period, monthly without one,
        /// and day-based. Only monthly subscriptions use a notice period, and the request's period
        /// wins over the subscription's when both exist. A subscription whose DurationType is
        /// neither Day nor Month gets no date list but is still marked OK.
        /// </summary>
        internal GetCancellationEffectiveDateResponse GetCancellationEffectiveDate(
            GetCancellationEffectiveDateRequest request, CancellationSubscriptionDetails subscriptionDetails)
        {
            GetCancellationEffectiveDateResponse response = new GetCancellationEffectiveDateResponse();

            if (request != null)
            {
                if (subscriptionDetails != null)
                {
                    // Copied for every subscription that is found, before the branch chooses a
                    // calculation.
                    response.EarliestEndDate = subscriptionDetails.EarliestEndDate;

                    NoticePeriod noticePeriod = null;
                    if (subscriptionDetails.DurationType == NoticeDurationType.Month)
                    {
                        // IsExists decides whether a notice period object counts. A request period
                        // takes precedence, and the subscription's period is the fallback.
                        if (request.CancellationNoticePeriod != null && request.CancellationNoticePeriod.IsExists())
                            noticePeriod = request.CancellationNoticePeriod;
                        else if (subscriptionDetails.CancellationNoticePeriod != null && subscriptionDetails.CancellationNoticePeriod.IsExists())
                            noticePeriod = subscriptionDetails.CancellationNoticePeriod;
                    }

                    // A notice period with a Duration of 0 or less counts as no notice and falls
                    // through to the no-notice branch below.
                    if (noticePeriod != null && noticePeriod.Duration > 0)
                    {
                        response.CancellationNoticePeriod = noticePeriod;

                        // Monthly Subscriptions with Cancellation Notice Period
                        if (subscriptionDetails.DurationType == NoticeDurationType.Month)
                        {
                            // The earliest end date passed on is the later of the start date and
                            // the subscription's earliest end date, unless the request allows
                            // earlier dates.
                            DateTime earliestEndDate = GetEarliestEndDate(subscriptionDetails.StartDate, subscriptionDetails.EarliestEndDate, request.AllowDatesBeforeEarliestEndDate);
                            // Unlike the no-notice branches, the request date is passed without
                            // being raised to the start date. GetNearestCollectionDateByMonths
                            // starts from whichever of the two is earlier.
                            DateTime firstCancellationDate = GetNearestCollectionDateByMonths(request.CancellationRequestDate
                                , subscriptionDetails.StartDate, earliestEndDate, subscriptionDetails.Duration
                                , subscriptionDetails.StartDay, response.CancellationNoticePeriod.DurationType
                                , response.CancellationNoticePeriod.Duration);

                            //add the list of dates to the cancellation response
                            response.CancellationEffectiveDateList = GetCancellationDatesByMonths(firstCancellationDate
                                , request.NumberOfCancellationDates, subscriptionDetails.Duration, subscriptionDetails.StartDay);

                            //set IsSuccess and StatusCode to respond to UI
                            response.IsSuccess = true;
                            // Set only inside the monthly check, which always holds here because a
                            // notice period is chosen only for monthly subscriptions.
                            response.StatusCode = CancellationDateCalculatorStatusCode.OK;
                        }
                    }
                    else
                    {
                        // Day-based subscriptions never carry a notice period, so they always use
                        // this branch.
                        if (subscriptionDetails.DurationType == NoticeDurationType.Day)
                        {
                            // Passed on as the earliest acceptable date; candidates before it are
                            // skipped.
                            DateTime earliestEndDate = GetEarliestEndDate(subscriptionDetails.StartDate, subscriptionDetails.EarliestEndDate, request.AllowDatesBeforeEarliestEndDate);

                            //get nearest collection date which is a Day(s) date
                            DateTime requestDate = (request.CancellationRequestDate < subscriptionDetails.StartDate.Value) ?
                                subscriptionDetails.StartDate.Value : request.CancellationRequestDate;
                            // A request date before the subscription start was raised to the start
                            // date above. StartDate must have a value there, because .Value is
                            // read without a check.
                            DateTime firstCancellationDate = GetNearestCollectionDateByDays(requestDate
                                , subscriptionDetails.StartDate, earliestEndDate, subscriptionDetails.Duration);

                            // Day-based dates are the collection dates themselves, with no day
                            // subtracted, unlike the monthly list.
                            response.CancellationEffectiveDateList = GetCancellationDatesByDays(firstCancellationDate
                                , request.NumberOfCancellationDates, subscriptionDetails.Duration);
                        }
                        else if (subscriptionDetails.DurationType == NoticeDurationType.Month)
                        {
                            // Same earliest end date rule as the other branches.
                            DateTime earliestEndDate = GetEarliestEndDate(subscriptionDetails.StartDate, subscriptionDetails.EarliestEndDate, request.AllowDatesBeforeEarliestEndDate);

                            // The request date is raised to the start date in the same way as in
                            // the day-based branch.
                            DateTime requestDate = (request.CancellationRequestDate < subscriptionDetails.StartDate.Value) ?
                                subscriptionDetails.StartDate.Value : request.CancellationRequestDate;
                            // Uses the overload without a notice period, so only the request date
                            // and the earliest end date limit the first date.
                            DateTime firstCancellationDate = GetNearestCollectionDateByMonths(requestDate
                                , subscriptionDetails.StartDate, earliestEndDate, subscriptionDetails.Duration
                                , subscriptionDetails.StartDay);

                            // Each monthly entry is one day before a collection date, as built by
                            // GetCancellationDatesByMonths.
                            response.CancellationEffectiveDateList = GetCancellationDatesByMonths(firstCancellationDate
                                , request.NumberOfCancellationDates, subscriptionDetails.Duration, subscriptionDetails.StartDay);
                        }
                        //set IsSuccess and StatusCode to respond to UI
                        response.IsSuccess = true;
                        // Reached for any found subscription without a usable notice period,
                        // including duration types other than Day and Month, whose date list stays
                        // unset.
                        response.StatusCode = CancellationDateCalculatorStatusCode.OK;
                    }
                }
                else
                {
                    //set IsSuccess and StatusCode to respond to UI
                    response.IsSuccess = false;
                    // A subscription that cannot be found yields a Failed status and no dates.
                    response.StatusCode = CancellationDateCalculatorStatusCode.Failed;
                }
            }
            else
            {
                //set IsSuccess and StatusCode to respond to UI
                response.IsSuccess = false;
                // Reachable only through the internal overload, since the public one returns null
                // for a null request.
                response.StatusCode = CancellationDateCalculatorStatusCode.Failed;
            }

            return response;
        }
        #region Cancellation Helper Methods

        /// <summary>
        /// Returns the later of the subscription start date and its earliest end date, or just the
        /// start date when dates before the earliest end date are allowed. A missing start date is
        /// replaced by today. For example, a start of 10 January and an earliest end of 9 July give
        /// 9 July; with allowDatesBeforeEarliestEndDate true they give 10 January. An earliest end
        /// date before the start is ignored.
        /// </summary>
        internal DateTime GetEarliestEndDate(DateTime? subscriptionStartDate, DateTime? subscriptionEarliestEndDate, bool allowDatesBeforeEarliestEndDate)
        {
            DateTime startDate = DateTime.Today;
            if (subscriptionStartDate.HasValue)
            {
                startDate = subscriptionStartDate.Value;
            }

            if (subscriptionEarliestEndDate.HasValue && !allowDatesBeforeEarliestEndDate)
            {
                //use the earliest sub end date if it is later than the start date.
                if (startDate < subscriptionEarliestEndDate.Value)
                {
                    startDate = subscriptionEarliestEndDate.Value;
                }
            }

            return startDate;
        }

        /// <summary>
        /// Day-based step that adds the duration in days; for example, 10 January plus 14 gives 24
        /// January. The result keeps the time of day of the input.
        /// </summary>
        internal DateTime GetNextCollectionDateByDays(DateTime previousCollectionDate, int subscriptionDuration)
        {
            DateTime nextCollectionDate = previousCollectionDate.AddDays(subscriptionDuration);
            return nextCollectionDate;
        }
        
        /// <summary>
        /// Returns the next monthly collection date, rebuilt on subscriptionStartDay and clamped to
        /// the length of the target month. Passing null as the start date skips the same-month rule
        /// and always adds the duration. subscriptionStartDay must be at least 1, or the DateTime
        /// constructor throws ArgumentOutOfRangeException. The rebuilt date has no time part.
        /// </summary>
        internal DateTime GetNextCollectionDateByMonths(DateTime? subscriptionStartDate, DateTime previousCollectionDate, int subscriptionDuration, int subscriptionStartDay)
        {
            DateTime nextCollectionDate = DateTime.MinValue;

            if (subscriptionStartDate.HasValue)
            {
                //There are two explicit checks here:
                //1. Sub start date is in the same Month AND Year as the previous collection date.
                //2. Sub Start Day is Later in the Month BEFORE the previous collection date.
                //If the checks are correct, then the calculation switches to simply returning the previous collection date
                //and bypassing the normal calculation.
                //Otherwise the normal calculation is used.

                if (subscriptionStartDate.Value.Month == previousCollectionDate.Month && subscriptionStartDate.Value.Year == previousCollectionDate.Year)
                {
                    // Example: a start date of 5 January with start day 20 and a previous date of
                    // 10 January. Because 20 is later than 10, the month is kept and the date
                    // becomes 20 January instead of 20 February.
                    if (!(subscriptionStartDay > previousCollectionDate.Day))
                    {
                        nextCollectionDate = previousCollectionDate.AddMonths(subscriptionDuration);
                    }
                    else
                    {
                        nextCollectionDate = previousCollectionDate;
                    }
                }
                else
                {
                    // When the previous date is in a different month from the start, the date
                    // always advances by the duration in months.
                    nextCollectionDate = previousCollectionDate.AddMonths(subscriptionDuration);
                }
            }
            else
            {
                nextCollectionDate = previousCollectionDate.AddMonths(subscriptionDuration);
            }

            //find out how many days are in the new month
            int daysInNewMonth = DateTime.DaysInMonth(nextCollectionDate.Year, nextCollectionDate.Month);
            //if the days are lower than the subscription start day, then use the newMonths last day.
            if (subscriptionStartDay > daysInNewMonth)
            {
                // Only the local copy is clamped. With start day 31 and duration 1 from 31
                // January, AddMonths lands on 28 February in a common year and the day is clamped
                // to 28. The next call from 28 February lands on 28 March, and rebuilding with day
                // 31 gives 31 March, so month-end subscriptions return to the last day.
                subscriptionStartDay = daysInNewMonth;
            }
            //recreate the nextCollection date using the subscriptionStartDay - fixes the Leap year issue.
            nextCollectionDate = new DateTime(nextCollectionDate.Year, nextCollectionDate.Month, subscriptionStartDay);

            return nextCollectionDate;
        }

        /// <summary>
        /// Steps from the subscription start date in blocks of subscriptionDuration days until a
        /// date is on or after both the request date and the earliest end date, comparing dates
        /// only. The start date itself is never returned, because the first step is taken before
        /// any check. A null start date returns DateTime.MinValue. subscriptionDuration must be
        /// positive for the loop to move forward.
        /// </summary>
        internal DateTime GetNearestCollectionDateByDays(DateTime cancellationRequestDate, DateTime? subscriptionStartDate
            , DateTime? earliestEndDate, int subscriptionDuration)
        {
            DateTime cancellationDate = DateTime.MinValue;
            if (subscriptionStartDate.HasValue)
            {
                cancellationDate = subscriptionStartDate.Value;

                // Example: start 1 January, 14 days, request 20 January, no earliest end date. 15
                // January is too early, so 29 January is returned.
                while (true)
                {
                    //Set next cancellation date
                    cancellationDate = GetNextCollectionDateByDays(cancellationDate, subscriptionDuration);

                    //check if the cancellation date is before the request date
                    if (cancellationDate.Date < cancellationRequestDate.Date)
                        continue;

                    //If there is an earliest end date, check if the new cancellation date is earlier than this date
                    if (earliestEndDate != null && cancellationDate.Date < earliestEndDate.Value.Date)
                        continue;
                    break;
                }
            }
            return cancellationDate;
        }

        /// <summary>
        /// Finds the first monthly collection date that is on or after the request date and the
        /// earliest end date and that satisfies the notice period. The walk starts at the earlier
        /// of the start and request dates, and a null start date returns DateTime.MinValue. A Month
        /// notice counts subscription months accrued from the first date on or after both start and
        /// request. A Day notice counts calendar days from the request to the candidate.
        /// </summary>
        internal DateTime GetNearestCollectionDateByMonths(DateTime cancellationRequestDate, DateTime? subscriptionStartDate
            , DateTime? earliestEndDate, int subscriptionDuration, int subscriptionStartDay, NoticeDurationType noticeDurationType
            , int? noticePeriodDuration)
        {
            DateTime cancellationDate = DateTime.MinValue;

            if (subscriptionStartDate != null)
            {
                // Each step below advances from this date, so the candidates begin with the first
                // collection after it.
                cancellationDate = subscriptionStartDate.Value < cancellationRequestDate ? subscriptionStartDate.Value : cancellationRequestDate;

                // Counts months of the subscription that fall on or after both the start and
                // request dates. It is consulted only for a Month notice period.
                int durationBetweenStartDateAndCancellationDate = 0;

                while (true)
                {
                    //Set next cancellation date
                    cancellationDate = GetNextCollectionDateByMonths(subscriptionStartDate, cancellationDate,
                                                                     subscriptionDuration, subscriptionStartDay);

                    // Example with start 15 January, start day 15, duration 1, request 20 March
                    // and one month of notice. 15 February and 15 March are before the request and
                    // add nothing. 15 April adds 1, but 1 is not more than the notice of 1. 15 May
                    // adds a second month and is returned.
                    if (cancellationDate.Date >= subscriptionStartDate.Value && cancellationDate.Date >= cancellationRequestDate.Date)
                        durationBetweenStartDateAndCancellationDate += subscriptionDuration;

                    //check if the cancellation date is before the request date
                    if (cancellationDate.Date < cancellationRequestDate.Date)
                        continue;

                    //If there is an earliest end date, check if the new cancellation date is earlier than this date
                    if (earliestEndDate != null && cancellationDate.Date < earliestEndDate.Value.Date)
                        continue;

                    //If there is a notice period, check that the cancellation date is after this.
                    if (noticePeriodDuration != null && ( (noticeDurationType == NoticeDurationType.Month && durationBetweenStartDateAndCancellationDate <= noticePeriodDuration) || (noticeDurationType == NoticeDurationType.Day && (cancellationDate.Date - cancellationRequestDate.Date).Days < noticePeriodDuration )))
                        continue;

                    // Reached only when all three limits are met. There is no cap on the number of
                    // steps, so subscriptionDuration must be positive for this point to be
                    // reached.
                    break;
                }
            }
            return cancellationDate;

        }
        
        internal DateTime GetNearestCollectionDateByMonths(DateTime cancellationRequestDate, DateTime? subscriptionStartDate
            , DateTime? earliestEndDate, int subscriptionDuration, int subscriptionStartDay)
        {
            // NotSet with a null notice duration turns the notice check into a no-op, leaving only
            // the request date and earliest end date as limits.
            return GetNearestCollectionDateByMonths(cancellationRequestDate, subscriptionStartDate
                , earliestEndDate, subscriptionDuration, subscriptionStartDay, NoticeDurationType.NotSet, null);
        }

        /// <summary>
        /// The first date is always included, so a count of 0 or less still yields one entry. Each
        /// later entry is subscriptionDuration days after the previous one. For example, a first
        /// date of 29 January, 3 dates and 14 days give 29 January, 12 February and 26 February.
        /// </summary>
        internal List<DateTime> GetCancellationDatesByDays(DateTime firstCancellationDate, int numberOfCancellationDates
            , int subscriptionDuration)
        {
            List<DateTime> cancellationList = new List<DateTime>();
            DateTime currCancellationDate = firstCancellationDate;
            int x = 0;
            //add the first cancellation date
            cancellationList.Add(currCancellationDate);
            x++;
            while (x < numberOfCancellationDates)
            {
                currCancellationDate = GetNextCollectionDateByDays(currCancellationDate, subscriptionDuration);
                cancellationList.Add(currCancellationDate);
                x++;
            }

            return cancellationList;
        }

        /// <summary>
        /// Each entry is one day before a collection date, which makes it the last covered day of a
        /// period. The next collection is computed with a null start date, so the same-month rule
        /// never applies and each step adds the full duration, rebuilt on subscriptionStartDay. For
        /// example, a first date of 15 May, 3 dates, duration 1 and start day 15 give 14 May, 14
        /// June and 14 July.
        /// </summary>
        internal List<DateTime> GetCancellationDatesByMonths(DateTime firstCancellationDate, int numberOfCancellationDates
            , int subscriptionDuration, int subscriptionStartDay)
        {
            List<DateTime> cancellationList = new List<DateTime>();
            DateTime currCancellationDate = firstCancellationDate;
            int x = 0;

            //add the first cancellation date
            //we subtract one day to cancel at the last day of the sub
            cancellationList.Add(currCancellationDate.AddDays(-1));
            x++;
            while (x < numberOfCancellationDates)
            {
                currCancellationDate = GetNextCollectionDateByMonths(null, currCancellationDate
                    , subscriptionDuration, subscriptionStartDay);

                //we subtract one day to cancel at the last day of the sub
                cancellationList.Add(currCancellationDate.AddDays(-1));
                x++;
            }

            return cancellationList;
        }

        #endregion

        #region Implementation for changeSub.FreezeContact

        /// <summary>
        /// Start dates are offered only for auto-renewing subscriptions of exactly one month. Any
        /// other case, a null request or a missing subscription returns the response with IsSuccess
        /// left at its default and no StartDates.
        /// </summary>
        public GetFreezeDatesResponse GetFreezeDates(GetFreezeDatesRequest request)
        {
            GetFreezeDatesResponse response = new GetFreezeDatesResponse();

            if (request != null)
            {
                CancellationSubscriptionDetails subscriptionDetails = CommonHelper.GetSubscriptionDetails(request.SubscriptionRef);
                if (subscriptionDetails != null)
                {
                    if(subscriptionDetails.AutoRenewInd)
                    {
                        if (subscriptionDetails.DurationType == NoticeDurationType.Month)
                        {
                            if(subscriptionDetails.Duration==1)
                            {
                                    response.StartDates = GetFreezeStartDatesByMonths(request, subscriptionDetails);
                                    response.IsSuccess = true;
                            }
                        }
                    }
                }
            }

            return response;
        }

        /// <summary>
        /// Auto-renewing subscriptions get end dates stepped on the subscription's own start day.
        /// Other subscriptions get dates derived only from the freeze start and the request's
        /// limits. A null request or a missing subscription returns the response as constructed.
        /// </summary>
        public GetFreezeEndDatesResponse GetFreezeEndDates(GetFreezeEndDatesRequest request)
        {
            GetFreezeEndDatesResponse response = new GetFreezeEndDatesResponse();

            if (request != null)
            {
                CancellationSubscriptionDetails subscriptionDetails = CommonHelper.GetSubscriptionDetails(request.SubscriptionRef);
                if (subscriptionDetails != null)
                {
                    if (subscriptionDetails.AutoRenewInd)
                    {
                        response.EndDates = GetFreezeEndDatesOfContinuousByMonths(request
                            , subscriptionDetails, request.FreezeStartDate);
                        response.IsSuccess = true;
                    }
                    else
                    {
                        response.EndDates =
                            GetFreezeEndDatesOfNonContinuous(request.FreezeStartDate, request.NumberOfFreezeDates, request.MinimumFreezePeriod, request.MaximumFreezePeriod, request.GreaterFrom);
                        response.IsSuccess = true;
                    }
                }
            }

            return response;
        }

        /// <summary>
        /// Loads all of the member's subscriptions and keeps those a freeze can act on.
        /// FreezeContact, ModifyFreezeContact and GetMembershipFeeCharges all use this result, so
        /// changing the filter changes all three.
        /// </summary>
        public Business.Subscriptions GetValidSubscriptionsForFreeze(int memberId)
        {
            Business.Subscriptions subscriptions = CommonHelper.GetMemberSubscriptions(memberId);

            // Keep subscriptions that are not In Arrears or Expired and are either continuous monthly subscriptions of one month
            // or non continuous monthly subscriptions with a duration greater than one month.
            // Subscriptions with status Nothing Due Yet and a single unpaid invoice are excluded.

            IEnumerable<Subscription> subs = subscriptions.Where(s => !s.HasStatus(SubscriptionStatus.In_Arrears)
                                                     && !s.HasStatus(SubscriptionStatus.Expired)
                                                     && (s.AutoRenewInd && s.durationTypeind == Constants.Subscriptions.DurationType.Monthly && s.Duration == 1
                                                         || !s.AutoRenewInd && s.Duration > 1
                                                             && s.durationTypeind == Constants.Subscriptions.DurationType.Monthly));
            // A Nothing Due Yet subscription whose only invoice is unpaid is removed; one with two
            // invoices, or whose single invoice is paid, stays. Except also returns distinct
            // elements, so a subscription listed twice appears once.
            subs = subs.Except(subs.Where(s => s.HasStatus(SubscriptionStatus.Nothing_Due_Yet) && s.SubscriptionInvoices != null && s.SubscriptionInvoices.Count == 1 && s.SubscriptionInvoices[0].StatusInd != Constants.SaleInvoice.StatusInd.Paid));

            // The filtering is deferred and runs when AddRange enumerates it.
            Business.Subscriptions validSubs = new Business.Subscriptions();
            validSubs.AddRange(subs);

            return validSubs;
        }

        /// <summary>
        /// Rejects the whole freeze before changing anything when the auto-renewing monthly
        /// subscriptions do not share one renewal day (the day after EndDate) or one duration. For
        /// example, subscriptions ending on the 14th and the 27th renew on the 15th and the 28th,
        /// so the exception is thrown. FreezeContact turns its message into the Failure message.
        /// Those subscriptions must have an EndDate, because .Value is read.
        /// </summary>
        internal void ProcessSubscriptions(FreezeContactRequest request, Business.Subscriptions subscriptions)
        {
            if (subscriptions.Where(d => d.AutoRenewInd && d.durationTypeind == Constants.Subscriptions.DurationType.Monthly).Select(d => d.EndDate.Value.AddDays(1).Day).Distinct().Count() > 1 || subscriptions.Where(d => d.AutoRenewInd && d.durationTypeind == Constants.Subscriptions.DurationType.Monthly).Select(c => c.Duration).Distinct().Count() > 1)
                throw new Exception("Contact has two or more monthly subscriptions which renew on different dates");
            
            // Each remaining subscription is frozen according to its kind: continuous ones move
            // the earliest end date, and the others move the end date.
            foreach (Subscription sub in subscriptions)
            {
                // If a sub wht pay time of individual member, then freeze needs to happen for that particular member, not the linked members ( which is the one passed in request.memberid ).

                if (sub.PrimaryMemberId > 0 && sub.ApplyToLinks && sub.MemberId != sub.PrimaryMemberId)
                    continue;

                // The in-memory subscription is updated by each freeze method after it writes,
                // though FreezeContact does not read the list again.
                if (sub.AutoRenewInd)
                {
                    FreezeContactForContinuousSubscription(request, sub);
                }
                else
                {
                    FreezeContactForNonContinuousSubscription(request, sub);
                }
            }
        }

        /// <summary>
        /// Freezes the member's subscriptions first, then schedules member actions. For each of
        /// status and price level given in the request, one action sets the freeze value at the
        /// freeze start and one, on the day after the freeze end, restores the value read before
        /// the freeze. Each action is logged and linked to AdditionalInfo. Any exception, including
        /// the renewal-day check in ProcessSubscriptions, returns Failure with its message, and
        /// earlier writes stay.
        /// </summary>
        public FreezeContactResponse FreezeContact(FreezeContactRequest request)
        {
            FreezeContactResponse response = new FreezeContactResponse();
            if (request != null)
            {
                try
                {
                    // Read before any change, so the restore actions use the member's pre-freeze
                    // status and price level.
                    MemberDetails details = CommonHelper.GetMemberDetails(request.MemberId);
                    // The same list of existing actions is passed to all four SaveMemberAction
                    // calls and is not reloaded between them.
                    List<MemberAction> currMemberActions = CommonHelper.GetMemberActions(request.MemberId);

                    Business.Subscriptions subscriptions = GetValidSubscriptionsForFreeze(request.MemberId);
                    ProcessSubscriptions(request, subscriptions);

                    //Set member's properties
                    int resultId;
                    // Status actions are created only when a freeze status is supplied. An empty
                    // value skips both the freeze action and the restore action.
                    if (!string.IsNullOrEmpty(request.StatusOnFreeze))
                    {
                        CommonHelper.SaveMemberAction(currMemberActions, ActionType.Status
                            , request.StatusOnFreeze, request.FreezeStartDate, request.MemberId
                            , request.UserId, out resultId);
                        CommonHelper.EventLogHelper.WriteEventLog(request.SiteId, (int)LogType.OBDEREN_MEMBER_ACTION_CREATED
                            , request.UserId, request.PcId, request.MemberId, 0, string.Format("Status added: {0}", request.StatusOnFreeze)
                            , "MembersActions", "", "", "");

                        // Links the action just created to the freeze with AdditionalInfo.
                        // resultId comes from the preceding SaveMemberAction.
                        CommonHelper.SaveMembersActionsAssociations(resultId, AssociationType.FreezeContact, request.AdditionalInfo);

                        // The restore date is the day after the freeze end; for example, a freeze
                        // ending 31 March restores on 1 April.
                        CommonHelper.SaveMemberAction(currMemberActions, ActionType.Status
                            , details.StatusId, request.FreezeEndDate.AddDays(1), request.MemberId
                            , request.UserId, out resultId);
                        CommonHelper.EventLogHelper.WriteEventLog(request.SiteId, (int)LogType.OBDEREN_MEMBER_ACTION_CREATED
                            , request.UserId, request.PcId, request.MemberId, 0, string.Format("Status added: {0}", details.StatusId)
                            , "MembersActions", "", "", "");
                        CommonHelper.SaveMembersActionsAssociations(resultId, AssociationType.FreezeContact, request.AdditionalInfo);

                        // resultId here is the restore action's id, so the reference names the
                        // second status action. It stays unset when no freeze status was given.
                        response.FreezeReference = string.Format("Freeze Member (MemberAction:{0})", resultId);
                    }

                    // Creates the same pair of actions for the price level, independently of the
                    // status block.
                    if (!string.IsNullOrEmpty(request.PriceLevelOnFreeze))
                    {
                        CommonHelper.SaveMemberAction(currMemberActions, ActionType.PriceLevel
                            , request.PriceLevelOnFreeze, request.FreezeStartDate, request.MemberId
                            , request.UserId, out resultId);
                        CommonHelper.EventLogHelper.WriteEventLog(request.SiteId, (int)LogType.OBDEREN_MEMBER_ACTION_CREATED
                            , request.UserId, request.PcId, request.MemberId, 0, string.Format("Price Level added: {0}", request.PriceLevelOnFreeze)
                            , "MembersActions", "", "", "");
                        CommonHelper.SaveMembersActionsAssociations(resultId, AssociationType.FreezeContact, request.AdditionalInfo);

                        // Restores the price level read before the freeze, on the day after the
                        // freeze end.
                        CommonHelper.SaveMemberAction(currMemberActions, ActionType.PriceLevel
                            , details.priceLevelId, request.FreezeEndDate.AddDays(1), request.MemberId
                            , request.UserId, out resultId);
                        CommonHelper.EventLogHelper.WriteEventLog(request.SiteId, (int)LogType.OBDEREN_MEMBER_ACTION_CREATED
                            , request.UserId, request.PcId, request.MemberId, 0, string.Format("Price Level added: {0}", details.priceLevelId)
                            , "MembersActions", "", "", "");
                        CommonHelper.SaveMembersActionsAssociations(resultId, AssociationType.FreezeContact, request.AdditionalInfo);
                    }

                    response.Result.ErrorMessage = null;
                    response.Result.SuccessFailure = SuccessFailure.Success;
                    return response;
                }
                catch (Exception ex)
                {
                    response.Result.ErrorMessage = ex.Message;
                    response.Result.SuccessFailure = SuccessFailure.Failure;
                    return response;
                }
            }
            // A null request returns the response as constructed, without a success or failure
            // being set here.
            return response;
        }


        /// <summary>
        /// Reverses a freeze through CommonHelper and logs it with the returned data. Any exception
        /// propagates to the caller; otherwise Success is returned without the data being inspected
        /// here.
        /// </summary>
        public UndoFreezeContactResponse UndoFreezeContact(ModifyFreezeContactRequest request)
        {
            UndoFreezeContactResponse response = new UndoFreezeContactResponse();

            DataSet undoDetails = CommonHelper.UndoFreezeContact(request);

            CommonHelper.WriteUndoFreezeEventLog(request, undoDetails);

            response.Result = new SuccessFailureWithMessage() { SuccessFailure = SuccessFailure.Success };
            return response;
        }

        /// <summary>
        /// Order matters: valid subscriptions are read, their dates are adjusted for the new
        /// freeze, the freeze record is changed, a fee is charged if the freeze got shorter, and
        /// then the log is written from the modification data. Exceptions propagate, since there is
        /// no catch here.
        /// </summary>
        public ModifyFreezeContactResponse ModifyFreezeContact(ModifyFreezeContactRequest request)
        {
            ModifyFreezeContactResponse response = new ModifyFreezeContactResponse();

            Business.Subscriptions subscriptions = GetValidSubscriptionsForFreeze(request.MemberId);

            //Update subs dates, psp in subs
            CommonHelper.AdjustSubDatesForFreezeModification(request, subscriptions);

            DataSet modifyDetails = CommonHelper.ModifyFreezeContact(request);

            // A fee is charged only when the new end is before the original end. If either date is
            // null, the lifted comparison is false and no fee is charged.
            if (request.FreezeEndDate < request.OriginalFreezeEndDate)
            {
                //get membership fee and create invoice accordingly
                ChargeMembershipFee(request);
            }

            //Event log generation for Modify Freeze
            CommonHelper.WriteModifyFreezeEventLog(request, modifyDetails);

            response.Result = new SuccessFailureWithMessage() { SuccessFailure = SuccessFailure.Success };
            return response;
        }

        /// <summary>
        /// Writes one sales invoice per subscription returned by GetMembershipFeeCharges, each with
        /// one product line per subscription product. The payment method comes from the site's
        /// DefaultPaymentMethod setting, or "CASH" when that is empty. OriginalFreezeEndDate must
        /// have a value, because .Value is read below.
        /// </summary>
        private void ChargeMembershipFee(ModifyFreezeContactRequest request)
        {
            // Calculate membership fee and charge for it when the freeze ends earlier than originally planned
            if (request.FreezeEndDate != null)
            {
                // Uses the assigned configuration source when there is one, otherwise a new
                // SystemConfigurations.
                ISystemConfigurations systemConfigData = SystemConfigurationData ?? new SystemConfigurations();
                string paymentMethodAbr = systemConfigData.GetConfigurationValue("DefaultPaymentMethod", request.SiteId);
                if (string.IsNullOrEmpty(paymentMethodAbr))
                {
                    paymentMethodAbr = "CASH";
                }

                // The invoice is flagged as a gift when someone other than the member pays, passed
                // as byte 1 or 0.
                bool IsGift = request.MemberId != request.PaidBy;

                // fetch details of subscriptions which has to be renewed as of the freezeEndDate - i.e. sub is ending during freeze
                List<SubscriptionDetailsResult> subscriptionDetails = GetMembershipFeeCharges(request.MemberId, request.FreezeEndDate.Value, request.OriginalFreezeEndDate.Value, request.PriceLevelId);

                foreach (SubscriptionDetailsResult subDetail in subscriptionDetails)
                {
                    // A new invoice number is taken from NextSalesInvoiceID for each subscription,
                    // so each charge gets its own invoice.
                    int salesInvoiceId = Convert.ToInt32(systemConfigData.RetrieveNextValue("NextSalesInvoiceID", request.SiteId, true).Value);
                    string desc = "Membership fee due for {0}";
                    // The description names the month of the new freeze end; a freeze ending 12
                    // March gives "Membership fee due for March". When the charge runs past one
                    // duration, it names the range from SelectedDate to SelectedEndDate in short
                    // months, such as "Mar - May". Month names follow the current culture.
                    string startDateName = request.FreezeEndDate.Value.ToString("MMMM");
                    if (subDetail.ChargingMoreThanDuration)
                        startDateName = String.Format("{0} - {1}", subDetail.SelectedDate.ToString("MMM"), subDetail.SelectedEndDate.ToString("MMM"));

                    ISaleInvoicesData _SalesInvoiceData = SalesInvoiceData ?? new SaleInvoices();
                    // The amount passed in this position is the sum of the products'
                    // discountedAmount rounded to 2 places, or zero when there is no product list.
                    decimal vatAmount = subDetail.lstMrmSubProducts != null ? Math.Round(subDetail.lstMrmSubProducts.Sum(c => c.discountedAmount), 2) : decimal.Zero;

                    //Insert into SalesInvoice
                    _SalesInvoiceData.InsertSalesInvoice(subDetail.SubscriptionRef.ToString(), salesInvoiceId.ToString(), request.MemberId,
                        subDetail.SelectedDate, paymentMethodAbr, decimal.Zero, subDetail.FinalPrice, request.UserId, request.SiteId,
                        Data.Subscriptions.GetInvoiceStatus(subDetail.FinalPrice), Convert.ToByte(IsGift ? 1 : 0), vatAmount, request.LocationInd, request.PcId, true, request.PaidBy, string.Format(desc, startDateName));

                    //Insert into SaleInvProduct - mass allocate cost against each product
                    int invProductNo = 1;
                    // Product lines are numbered from 1 in list order, each with its allocated and
                    // discounted amounts rounded to 2 places.
                    foreach (SubscriptionProductResult subProduct in subDetail.lstMrmSubProducts)
                    {
                        _SalesInvoiceData.InsertSalesInvProduct(salesInvoiceId, Math.Round(subProduct.AllocatedAmount, 2), Math.Round(subProduct.discountedAmount, 2),
                        request.PriceLevelId, invProductNo, subProduct.ProductID, subProduct.TimeBandID, subProduct.TaxCodeID, subProduct.Rate, Math.Round(subProduct.discountedAmount, 2));
                        invProductNo++;
                    }
                }
            }
        }

        /// <summary>
        /// Keeps auto-renewing, non-linked subscriptions whose original start is before the freeze
        /// end. The ApplyToLinks part reduces to !LinkInd, because both alternatives require it and
        /// together cover both ApplyToLinks values. A null OriginalStartDate makes the comparison
        /// false, so such subscriptions are left out.
        /// </summary>
        internal IEnumerable<Subscription> FilterValidMembershipsForCharges(Business.Subscriptions subs, DateTime freezeEndDate)
        {
            return subs.Where(d => d.AutoRenewInd && (!d.ApplyToLinks && !d.LinkInd || d.ApplyToLinks && !d.LinkInd) && d.OriginalStartDate < freezeEndDate);
        }

        /// <summary>
        /// This is the method which internally called in service and where all the calculation for membership charges 
        /// done after freeze contact
        /// Later can be implemented for lost contact
        /// Changes here should be fully tested also with OBDEREN as lots of other statements depend on them ( as this is also called in OBDEREN after freeze/lost )
        /// </summary>
        /// <param name="memberId"></param>
        /// <param name="freezeEndDate"></param>
        /// <param name="originalFreezeEndDate"></param>
        /// <param name="priceLevelId"></param>
        /// <returns></returns>
        public List<SubscriptionDetailsResult> GetMembershipFeeCharges(int memberId, DateTime freezeEndDate, DateTime originalFreezeEndDate, string priceLevelId)
        {
            int daysInPeriod;
            // Stays true while the charge runs to the subscription's next end date and becomes
            // false when that end is capped at the original freeze end. It is reset for each
            // subscription in the loop.
            bool ChargingMoreThanDuration = true;
            DateTime freezeFinalDate;
            List<SubscriptionDetailsResult> results = new List<SubscriptionDetailsResult>();
            // Uses the same freeze filter as FreezeContact, narrowed further by
            // FilterValidMembershipsForCharges.
            Business.Subscriptions subs = GetValidSubscriptionsForFreeze(memberId);
            foreach (Subscription sub in FilterValidMembershipsForCharges(subs, freezeEndDate))
            {
                ChargingMoreThanDuration = true;
                // Skipped when three things hold: the subscription was never moved (original start
                // equals current start), the new freeze end falls inside its current term, and an
                // invoice due on the original start date is paid. That term needs no new charge.
                if (sub.OriginalStartDate != null && sub.StartDate != null && sub.OriginalStartDate == sub.StartDate && freezeEndDate >= sub.OriginalStartDate && freezeEndDate <= sub.EndDate
                    && sub.SubscriptionInvoices.Where(d => d.DueDate == sub.OriginalStartDate && d.StatusInd == Constants.SaleInvoice.StatusInd.Paid).Count() > 0)
                {
                    continue;
                }

                // The first end date, stepping the current end by Duration months, that is on or
                // after the freeze end.
                freezeFinalDate = GetSubEndDateOnFreezeEndPeriod(freezeEndDate, sub.EndDate.Value, sub.Duration);

                // Example: a current end of 14 February, monthly, and a new freeze end of 10 March
                // give 14 March. With an original freeze end of 30 April it stays 14 March. With
                // an original end of 12 March it is capped to 12 March and
                // ChargingMoreThanDuration becomes false.
                if (freezeFinalDate > originalFreezeEndDate)
                {
                    freezeFinalDate = originalFreezeEndDate;
                    ChargingMoreThanDuration = false;
                }

                // Pricing starts at the new freeze end and carries the subscription's discount and
                // fixed-price settings. The first invoice id is passed, or 0 when there are no
                // invoices.
                SubscriptionDetailsResult subDetail = sub.GetDiscountedRenewalSubscriptionDetails(
                    new SubscriptionDetailsParameters()
                    {
                        StartDate = freezeEndDate,
                        SubscriptionRef = sub.SubscriptionRef,
                        IsDiscounted = sub.DiscountConfiguredInd,
                        DiscountUntil = sub.DiscountEndDate,
                        SalesInvoiceId = sub.SubscriptionInvoices.Count > 0 ? sub.SubscriptionInvoices.First().ID : 0,
                        IsFixPrice = sub.FixedPriceInd,
                        FixPriceUntil = sub.FixedPriceUntil,
                        PriceLevelId = priceLevelId,
                        MemberId = sub.MemberId,
                        SiteId = sub.SiteID,
                        SubTypeId = sub.SubTypeId
                    });

                // The end of the charged span, which ChargeMembershipFee uses in the description
                // range.
                subDetail.SelectedEndDate = freezeFinalDate;

                // Marked on the result only when the subscription's current start is after the
                // freeze end and the span was not capped.
                if (sub.StartDate > freezeEndDate && ChargingMoreThanDuration)
                    subDetail.ChargingMoreThanDuration = true;

                // Pro-rata subscriptions price each product for the span from the freeze end to
                // freezeFinalDate; the others use whole allocated amounts.
                if (sub.ProRataInd)
                {
                    daysInPeriod = 0;
                    // The day number passed on is that of the day after the final date; for
                    // example, a final date of 14 March gives 15. The start day is the freeze
                    // end's day.
                    DateTime selectedEndDate = freezeFinalDate.AddDays(1);
                    int finalDayOfMonth = selectedEndDate.Day;
                    int startDayOfMonth = freezeEndDate.Day;
                    decimal finalProductprice = 0;

                    for (int iProduct = 0; iProduct < subDetail.lstMrmSubProducts.Count; iProduct++)
                    {
                        SubscriptionProductResult product = subDetail.lstMrmSubProducts[iProduct];
                        // Price is swapped for AllocatedAmount during the calculation and restored
                        // afterwards. The product is then written back so that values set through
                        // ref are kept in the list.
                        decimal pCurrtemporarorprice = product.Price;
                        product.Price = product.AllocatedAmount;
                        decimal totalProductValue = sub.GetProRataMonthlyPrice(ref product, null, null,sub.Duration, finalDayOfMonth,
                            startDayOfMonth, freezeEndDate, freezeFinalDate, sub.AutoRenewInd ? 1 : 0, out daysInPeriod, 2, false);
                        product.Price = pCurrtemporarorprice;
                        subDetail.lstMrmSubProducts[iProduct] = product;
                        // When a discount or fixed price ended before the subscription's current
                        // start and the span is not capped, the charge is the pro-rata current
                        // term price plus the full price. Otherwise it is the calculated pro-rata
                        // total.
                        if (IsDiscountExpires(freezeEndDate, sub) && ChargingMoreThanDuration)
                        {
                            finalProductprice += product.ProRataCurrentTermPrice + product.Price;
                        }
                        else
                        {
                            finalProductprice += totalProductValue;
                        }
                    }
                    subDetail.FinalPrice = finalProductprice;
                }
                else
                {
                    decimal finalProductprice = 0;
                    for (int iProduct = 0; iProduct < subDetail.lstMrmSubProducts.Count; iProduct++)
                    {
                        SubscriptionProductResult product = subDetail.lstMrmSubProducts[iProduct];
                        // Non-pro-rata charges per product work like this. Discount expiry adds
                        // AllocatedAmount and Price. A term not yet started adds two allocated
                        // amounts, so 30 becomes 60. Any other case adds one allocated amount.
                        if (IsDiscountExpires(freezeEndDate, sub) && ChargingMoreThanDuration)
                        {
                            finalProductprice += product.AllocatedAmount + product.Price;
                        }
                        else if (sub.StartDate > freezeEndDate && ChargingMoreThanDuration)
                        {
                            finalProductprice += (product.AllocatedAmount * 2);
                        }
                        else finalProductprice += product.AllocatedAmount;
                    }
                    subDetail.FinalPrice = finalProductprice;
                }
                // The reference is set on the result again after pricing, matching the
                // subscription being charged.
                subDetail.SubscriptionRef = sub.SubscriptionRef;
                results.Add(subDetail);
            }

            return results;
        }

        /// <summary>
        /// True only when the subscription's start is after the freeze end and either the discount
        /// end date or a set fixed-price date (not null and not DateTime.MinValue) is before that
        /// start. For example, a start of 1 May, a freeze end of 10 April and a discount until 30
        /// April give true; a discount until 31 May gives false.
        /// </summary>
        private static bool IsDiscountExpires(DateTime freezeEndDate, Subscription sub)
        {
            return (sub.StartDate > freezeEndDate &&
                   ((sub.DiscountEndDate != null && sub.DiscountEndDate.Value < sub.StartDate)
                    ||
                    (sub.FixedPriceUntil != null && sub.FixedPriceUntil != DateTime.MinValue && sub.FixedPriceUntil != null && sub.FixedPriceUntil.Value < sub.StartDate)
                       ));
        }

        /// <summary>
        /// Steps the end date forward by duration months until it is not before the freeze end; an
        /// end date already on or after the freeze end is returned unchanged. When the original end
        /// is a month's last day, each step is moved to the last day of its month. duration must be
        /// positive for the loop to end.
        /// </summary>
        internal DateTime GetSubEndDateOnFreezeEndPeriod(DateTime freezeEndDate, DateTime subCurrentEndDate, int duration)
        {
            DateTime actualEndDate = subCurrentEndDate;
            while (freezeEndDate > actualEndDate)
            {
                actualEndDate = actualEndDate.AddMonths(duration);

                if (DateHelper.IsLastDayOfMonth(subCurrentEndDate) && !DateHelper.IsLastDayOfMonth(actualEndDate))
                {
                    // Moves the date to the last day of its month. From 30 May the first of June
                    // is 2 days ahead, so 1 day is added to give 31 May. From 30 April with
                    // duration 1 and a freeze end of 15 June, the steps are therefore 31 May and
                    // 30 June.
                    actualEndDate = actualEndDate.AddDays(new DateTime(actualEndDate.AddMonths(1).Year, actualEndDate.AddMonths(1).Month, 1).Subtract(actualEndDate).TotalDays - 1);
                }
            }
            return actualEndDate;
        }

        /// <summary>
        /// Only moves the earliest end date, and only when it is on or after the freeze start;
        /// otherwise nothing is written. The move is by whole months from
        /// CommonChangeSubHelper.GetFreezeDuration. The in-memory subscription is updated after the
        /// write and the log.
        /// </summary>
        internal void FreezeContactForContinuousSubscription(FreezeContactRequest request, Subscription subDetails)
        {
            if (request == null || subDetails == null)
                return;
            
            DateTime? subEndDate = null;

            if (subDetails.EarliestEndDate != null && subDetails.EarliestEndDate.Value.Date >= request.FreezeStartDate.Date)
            {
                int freezeDuration = CommonChangeSubHelper.GetFreezeDuration(subDetails.StartDate, subDetails.RenewalStopDate, request.FreezeStartDate, request.FreezeEndDate);
                DateTime expirationDate = subDetails.EarliestEndDate.Value;
                //if the old earliest end date is e.g. 29th Jan, we want the new earliest end date to be 28th March (for freezing from 15 to 25 Jan (modify freeze from 12 jan to 28 jan)).
                //we therefore need to make 01 March the starting point
                expirationDate = expirationDate.AddDays(1).AddMonths(freezeDuration);

                // Adding months from the day after and then taking a day off keeps month ends.
                // From 28 February in a common year with 1 month, 1 March becomes 1 April and then
                // 31 March, whereas adding a month directly would give 28 March.
                subEndDate = expirationDate.AddDays(-1);
            }

            if (subEndDate != null)
            {
                // The new earliest end date is passed with a null end date; the non-continuous
                // path passes them the other way round.
                CommonHelper.FreezeContact(subDetails.SubscriptionRef, subEndDate, null);
                string logMessage = string.Format("{0}-{1} was modified by a freeze workflow ({2}-{3})"
                        , subDetails.SubTypeId, subDetails.Description
                        , request.WorkflowName, request.WorkflowDescription);
                // Old and new dates are logged as dd/MM/yyyy under the field "Earliest End Date".
                CommonHelper.EventLogHelper.WriteEventLog(request.SiteId, (int)LogType.OBDEREN_SUBSCRIPTION_MODIFIED
                        , request.UserId, request.PcId, request.MemberId, 0, logMessage
                        , "Subscription Allocation", "Earliest End Date"
                        , subDetails.EarliestEndDate.Value.ToString("dd/MM/yyyy"), subEndDate.Value.ToString("dd/MM/yyyy"));

                // Keeps the in-memory subscription in step with the stored value.
                subDetails.EarliestEndDate = subEndDate;
            }
        }

        /// <summary>
        /// Requires both a start date and an end date. The new end date comes from
        /// GetSubscriptionEndDate and is written, logged under "End Date" and copied to the
        /// in-memory subscription. No write happens when GetSubscriptionEndDate returns null.
        /// </summary>
        internal void FreezeContactForNonContinuousSubscription(FreezeContactRequest request, Subscription sub)
        {
            if (request == null || sub == null)
                return;

            if (sub.StartDate != null && sub.EndDate != null)
            {
                // check where freezeStartDate is
                DateTime? subscriptionEndDate = this.GetSubscriptionEndDate(request, sub);
                //if a new end date was calculated, extend the subscription
                if (subscriptionEndDate != null)
                {
                    CommonHelper.FreezeContact(sub.SubscriptionRef, null, subscriptionEndDate);
                    string logMessage = string.Format("{0}-{1} was modified by a freeze workflow ({2}-{3})"
                        , sub.SubTypeId, sub.Description
                        , request.WorkflowName, request.WorkflowDescription);
                    CommonHelper.EventLogHelper.WriteEventLog(request.SiteId, (int)LogType.OBDEREN_SUBSCRIPTION_MODIFIED
                        , request.UserId, request.PcId, request.MemberId, 0, logMessage
                        , "Subscription Allocation", "End Date"
                        , sub.EndDate.Value.ToString("dd/MM/yyyy"), subscriptionEndDate.Value.ToString("dd/MM/yyyy"));
                    sub.EndDate = subscriptionEndDate;
                }
            }
        }

        /// <summary>
        /// Get the new sub end date from a freeze contact on a Non Continuous subscription.
        /// The freeze contact request must already exist.
        /// </summary>
        /// <param name="request">The request sent from OBDEREN with the Freeze Date details</param>
        /// <param name="nonContinuousSubscription">The non continuous subscription being frozen.</param>
        /// <returns>NULL if the sub does not need to be modified.</returns>
        internal DateTime? GetSubscriptionEndDate(FreezeContactRequest request, Subscription nonContinuousSubscription)
        {
            // Stays null when the freeze does not overlap the subscription, for example when it
            // ends before the start or starts after the end.
            DateTime? subscriptionEndDate = null;
            
            //Check if the freeze is in the middle of the subscription duration
            if (request.FreezeStartDate >= nonContinuousSubscription.StartDate && request.FreezeEndDate <= nonContinuousSubscription.EndDate)
            {
                // When the freeze lies wholly inside the subscription, the end date moves by the
                // freeze length in months.
                subscriptionEndDate = ExtendEndDateByMonths(nonContinuousSubscription.EndDate.Value, request.FreezeStartDate, request.FreezeEndDate);
            }
            //Check if the freeze starts before the subscription and ends after the sub end date
            else if (request.FreezeStartDate < nonContinuousSubscription.StartDate && request.FreezeEndDate > nonContinuousSubscription.EndDate)
            {
                // When the freeze covers the whole subscription, the new end is the freeze end
                // plus the subscription's own length in months.
                subscriptionEndDate = ExtendEndDateByMonths(request.FreezeEndDate, nonContinuousSubscription.StartDate.Value.Date, nonContinuousSubscription.EndDate.Value.Date);
            }
            else if (request.FreezeStartDate >= nonContinuousSubscription.StartDate && request.FreezeStartDate < nonContinuousSubscription.EndDate)//Check if the freeze starts in the middle of the sub
            {
                // More than 3 days left after the freeze start gives a month-based extension; 3
                // days or fewer give a day-based one. For example, with an end of 30 April and a
                // freeze from 28 April to 15 June, 2 days remain, so 15 June plus 2 days plus 1
                // gives 18 June.
                if (nonContinuousSubscription.EndDate.Value.Subtract(request.FreezeStartDate).TotalDays > 3)
                {
                    subscriptionEndDate = ExtendEndDateByMonths(nonContinuousSubscription.EndDate.Value.Date, request.FreezeStartDate, request.FreezeEndDate);
                }
                else
                {
                    // The arguments are arranged so the result is the freeze end plus the days
                    // left between the freeze start and the subscription end.
                    subscriptionEndDate = ExtendEndDateByDays(request.FreezeEndDate, request.FreezeStartDate, nonContinuousSubscription.EndDate.Value);
                    if (subscriptionEndDate != null)
                        subscriptionEndDate = subscriptionEndDate.Value.AddDays(1);
                }
            }
            else if (nonContinuousSubscription.StartDate >= request.FreezeStartDate && nonContinuousSubscription.StartDate < request.FreezeEndDate)
            {
                // When the subscription starts during the freeze and ends after it, the new end is
                // the freeze end plus the subscription's length in months.
                subscriptionEndDate = ExtendEndDateByMonths(request.FreezeEndDate, nonContinuousSubscription.StartDate.Value.Date, nonContinuousSubscription.EndDate.Value.Date);
            }

            return subscriptionEndDate;
        }

        /// <summary>
        /// Builds NumberOfFreezeDates start dates. The first is the nearest collection on or after
        /// the request date plus the notice days, or plus one day when there is no notice. Each
        /// later date steps by the duration with a null start, so the same-month rule does not
        /// apply. A count of 0 returns an empty list.
        /// </summary>
        internal List<DateTime> GetFreezeStartDatesByMonths(GetFreezeDatesRequest request
            , CancellationSubscriptionDetails subscriptionDetails)
        {
            if (request == null || subscriptionDetails == null)
                return null;

            List<DateTime> startDates = new List<DateTime>();

            //find next collection date based on freeze request date. The request date must be date after the freezeNoticePeriod
            //if the freeze notice period are 0. Then 1 days from today is the earliest date.
            DateTime requestDate = DateTime.MinValue;
            DateTime currDate = DateTime.MinValue;
            int x = 0;
            while (x < request.NumberOfFreezeDates)
            {
                if (x == 0)
                {
                    requestDate = DateTime.MinValue;
                    if (request.FreezeNoticeInDays > 0)
                    {
                        // Example: a request on 10 March with 14 days of notice gives 24 March as
                        // the earliest acceptable date.
                        requestDate = request.FreezeRequestDate.AddDays(request.FreezeNoticeInDays);
                    }
                    else requestDate = request.FreezeRequestDate.AddDays(1);


                    // When the subscription starts after that date, one day before its start is
                    // passed as the start date to the collection search.
                    if (subscriptionDetails.StartDate > requestDate)
                    {
                        currDate = GetNearestCollectionDateByMonths(requestDate
                        , subscriptionDetails.StartDate.Value.AddDays(-1), subscriptionDetails.Duration
                        , subscriptionDetails.StartDay);
                    }
                    else currDate = GetNearestCollectionDateByMonths(requestDate
                        , subscriptionDetails.StartDate, subscriptionDetails.Duration
                        , subscriptionDetails.StartDay);
                }
                else
                {
                    currDate = GetNextCollectionDateByMonths(null, currDate, subscriptionDetails.Duration
                        , subscriptionDetails.StartDay);
                }

                startDates.Add(currDate);
                x++;
            }

            return startDates;
        }

        /// <summary>
        /// monthsCounter goes up by one per step, whatever the duration, including for skipped
        /// steps, and is compared with the minimum and maximum. Each accepted entry is one day
        /// before a collection date. Example: freeze start 15 March, start day 15, duration 1,
        /// minimum 2, maximum 3, five dates. 15 April is below the minimum, 14 May and 14 June are
        /// added, and 15 July exceeds the maximum and ends the loop.
        /// </summary>
        internal List<DateTime> GetFreezeEndDatesOfContinuousByMonths(GetFreezeEndDatesRequest request
            , CancellationSubscriptionDetails subscriptionDetails, DateTime freezeStartDate)
        {
            if (request == null || subscriptionDetails == null)
                return null;

            List<DateTime> dates = new List<DateTime>();
           
            //needed to determine where we are in the process so the max is only applied to the
            //right amount of dates
            int monthsCounter = 0;

            DateTime currDate = freezeStartDate;
            int x = 0;
            while (x < request.NumberOfFreezeDates)
            {
                currDate = GetNextCollectionDateByMonths(null, currDate, subscriptionDetails.Duration
                    , subscriptionDetails.StartDay);
                monthsCounter += 1;

                // Dates whose last day is on or before GreaterFrom are skipped but still count
                // towards the minimum and maximum.
                if (request.GreaterFrom != null && currDate.AddDays(-1) <= request.GreaterFrom.Value)
                    continue;

                if (monthsCounter >= request.MinimumFreezePeriod)
                {

                    if (request.MaximumFreezePeriod != null && request.MaximumFreezePeriod > 0)
                    {
                        if (monthsCounter <= request.MaximumFreezePeriod.GetValueOrDefault() && request.MaximumFreezePeriod != null)
                        {
                            dates.Add(currDate.AddDays(-1));
                        }
                        else break;
                    }
                    else
                    {

                        dates.Add(currDate.AddDays(-1));
                    }

                    x++;
                }
            }

            return dates;
        }

        /// <summary>
        /// Freeze starts late in a month move to the first of the next month: a day over 28, or two
        /// or fewer days left. In a 28-day February, 26 February moves to 1 March while 25 February
        /// stays. The freeze length in months from CommonChangeSubHelper.GetFreezeDuration is then
        /// added to endDate through NextEndDate. A length of 0 makes NextEndDate return
        /// DateTime.MinValue.
        /// </summary>
        internal DateTime ExtendEndDateByMonths(DateTime endDate, DateTime freezeStart, DateTime freezeEnd)
        {
            int monthDays = DateTime.DaysInMonth(freezeStart.Year, freezeStart.Month);
            if (!(freezeStart.Day <= 28 && monthDays - freezeStart.Day > 2) || freezeStart.Day == monthDays)
            {
                freezeStart = new DateTime(freezeStart.Year, freezeStart.Month, monthDays).AddDays(1);
            }

            int freezeDuration = CommonChangeSubHelper.GetFreezeDuration(freezeStart, freezeEnd);
            return NextEndDate(endDate, freezeDuration, freezeDuration, default(int?), false);
        }

        /// <summary>
        /// Adds the exact span between the two values, fractions of a day included; 28 April to 30
        /// April adds 2 days.
        /// </summary>
        internal DateTime ExtendEndDateByDays(DateTime endDate, DateTime freezeStart, DateTime freezeEnd)
        {
            double diffDays = (freezeEnd - freezeStart).TotalDays;
            return endDate.AddDays(diffDays);
        }

        /// <summary>
        /// Steps months from freezeStartDate and collects dates from the minimum month onward, up
        /// to numberOfFreezeDates or the maximum, returning only the first; DateTime.MinValue comes
        /// back when none is collected. Dates on day 29 or later count as month end, and each of
        /// their steps goes through the month's last day and CommonChangeSubHelper.AddOneMonth.
        /// deductOneDay removes a day only for dates that are not month end. Example: 10 May with 2
        /// and 2 gives 10 July.
        /// </summary>
        internal DateTime NextEndDate(DateTime freezeStartDate, int numberOfFreezeDates
                                        , int minimumFreezePeriod, int? maximumFreezePeriod, bool deductOneDay)
        {
            List<DateTime> dates = new List<DateTime>();
            int months = 0;
            bool isEndOfMonth = false;

            if (freezeStartDate.Day == DateTime.DaysInMonth(freezeStartDate.Year, freezeStartDate.Month))
            {
                isEndOfMonth = true;
            }
            else if (freezeStartDate.Day > 28)
            {
                isEndOfMonth = true;
            }
            else
            {
                isEndOfMonth = false;
            }

            DateTime updatedDate = freezeStartDate;
            
            int i = 0;
            while (i < numberOfFreezeDates)
            {
                months++;
                if (isEndOfMonth)
                {
                    updatedDate = CommonChangeSubHelper.AddOneMonth(new DateTime(updatedDate.Year, updatedDate.Month, DateTime.DaysInMonth(updatedDate.Year, updatedDate.Month)));
                }
                else
                {
                    updatedDate = updatedDate.AddMonths(1);
                }

                if (months >= minimumFreezePeriod)
                {
                    if (maximumFreezePeriod.HasValue && maximumFreezePeriod.Value > 0)
                    {
                        if (months <= maximumFreezePeriod.GetValueOrDefault())
                        {
                            dates.Add(updatedDate.AddDays(deductOneDay && !isEndOfMonth ? -1 : 0));
                        }
                        else break;

                    }
                    else
                    {
                        dates.Add(updatedDate.AddDays(deductOneDay && !isEndOfMonth ? -1 : 0));
                    }
                    i++;
                }
            }

            return dates.FirstOrDefault();

        }

        /// <summary>
        /// Anchors on the freeze start's day. Each step adds a month to a running date, rebuilds it
        /// on that day clamped to the month length, and subtracts one day. From 31 January,
        /// February gives 27 February and March gives 30 March. Steps on or before greaterFrom are
        /// skipped but counted, and the minimum and maximum work as in
        /// GetFreezeEndDatesOfContinuousByMonths.
        /// </summary>
        internal List<DateTime> GetFreezeEndDatesOfNonContinuous(DateTime freezeStartDate, int numberOfFreezeDates
            , int minimumFreezePeriod, int? maximumFreezePeriod, DateTime? greaterFrom)
        {
            List<DateTime> dates = new List<DateTime>();
            int subscriptionStartDay = freezeStartDate.Day;
            int monthDays = DateTime.DaysInMonth(freezeStartDate.Year, freezeStartDate.Month);
            DateTime updatedDate = freezeStartDate;
            DateTime calculatedDate = freezeStartDate;
            int months = 0;
            int i = 0;
            while (i < numberOfFreezeDates)
            {
                months++;
                updatedDate = updatedDate.AddMonths(1);
                int days = DateTime.DaysInMonth(updatedDate.Year, updatedDate.Month);
                if (subscriptionStartDay <= days)
                {
                    calculatedDate = new DateTime(updatedDate.Year, updatedDate.Month, subscriptionStartDay).AddDays(-1);
                }
                else
                {
                    calculatedDate = new DateTime(updatedDate.Year, updatedDate.Month, days).AddDays(-1);
                }

                if (greaterFrom.HasValue && calculatedDate <= greaterFrom.Value)
                    continue;

                if (months >= minimumFreezePeriod)
                {
                    if (maximumFreezePeriod.HasValue && maximumFreezePeriod.Value > 0)
                    {
                        if (months <= maximumFreezePeriod.GetValueOrDefault())
                        {
                            dates.Add(calculatedDate);
                        }
                        else break;

                    }
                    else
                    {
                        dates.Add(calculatedDate);
                    }
                    i++;
                }
            }

            return dates;
        }

        /// <summary>
        /// Used by the freeze start search. There is no earliest end date and no notice period, so
        /// the first collection on or after requestDate is returned.
        /// </summary>
        internal DateTime GetNearestCollectionDateByMonths(DateTime requestDate, DateTime? subscriptionStartDate
            , int subscriptionDuration, int subscriptionStartDay)
        {
            return GetNearestCollectionDateByMonths(requestDate, subscriptionStartDate
                , null, subscriptionDuration, subscriptionStartDay, NoticeDurationType.NotSet, null);
        }

        #endregion

        /// <summary>
        /// Created on first read from the stored connection settings and reused afterwards.
        /// Assigning a value replaces it, and assigning null makes the next read build a new
        /// default instance.
        /// </summary>
        public ICommonChangeSubHelper CommonHelper
        {
            get
            {
                _commonHelper = _commonHelper ??
                    new CommonChangeSubHelper(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
                return _commonHelper;
            }
            set { _commonHelper = value; }
        }
    }
}
