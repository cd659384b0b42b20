/*
 * Reads web payment confirmation records by olaRef through stored procedures on the inherited
 * BaseDataObject. Both methods reset the parameter list, set @OLARef, run one procedure and catch
 * every exception. Instead of throwing, they log the exception through AppException and return a
 * fallback value.
 */
using System;
using System.Data;
using MeldaRen.Core.Errors;
using MeldaRen.Core.Interfaces;
using MeldaRen.Core.Data.BaseObjects;
using System.Data.SqlClient;
using MeldaRen.Core.Transport;

namespace MeldaRen.Core.Data
{
    public class WebPayment_Confirmation : BaseDataObject {

        /// <summary>
        /// Returns 0 when the scalar result is null or DBNull and also when the query fails, so
        /// callers cannot tell a missing record from an error by the result alone.
        /// </summary>
        public int GetMemberIdByOlaRef(int olaRef)
        {
            ResetParameters();
            SetInputParameter("@OLARef", SqlDbType.Int, olaRef);
            try {
                object memberId = ExecuteScalar("GCUSP_GetWebPaymentConfirmationMemberIdByOlaref");
                if (memberId is DBNull || memberId == null) { return 0; }
                int member = Convert.ToInt32(memberId);
                return member;
            }
            catch (Exception ex) {
                AppException.LogError("Error in GetMemberIdByOlaRef", ex);
                return 0;
            }
        }

        /// <summary>
        /// Returns null both when no row matches and when reading fails; a failure is logged first.
        /// </summary>
        public WebPaymentConfirmation GetWebPaymentConfirmationByOlaref(int olaRef)
        {
            ResetParameters();
            SetInputParameter("@OLARef", SqlDbType.Int, olaRef);
            SqlDataReader rdr = null;
            try
            {
                // The reader is closed on the success path and also when an exception occurs.
                rdr = ExecuteStoredProc("GCUSP_GetWebPaymentConfirmationByOlaref");
                WebPaymentConfirmation paymentConfirmation = null;
                // Each row replaces the previous object, so if the procedure returns several rows
                // the last one is returned.
                while (rdr.Read())
                {
                    // Only DatePaymentCompleted is checked for DBNull; a DBNull in any numeric,
                    // date or boolean column makes Convert throw and sends control to the catch
                    // block.
                    paymentConfirmation = new WebPaymentConfirmation
                    {
                        SessionId = Convert.ToString(rdr["SessionID"]),
                        OlaRef = Convert.ToInt32(rdr["OLARef"]),
                        DatePaymentRequested = Convert.ToDateTime(rdr["DatePaymentRequested"]),
                        DatePaymentCompleted = rdr["DatePaymentCompleted"] != DBNull.Value 
                            ? (DateTime?)Convert.ToDateTime(rdr["DatePaymentCompleted"]) : (DateTime?)null,
                        TransactionStatus = Convert.ToInt32(rdr["TransactionStatus"]),
                        IsDeleted = Convert.ToBoolean(rdr["IsDeleted"]),
                        SentToHost = Convert.ToBoolean(rdr["SentToHost"]),
                        TransactionId = Convert.ToString(rdr["TransactionID"]),
                        Authcode = Convert.ToString(rdr["Authcode"]),
                        SiteId = Convert.ToString(rdr["SiteID"]),
                        MemberId = Convert.ToInt32(rdr["MemberID"]),
                        PostbackUrl = Convert.ToString(rdr["PostbackURL"]),
                        ReturnUrl = Convert.ToString(rdr["ReturnURL"]),
                        CancelUrl = Convert.ToString(rdr["CancelURL"]),
                        PayOffSales = Convert.ToBoolean(rdr["PayOffSales"]),
                        EncryptPostbackData = Convert.ToBoolean(rdr["DecryptPostbackData"]),
                        AppId = Convert.ToString(rdr["AppID"]),
                        LoyaltyPoints = Convert.ToInt32(rdr["LoyaltyPoints"]),
                        CashlessAmount = Convert.ToDecimal(rdr["CashlessAmount"]),
                        Language = Convert.ToString(rdr["Language"])
                    };
                }
                rdr.Close();
                return paymentConfirmation;
            }
            catch (Exception ex) {
                AppException.LogError("Error in GetWebPaymentConfirmationByOlaref", ex);
                // rdr is still null if ExecuteStoredProc itself threw, so the null check has to
                // come before IsClosed.
                if (rdr != null && !rdr.IsClosed) { rdr.Close(); }
                return null;
            }
        }
    }
}
