/*
 * Data access for the subscription lifecycle: it reads subscription types and valid type groups,
 * checks whether a type can be assigned or bought, finds and deletes unverified subscriptions,
 * updates usage, reads prices, changes renewal and end dates, and loads a member's subscriptions
 * with their products. Every public method starts with ResetParameters, adds its inputs to the
 * parameter set shared through the inherited base data object, and then runs a stored procedure or
 * a scalar function. Readers are walked row by row and mapped into transport objects. Where
 * ExecuteStoredProcWithErrorDetails raises a SqlAppException, the change methods turn it into a
 * SuccessFailureWithMessage instead of throwing.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Errors;
using MeldaRen.Core.Constants;
using MeldaRen.Core.HelperClasses;
using System.ServiceModel;
using MeldaRen.Core.LoyaltyLink.StoredProcedure;
using MeldaRen.Core.MemberReference;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.QueryObjects;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Utilities;

namespace MeldaRen.Core.Data
{
    public partial class Subscriptions : BaseDataObject, ISubscriptionData
    {
        #region GetAllSubscriptions

        /// <summary>
        /// GetAllSubscriptionTypes
        /// </summary>
        /// <param name="subscriptionTypeGroupIds"></param>
        /// <returns></returns>
        public List<SubscriptionType> GetAllSubscriptionTypes(List<string> subscriptionTypeGroupIds)
        {
            // The parameter set lives on this object and is shared by every method in the class,
            // so it is reset before this call adds its own inputs.
            ResetParameters();
            // All group IDs go to the procedure as one comma-separated string, for example
            // ["A","B"] becomes "A,B". An empty list sends an empty string, and a null list throws
            // before any database call is made.
            SetInputParameter("@SubscriptionTypeGroupIDs", SqlDbType.NVarChar, string.Join(",", subscriptionTypeGroupIds.ToArray()));
            using (var reader = base.ExecuteStoredProc("GCUSP_GetSubscriptionTypes"))
            {
                var returnItems = new List<SubscriptionType>();
                // The procedure returns one row per subscription type and group pair. Consecutive
                // rows with the same ID are folded into a single SubscriptionType, so this relies
                // on rows for one type arriving together; if they were interleaved, the same type
                // would appear more than once.
                string previousSubTypeId = null;
                while (reader.Read())
                {
                    var theSubTypeId = Convert.ToString(reader["ID"]);
                    // Convert.ToString turns null or DBNull into an empty string, never null, so
                    // the first row can never match the initial null and always starts a new type.
                    var isSameSubType = previousSubTypeId == theSubTypeId;
                    if (isSameSubType == true)
                    {
                        // Last() cannot fail here, because a match is only possible after an
                        // earlier row has added at least one item. Each extra row for the same
                        // type adds only another group.
                        returnItems.Last().SubscriptionTypeGroups.Add(this.CreateSubscriptionTypeGroup(reader));
                    }
                    else
                    {
                        // The first row of a type fills in every type-level field. Group details
                        // come from the same row through CreateSubscriptionTypeGroup. The colours
                        // become an empty string when the column is DBNull, and otherwise their
                        // integer value is turned into a hex string by ColorHelper. Priority,
                        // PreventConcurrencyInd and AutoRenewInd are null when the result set
                        // lacks the column or the value is DBNull, so older result shapes still
                        // map.
                        returnItems.Add(new SubscriptionType()
                        {
                            //SubType Populated here
                            SubTypeId = theSubTypeId,
                            Description = Convert.ToString(reader[Description]),
                            SecondLanguageDescription = Convert.ToString(reader[SecondLanguageDescription]),
                            ProRataInd = Convert.ToBoolean(reader[ProRataInd]),
                            Instalments = Convert.ToInt32(reader[Instalments]),
                            Duration = Convert.ToInt32(reader[Duration]),
                            DurationType = (MeldaRen.Core.Constants.Subscriptions.DurationType)Convert.ToInt32(reader[DurationTypeInd]),
                            PaymentMethodId = Convert.ToString(reader["PaymentMethodID"]),
                            PaymentMethodDescription = Convert.ToString(reader["PaymentMethodDescription"]),
                            EFTSystemID = ((EFTSystemInd)Convert.ToInt32(reader["EFTSystemID"])),
                            //SubTypeGroups created from here
                            SubscriptionTypeGroups = new List<SubscriptionTypeGroup>() { this.CreateSubscriptionTypeGroup(reader) },
                            AllowDuplicate = Convert.ToBoolean(reader[AllowDuplicateSubscriptions]),
                            ApplyToLinks = Convert.ToBoolean(reader[ApplyToLinksInd]),
                            ApplyToCorporateLink = Convert.ToBoolean(reader[ApplyToCorporateLinksInd]),
                            CollectionInterface = (MeldaRen.Core.Constants.Subscriptions.CollectionInterfaceInd)(Convert.ToInt32(reader[CollectionInterfaceInd])),
                            RestrictToCorporateLink = Convert.ToBoolean(reader[RestrictToCorporateLinkInd]),
                            SiteGroupId = Convert.ToString(reader["SiteGroupId"]),
                            BackColor = reader[BackColor] != DBNull.Value ? HelperClasses.ColorHelper.ColorHexConverter(Convert.ToInt32(reader[BackColor])) : "",
                            ForeColor = reader[ForeColor] != DBNull.Value ? HelperClasses.ColorHelper.ColorHexConverter(Convert.ToInt32(reader[ForeColor])) : "",
                            Priority = ColumnExists(Priority, reader) && reader[Priority] != DBNull.Value ? (int?)Convert.ToInt32(reader[Priority]) : null,
                            PreventConcurrencyInd = ColumnExists(PreventConcurrencyInd, reader) && reader[PreventConcurrencyInd] != DBNull.Value ?
                                                    (int?)Convert.ToInt32(reader[PreventConcurrencyInd]) : null,
                            AutoRenewInd = ColumnExists(AutoRenewInd, reader) && reader[AutoRenewInd] != DBNull.Value ? (int?)Convert.ToInt32(reader[AutoRenewInd]) : null                           
                        });
                    }
                    // This is updated after both branches, so the next row is always compared with
                    // the row just read, not with the first row of the type.
                    previousSubTypeId = theSubTypeId;
                }
                // The method returns inside the using block, so the reader is disposed as the list
                // is handed back.
                return returnItems;
            }
        }

        #endregion
        #region CanAssignSubTypeToMember [OLD]

        /// <summary>
        /// CanAssignSubTypeToMember
        /// </summary>
        /// <param name="memberId"></param>
        /// <param name="subTypeId"></param>
        /// <param name="startDate"></param>
        /// <returns></returns>
        public object CanAssignSubTypeToMember(int memberId, string subTypeId, DateTime startDate)
        {
            // This calls the scalar function through text SQL rather than a stored procedure, so
            // the @-names in the statement must match the parameter names set below. The raw
            // object from ExecuteScalar is returned unconverted, and the caller must read it.
            ResetParameters();
            object val = null;
            string sSql = "SELECT [dbo].GCUDF_CanAssignSubTypeToMember(@MemberID, @SubTypeID, @StartDate)";
            SetInputParameter("@MemberID", SqlDbType.Int, memberId);
            // The sub type ID is sent as NVarChar of length 15, matching the other sub type ID
            // parameters in this region.
            SetInputParameter("@SubTypeID", SqlDbType.NVarChar, 15, subTypeId);
            SetInputParameter("@StartDate", SqlDbType.DateTime, startDate);
            val = base.ExecuteScalar(sSql, CommandType.Text);
            return val;
        }

        /// <summary>
        /// CanAssignSubTypeToLinkedMember
        /// </summary>
        /// <param name="memberId"></param>
        /// <param name="subTypeId"></param>
        /// <param name="startDate"></param>
        /// <returns></returns>
        public object CanAssignSubTypeToLinkedMember(int memberId, string subTypeId, DateTime startDate)
        {
            // This is the same pattern as the member check above, but it calls the linked-member
            // function. It takes the same three inputs and returns the uninterpreted scalar.
            ResetParameters();
            object val = null;
            string sSql = "SELECT [dbo].GCUDF_CanAssignSubTypeToLinkedMember(@MemberID, @SubTypeID, @StartDate)";
            SetInputParameter("@MemberID", SqlDbType.Int, memberId);
            SetInputParameter("@SubTypeID", SqlDbType.NVarChar, 15, subTypeId);
            SetInputParameter("@StartDate", SqlDbType.DateTime, startDate);
            val = base.ExecuteScalar(sSql, CommandType.Text);
            return val;
        }

        #endregion
        #region CanAssignSubTypeToMember

        /// <summary>
        /// CanAssignSubTypeToMember
        /// </summary>
        /// <param name="memberId"></param>
        /// <param name="subTypeId"></param>
        /// <param name="startDate"></param>
        /// <param name="paymentMethodId"></param>
        /// <param name="checkLinkedMember"></param>
        /// <returns></returns>
        public int CanAssignSubTypeToMember(int memberId, string subTypeId, DateTime startDate, string paymentMethodId, byte checkLinkedMember)
        {
            // The stored procedure version returns an int code. Optional inputs are left out
            // entirely instead of being sent as null, so the procedure's own defaults apply to
            // them.
            ResetParameters();
            SetInputParameter("@MemberID", SqlDbType.Int, memberId);
            SetInputParameter("@SubTypeID", SqlDbType.NVarChar, 15, subTypeId);
            SetInputParameter("@StartDate", SqlDbType.DateTime, startDate);
            // A null or empty payment method ID means the @PaymentMethodId parameter is never
            // added.
            if (!string.IsNullOrEmpty(paymentMethodId))
                SetInputParameter("@PaymentMethodId", SqlDbType.NVarChar, 15, paymentMethodId);
            // @CheckLinkedTo is only sent when the flag is exactly 1. A value of 0, or any other
            // byte such as 2, leaves the parameter to the procedure's default.
            if (checkLinkedMember == 1)
                SetInputParameter("@CheckLinkedTo", SqlDbType.TinyInt, checkLinkedMember);
            // Convert.ToInt32 turns a null scalar, meaning no row, into 0. A DBNull value would
            // throw instead.
            return Convert.ToInt32(base.ExecuteScalar("GCUSP_CheckAssignSubTypeToMember", CommandType.StoredProcedure));
        }


        #endregion

        #region GetValidSubTypeGroups

        /// <summary>
        /// GetValidSubTypeGroups
        /// </summary>
        /// <param name="applicationId"></param>
        /// <param name="siteIds"></param>
        /// <returns></returns>
        public Dictionary<string, SubTypeGroupDescription> GetValidSubTypeGroups(string applicationId, string siteIds)
        {
            // The application ID is capped at 15 characters, while the site ID list goes as
            // NVarChar with no length given.
            ResetParameters();
            SetInputParameter("@AppId", SqlDbType.NVarChar, 15, applicationId);
            SetInputParameter("@SiteIds", SqlDbType.NVarChar, siteIds);
            using (var reader = base.ExecuteStoredProc("GCUSP_GetValidSubTypeGroupList"))
            {
                // Results are keyed by group ID. Dictionary.Add throws ArgumentException if the
                // procedure returns the same ID twice.
                Dictionary<string, SubTypeGroupDescription> retVal = new Dictionary<string, SubTypeGroupDescription>();
                while (reader.Read())
                {
                    // Each text column becomes null, not an empty string, when IsNotNull is false
                    // for it. Callers can therefore tell a missing description from a blank one.
                    retVal.Add(Convert.ToString(reader["ID"]),
                                new SubTypeGroupDescription()
                                {
                                    Description = reader[Description].IsNotNull() ? Convert.ToString(reader[Description]) : null,
                                    SecondLanguageDescription = reader[SecondLanguageDescription].IsNotNull() ? Convert.ToString(reader[SecondLanguageDescription]) : null,
                                    WebComments = reader[WebComments].IsNotNull() ? Convert.ToString(reader[WebComments]) : null,
                                    WebCommentsSecondLanguage = reader[WebCommentsSecondLanguage].IsNotNull() ? Convert.ToString(reader[WebCommentsSecondLanguage]) : null
                                });
                }
                return retVal;
            }
        }

        #endregion

        #region CheckSubscriptionValid

        /// <summary>
        /// CheckSubscriptionValid
        /// </summary>
        /// <param name="genderId"></param>
        /// <param name="priceLevelId"></param>
        /// <param name="subId"></param>
        /// <returns></returns>
        public MeldaRen.Core.Constants.Subscriptions.SubRestriction CheckSubscriptionValid(int genderId, string priceLevelId, string subId)
        {
            // This collects every restriction name the procedure returns and reduces them to one
            // SubRestriction value. Gender together with purchase-not-allowed gives
            // AllRestrictionsApply; only one of them gives Gender or PurchaseNotAllowed; neither
            // gives None.
            this.ResetParameters();
            this.SetInputParameter("@genderId", SqlDbType.TinyInt, genderId);
            this.SetInputParameter("@PriceLevelID", SqlDbType.NVarChar, priceLevelId);
            this.SetInputParameter("@SubTypeID", SqlDbType.NVarChar, subId);
            // None is the result when the reader is null, has no rows, or returns only names other
            // than the two checked below.
            MeldaRen.Core.Constants.Subscriptions.SubRestriction retVal = MeldaRen.Core.Constants.Subscriptions.SubRestriction.None;
            List<string> restrictionTypes = new List<string>();
            using (SqlDataReader reader = base.ExecuteStoredProc("GCUSP_CheckSubscriptionValid"))
            {
                if (reader != null && reader.HasRows)
                {
                    while (reader.Read())
                    {
                        // All rows are read before any decision is made, so the result does not
                        // depend on the order of the rows.
                        restrictionTypes.Add(reader["restrictionType"].ToString());
                    }

                    // List.Contains compares strings exactly, including case, so
                    // "genderrestriction" would not count. Both names must be present for the
                    // combined value, and this branch is checked first so it wins over the single
                    // ones.
                    if (restrictionTypes.Contains("GenderRestriction")
                       && restrictionTypes.Contains("PurchaseNotAllowedRestriction"))
                    {
                        retVal = MeldaRen.Core.Constants.Subscriptions.SubRestriction.AllRestrictionsApply;
                    }
                    else if (restrictionTypes.Contains("GenderRestriction"))
                    {
                        retVal = MeldaRen.Core.Constants.Subscriptions.SubRestriction.Gender;
                    }
                    else if (restrictionTypes.Contains("PurchaseNotAllowedRestriction"))
                    {
                        retVal = MeldaRen.Core.Constants.Subscriptions.SubRestriction.PurchaseNotAllowed;
                    }
                }
            }
            return retVal;
        }

        #endregion

        #region DeleteUnVerifiedSubscriptions

        /// <summary>
        /// Gets a list of subscription details for validating / deleting with another function call.
        /// </summary>
        /// <param name="siteList"></param>
        /// <param name="minutesForCutOff"></param>
        /// <returns></returns>
        public List<SubscriptionDetailsResult> GetUnVerifiedSubscriptions(List<string> siteList, int minutesForCutOff)
        {
            // This returns the invoice, sub type and site of each unverified subscription so that
            // another call can validate or delete them. The cut-off is passed in minutes, and the
            // procedure itself works out the time it stands for.
            this.ResetParameters();

            // The site IDs are sent as a single comma-separated string, for example ["1","2"]
            // becomes "1,2".
            this.SetInputParameter("@SiteList", SqlDbType.NVarChar, string.Join(",", siteList.ToArray()));
            this.SetInputParameter("@MinutesForCutOff", SqlDbType.Int, minutesForCutOff);

            var returnItems = new List<SubscriptionDetailsResult>();

            using (var reader = base.ExecuteStoredProc("GCUSP_GetUnVerifiedSubscriptions"))
            {
                while (reader.Read())
                {
                    // The invoice ID is read from the SalesInvoiceId column, and SiteId is stored
                    // as-is in SiteIds.
                    returnItems.Add(new SubscriptionDetailsResult()
                    {
                        SalesInvoiceId = Convert.ToInt32(reader["SalesInvoiceId"]),
                        SubId = Convert.ToString(reader["SubTypeID"]),
                        SiteIds = Convert.ToString(reader["SiteId"])
                    });
                }
            }
            return returnItems;
        }

        /// <summary>
        /// GetUnVerifiedSubscriptionsSalesInvoices
        /// </summary>
        /// <param name="siteList"></param>
        /// <param name="minutesForCutOff"></param>
        /// <returns></returns>
        public List<SubscriptionDetailsResult> GetUnVerifiedSubscriptionsSalesInvoices(List<string> siteList, int minutesForCutOff)
        {
            // This is the same output shape as GetUnVerifiedSubscriptions, but it comes from a
            // different procedure, and the cut-off is turned into an absolute time here before it
            // is sent.
            this.ResetParameters();

            this.SetInputParameter("@SiteList", SqlDbType.NVarChar, string.Join(",", siteList.ToArray()));
            // The cut-off time is the local clock minus the minutes. For example, at 10:30 with 30
            // minutes it sends 10:00. A negative value moves the cut-off into the future.
            this.SetInputParameter("@CutOffDateTime", SqlDbType.DateTime, DateTime.Now.AddMinutes(0 - minutesForCutOff));


            var unVerifiedSubscriptions = new List<SubscriptionDetailsResult>();

            using (var reader = base.ExecuteStoredProc("GCUSP_GetUnverifiedSubsSalesInvoices"))
            {
                while (reader.Read())
                {
                    unVerifiedSubscriptions.Add(new SubscriptionDetailsResult()
                    {
                        SalesInvoiceId = Convert.ToInt32(reader["Id"]),
                        SubId = Convert.ToString(reader["SubTypeID"]),
                        SiteIds = Convert.ToString(reader["SiteId"])
                    });
                }
            }
            return unVerifiedSubscriptions;
        }

        /// <summary>
        /// DeleteUnVerifiedSubscriptions
        /// </summary>
        /// <param name="siteList"></param>
        /// <param name="minutesForCutOff"></param>
        /// <param name="pcId"></param>
        /// <param name="userId"></param>
        /// <param name="minutesForLogging"></param>
        /// <param name="eventIdForLogging"></param>
        /// <returns></returns>
        public int DeleteUnVerifiedSubscriptions(List<string> siteList, int minutesForCutOff, int pcId, string userId, int minutesForLogging, int eventIdForLogging)
        {
            // This deletes unverified subscriptions for the listed sites that are older than the
            // cut-off. The PC, user, logging minutes and event ID are passed through for the
            // procedure to use.
            this.ResetParameters();

            this.SetInputParameter("@SiteList", SqlDbType.NVarChar, string.Join(",", siteList.ToArray()));
            this.SetInputParameter("@MinutesForCutOff", SqlDbType.Int, minutesForCutOff);
            this.SetInputParameter("@PCID", SqlDbType.Int, pcId);
            this.SetInputParameter("@UserID", SqlDbType.NVarChar, userId);
            this.SetInputParameter("@MinutesForLogging", SqlDbType.Int, minutesForLogging);
            this.SetInputParameter("@EventIdForLogging", SqlDbType.Int, eventIdForLogging);

            // The return code comes back through this ref argument. It stays 0 if the call does
            // not set it.
            var result = 0;

            var ret = base.ExecuteStoredProc("GCUSP_DeleteUnVerifiedSubscriptions", ref result);
            // The parameters are reset again after execution, so the values for this delete are
            // not left on the shared object for the next call.
            this.ResetParameters();

            return result;
        }

        #endregion

        #region UpdateSubscriptionsUsageRemaining

        /// <summary>
        /// UpdateSubscriptionsUsageRemaining
        /// </summary>
        /// <param name="subTypeId"></param>
        /// <param name="subscriptionRef"></param>
        /// <param name="memberId"></param>
        /// <param name="usageRemaining"></param>
        /// <returns></returns>
        public bool UpdateSubscriptionsUsageRemaining(string subTypeId, int subscriptionRef, int memberId, int? usageRemaining)
        {
            // This sets the remaining usage count of one member's subscription, identified by its
            // sub type, subscription reference and member.
            this.ResetParameters();

            this.SetInputParameter("@SubTypeId", SqlDbType.NVarChar, subTypeId);
            this.SetInputParameter("@SubscriptionRef", SqlDbType.Int, subscriptionRef);
            this.SetInputParameter("@MemberId", SqlDbType.Int, memberId);
            // usageRemaining is nullable and is passed straight to SetInputParameter without a
            // HasValue check.
            this.SetInputParameter("@UsageRemaining", SqlDbType.Int, usageRemaining);

            var result = 0;
            var ret = base.ExecuteStoredProc("GCUSP_UpdateSubscriptionsUsageRemaining", ref result);

            // Only a result of exactly 1 counts as success. 0, or any other code such as 2,
            // returns false.
            return result == 1;
        }

        #endregion

        #region GetSubscriptionPrices

        /// <summary>
        /// This returns one price per sub type ID for a member at a price level. Each row must
        /// carry a non-null Price, because Convert.ToDecimal cannot convert DBNull.
        /// </summary>
        public Dictionary<string, decimal> GetSubscriptionPrices(string[] subTypeIds, int memberId, string siteIds, string priceLevelId)
        {
            this.ResetParameters();

            this.SetInputParameter("@SiteID", SqlDbType.NVarChar, siteIds);
            this.SetInputParameter("@MemberId", SqlDbType.Int, memberId);
            // The sub type IDs are joined with commas, for example {"S1","S2"} becomes "S1,S2". A
            // null array throws before any database call is made.
            this.SetInputParameter("@SubTypeIds", SqlDbType.NVarChar, string.Join(",", subTypeIds));
            this.SetInputParameter("@PriceLevelId", SqlDbType.NVarChar, priceLevelId);

            SqlDataReader reader = base.ExecuteStoredProc("GCUSP_GetSubPricesForSubTypes");

            var retVal = new Dictionary<string, decimal>();
            while (reader.Read())
            {
                // A sub type ID returned twice makes Dictionary.Add throw.
                retVal.Add(Convert.ToString(reader["ID"]), Convert.ToDecimal(reader["Price"]));
            }
            // The reader is closed after the loop, when all rows have been read.
            reader.Close();

            return retVal;
        }

        #endregion

        #region ModifySubscriptionRenewalDates

        /// <summary>
        /// ModifySubscriptionRenewalDates
        /// </summary>
        /// <param name="requestParameters"></param>
        /// <returns></returns>
        public SuccessFailureWithMessage ModifySubscriptionRenewalDates(ModifySubscriptionRequest requestParameters)
        {
            // Only the renewal dates that have a value are sent, so a date left null in the
            // request is not passed to the procedure at all.
            this.ResetParameters();

            var returnValue = new SuccessFailureWithMessage();

            this.SetInputParameter("@MemberId", SqlDbType.Int, requestParameters.MemberId);
            this.SetInputParameter("@SubscriptionRef", SqlDbType.Int, requestParameters.SubcriptionRef);

            if (requestParameters.RenewalStopDate.HasValue)
            {
                this.SetInputParameter("@RenewalStopDate", SqlDbType.DateTime, requestParameters.RenewalStopDate);
            }

            if (requestParameters.EarliestEndDate.HasValue)
            {
                this.SetInputParameter("@EarliestEndDate", SqlDbType.DateTime, requestParameters.EarliestEndDate);
            }

            var result = 0;

            // A SqlAppException from the procedure becomes a failure result that carries the
            // exception message. Any other exception type is not caught here and reaches the
            // caller.
            try
            {
                ReturnValue ret = base.ExecuteStoredProcWithErrorDetails("GCUSP_ModifySubscriptionRenewalDates", ref result);
            }
            catch (SqlAppException ex)
            {
                return new SuccessFailureWithMessage(new ErrorMessage(CustomErrorMessages.CustomErrorMessage, ex.Message));
            }

            // Reaching this point means the procedure did not raise a SqlAppException, and that is
            // the only test made for success.
            returnValue.SuccessFailure = Core.LoyaltyLink.StoredProcedure.SuccessFailure.Success;

            return returnValue;
        }

        #endregion

        #region StopSubscriptionRenewal

        /// <summary>
        /// StopSubscriptionRenewal
        /// </summary>
        /// <param name="requestParameters"></param>
        /// <returns></returns>
        public SuccessFailureWithMessage StopSubscriptionRenewal(StopSubscriptionRenewalRequest requestParameters)
        {
            this.ResetParameters();

            var returnValue = new SuccessFailureWithMessage();

            // All four inputs are always sent. The earliest-end-date flag goes as a SQL bit, and
            // the stop date is passed without being trimmed to a date.
            this.SetInputParameter("@RenewalStopDate", SqlDbType.DateTime, requestParameters.RenewalStopDate);
            this.SetInputParameter("@SubscriptionRef", SqlDbType.Int, requestParameters.SubcriptionRef);
            this.SetInputParameter("@MemberId", SqlDbType.Int, requestParameters.MemberId);
            this.SetInputParameter("@CheckEarliestEndDate", SqlDbType.Bit, requestParameters.AdhereToEarliestEndDate);

            var result = 0;

            // Errors are handled as in ModifySubscriptionRenewalDates: a SqlAppException gives a
            // failure result with its message, and otherwise the result is Success.
            try
            {
                ReturnValue ret = base.ExecuteStoredProcWithErrorDetails("GCUSP_StopSubscriptionRenewal", ref result);
            }
            catch (SqlAppException ex)
            {
                return new SuccessFailureWithMessage(new ErrorMessage(CustomErrorMessages.CustomErrorMessage, ex.Message));
            }

            returnValue.SuccessFailure = Core.LoyaltyLink.StoredProcedure.SuccessFailure.Success;

            return returnValue;
        }

        #endregion

        #region SetSubscriptionEndDate

        /// <summary>
        /// SetSubscriptionEndDate
        /// </summary>
        /// <param name="subscriptionRef"></param>
        /// <param name="memberId"></param>
        /// <param name="endDate"></param>
        /// <param name="autoRenewInd"></param>
        /// <returns></returns>
        public SuccessFailureWithMessage SetSubscriptionEndDate(int subscriptionRef, int memberId, DateTime? endDate, bool? autoRenewInd)
        {
            // This sets the end date and/or the auto-renew flag of one subscription. Unlike the
            // other change methods, it reads error details from output parameters when the
            // procedure fails.
            ResetParameters();

            SetInputParameter("@SubscriptionRef", SqlDbType.Int, subscriptionRef);
            SetInputParameter("@MemberId", SqlDbType.Int, memberId);

            if (endDate.HasValue)
                SetInputParameter("@endDate", SqlDbType.DateTime, endDate.Value.Date);

            if (autoRenewInd.HasValue)
                SetInputParameter("@AutoRenewInd", SqlDbType.TinyInt, autoRenewInd.Value ? 1 : 0);

            // These output parameters are declared before execution so the procedure can fill in
            // an error code and up to three message values. They are only read in the catch block.
            SqlParameter ErrorCode = SetOutputParameter("@ErrorCode", SqlDbType.Int);
            SqlParameter Errorval1 = SetOutputParameter("@ErrorVal1", SqlDbType.NVarChar, 255);
            SqlParameter Errorval2 = SetOutputParameter("@ErrorVal2", SqlDbType.NVarChar, 255);
            SqlParameter Errorval3 = SetOutputParameter("@ErrorVal3", SqlDbType.NVarChar, 255);

            var result = 0;

            try
            {
                ReturnValue ret = base.ExecuteStoredProcWithErrorDetails("GCUSP_SetSubscriptionEndDate", ref result);
            }
            catch (SqlAppException ex)
            {
                // The exception is logged before the error message is built, so it is recorded
                // even though the caller only receives a result object.
                AppException.LogError("Error in SetSubscriptionEndDate", ex);

                // These defaults stand when the procedure leaves an output unset: the generic
                // CustomErrorMessage and empty strings for the values.
                CustomErrorMessages errorMessage = CustomErrorMessages.CustomErrorMessage;
                string errorVal1 = string.Empty;
                string errorVal2 = string.Empty;
                string errorVal3 = string.Empty;

                if (ErrorCode != null && ErrorCode.Value != null && ErrorCode.Value != DBNull.Value)
                {
                    // The integer error code is cast directly to CustomErrorMessages. A code with
                    // no matching enum member still casts, as an unnamed enum value.
                    errorMessage = (CustomErrorMessages)Convert.ToInt32(ErrorCode.Value);
                }

                if (Errorval1 != null && Errorval1.Value != null && Errorval1.Value != DBNull.Value)
                {
                    errorVal1 = Convert.ToString(Errorval1.Value);
                }

                if (Errorval2 != null && Errorval2.Value != null && Errorval2.Value != DBNull.Value)
                {
                    errorVal2 = Convert.ToString(Errorval2.Value);
                }

                if (Errorval3 != null && Errorval3.Value != null && Errorval3.Value != DBNull.Value)
                {
                    errorVal3 = Convert.ToString(Errorval3.Value);
                }

                // The code and the three values are passed together so the ErrorMessage can be
                // built from whatever the procedure supplied.
                return new SuccessFailureWithMessage(new ErrorMessage(errorMessage, errorVal1, errorVal2, errorVal3));
            }

            var returnValue = new SuccessFailureWithMessage();

            returnValue.SuccessFailure = Core.LoyaltyLink.StoredProcedure.SuccessFailure.Success;

            return returnValue;
        }

        #endregion

        #region GetSubscriptions

        /// <summary>
        /// GetSubscriptions
        /// </summary>
        /// <param name="memberId"></param>
        /// <param name="showExpiredSubscriptionPeriod"></param>
        /// <param name="showPrioritySubscriptions"></param>
        /// <param name="now"></param>
        /// <param name="gracePeriod"></param>
        /// <param name="earliestRenewalPeriod"></param>
        /// <returns></returns>
        public List<SubscriptionDetails> GetSubscriptions(int memberId, int? showExpiredSubscriptionPeriod,
                                                          int showPrioritySubscriptions, DateTime now,
                                                          int? gracePeriod, int? earliestRenewalPeriod)
        {
            // This loads a member's subscriptions as of the date of now. The grace period,
            // earliest renewal period and expired-period settings are only sent when they have a
            // value, while ShowPrioritySubscriptions is always sent.
            ResetParameters();

            SetInputParameter("@MemberID", SqlDbType.Int, memberId);
            // Only the date is sent, so all times within one day give the same result.
            SetInputParameter("@TimeStamp", SqlDbType.DateTime, now.Date);

            if (gracePeriod.HasValue)
            {
                SetInputParameter("@GlobalGracePeriod", SqlDbType.Int, gracePeriod.Value);
            }

            if (earliestRenewalPeriod.HasValue)
            {
                SetInputParameter("@GlobalEarliestRenewalPeriod", SqlDbType.Int, earliestRenewalPeriod.Value);
            }

            if (showExpiredSubscriptionPeriod.HasValue)
            {
                SetInputParameter("@ShowExpiredSubscriptionsPeriod", SqlDbType.Int, showExpiredSubscriptionPeriod.Value);
            }

            SetInputParameter("@ShowPrioritySubscriptions", SqlDbType.Int, showPrioritySubscriptions);

            // The procedure is expected to return two tables. AssignSubAttributes reads
            // subscriptions from table 0 and products by sub type from table 1.
            DataSet dsSubsData = base.ExecuteDataSet("GCUSP_GetMemberSubcriptions");

            List<SubscriptionDetails> lstSubs = new List<SubscriptionDetails>();

            // A null DataSet, or any table count other than exactly two, gives an empty list
            // rather than an error.
            if (dsSubsData != null && dsSubsData.Tables.Count == 2)
            {
                AssignSubAttributes(dsSubsData, lstSubs);
            }

            return lstSubs;
        }

        /// <summary>
        /// AssignSubAttributes
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="subs"></param>
        private void AssignSubAttributes(DataSet ds, List<SubscriptionDetails> subs)
        {
                                // Each subscription row is built by ReturnSubcription and added
                                // first. Then table 1 is filtered down to the products for that
                                // row's sub type.
                                foreach (DataRow rw in ds.Tables[0].Rows)
                                {
                                            SubscriptionDetails SubItem = ReturnSubcription(rw);

                                            subs.Add(SubItem);

                                            // This is the same DefaultView on every pass. Its
                                            // RowFilter is replaced each time, so only the current
                                            // sub type's rows are visible.
                                            DataView dv = ds.Tables[1].DefaultView;

                                            // Single quotes are doubled for the filter expression,
                                            // so O'X becomes 'O''X'. A null SubTypeId filters on
                                            // an empty string. Two subscriptions with the same sub
                                            // type each get the same product rows.
                                            dv.RowFilter = "SubTypeID='" + (SubItem.SubTypeId ?? string.Empty).Replace("'", "''") + "'";
                                            // When no products match, the subscription's renewal
                                            // information is left as ReturnSubcription set it.
                                            if (dv.Count > 0)
                                            {
                                                AssignSubTypeProducts(SubItem, dv);
                                            }
                                }
        }

        /// <summary>
        /// This builds a new product list from the filtered rows and puts it in lstMrmSubProducts,
        /// replacing any list there before. The renewal information is then written back to the
        /// subscription.
        /// </summary>
        private void AssignSubTypeProducts(SubscriptionDetails sub, DataView dv)
        {
            var subDetailsResult = sub.SubscriptionRenewalInformation;

            List<SubscriptionProductResult> Prodlist = new List<SubscriptionProductResult>();
            foreach (DataRowView rw in dv)
            {
                SubscriptionProductResult Prod = new SubscriptionProductResult();

                // Only OneOffPaymentInd, as an int, and ProductID are read from each product row.
                // A DBNull OneOffPaymentInd would make Convert.ToInt32 throw.
                Prod.OneOffPaymentInd = Convert.ToInt32(rw["OneOffPaymentInd"]);
                Prod.ProductID = Convert.ToString(rw["ProductID"]);

                Prodlist.Add(Prod);
            }

            subDetailsResult.lstMrmSubProducts = Prodlist;

            sub.SubscriptionRenewalInformation = subDetailsResult;
        }
        #endregion
    }
}
