/*
 * Works with a member's cashless account in the database. It reads the balance, creates the
 * account, lists the account's records from a given date, finds the cashless product IDs for a
 * site and price level, and writes a sales invoice for one of those products. Reads and writes
 * follow BaseDataObject's reset, set inputs, execute sequence, with one stored procedure per
 * method. The invoice path works differently: it turns a priced product into a single SoldProduct
 * and hands it to SaleDetails, which does the insert.
 */
using System.Collections.Generic;
using System.Data;
using MeldaRen.Core.Buisness;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.HelperClasses;
using MeldaRen.Core.Transport;
using System;
using MeldaRen.Core.Errors;
using System.Data.SqlClient;
using static MeldaRen.Core.HelperClasses.SaleDetails;


namespace MeldaRen.Core.Data
{
    public class CashlessAccount: BaseDataObject, ICashlessAccount
    {
        public CashlessAccount() : base() { }

        public CashlessAccount(string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
            : base(dbName, serverName, userId, password, useTrustedSecurity, applicationName) { }

        /// <summary>
        /// Returns null in two cases: the procedure gives no rows, or its first row has HasAccount
        /// false. Only the first row is looked at.
        /// </summary>
        public decimal? GetAccountBalance(int memberId)
        {
            decimal? balance = null;
            this.ResetParameters();
            this.SetInputParameter("@MemberId", SqlDbType.Int, memberId);
            // Creating an account sends the same account type indicator, 1, so balance reads match
            // the accounts this class creates.
            this.SetInputParameter("@AccountTypeInd", SqlDbType.TinyInt, 1);

            DataTable resultSet = this.ExecuteDataTable("GCUSP_GetAccountBalance", CommandType.StoredProcedure);
            if (resultSet != null && resultSet.Rows.Count > 0)
            {
                DataRow row = resultSet.Rows[0];
                if (Convert.ToBoolean(row["HasAccount"]))
                {
                    balance = Convert.ToDecimal(row["Balance"]);
                }
            }
            return balance;
        }

        public void CreateCashlessAccount(int memberId, int linkedToMember, decimal creditLimit, decimal minimumBalance, string paymentMethodId)
        {
            this.ResetParameters();
            this.SetInputParameter("@Limit", SqlDbType.Decimal, 9, creditLimit, 18, 2);
            this.SetInputParameter("@LinkedTo", SqlDbType.Int, linkedToMember);

            this.SetInputParameter("@MemberId", SqlDbType.Int, memberId);
            this.SetInputParameter("@MinimumBalance", SqlDbType.Decimal, 9, minimumBalance, 18, 2);
            this.SetInputParameter("@PaymentMethodID", SqlDbType.NVarChar, 15, paymentMethodId);

            this.SetInputParameter("@AccountTypeInd", SqlDbType.TinyInt, 1);
            this.ExecuteNonQuery("GCUSP_CreateAccount");
        }

        public List<CashlessAccountRecord> GetCashlessAccountBreakdown(int memberid, DateTime fromdate)
        {
            this.ResetParameters();
            this.SetInputParameter("@MemberId", SqlDbType.Int, memberid);
            this.SetInputParameter("@FromDate", SqlDbType.DateTime, fromdate);
            
            List<CashlessAccountRecord> invoiceList = new List<CashlessAccountRecord>();
            // The member and start date go to the stored procedure, and each returned row becomes
            // one record. The using block disposes the reader even if a conversion throws. Numeric
            // and date columns are converted directly, so a NULL in any of them throws instead of
            // being skipped.
            using (SqlDataReader dr = this.ExecuteStoredProc("GCUSP_GetCashlessAccountBreakdown"))
            {
                while (dr.Read())
                {
                    CashlessAccountRecord item = new CashlessAccountRecord
                   {
                       PaymentType = Convert.ToString(dr["PaymentType"]),
                       ForFirstNames = Convert.ToString(dr["FirstNames"]),
                       ForLastName = Convert.ToString(dr["LastName"]),
                       ForMemberID = Convert.ToInt32(dr["ForMemberID"]),
                       Amount = Convert.ToDecimal(dr["Amount"]),
                       StatusInd = Convert.ToInt16(dr["StatusInd"]),
                       PaidDate = Convert.ToDateTime(dr["PaidDate"]),
                       Description = Convert.ToString(dr["Description"]),
                       Reference = Convert.ToString(dr["Reference"]),
                       SalesInvoiceID = Convert.ToInt32(dr["SalesInvoiceID"])
                   };
                    invoiceList.Add(item);
                }
            }
            
            return invoiceList;
        }

        public List<string> GetCashlessProductIds(string siteId, string priceLevelId)
        {
            ResetParameters();
            SetInputParameter("@SiteId", SqlDbType.NVarChar, siteId);
            SetInputParameter("@PriceLevelID", SqlDbType.NVarChar, priceLevelId);

            List<string> idList = new List<string>();
            // Product IDs are read as strings from the ID column. No rows gives an empty list.
            using (SqlDataReader dr = ExecuteStoredProc("GCUSP_GetCashlessProducts"))
            {
                while (dr.Read())
                {
                    idList.Add(Convert.ToString(dr["ID"]));
                }
                dr.Close();
            }

            return idList;
        }

        /// <summary>
        /// Sells quantity units of the given cashless product to the member. It wraps the product
        /// in a one-item SoldProduct array and passes it to
        /// SaleDetails.InsertSalesInvoiceAndSalesInvoiceProducts, returning that call's int result.
        /// </summary>
        public int InsertCashlessInvoice(Member member,
            string siteId,
            Product.ProductWithPrice cashlessProductWithPrice,
            string userId,
            int pcID,
            int locationInd,
            int quantity,
            string reference, 
            string paymentMethodId)
        {
            try
            {
                // Price, tax code, tax rate, time band and calculated price level are copied from
                // the priced product, so the invoice line carries the price and tax data already
                // attached to it.
                SoldProduct prod = new SoldProduct
                {
                    Id = cashlessProductWithPrice.ProductID,
                    Quantity = quantity,
                    Price = cashlessProductWithPrice.Price,
                    TaxCodeId = cashlessProductWithPrice.TaxCodeId,
                    TaxRate = cashlessProductWithPrice.TaxRate,
                    TimeBandId = cashlessProductWithPrice.TimeBandId,
                    CalculatedPriceLevel = cashlessProductWithPrice.CalculatedPriceLevel
                };

                SoldProduct[] products = new SoldProduct[] { prod };
                SaleDetails sales = new SaleDetails();
                // siteId is passed twice and the invoice total is the unit price times the quantity, so for
                // quantity 3 at 10.00 the total sent is 30.00.
                return sales.InsertSalesInvoiceAndSalesInvoiceProducts(products, member.MemberId, pcID, 
                    siteId, siteId, products[0].Price * quantity, reference, DateTime.Now, userId, paymentMethodId, null, 
                    locationInd, 0, true, cashlessProductWithPrice.Price);
            }
            catch (Exception e)
            {
                AppException ex = new AppException(
                    string.Format("Failed to insert sales invoice for member: {0} & product: {1}. Message: {2}"
                        , member.MemberId, cashlessProductWithPrice.ProductID, e.ToString()));

                // A throw with no operand rethrows the original exception with its stack trace, so
                // callers see the failure from SaleDetails as it was raised.
                throw;
            }
        }
    }
}
