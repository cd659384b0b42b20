/*
 * Reads sales-invoice data for payments using the command helpers of BaseDataObject.
 * GetInvoiceTotals turns a list of invoice IDs into ID and total pairs. GetInvoices lists the
 * invoice IDs recorded against a web payment session and by default leaves out paid ones. Each
 * method clears the shared parameter set before it runs its own query.
 */
namespace MeldaRen.Core.Data
{
    #region Using Directives
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Linq;
    using MeldaRen.Core.Data.BaseObjects;
    #endregion

    public class Payments : BaseDataObject, IPayments
    {
        #region Constructors
        public Payments()
            : base()
        {
        }
        #endregion

        public List<PaymentInvoiceTotals> GetInvoiceTotals(List<int> InvoiceIds)
        {
            List<PaymentInvoiceTotals> result = new List<PaymentInvoiceTotals>();

            // A null or empty list returns an empty result without a database call, which also
            // keeps the SQL from ending in an empty IN ().
            if (InvoiceIds != null && InvoiceIds.Count > 0)
            {
                // Builds the IN list from integers: for example, [12, 7] gives "(12,7)". Rows come
                // back ordered by ID rather than in input order. IDs with no invoice are absent,
                // and a repeated ID still yields one row.
                string idString = "(" + String.Join(",", InvoiceIds.Select(x => x.ToString()).ToArray()) + ")";

                this.ResetParameters();

                // Execute the query.
                string sql = "SELECT ID, Total FROM [dbo].SalesInvoices WHERE ID IN " + idString + " ORDER BY ID";
                using (SqlDataReader dr = this.ExecuteCommand(sql))
                {
                    while (dr.Read())
                    {
                        PaymentInvoiceTotals payment = new PaymentInvoiceTotals()
                        {
                            ID = Convert.ToInt32(dr["ID"]),
                            Total = Convert.ToDecimal(dr["Total"])
                        };
                        result.Add(payment);
                    }
                    dr.Close();
                }
            }

            return result;
        }

        public List<int> GetInvoices(string sessionId, bool includePaid = false)
        {
            List<int> result = new List<int>();
            this.ResetParameters();
            this.SetInputParameter("@SessionID", SqlDbType.NVarChar, sessionId);

            string sql = "SELECT SalesInvoiceID FROM [dbo].WebPayment WHERE SessionID = @SessionID";

            // ISNULL maps a missing flag to 0, so rows with no paid indicator count as unpaid and
            // stay in the result. Only a flag of exactly 1 is excluded.
            if(!includePaid) sql += " AND ISNULL(Web_PaymentInd,0) <> 1";

            using (SqlDataReader dr = this.ExecuteCommand(sql))
            {
                while (dr.Read())
                {
                    result.Add(Convert.ToInt32(dr["SalesInvoiceID"]));
                }
                dr.Close();
            }

            return result;
        }

    }

}
