/*
 * Runs membership-change stored procedures on the Subscriptions data object. It schedules change
 * jobs and job steps, records and reads change history, reads a subscription's initial payment
 * breakdown, and stops renewal on a course transfer. Each method calls ResetParameters first, then
 * sets its inputs, then executes a procedure. Readers are read to the end and closed before the
 * built list is returned. Nested price-change row, price-fix and subscription-error types follow
 * the methods.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Errors;
using MeldaRen.Core.LoyaltyLink.StoredProcedure;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.QueryObjects;
namespace MeldaRen.Core.Data
{
    public partial class Subscriptions : BaseDataObject, ISubscriptionData
    {
        #region Indended or Actual Stored Procedures

        /// <summary>
        /// AddChangeMembershipBPMJob ==> Sproc: GCUSP_AddChangeMembershipBPMJob
        /// </summary>
        public int AddChangeMembershipBPMJob(DateTime scheduleDate, string spParameter, int? bpmJobConfigId = null)
        {
            int returnValue = 0;

            // StandardName gives the zone's standard-time name even while daylight saving is in
            // effect, so the procedure receives the same name all year.
            var clientTimeZoneName = TimeZone.CurrentTimeZone.StandardName;
            // A value of Kind Local or Unspecified is converted from local time, and a Utc value
            // is left unchanged. For example, 10:00 local at UTC+2 is sent as 08:00.
            var scheduleDateTimeUtc = scheduleDate.ToUniversalTime();

            ResetParameters();

            SetInputParameter("@XML", SqlDbType.NVarChar, spParameter);
            SetInputParameter("@ScheduledDateTimeUTC", SqlDbType.DateTime, scheduleDateTimeUtc);
            SetInputParameter("@ClientTimeZoneName", SqlDbType.NVarChar, clientTimeZoneName);

            // JobConfigID is only added when a value is supplied; otherwise no parameter of that
            // name is sent at all.
            if (bpmJobConfigId != null)
            {
                SetInputParameter("@JobConfigID", SqlDbType.Int, bpmJobConfigId);
            }

            // Convert.ToInt32 turns a null object into 0, but a DBNull value would throw.
            returnValue = Convert.ToInt32(ExecuteScalar("GCUSP_AddChangeMembershipBPMJob"));

            return returnValue;
        }

        /// <summary>
        /// AddChangeMembershipBPMJobStep ==> Sproc: GCUSP_AddChangeMembershipBPMJobStep
        /// </summary>
        public bool AddChangeMembershipBPMJobStep(string spParameter, int bpmJobConfigId)
        {
            int returnValue = 0;

            ResetParameters();

            SetInputParameter("@XML", SqlDbType.NVarChar, spParameter);
            SetInputParameter("@JobConfigID", SqlDbType.Int, bpmJobConfigId);
            // returnValue is passed by ref so the call can set it. It starts at 0, so if the call
            // leaves it unset the method reports false.
            ExecuteStoredProc("GCUSP_AddChangeMembershipBPMJobStep", ref returnValue);

            // Only a return value of exactly 1 counts as success; 0 or any other number gives
            // false.
            return (returnValue == 1 ? true : false);
        }

        #region Wave 2 Travel

        public bool AddMembershipChangeHistory(MeldaRen.Core.Transport.QueryObjects.MembershipChangeHistoryRequest membershipChangeHistoryRequest)
        {
            int returnValue = 0;

            ResetParameters();

            SetInputParameter("@MemberID", SqlDbType.NVarChar, membershipChangeHistoryRequest.MemberID);
            SetInputParameter("@SourceSubscriptionRef", SqlDbType.Int, membershipChangeHistoryRequest.SourceSubscriptionRef);
            SetInputParameter("@DestinationSubscriptionRef", SqlDbType.Int, membershipChangeHistoryRequest.DestinationSubscriptionRef);
            SetInputParameter("@DowngradeDate", SqlDbType.DateTime, membershipChangeHistoryRequest.DowngradeDate);
            ExecuteStoredProc("GCUSP_AddMembershipChangeHistory", ref returnValue);

            return (returnValue == 1 ? true : false);

        }

        public List<MeldaRen.Core.Transport.MembershipChangeHistoryDetails> GetMembershipChangeHistoryDetails(int memberId)
        {
            List<MeldaRen.Core.Transport.MembershipChangeHistoryDetails> detailsList = new List<MeldaRen.Core.Transport.MembershipChangeHistoryDetails>();

            MeldaRen.Core.Transport.MembershipChangeHistoryDetails details;

            ResetParameters();

            SetInputParameter("@MemberID", SqlDbType.Int, memberId);

            SqlDataReader reader = ExecuteStoredProc("GCUSP_GetMembershipChangeHistory");

            // Builds one details object per row; with no rows an empty list is returned.
            while (reader.Read())
            {
                // Reset for every row so a NULL date in one row cannot reuse the previous row's
                // value.
                DateTime? downgradeDate = null;

                // DowngradeDate is the only column checked for DBNull; a NULL in ID, MemberID or
                // either subscription reference throws during conversion.
                if (!Convert.IsDBNull(reader["DowngradeDate"]))
                {
                    downgradeDate = Convert.ToDateTime(reader["DowngradeDate"]);
                }

                details = new MeldaRen.Core.Transport.MembershipChangeHistoryDetails { ID = Convert.ToInt32(reader["ID"]), MemberID = Convert.ToInt32(reader["MemberID"]), SourceSubscriptionRef = Convert.ToInt32(reader["SourceSubscriptionRef"]), DestinationSubscriptionRef = Convert.ToInt32(reader["DestinationSubscriptionRef"]), DowngradeDate = downgradeDate };

                detailsList.Add(details);
            }

            // Closed only after every row has been read, since the list is fully built before
            // returning.
            reader.Close();

            return detailsList;

        }

        public List<MembersInitialSubPaymentDetails> GetMembersInitialSubPayments(int memberId, int subscriptionRef)
        {
            List<MembersInitialSubPaymentDetails> list = new List<MembersInitialSubPaymentDetails>();

            MembersInitialSubPaymentDetails obj;

            ResetParameters();
            SetInputParameter("@MemberId", SqlDbType.Int, memberId);
            SetInputParameter("@SubscriptionRef", SqlDbType.Int, subscriptionRef);
            SqlDataReader reader = ExecuteStoredProc("GCUSP_GetMembersInitialSubPaymentBreakdown");
            while (reader.Read())
            {
                // The procedure's Amount column is mapped to PaymentTotal.
                obj = new MembersInitialSubPaymentDetails
                {
                    IsOneOff = Convert.ToBoolean(reader["IsOneOff"]),
                    PaymentTotal = Convert.ToDecimal(reader["Amount"])
                };

                list.Add(obj);
            }

            reader.Close();

            return list;
        }

        public SuccessFailureWithMessage CourseTransferStopSubscriptionRenewal(CourseTransferStopSubscriptionRenewalRequest requestParameters)
        {
            ResetParameters();
            SetInputParameter("@MemberId", SqlDbType.Int, requestParameters.MemberId);
            SetInputParameter("@SubscriptionRef", SqlDbType.Int, requestParameters.SubcriptionRef);

            // RenewalStopDate and PaymentMethodId are optional; each is added only when not null,
            // so a null is never sent as a parameter value.
            if (requestParameters.RenewalStopDate != null)
            {
                SetInputParameter("@RenewalStopDate", SqlDbType.DateTime, requestParameters.RenewalStopDate);
            }

            if (requestParameters.PaymentMethodId != null)
            {
                SetInputParameter("@PaymentMethodId", SqlDbType.NVarChar, requestParameters.PaymentMethodId);
            }

            var returnValue = 0;

            // Only SqlAppException is turned into a failure result; any other exception propagates
            // to the caller.
            try
            {
                // The returned message and returnValue are not inspected; reaching the end of this
                // block is what counts as success.
                var message = ExecuteStoredProcWithErrorDetails("GCUSP_CourseTransferStopSubscriptionRenewal", ref returnValue);
            }
            catch (SqlAppException ex)
            {
                // The exception's message becomes the error text under the CustomErrorMessage
                // code.
                return new SuccessFailureWithMessage(new ErrorMessage(CustomErrorMessages.CustomErrorMessage, ex.Message));
            }

            return new SuccessFailureWithMessage { SuccessFailure = SuccessFailure.Success };
        }
        #endregion

        #endregion

        #region Indended or Actual Data structures

        public class PriceChangeRow
        {
            public string SubTypeId { get; set; }
            public string ProductId { get; set; }

            public decimal Price { get; set; }
            public decimal PriceChange { get; set; }

            public DateTime? PriceChangeDate { get; set; }
        }

        /// <summary>
        /// The explicit values fix the integers 0 and 1 that each member converts to.
        /// </summary>
        private enum PriceFix
        {
            NotFixed = 0,
            Fixed = 1
        }

        /// <summary>
        /// None is declared first, so it is the default value 0 of this enum.
        /// </summary>
        public enum SubErrors
        {
            None,
            Similar,
            Guest,
            Nonexistent,
            Twice
        }
        #endregion
    }
}
