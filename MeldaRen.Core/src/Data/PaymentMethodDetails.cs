/*
 * Wraps payment-method stored procedures on top of the connection and parameter helpers inherited
 * from BaseDataObject. Each public method first calls ResetParameters, then sets its own inputs,
 * then runs one procedure. Results come back as a raw scalar, a DataTable, or a list of
 * PaymentMethod objects mapped from rows. Keep the reset-then-set order in any new method.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Constants.Subscriptions;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.MemberReference;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Errors;

#endregion

namespace MeldaRen.Core.Data
{
    public class PaymentMethodDetails : BaseDataObject, IPaymentMethodsData
    {
        #region Constructors

        /// <summary>
        /// Passes the connection settings straight to the base class and adds no state of its own.
        /// </summary>
        public PaymentMethodDetails(string dbName, string serverName, string userId, string password, bool useTrustedSecurity,
            string applicationName) : base(dbName, serverName, userId, password, useTrustedSecurity, applicationName)
        {
        }

        public PaymentMethodDetails()
        {
        }
        #endregion
        #region Public Methods

        /// <summary>
        /// Returns the procedure's scalar without conversion, so callers must cast the object
        /// themselves.
        /// </summary>
        public object GetEFTSystemInd(string paymentMethodId)
        {
            ResetParameters();
            // The ID is sent as NVarChar with a declared size of 15.
            SetInputParameter("@PaymentMethodID", SqlDbType.NVarChar, 15, paymentMethodId);
            var scalarValue = ExecuteScalar("GCUSP_GetEFTSystemIDForPaymentMethod");
            return scalarValue;
        }

        public object GetCollectionInterfaceInd(string paymentMethodId)
        {
            ResetParameters();
            SetInputParameter("@PaymentMethodID", SqlDbType.NVarChar, 15, paymentMethodId);
            var scalarValue = ExecuteScalar("GCUSP_GetCollectionInterfaceForPaymentMethod");
            return scalarValue;
        }

        /// <summary>
        ///     Call the GCUSP_ValidatePaymentMethodIDs sproc against the database
        /// </summary>
        /// <returns>DataTable - List of invalid IDs</returns>
        public DataTable ValidatePaymentMethodsIds(string[] paymentMethodIds)
        {
            ResetParameters();
            // Joins the IDs with commas, so ["CASH","CARD"] becomes "CASH,CARD". An empty array
            // sends an empty string, and a null array makes String.Join throw
            // ArgumentNullException.
            String paymentMethodsCsv = String.Join(",", paymentMethodIds);
            SetInputParameter("@PaymentMethodIDs", SqlDbType.VarChar, paymentMethodsCsv);
            return ExecuteDataTable("GCUSP_ValidatePaymentMethodIDs", CommandType.StoredProcedure);
        }

        /// <summary>
        ///     Calls stored proc that gets payment methods
        /// </summary>
        public DataTable GetPaymentMethodsForEpos(string siteID = null)
        {
            ResetParameters();
            // A null or empty siteID leaves @SiteID out entirely rather than sending it as null.
            if (!String.IsNullOrEmpty(siteID))
            {
                SetInputParameter("@SiteID", SqlDbType.NVarChar, siteID);
            }
            return ExecuteDataTable("GCUSP_GetPaymentMethodsForEpos", CommandType.StoredProcedure);
        }

        /// <summary>
        ///     Calls stored proc that gets payment methods
        /// </summary>
        public DataTable GetPaymentMethodsWithDenomination()
        {
            ResetParameters();
            return ExecuteDataTable("GCUSP_GetPaymentMethodsWithDenomination", CommandType.StoredProcedure);
        }

        /// <summary>
        ///     Calls stored proc that gets payment methods with details
        /// </summary>
        public List<PaymentMethod> GetPaymentMethodsWithDetails()
        {
            List<PaymentMethod> paymentMethods = new List<PaymentMethod>();
            ResetParameters();
            DataTable dataTable = ExecuteDataTable("GCUSP_GetPaymentMethodsWithDetails", CommandType.StoredProcedure);
            // Each row becomes one PaymentMethod, keeping the table's row order.
            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                DataRow row = dataTable.Rows[i];
                paymentMethods.Add(new PaymentMethod()
                {
                    ID = Convert.ToString(row["ID"]),
                    Description = Convert.ToString(row["Description"]),
                    EftSystem = (EFTSystemInd)row["EFTSystemID"],
                    CollectionInterface =
                        (CollectionInterfaceInd)
                            Enum.Parse(typeof(CollectionInterfaceInd), Convert.ToString(row["CollectionInterfaceInd"]))
                });
            }
            return paymentMethods;
        }

        /// <summary>
        ///     Set the PaymentMethod of the sales invoice for a session
        /// </summary>
        /// <param name="paymentMethod">String - The ID of the paymentMethod</param>
        /// <param name="sessionId">String - The ID of the session</param>
        public void UpdateSalesInvoicePaymentMethod(string paymentMethod, string sessionId)
        {
            try
            {
                ResetParameters();
                SetInputParameter("@PaymentMethod", SqlDbType.NVarChar, paymentMethod);
                SetInputParameter("@SessionID", SqlDbType.NVarChar, sessionId);

                // The reader is opened only to run the procedure and is disposed at once. Any rows
                // it returns are ignored.
                using (SqlDataReader dataReader = ExecuteStoredProc("GCUSP_UpdateSalesInvoicePaymentMethod"))
                {
                }
            }
            catch (Exception ex)
            {
                // The session ID goes into the logged message so the failure can be traced to a
                // session.
                AppException.LogError(string.Format("Error in UpdateSalesInvoicePaymentMethod for session {0}", sessionId), ex);
                // A bare throw rethrows the original exception with its stack trace, so callers
                // still see the failure.
                throw;
            }
        }
        #endregion
    }
}
