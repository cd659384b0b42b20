/*
 * Reads and writes sales invoices, their product lines, invoice history and summaries, recent
 * sales and bookings, and a member's basket through SQL Server stored procedures. Every method
 * follows the same sequence: ResetParameters, then one SetInputParameter call per procedure
 * argument, then a single ExecuteNonQuery, ExecuteDataTable or ExecuteDataSet call that names the
 * procedure. The execute calls receive only a procedure name, so the parameters must be held on
 * this object between those calls. That means the reset has to come first, and calls on one
 * instance must not overlap. Write methods return true or nothing. Read methods either hand back
 * the raw DataTable or copy each DataRow into a list of result objects, substituting defaults for
 * NULL columns and skipping columns the procedure may not return.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Data.DataEntities;
using MeldaRen.Core.Data.Map;
using MeldaRen.Core.Transport.ResultObjects;
using System.Linq;

namespace MeldaRen.Core.Data
{
    /// <summary>
    /// Provides methods to return data that has been or can be used to populate objects from the Meldaren sales invoice class.
    /// </summary>
    public partial class SaleInvoices : BaseDataObject, ISaleInvoicesData, ISalesInvoiceData
    {
        #region UpdateSalesInvoice
        /// <summary>
        /// Update a sales invoice
        /// </summary>
        /// <param name="salesInvoice">sale invoice to update</param>                               
        public bool UpdateSalesInvoice(SalesInvoice salesInvoice)
        {
            // Clears whatever parameters a previous call on this instance left behind. The
            // procedure below is run with only its name and takes its arguments from the state
            // built up by the SetInputParameter calls that follow.
            ResetParameters();

            SetInputParameter("@AccountTypeInd", SqlDbType.TinyInt, salesInvoice.AccountTypeInd);
            // Money amounts use the decimal overload with 9, 18 and 2, which line up with a SQL
            // decimal(18,2) stored in 9 bytes. Every amount in this file passes the same three
            // values, so a column with a different precision would need its own numbers here.
            SetInputParameter("@AmountCredited", SqlDbType.Decimal, 9, salesInvoice.AmountCredited, 18, 2);
            SetInputParameter("@AmountDiscounted", SqlDbType.Decimal, 9, salesInvoice.AmountDiscounted, 18, 2);
            SetInputParameter("@AmountPaid", SqlDbType.Decimal, 9, salesInvoice.AmountPaid, 18, 2);
            SetInputParameter("@AmountRefunded", SqlDbType.Decimal, 9, salesInvoice.AmountRefunded, 18, 2);
            SetInputParameter("@ArchivingMemberId", SqlDbType.Int, salesInvoice.ArchivingMemberId);
            SetInputParameter("@CollatedInvoiceID", SqlDbType.Int, salesInvoice.CollatedInvoiceID);
            SetInputParameter("@CorporateDiscountAmount", SqlDbType.Decimal, 9, salesInvoice.CorporateDiscountAmount, 18, 2);
            SetInputParameter("@DishonourBookingID", SqlDbType.Int, salesInvoice.DishonourBookingID);
            SetInputParameter("@DueDate", SqlDbType.DateTime, salesInvoice.DueDate);
            SetInputParameter("@ExternalAudit", SqlDbType.Int, salesInvoice.ExternalAudit);
            SetInputParameter("@ForMemberID", SqlDbType.Int, salesInvoice.ForMemberID);
            // @ID is sent in the same list as the editable fields, and nothing here checks that it
            // is non-zero before the update runs.
            SetInputParameter("@ID", SqlDbType.Int, salesInvoice.ID);
            SetInputParameter("@Information", SqlDbType.NText, salesInvoice.Information);
            SetInputParameter("@InvoicePrintedDate", SqlDbType.DateTime, salesInvoice.InvoicePrintedDate);
            SetInputParameter("@LinkID", SqlDbType.NVarChar, salesInvoice.LinkID);
            SetInputParameter("@LocationInd", SqlDbType.TinyInt, salesInvoice.LocationInd);
            SetInputParameter("@LoyaltyPoints", SqlDbType.Int, salesInvoice.LoyaltyPoints);
            SetInputParameter("@MemberID", SqlDbType.Int, salesInvoice.MemberID);
            SetInputParameter("@PaymentMethodID", SqlDbType.NVarChar, salesInvoice.PaymentMethodID);
            SetInputParameter("@PCID", SqlDbType.SmallInt, salesInvoice.PCID);
            SetInputParameter("@ProFormaInd", SqlDbType.TinyInt, salesInvoice.ProFormaInd);
            SetInputParameter("@RaisedDate", SqlDbType.DateTime, salesInvoice.RaisedDate);
            SetInputParameter("@RaisedSiteID", SqlDbType.NVarChar, salesInvoice.RaisedSiteID);
            SetInputParameter("@Reference", SqlDbType.NVarChar, salesInvoice.Reference);
            SetInputParameter("@SaleLinkID", SqlDbType.Int, salesInvoice.SaleLinkID);
            SetInputParameter("@SaleModified", SqlDbType.TinyInt, salesInvoice.SaleModified);
            SetInputParameter("@SiteID", SqlDbType.NVarChar, salesInvoice.SiteID);
            SetInputParameter("@StatusDate", SqlDbType.DateTime, salesInvoice.StatusDate);
            SetInputParameter("@StatusInd", SqlDbType.TinyInt, salesInvoice.StatusInd);
            SetInputParameter("@SubscriptionDiscountAmount", SqlDbType.Decimal, 9, salesInvoice.SubscriptionDiscountAmount, 18, 2);
            SetInputParameter("@Total", SqlDbType.Decimal, 9, salesInvoice.Total, 18, 2);
            SetInputParameter("@TypeInd", SqlDbType.TinyInt, salesInvoice.TypeInd);
            SetInputParameter("@UserID", SqlDbType.NVarChar, salesInvoice.UserID);

            // ExecuteNonQuery is given only the procedure name; unlike the read methods, it gets
            // no CommandType argument.
            ExecuteNonQuery("GCUSP_UpdateSalesInvoice");

            // True is returned whenever ExecuteNonQuery comes back, regardless of how many rows
            // the procedure touched. Callers therefore cannot use the result to detect that no
            // invoice matched the ID.
            return true;

        }
        #endregion

        #region UpdateSalesInvoiceForWeb
        /// <summary>
        /// Update a sales invoice
        /// </summary>
        /// <param name="salesInvoice">salesInvoice to update</param>        
        public void UpdateSalesInvoiceForWeb(SalesInvoice salesInvoice, string userId = null)
        {
            // Hands the whole update to UpdateSalesInvoiceDetailsWithoutRef, passing 0 as its
            // second argument and forwarding userId unchanged, which is null when the caller omits
            // it. Nothing is returned, so a caller learns of failure only through an exception.
            UpdateSalesInvoiceDetailsWithoutRef(salesInvoice, 0, userId);
        }
        #endregion

        #region GetSalesInvoiceProductsBySalesInvoiceID
        /// <summary>
        /// Gets the sales invoice products by sales invoice ID.
        /// </summary>
        /// <param name="salesInvoiceID">The sales invoice ID.</param>
        /// <returns>List of sales invoice products</returns>
        public List<SalesInvoiceProduct> GetSalesInvoiceProductsBySalesInvoiceID(int salesInvoiceID)
        {
            ResetParameters();

            SetInputParameter("@SalesInvoiceID", SqlDbType.Int, salesInvoiceID);

            var dt = ExecuteDataTable("GCUSP_GetSalesInvoiceProductsBySalesInvoiceID", CommandType.StoredProcedure);

            // The procedure's rows are turned into SalesInvoiceProduct objects by
            // SalesInvoiceProductMap.Map, and that list is returned as is.
            var invoiceLines = SalesInvoiceProductMap.Map(dt);

            return invoiceLines;
        }
        #endregion

        #region InsertSalesInvoiceProduct
        /// <summary>
        /// Insert an sales invoice line
        /// </summary>
        /// <param name="salesInvoiceProduct">salesInvoiceProduct to insert</param>                               
        public bool InsertSalesInvoiceProduct(SalesInvoiceProduct salesInvoiceProduct)
        {
            // Insert and update send the same fourteen parameters in the same order from the same
            // SalesInvoiceProduct fields. They differ only in the procedure named at the end, so
            // the two lists must be kept in step for both procedures to receive the same data.
            ResetParameters();

            SetInputParameter("@Amount", SqlDbType.Decimal, 9, salesInvoiceProduct.Amount, 18, 2);
            SetInputParameter("@AmountDiscounted", SqlDbType.Decimal, 9, salesInvoiceProduct.AmountDiscounted, 18, 2);
            SetInputParameter("@CorporateDiscountAmount", SqlDbType.Decimal, 9, salesInvoiceProduct.CorporateDiscountAmount, 18, 2);
            SetInputParameter("@CreditNoteID", SqlDbType.Int, salesInvoiceProduct.CreditNoteID);
            SetInputParameter("@PriceLevelID", SqlDbType.NVarChar, salesInvoiceProduct.PriceLevelID);
            SetInputParameter("@ProductCounter", SqlDbType.Int, salesInvoiceProduct.ProductCounter);
            SetInputParameter("@ProductID", SqlDbType.NVarChar, salesInvoiceProduct.ProductID);
            // Quantity is bound as a two-place decimal rather than an integer, so a fractional
            // quantity such as 1.5 is passed to the procedure.
            SetInputParameter("@Quantity", SqlDbType.Decimal, 9, salesInvoiceProduct.Quantity, 18, 2);
            SetInputParameter("@RefundID", SqlDbType.Int, salesInvoiceProduct.RefundID);
            SetInputParameter("@SalesInvoiceID", SqlDbType.Int, salesInvoiceProduct.SalesInvoiceID);
            SetInputParameter("@SubscriptionDiscountAmount", SqlDbType.Decimal, 9, salesInvoiceProduct.SubscriptionDiscountAmount, 18, 2);
            SetInputParameter("@TaxCodeID", SqlDbType.NVarChar, salesInvoiceProduct.TaxCodeID);
            SetInputParameter("@TaxRate", SqlDbType.Decimal, 9, salesInvoiceProduct.TaxRate, 18, 2);
            SetInputParameter("@TimeBandID", SqlDbType.NVarChar, salesInvoiceProduct.TimeBandID);

            ExecuteNonQuery("GCUSP_InsertSalesInvoiceProduct");

            // As with UpdateSalesInvoice, true only signals that ExecuteNonQuery returned.
            return true;
        }
        #endregion

        #region UpdateSalesInvoiceProduct
        /// <summary>
        /// Update an sales invoice line
        /// </summary>
        /// <param name="salesInvoiceProduct">salesInvoiceProduct to update</param>                               
        public bool UpdateSalesInvoiceProduct(SalesInvoiceProduct salesInvoiceProduct)
        {
            ResetParameters();

            SetInputParameter("@Amount", SqlDbType.Decimal, 9, salesInvoiceProduct.Amount, 18, 2);
            SetInputParameter("@AmountDiscounted", SqlDbType.Decimal, 9, salesInvoiceProduct.AmountDiscounted, 18, 2);
            SetInputParameter("@CorporateDiscountAmount", SqlDbType.Decimal, 9, salesInvoiceProduct.CorporateDiscountAmount, 18, 2);
            SetInputParameter("@CreditNoteID", SqlDbType.Int, salesInvoiceProduct.CreditNoteID);
            SetInputParameter("@PriceLevelID", SqlDbType.NVarChar, salesInvoiceProduct.PriceLevelID);
            SetInputParameter("@ProductCounter", SqlDbType.Int, salesInvoiceProduct.ProductCounter);
            SetInputParameter("@ProductID", SqlDbType.NVarChar, salesInvoiceProduct.ProductID);
            SetInputParameter("@Quantity", SqlDbType.Decimal, 9, salesInvoiceProduct.Quantity, 18, 2);
            SetInputParameter("@RefundID", SqlDbType.Int, salesInvoiceProduct.RefundID);
            SetInputParameter("@SalesInvoiceID", SqlDbType.Int, salesInvoiceProduct.SalesInvoiceID);
            SetInputParameter("@SubscriptionDiscountAmount", SqlDbType.Decimal, 9, salesInvoiceProduct.SubscriptionDiscountAmount, 18, 2);
            SetInputParameter("@TaxCodeID", SqlDbType.NVarChar, salesInvoiceProduct.TaxCodeID);
            SetInputParameter("@TaxRate", SqlDbType.Decimal, 9, salesInvoiceProduct.TaxRate, 18, 2);
            SetInputParameter("@TimeBandID", SqlDbType.NVarChar, salesInvoiceProduct.TimeBandID);

            // Only this procedure name differs from InsertSalesInvoiceProduct.
            ExecuteNonQuery("GCUSP_UpdateSalesInvoiceProduct");

            return true;
        }
        #endregion

        #region GetSalesInvoiceHistory
        /// <summary>
        /// Gets the sales invoice history by member ID.
        /// </summary>
        /// <param name="memberId">The individual member ID</param>
        /// <returns>List of sales invoice that a member has transacted and their sub accounts</returns>
        public DataTable GetSalesInvoiceHistory(int memberId, SaleInvoice.AccountType? accountTypeInd, DateTime? dateFrom, DateTime? dateTo, bool includeLinks)
        {
            ResetParameters();

            SetInputParameter("@MemberId", SqlDbType.Int, memberId);

            // A missing account type is sent as an explicit SqlInt32.Null rather than omitted, so
            // @AccountTypeInd is always present. Otherwise the enum is cast to byte and then int,
            // so an account type whose underlying value is 3 is sent as the integer 3.
            if (accountTypeInd == null)
                SetInputParameter("@AccountTypeInd", SqlDbType.Int, SqlInt32.Null);
            else
                SetInputParameter("@AccountTypeInd", SqlDbType.Int, (int)(byte)accountTypeInd.Value);

            // @DateFrom is added only when a value is given. With no start date the parameter is
            // left off the call altogether, unlike @DateTo below.
            if (dateFrom.HasValue)
                SetInputParameter("@DateFrom", SqlDbType.DateTime, dateFrom);

            // A missing end date is sent as SqlDateTime.Null, so @DateTo is always present. A null
            // dateTo gives a NULL parameter, while a given date is sent as its plain DateTime
            // value.
            if (dateTo.HasValue == false)
                SetInputParameter("@DateTo", SqlDbType.DateTime, SqlDateTime.Null);
            else
                SetInputParameter("@DateTo", SqlDbType.DateTime, dateTo.Value);

            // includeLinks is bound as a SQL bit, so true becomes 1 and false becomes 0.
            SetInputParameter("@IncludeLinks", SqlDbType.Bit, includeLinks);

            // The DataTable is returned exactly as the procedure produced it, with no mapping, so
            // callers depend directly on the procedure's column names.
            var dt = ExecuteDataTable("GCUSP_GetSalesInvoiceHistory", CommandType.StoredProcedure);
            return dt;
        }
        #endregion

        #region GetFreezeFeeInvoices
        /// <summary>
        /// All three values are sent unconditionally because none of them is nullable, and the
        /// procedure's table is returned unmapped. Unlike the history and summary calls, there is
        /// no account type or link filter.
        /// </summary>
        public DataTable GetFreezeFeeInvoices(int memberId, DateTime dateFrom, DateTime dateTo)
        {
            ResetParameters();

            SetInputParameter("@MemberId", SqlDbType.Int, memberId);
            SetInputParameter("@DateFrom", SqlDbType.DateTime, dateFrom);
            SetInputParameter("@DateTo", SqlDbType.DateTime, dateTo);

            var dt = ExecuteDataTable("GCUSP_GetFreezeFeeInvoices", CommandType.StoredProcedure);
            return dt;
        }
        #endregion

        #region GetSalesInvoiceSummary
        /// <summary>
        /// Gets the sales invoice summaries by member ID.
        /// </summary>
        /// <param name="memberId">The individual member ID</param>
        /// <returns>List of sales invoice that a member has transacted and their sub accounts</returns>
        public DataTable GetSalesInvoiceSummary(int memberId, SaleInvoice.AccountType? accountTypeInd, DateTime? dateFrom, DateTime? dateTo, bool includeLinks)
        {
            // Builds the same parameters as GetSalesInvoiceHistory and differs only in the
            // procedure it runs, so a change to one parameter list usually applies to the other.
            ResetParameters();

            SetInputParameter("@MemberId", SqlDbType.Int, memberId);

            // A null account type becomes SqlInt32.Null; a value goes through byte then int, as in
            // GetSalesInvoiceHistory.
            if (accountTypeInd == null)
                SetInputParameter("@AccountTypeInd", SqlDbType.Int, SqlInt32.Null);
            else
                SetInputParameter("@AccountTypeInd", SqlDbType.Int, (int)(byte)accountTypeInd.Value);

            // As in the history call, @DateFrom is omitted entirely when absent, while @DateTo
            // below is always sent.
            if (dateFrom.HasValue)
                SetInputParameter("@DateFrom", SqlDbType.DateTime, dateFrom.Value);

            if (dateTo.HasValue == false)
                SetInputParameter("@DateTo", SqlDbType.DateTime, SqlDateTime.Null);
            else
                SetInputParameter("@DateTo", SqlDbType.DateTime, dateTo.Value);

            SetInputParameter("@IncludeLinks", SqlDbType.Bit, includeLinks);

            var dt = ExecuteDataTable("GCUSP_GetSalesInvoiceSummary", CommandType.StoredProcedure);
            return dt;
        }
        #endregion

        #region GetRecentSales
        /// <summary>
        /// Gets the member's recent sales.
        /// </summary>
        /// <param name="memberId">The member ID.</param>
        /// <param name="rowCount">The number of rows to return.</param>
        /// <returns>The member's recent sales.</returns>
        public List<RecentProductSales> GetRecentSales(int memberId, int rowCount)
        {
            // The list starts empty, so a procedure that returns no rows gives an empty list
            // rather than null.
            var recentSales = new List<RecentProductSales>();

            ResetParameters();
            SetInputParameter("@MemberId", SqlDbType.Int, memberId);
            // @RowCount is forwarded as given; any limit it places on the rows is applied by the
            // procedure, not here.
            SetInputParameter("@RowCount", SqlDbType.Int, rowCount);

            // Only the first table of the returned DataSet is read. ExecuteDataSet is called
            // without a CommandType, unlike the DataTable reads above.
            var dataSet = ExecuteDataSet("GCUSP_GetRecentProductSales");

            // Declared outside the loop but assigned a fresh object on every pass, so each list
            // entry is a distinct instance.
            RecentProductSales recentSaleDesc = null;

            foreach (DataRow dr in dataSet.Tables[0].Rows)
            {
                recentSaleDesc = new RecentProductSales();
                // ProductId and RaisedDate inside the brackets are identifiers that supply column
                // names, not string literals. Convert.ToString turns a NULL product ID into an
                // empty string, whereas Convert.ToDateTime throws on a NULL RaisedDate, so that
                // column must never be NULL.
                recentSaleDesc.ProductId = Convert.ToString(dr[ProductId]);
                recentSaleDesc.ProductDescription = dr["ProductDescription"] == DBNull.Value ? string.Empty : Convert.ToString(dr["ProductDescription"]);
                recentSaleDesc.RaisedDate = Convert.ToDateTime(dr[RaisedDate]);
                // ProductTypeInd is read only when the result set has that column, so the mapping
                // works whether or not the procedure returns it. A NULL in the column becomes 0.
                if (dr.Table.Columns.Contains("ProductTypeInd")) { recentSaleDesc.ProductTypeInd = dr["ProductTypeInd"] == DBNull.Value ? 0 : Convert.ToInt32(dr["ProductTypeInd"]); }
                recentSales.Add(recentSaleDesc);
            }

            return recentSales;

        }
        #endregion

        #region GetRecentCashlessSales
        /// <summary>
        /// Gets the member's recent cashless sales.
        /// </summary>
        /// <param name="memberId">The member ID.</param>
        /// <param name="rowCount">The number of rows to return.</param>
        /// <returns>The member's recent sales.</returns>
        public List<RecentProductSales> GetRecentCashlessSales(int memberId, int rowCount)
        {
            // Mirrors GetRecentSales row for row and differs only in the procedure called, so any
            // change to the mapping belongs in both methods.
            var recentSales = new List<RecentProductSales>();

            ResetParameters();
            SetInputParameter("@MemberId", SqlDbType.Int, memberId);
            SetInputParameter("@RowCount", SqlDbType.Int, rowCount);

            var dataSet = ExecuteDataSet("GCUSP_GetRecentCashlessProductSales");

            RecentProductSales recentSaleDesc = null;

            foreach (DataRow dr in dataSet.Tables[0].Rows)
            {
                recentSaleDesc = new RecentProductSales();
                // Uses the same conversions as GetRecentSales: a NULL description becomes an empty
                // string, and a NULL RaisedDate throws.
                recentSaleDesc.ProductId = Convert.ToString(dr[ProductId]);
                recentSaleDesc.ProductDescription = dr["ProductDescription"] == DBNull.Value ? string.Empty : Convert.ToString(dr["ProductDescription"]);
                recentSaleDesc.RaisedDate = Convert.ToDateTime(dr[RaisedDate]);
                if (dr.Table.Columns.Contains("ProductTypeInd")) { recentSaleDesc.ProductTypeInd = dr["ProductTypeInd"] == DBNull.Value ? 0 : Convert.ToInt32(dr["ProductTypeInd"]); }
                recentSales.Add(recentSaleDesc);
            }

            return recentSales;

        }
        #endregion

        #region GetRecentClassBookings
        /// <summary>
        /// Gets the member's recent class bookings.
        /// </summary>
        /// <param name="memberId">The member ID.</param>
        /// <param name="rowCount">The number of rows to return.</param>
        /// <param name="priceLevelId">The optional price level ID.</param>
        /// <returns>The member's recent class bookings.</returns>
        public List<RecentActivityBookings> GetRecentClassBookings(int memberId, int rowCount, string priceLevelId = null)
        {
            var recentClassBookings = new List<RecentActivityBookings>();

            ResetParameters();
            SetInputParameter("@MemberId", SqlDbType.Int, memberId);
            SetInputParameter("@RowCount", SqlDbType.Int, rowCount);
            // @PriceLevelId is sent only when non-empty, so null and an empty string both leave
            // the parameter off.
            if (!string.IsNullOrEmpty(priceLevelId)) SetInputParameter("@PriceLevelId", SqlDbType.NVarChar, priceLevelId);

            var dataSet = ExecuteDataSet("GCUSP_GetRecentActivityBookings");

            RecentActivityBookings recentClassBookingDesc = null;

            foreach (DataRow dr in dataSet.Tables[0].Rows)
            {
                // A NULL description becomes an empty string and a NULL RemainingSessionCount
                // becomes 0. A NULL Type becomes -1 cast to ActivityType, which C# allows even
                // when -1 is not a named member. StartDateTime and BookedDateTime go through
                // Convert.ToDateTime, which throws on NULL.
                recentClassBookingDesc = new RecentActivityBookings { ActivityDescription = dr["ActivityDescription"] == DBNull.Value ? string.Empty : Convert.ToString(dr["ActivityDescription"]), ActivityId = Convert.ToString(dr["ActivityId"]), StartDateTime = Convert.ToDateTime(dr["StartDateTime"]), RemainingSessionCount = dr["RemainingSessionCount"] == DBNull.Value ? 0 : Convert.ToInt32(dr["RemainingSessionCount"]), ActType = (Constants.Activity.ActivityType)(dr["Type"] == DBNull.Value ? -1 : Convert.ToInt32(dr["Type"])), BookedDateTime = Convert.ToDateTime(dr["BookedDateTime"]) };
                // ForwardBookingPeriod falls back to 0 both when the column is missing from the
                // result and when it holds NULL. The Contains check must come first, because
                // indexing a missing column throws.
                if (dr.Table.Columns.Contains("ForwardBookingPeriod") && dr["ForwardBookingPeriod"] != DBNull.Value)
                {
                    recentClassBookingDesc.ForwardBookingPeriod = Convert.ToInt32(dr["ForwardBookingPeriod"]);
                }
                else
                {
                    recentClassBookingDesc.ForwardBookingPeriod = 0;
                }
                recentClassBookings.Add(recentClassBookingDesc);
            }

            return recentClassBookings;

        }

        public List<RecentActivityBookings> GetRecentClassBookings(GetRecentClassBookingsResponse recentClassBookingsResponse)
        {
            var recentClassBookings = new List<RecentActivityBookings>();

            ResetParameters();
            SetInputParameter("@MemberId", SqlDbType.Int, recentClassBookingsResponse.MemberId);
            SetInputParameter("@RowCount", SqlDbType.Int, recentClassBookingsResponse.RowCount);
            if (!string.IsNullOrEmpty(recentClassBookingsResponse.PriceLevelId)) { SetInputParameter("@PriceLevelId", SqlDbType.NVarChar, recentClassBookingsResponse.PriceLevelId); }
            // @PartyBookingIndicator is sent on every call from this overload, while the other
            // overload never sets it.
            SetInputParameter("@PartyBookingIndicator", SqlDbType.Int, recentClassBookingsResponse.PartyBookingIndicator);

            var dataSet = ExecuteDataSet("GCUSP_GetRecentActivityBookings");

            RecentActivityBookings recentClassBookingDesc = null;

            foreach (DataRow dr in dataSet.Tables[0].Rows)
            {
                // PartyInd is read without a Columns.Contains check, so every result the procedure
                // returns here must include that column. A NULL there gives 0; otherwise the value
                // is narrowed with Convert.ToInt16.
                recentClassBookingDesc = new RecentActivityBookings
                {
                    ActivityDescription = dr["ActivityDescription"] == DBNull.Value ? string.Empty : Convert.ToString(dr["ActivityDescription"]),
                    ActivityId = Convert.ToString(dr["ActivityId"]),
                    StartDateTime = Convert.ToDateTime(dr["StartDateTime"]),
                    RemainingSessionCount = dr["RemainingSessionCount"] == DBNull.Value ? 0 : Convert.ToInt32(dr["RemainingSessionCount"]),
                    ActType = (Constants.Activity.ActivityType)(dr["Type"] == DBNull.Value ? -1 : Convert.ToInt32(dr["Type"])),
                    BookedDateTime = Convert.ToDateTime(dr["BookedDateTime"]),
                    PartyBookingIndicator = dr["PartyInd"] != DBNull.Value ? Convert.ToInt16(dr["PartyInd"]) : 0
                };
                // Same missing-or-NULL fallback to 0 as the first overload.
                if (dr.Table.Columns.Contains("ForwardBookingPeriod") && dr["ForwardBookingPeriod"] != DBNull.Value)
                {
                    recentClassBookingDesc.ForwardBookingPeriod = Convert.ToInt32(dr["ForwardBookingPeriod"]);
                }
                else
                {
                    recentClassBookingDesc.ForwardBookingPeriod = 0;
                }
                recentClassBookings.Add(recentClassBookingDesc);
            }

            return recentClassBookings;
        }


        #endregion

        public List<MemberBasketItems> GetMemberBasket(int memberId, int pcId)
        {
            var memberBasketItems = new List<MemberBasketItems>();

            ResetParameters();
            SetInputParameter("@MemberId", SqlDbType.Int, memberId);
            SetInputParameter("@PCId", SqlDbType.Int, pcId);

            var dataSet = ExecuteDataSet("GCUSP_GetMemberBasket");

            // One variable is reused for both loops, but each pass assigns a new object, so no two
            // entries share an instance.
            MemberBasketItems memberBasketItem = null;

            foreach (DataRow dr in dataSet.Tables[0].Rows)
            {
                // Nullable columns get defaults: DateTime.MinValue for StartDateTime, StartDate
                // and EndDate; -1 for ActivityType, PayingMemberId and BookingMemberId; 0 for
                // bookingId and TaxRate; null for LinkID, SaleLinkID, BasketDiscountPercentage and
                // HostID. Unchecked columns such as Total, TaxAmount and DueDate throw on NULL.
                // IsBasketDiscount is true only when BasketDiscountSales equals the row's own
                // SalesInvoiceId: 120 with 120 gives true, while 120 with 121, or NULL, gives
                // false.
                memberBasketItem = new MemberBasketItems
                {
                    SalesInvoiceId = Convert.ToInt32(dr[SalesInvoiceId]),
                    ProductId = Convert.ToString(dr[ProductId]),
                    ProductDescription = Convert.ToString(dr["ProductDesc"]),
                    Quantity = Convert.ToInt16(dr["Quantity"]),
                    RaisedDate = Convert.ToDateTime(dr[RaisedDate]),
                    Total = Convert.ToDecimal(dr[Total]),
                    TypeInd = Convert.ToByte(dr[TypeInd]),
                    PriceLevelId = Convert.ToString(dr["PriceLevelID"]),
                    StartDateTime = dr["StartDateTime"] == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(dr["StartDateTime"]),
                    ProductAmount = Convert.ToDecimal(dr["ProductAmount"]),
                    ActivityDescription = Convert.ToString(dr["ActivityDescription"]),
                    SubscriptionDescription = Convert.ToString(dr["SubcriptionDesc"]),
                    StatusDate = Convert.ToDateTime(dr[StatusDate]),
                    DueDate = Convert.ToDateTime(dr[DueDate]),
                    SubStartDate = dr["StartDate"] == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(dr["StartDate"]),
                    SubEndDate = dr["EndDate"] == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(dr["EndDate"]),
                    TaxAmount = Convert.ToDecimal(dr["TaxAmount"]),
                    GrossAmount = Convert.ToDecimal(dr["GrossAmount"]),
                    NetAmount = Convert.ToDecimal(dr["NetAmount"]),
                    BookingId = dr["bookingId"] == DBNull.Value ? 0 : Convert.ToInt32(dr["bookingId"]),
                    MemberId = Convert.ToInt32(dr["MemberID"]),
                    ActType = (Constants.Activity.ActivityType)(dr["ActivityType"] == DBNull.Value ? -1 : Convert.ToInt32(dr["ActivityType"])),
                    LinkID = dr["LinkID"] != DBNull.Value ? (int?)Convert.ToInt32(dr["LinkID"]) : null,
                    TaxCodeId = dr["TaxCodeID"] == DBNull.Value ? string.Empty : Convert.ToString(dr["TaxCodeID"]),
                    TimeBandId = dr["TimeBandID"] == DBNull.Value ? string.Empty : Convert.ToString(dr["TimeBandID"]),
                    IsBasketDiscount = dr["BasketDiscountSales"] != DBNull.Value && Convert.ToInt32(dr[SalesInvoiceId]) == Convert.ToInt32(dr["BasketDiscountSales"]),
                    SaleLinkID = dr["SaleLinkID"] != DBNull.Value ? (int?)Convert.ToInt32(dr["SaleLinkID"]) : null,
                    BasketDiscountPercentage = dr["BasketDiscountPercentage"] != DBNull.Value ? (decimal?)Convert.ToDecimal(dr["BasketDiscountPercentage"]) : null,
                    TaxRate = dr["TaxRate"] == DBNull.Value ? 0.0m : Convert.ToDecimal(dr["TaxRate"]),
                    ReasonCode = dr["ReasonCode"] == DBNull.Value ? string.Empty : Convert.ToString(dr["ReasonCode"]),
                    PayingMemberId = dr["PayingMemberId"] == DBNull.Value ? -1 : Convert.ToInt32(dr["PayingMemberId"]),
                    BookingMemberId = dr["BookingMemberId"] == DBNull.Value ? -1 : Convert.ToInt32(dr["BookingMemberId"]),
                    Information = dr[Information] == DBNull.Value ? string.Empty : Convert.ToString(dr[Information]),
                    InvoiceReference = dr[Reference] == DBNull.Value ? string.Empty : Convert.ToString(dr[Reference]),
                    HostId = dr["HostID"] != DBNull.Value ? (int?)Convert.ToInt32(dr["HostID"]) : null,
                    PartyInd = dr["PartyInd"] != DBNull.Value && Convert.ToBoolean(dr["PartyInd"]),
                };
                // A HostID of 0 is folded into null, so callers see one value, null, for both a
                // NULL and a zero host.
                if (memberBasketItem.HostId == 0) memberBasketItem.HostId = null;

                // These five columns are optional in the result set, and each is read only when
                // present; otherwise the property keeps the value the object was created with.
                // NULL defaults to 0, except ProductTypeInd, which defaults to -1 here rather than
                // the 0 used in GetRecentSales.
                if (dr.Table.Columns.Contains("Ticket")) { memberBasketItem.Ticket = dr["Ticket"] == DBNull.Value ? string.Empty : Convert.ToString(dr["Ticket"]); }
                if (dr.Table.Columns.Contains("ForceBookingPaymentIndForPriceLevel")) { memberBasketItem.ForceBookingPaymentIndForPriceLevel = dr["ForceBookingPaymentIndForPriceLevel"] == DBNull.Value ? 0 : Convert.ToInt32(dr["ForceBookingPaymentIndForPriceLevel"]); }
                if (dr.Table.Columns.Contains("IgnoreForceBookingPaymentInd")) { memberBasketItem.IgnoreForceBookingPaymentInd = dr["IgnoreForceBookingPaymentInd"] == DBNull.Value ? 0 : Convert.ToInt32(dr["IgnoreForceBookingPaymentInd"]); }
                if (dr.Table.Columns.Contains("PurchaseWithLoyaltyPointsInd")) { memberBasketItem.PurchaseWithLoyaltyPointsInd = dr["PurchaseWithLoyaltyPointsInd"] == DBNull.Value ? 0 : Convert.ToInt32(dr["PurchaseWithLoyaltyPointsInd"]); }
                if (dr.Table.Columns.Contains("ProductTypeInd")) { memberBasketItem.ProductTypeInd = dr["ProductTypeInd"] == DBNull.Value ? -1 : Convert.ToInt32(dr["ProductTypeInd"]); }

                memberBasketItems.Add(memberBasketItem);
            }

            // Only reached when the procedure returns a second result set. The DataSet's Tables
            // indexer throws for a missing index rather than returning null, so the table count is
            // checked first.
            if (dataSet != null && dataSet.Tables.Count > 1 && dataSet.Tables[1] != null && dataSet.Tables[1].Rows != null && dataSet.Tables[1].Rows.Count > 0)
            {
                foreach (DataRow dr in dataSet.Tables[1].Rows)
                {
                    // Each second-table row becomes a membership line with Quantity fixed at 1 and
                    // TypeInd 2. ProductAmount, Total and GrossAmount are all set from the Total
                    // column, so a Total of 45.00 gives 45.00 in all three. SaleLinkID is the
                    // row's own SalesInvoiceId, and IsOneOff is false when that column is NULL.
                    memberBasketItem = new MemberBasketItems
                    {
                        SalesInvoiceId = Convert.ToInt32(dr[SalesInvoiceId]),
                        ProductId = Convert.ToString(dr[ProductId]),
                        ProductDescription = Convert.ToString(dr["ProductDesc"]),
                        Quantity = 1,
                        ProductAmount = Convert.ToDecimal(dr[Total]),
                        Total = Convert.ToDecimal(dr[Total]),
                        GrossAmount = Convert.ToDecimal(dr[Total]),
                        TypeInd = 2, // Membership
                        IsOneOff = dr["IsOneOff"] != DBNull.Value && Convert.ToBoolean(dr["IsOneOff"]),
                        IsMemberShipProduct = true,
                        SaleLinkID = Convert.ToInt32(dr[SalesInvoiceId]),
                        TaxCodeId = dr["TaxCodeID"] == DBNull.Value ? string.Empty : Convert.ToString(dr["TaxCodeID"]),
                        TimeBandId = dr["TimeBandID"] == DBNull.Value ? string.Empty : Convert.ToString(dr["TimeBandID"]),
                        TaxRate = dr["TaxRate"] == DBNull.Value ? 0.0m : Convert.ToDecimal(dr["TaxRate"]),
                    };
                    // Membership items are appended only after every first-table item, so they
                    // always come last in the returned list.
                    memberBasketItems.Add(memberBasketItem);
                }
            }

            // An empty first table and no second table give an empty list, never null.
            return memberBasketItems;

        }
    }

}
