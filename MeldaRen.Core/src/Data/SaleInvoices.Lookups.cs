/*
 * Data access for sale invoices and their sales receipts, built on a parameter collection kept by
 * the base data object. Most methods clear that collection with ResetParameters, set input
 * parameters, then run a stored procedure and read its result as a DataTable, a reader, a scalar,
 * a return value or nothing. The first group of methods works on lists already in memory and
 * decides how negative invoice lines count as discounts when a receipt is allocated. The remaining
 * methods load or change receipt status, invoice descriptions and products, link-id lookups,
 * layouts and ticket counters. GetPlaceHoldersData combines invoice, member, product and booking
 * queries into the data for a printed ticket.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Errors;
using MeldaRen.Core.HelperClasses.Enums;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Buisness;

namespace MeldaRen.Core.Data
{
    public partial class SaleInvoices : BaseDataObject, ISaleInvoicesData
    {
        #region Public  Methods

        /// <summary>
        /// Returns whether the amount is to be added to the sales receipt allocation
        /// </summary>
        /// <param name="salesInvoices"></param>
        public bool ShallAddAmountToSalesReceiptAllocation(List<SalesInvoiceDetailsExtended> salesInvoices, SaleInvoiceDetails currentSaleDetail, decimal allocationAmountToPay)
        {
            // A zero or positive amount is always added; only a negative amount needs the discount
            // check.
            bool addAmountToAlllocation = true;
            if (allocationAmountToPay < 0)
            {
                // A negative amount is added only when it is a discount linked to another line in
                // the list, so a negative amount with no link is left out.
                addAmountToAlllocation = IsNegativeAmountIsDiscount(salesInvoices, currentSaleDetail, allocationAmountToPay);
            }
            return addAmountToAlllocation;
        }

        /// <summary>
        /// Returns true only for a negative amount whose detail's DiscountLinkId matches the ID of
        /// some other detail in the list; a null list, a null detail or a non-negative amount gives
        /// false.
        /// </summary>
        public bool IsNegativeAmountIsDiscount(List<SalesInvoiceDetailsExtended> salesInvoices, SaleInvoiceDetails currentSaleDetail, decimal allocationAmountToPay)
        {
            bool isDiscount = false;
            if (allocationAmountToPay < 0)
            {
                if (salesInvoices != null && currentSaleDetail != null)
                {
                    // The current detail is excluded by ID, so a line cannot count as its own
                    // discount link. Example: the current ID is 7 with DiscountLinkId 5, and the
                    // list holds details 5 and 7; the other details are [5], so the method returns
                    // true.
                    List<SaleInvoiceDetails> allOtherSalesInvoicesDetails = salesInvoices.Select(e => e.SalesInvoiceDetails).Where(f => f.ID != currentSaleDetail.ID).ToList();
                    if (allOtherSalesInvoicesDetails != null && allOtherSalesInvoicesDetails.Count > 0 )
                    {
                        // If the list holds only detail 7, the other details are empty and this
                        // line is not reached, so the result stays false.
                        isDiscount = allOtherSalesInvoicesDetails.Count(e => e.ID == currentSaleDetail.DiscountLinkId) == 0 ? false : true ; 
                    }
                }
            }
            return isDiscount;
        }

        /// <summary>
        /// Returns whether any line has a negative Total. doSplitPayment is only ever cleared here
        /// and never set, so the caller's value is kept unless the amounts balance exactly.
        /// </summary>
        public bool HasDiscountSalesInvoice(List<SaleInvoiceDetails> invoicesToPay, decimal totalAmountToPay, ref bool doSplitPayment)
        {
            //check if there are any negative amounts, effective discounts to sales

            bool hasDiscount = invoicesToPay.Where(e => e.Total < 0).Count() > 0 ? true : false;
            // With no negative lines, doSplitPayment is left untouched.
            if (hasDiscount)
            {
                //Detemine Balance using sales(positives) - discounts(negatives) vs Unallocated 
                decimal sales = invoicesToPay.Where(e => e.Total > 0).Sum(f => f.Total);
                // Negative totals are negated so that the discount is a positive amount in the
                // balance below.
                decimal discount = invoicesToPay.Where(e => e.Total < 0).Sum(f => f.Total) * -1;
                // Example: totals 100, 50 and -20 with totalAmountToPay 130 give sales 150 and
                // discount 20; the balance is 150 - (20 + 130) = 0, so no split payment is needed.
                decimal balance = sales - (discount + totalAmountToPay);
                if (balance == 0)
                {
                    // Any non-zero balance, positive or negative, keeps the caller's
                    // doSplitPayment value.
                    doSplitPayment = false;
                }
            }
            return hasDiscount;
        }

        /// <summary>
        /// Gets the next sales reciept id for the specfied members account or -1 if the member doesnt have one
        /// </summary>
        /// <param name="memberId"></param>
        /// <param name="accountType"></param>
        /// <param name="salesReceiptItemStatus"></param>
        /// <param name="remainingCredit"></param>
        /// <returns></returns>
        private int GetNextSalesReceiptIdForMemberFromAccount(int memberId, AccountTypeEnum accountType, out SaleInvoice.SalesReceiptStatus salesReceiptItemStatus, out decimal remainingCredit)
        {
            // These defaults are what callers get when the member has no receipt on the account:
            // id -1, status UnAllocated and credit 0.
            salesReceiptItemStatus = SaleInvoice.SalesReceiptStatus.UnAllocated;
            int nextSalesReceiptId = -1;
            remainingCredit = new decimal();
            // Parameters from an earlier call on this object would otherwise be sent with this
            // procedure.
            ResetParameters();
            base.SetInputParameter("@MemberId", SqlDbType.Int, memberId);
            // The enum value is sent as a TinyInt account type indicator.
            base.SetInputParameter("@AccountTypeInd", SqlDbType.TinyInt, accountType);

            var result = ExecuteDataTable("GCUSP_GetNextSalesReceiptIdForMemberFromAccount", CommandType.StoredProcedure);
            if (result != null && result.Rows.Count > 0)
            {
                //there should only be one row returned 
                System.Data.DataRow row = result.Rows[0];
                // Only the first row is read; any further rows are ignored.
                nextSalesReceiptId = Convert.ToInt32(row["SalesReceiptId"]);
                // The remaining credit below is the unallocated amount less the amount already
                // allocated; for example, 100 unallocated with 30 allocated leaves 70.
                salesReceiptItemStatus = (SaleInvoice.SalesReceiptStatus)Convert.ToByte(row[StatusInd]);
                //calculate amount remaing 
                remainingCredit = Convert.ToDecimal(row["UnallocatedAmount"]) - Convert.ToDecimal(row["AmountAllocated"]);
            }

            return nextSalesReceiptId;
        }

        /// <summary>
        /// Returns the procedure's return value through the ref argument, or -1 if it is not set.
        /// The payment method and user ids are sent as NVarChar(15).
        /// </summary>
        public int SetSalesReceiptStatus(int salesReceiptId, SaleInvoice.SalesReceiptStatus status, string paymentMethodId, string userId, int pcid)
        {
            int returnValue = -1;
            ResetParameters(); 
            base.SetInputParameter("@SalesReceiptID", SqlDbType.Int, salesReceiptId);
            base.SetInputParameter("@Status", SqlDbType.TinyInt, status);
            base.SetInputParameter("@PaymentMethodID", SqlDbType.NVarChar, 15, paymentMethodId);
            base.SetInputParameter("@UserID", SqlDbType.NVarChar, 15, userId);
            // The location parameter is added only when the field has a value; otherwise the
            // procedure runs without it.
            if (_locationIndForSalesReceipt.HasValue)
                base.SetInputParameter("@LocationInd", SqlDbType.Int, _locationIndForSalesReceipt.Value);
            base.SetInputParameter("@PCID", SqlDbType.Int, pcid);
            var results = ExecuteStoredProc("GCUSP_SetSalesReceiptStatus", ref returnValue);

            return returnValue;
        }

        /// <summary>
        /// Does the same as SetSalesReceiptStatus but runs a different procedure and sends no
        /// payment method id.
        /// </summary>
        public int UpdateSalesReceiptStatus(int salesReceiptId, SaleInvoice.SalesReceiptStatus status, string userId, int pcid)
        {
            int returnValue = -1;
            ResetParameters();
            SetInputParameter("@SalesReceiptID", SqlDbType.Int, salesReceiptId);
            SetInputParameter("@Status", SqlDbType.TinyInt, status);
            SetInputParameter("@UserID", SqlDbType.NVarChar, 15, userId);
            if (_locationIndForSalesReceipt.HasValue)
                SetInputParameter("@LocationInd", SqlDbType.Int, _locationIndForSalesReceipt.Value);
            SetInputParameter("@PCID", SqlDbType.Int, pcid);

            var results = ExecuteStoredProc("GCUSP_UpdateSalesReceiptStatus", ref returnValue);

            return returnValue;
        }

        /// <summary>
        /// This Method is used to get descprtione and second language description of all products assoiated with
        /// sales invoiceID;
        /// </summary>
        /// <param name="invoiceId"></param>
        /// <returns></returns>

        public Descriptions GetInvoiceDescriptionWithSecondLanguage(int invoiceId)
        {
            // A new empty Descriptions object is returned when the query fails, so callers get
            // empty properties rather than null.
            Descriptions s;
            s = new Descriptions();
            ResetParameters();
            var proc = "GCUSP_GetSaleDescriptionWithSecondLanguage";

            SetInputParameter("@SaleInvoiceID", SqlDbType.Int, invoiceId);

            try
            {
                var data = ExecuteDataTable(proc, CommandType.StoredProcedure);
                // Only the first row is used. An empty table makes Rows[0] throw, the catch below
                // logs it, and the empty object is returned.
                if (data != null)
                {
                    s.Description = Convert.ToString(data.Rows[0]["SaleDescription"]);
                    s.SecondLanguageDescription =
                        Convert.ToString(data.Rows[0]["SaleSecondLanguageDescription"]);
                }
            }
            catch (Exception err)
            {
                AppException.LogError("Error in GetInvoiceDescriptionWithSecondLanguage", err);
            }

            return s;
        }

        /// <summary>
        /// Get a single string description of all the sale lines in an invoice.
        /// </summary>
        /// <param name="invoiceID"></param>
        /// <returns></returns>
        public string GetInvoiceDescription(int invoiceID)
        {

            string invoiceDesc = string.Empty;
            object returnVal = null;

            // A text command that selects the scalar function's result for the one invoice, not a
            // stored procedure call.
            const string sql =  "SELECT [dbo].GCUDF_GetSaleDescription(@SaleInvoiceID)";
            base.SetInputParameter("@SaleInvoiceID", SqlDbType.Int, invoiceID);

            try
            {
                // Unlike most methods here, ResetParameters is not called first, so any parameters
                // already in the collection go with this command.
                returnVal = this.ExecuteScalar(sql, CommandType.Text);
            }
            catch(Exception e)
            {
                AppException.LogError("Error in GetInvoiceDescription", e);

                return invoiceDesc;
            }

            // A SQL NULL or no result gives an empty string rather than null.
            if (returnVal is DBNull || returnVal == null)
                return invoiceDesc;

            try
            {
                invoiceDesc = Convert.ToString(returnVal);
            }
            catch (FormatException)
            {
                return invoiceDesc;
            }

            return invoiceDesc;
        }

        /// <summary>
        /// Get Products assoicated with invoice ids
        /// </summary>
        /// <param name="invoiceIds"></param>
        /// <returns></returns>
        public List<SaleInvoiceProduct> GetInvoicesProducts(string invoiceIds)
        {
            // The result list starts empty, so an invoice set with no products returns an empty
            // list, not null.
            ResetParameters();
            List<SaleInvoiceProduct> salesInvoiceProducts = new List<SaleInvoiceProduct>();

            // All the invoice ids go in one VarChar parameter; the string is passed through
            // unchanged.
            SetInputParameter("@InvoiceIds",SqlDbType.VarChar,invoiceIds);

            var reader = ExecuteStoredProc("GCUSP_GetSaleInvoicesProducts");

            // Each reader row becomes one product. Price comes from the column named by the Amount
            // member and Total from the one named by the Total member.
            while (reader.Read())
            {
                SaleInvoiceProduct si = new SaleInvoiceProduct();

                si.SaleInvoiceID = Convert.ToInt32(reader["SalesInvoiceID"]);
                si.ProductID = Convert.ToString(reader["ProductID"]);
                si.ProductDescription = Convert.ToString(reader["ProductDescription"]);
                si.PriceLevelID = Convert.ToString(reader["PriceLevelID"]);
                si.TimebandID = Convert.ToString(reader["TimebandID"]);
                si.Price = Convert.ToDecimal(reader[Amount]);
                si.Quantity = Convert.ToInt32(reader["Quantity"]);
                si.Total = Convert.ToDecimal(reader[Total]);
                si.SecondLanguageDescription =
                            Convert.ToString(reader["ProductSecondLangDescription"]);

                salesInvoiceProducts.Add(si);
            }

            // The reader is closed only after every row is read; an exception while mapping a row
            // leaves this line unreached.
            reader.Close();

            return salesInvoiceProducts;
        }

        /// <summary>
        /// Like GetInvoicesProducts but for one invoice through a DataTable, and it also reads
        /// ResourceInd and the product type. A null or empty table gives an empty list.
        /// </summary>
        public List<SaleInvoiceProduct> GetInvoiceProducts(int invoiceID)
        {
            var products = new List<SaleInvoiceProduct>();

            ResetParameters();

            SetInputParameter("@InvoiceID", SqlDbType.Int, invoiceID);

            var result = ExecuteDataTable("GCUSP_GetSaleInvoiceProducts", CommandType.StoredProcedure);
            if (result != null && result.Rows.Count > 0)
            {
                foreach (DataRow row in result.Rows)
                {
                    SaleInvoiceProduct si = new SaleInvoiceProduct();

                    si.SaleInvoiceID = Convert.ToInt32(row["SalesInvoiceID"]);
                    si.ProductID = Convert.ToString(row["ProductID"]);
                    si.ProductDescription = Convert.ToString(row["ProductDescription"]);
                    si.PriceLevelID = Convert.ToString(row["PriceLevelID"]);
                    si.TimebandID = Convert.ToString(row["TimebandID"]);
                    si.Price = Convert.ToDecimal(row[Amount]);
                    si.Quantity = Convert.ToInt32(row["Quantity"]);
                    si.Total = Convert.ToDecimal(row[Total]);
                    si.SecondLanguageDescription = Convert.ToString(row["ProductSecondLangDescription"]);
                    // Convert.ToInt32 throws on a DBNull value, so these columns must hold a value
                    // in every row.
                    si.ResourceInd = Convert.ToInt32(row["ResourceInd"]);
                    si.TypeInd = Convert.ToInt32(row["ProductTypeInd"]);

                    products.Add(si);
                }
            }

            return products;
        }

        /// <summary>
        /// Returns true only when the procedure's scalar result converts to 1; a null, DBNull or
        /// any other value gives false.
        /// </summary>
        public bool Void(int invoiceID)
        {
            bool result = false;
            ResetParameters();
            SetInputParameter("@SalesInvoiceID", SqlDbType.Int, invoiceID);
            var executeResult = ExecuteScalar("GCUSP_VoidSaleInvoice");
            if (executeResult != null && ((object)DBNull.Value != executeResult))
            {
                result = 1 == Convert.ToInt32(executeResult);
            }
            
            return result;
        }

        /// <summary>
        /// Returns the last "Rows affected" value the procedure reports, or -1 when there are no
        /// rows or every value is null.
        /// </summary>
        public int UpdateSalesTaxPriceInfo(DateTime priceChangeDate, bool? applyTCToNotDD, bool? applyTCToDD, bool? applyTCToDueDD, bool? applyPCToHostedRes, string oldTaxCodeId, string newTaxCodeId)
        {
            int affectedRows = -1;

            SetInputParameter("@PriceChangeDate", SqlDbType.DateTime, priceChangeDate);
            // A null nullable flag is sent as DBNull, so the procedure gets SQL NULL instead of
            // false.
            SetInputParameter("@ApplyTRToNotDD", SqlDbType.Bit, applyTCToNotDD.HasValue ? applyTCToNotDD.Value : (object)DBNull.Value);
            SetInputParameter("@ApplyTRToDD", SqlDbType.Bit, applyTCToDD.HasValue ? applyTCToDD.Value : (object)DBNull.Value);
            SetInputParameter("@ApplyTRToDueDD", SqlDbType.Bit, applyTCToDueDD.HasValue ? applyTCToDueDD.Value : (object)DBNull.Value);
            SetInputParameter("@ApplyPCToHostedRes", SqlDbType.Bit, applyPCToHostedRes.HasValue ? applyPCToHostedRes.Value : (object)DBNull.Value);
            // A null or empty tax code is also sent as DBNull.
            SetInputParameter("@OldTaxCode", SqlDbType.VarChar, 15, string.IsNullOrEmpty(oldTaxCodeId) ? (object)DBNull.Value : oldTaxCodeId);
            SetInputParameter("@NewTaxCode", SqlDbType.VarChar, 15, string.IsNullOrEmpty(newTaxCodeId) ? (object)DBNull.Value : newTaxCodeId);
            // Test mode is always off here.
            SetInputParameter("@TestMode", SqlDbType.Bit, 0);

            var reader = ExecuteStoredProc("MC_UpdateSalesPriceTaxInfo");

            while (reader.Read())
            {
                // With several result rows, each non-null value overwrites the last, so only the
                // final row's value is returned.
                object affected = reader["Rows affected"];
                if(affected != null && !(affected == DBNull.Value))
                {
                    affectedRows = Convert.ToInt32(affected);
                }
            }

            reader.Close();

            return affectedRows;
        }

        public DataTable GetMembersInvoiceDetails(int memberID, DateTime dateFrom, DateTime dateTo, SaleInvoice.SearchDateType dateSearchType, SaleInvoice.SearchType typesToInclude, string productID)
        {
            ResetParameters();
            // The member id is sent as NVarChar although it is an int on this side.
            SetInputParameter("@MemberID", SqlDbType.NVarChar, memberID);
            SetInputParameter("@DateFrom", SqlDbType.DateTime, dateFrom);
            SetInputParameter("@DateTo", SqlDbType.DateTime, dateTo);
            // Both enums are sent as their int values for the procedure to interpret.
            SetInputParameter("@DateSearchType", SqlDbType.Int, (int)dateSearchType);
            SetInputParameter("@SearchType", SqlDbType.Int, (int)typesToInclude);
            SetInputParameter("@ProductId", SqlDbType.NVarChar, productID);
            var tableResult = ExecuteDataTable("GCUSP_GetMembersInvoiceDetails", CommandType.StoredProcedure);

            return tableResult;
        }

        /// <summary>
        /// Same search as GetMembersInvoiceDetails, filtered by a sales receipt id instead of
        /// member and dates; the raw DataTable is returned as the procedure gives it.
        /// </summary>
        public DataTable GetMembersInvoiceDetailsBySalesReceiptId(SaleInvoice.SearchType typesToInclude, int salesReceiptId)
        {
            ResetParameters();
            SetInputParameter("@SearchType", SqlDbType.Int, (int)typesToInclude);
            SetInputParameter("@SalesReceiptID", SqlDbType.Int, salesReceiptId);
            var tableResult = ExecuteDataTable("GCUSP_GetMembersInvoiceDetailsBySalesReceiptId", CommandType.StoredProcedure);

            return tableResult;
        }


        /// <summary>
        /// Same as the receipt-based search but filtered by one sales invoice id.
        /// </summary>
        public DataTable GetMembersInvoiceDetailsBySalesInvoiceId(SaleInvoice.SearchType typesToInclude, int salesInvoiceId)
        {
            ResetParameters();
            SetInputParameter("@SearchType", SqlDbType.Int, (int)typesToInclude);
            SetInputParameter("@SalesInvoiceID", SqlDbType.Int, salesInvoiceId);
            var tableResult = ExecuteDataTable("GCUSP_GetMembersInvoiceDetailsBySalesInvoiceId", CommandType.StoredProcedure);

            return tableResult;
        }

        public List<int> GetSalesInvoiceIdBySaleLinkId(string saleLinkIdsCsv)
        {
            List<int> result = new List<int>();

            ResetParameters();

            SetInputParameter("@salesInvoiceIds", SqlDbType.NVarChar, saleLinkIdsCsv);

            var table = ExecuteDataTable("GCUSP_GetSalesInvoiceIdsBySaleLinkIds", CommandType.StoredProcedure);

            if (table != null && table.Rows.Count > 0)
            { 
                foreach (DataRow dr in table.Rows)
                {
                    var Id = Convert.ToInt32(dr[ID]);

                    result.Add(Id);
                }
            }

            return result;
        }

        /// <summary>
        /// Same as GetSalesInvoiceIdBySaleLinkId with an extra type indicator filter.
        /// </summary>
        public List<int> GetSalesInvoiceIdByLinkIdForTypeInd(string saleLinkIdsCsv , int typeInd)
        {
            List<int> result = new List<int>();

            ResetParameters();

            SetInputParameter("@salesInvoiceIds", SqlDbType.NVarChar, saleLinkIdsCsv);
            SetInputParameter("@typeInd", SqlDbType.Int, typeInd);

            var table = ExecuteDataTable("GCUSP_GetSalesInvoiceIdsByLinkIdForTypeInd", CommandType.StoredProcedure);

            if (table != null && table.Rows.Count > 0)
            { 
                foreach (DataRow dr in table.Rows)
                {
                    var Id = Convert.ToInt32(dr[ID]);

                    result.Add(Id);
                }
            }

            return result;
        }

        public List<int> GetSalesInvoiceIdsByLinkIds(IEnumerable<int> linkIds, bool cashOnly = false, int? typeInd = null, bool unpaidOnly = false)
        {
            ResetParameters();

            // Example: link ids 3, 8 and 12 become the string "3,8,12"; an empty sequence gives an
            // empty string.
            var linkIdsCsv = string.Join(",", linkIds.Select(i => i.ToString()).ToArray());

            SetInputParameter("@linkIds", SqlDbType.NVarChar, linkIdsCsv);
            SetInputParameter("@cashOnly", SqlDbType.Bit, cashOnly);
            // typeInd is passed as a nullable int together with the two Bit flags.
            SetInputParameter("@typeInd", SqlDbType.Int, typeInd);
            SetInputParameter("@unpaidOnly", SqlDbType.Bit, unpaidOnly);

            var table = ExecuteDataTable("GCUSP_GetSalesInvoiceIdsByLinkIds", CommandType.StoredProcedure);

            // The list is sized to the row count up front, so each row adds one id without
            // resizing.
            var result = new List<int>(table.Rows.Count);

            foreach (DataRow dr in table.Rows)
            {
                var id = Convert.ToInt32(dr[ID]);

                result.Add(id);
            }

            return result;
        }
        


        #region Receipt Layout

        /// <summary>
        /// Returns the default receipt layout rows for the given PC id.
        /// </summary>
        public DataTable GetReceiptLayout(int pcId)
        {
            ResetParameters();

            SetInputParameter("@PcId", SqlDbType.Int, pcId);

            var layoutsDataTable = ExecuteDataTable("GCUSP_GetDefaultReceiptLayout", CommandType.StoredProcedure);           

            return layoutsDataTable;
        }

        /// <summary>
        /// Returns every receipt layout; no parameters are set.
        /// </summary>
        public DataTable GetAllReceiptLayout()
        {
            ResetParameters();        

            var layoutsDataTable = ExecuteDataTable("GCUSP_GetAllReceiptLayout", CommandType.StoredProcedure);

            return layoutsDataTable;
        }

        #endregion

        #region Ticket Layout

        /// <summary>
        /// Returns the ticket layout rows for one layout id, sent as NVarChar.
        /// </summary>
        public DataTable GetTicketLayout(string layoutId)
        {
            ResetParameters();

            SetInputParameter("@LayoutId", SqlDbType.NVarChar, layoutId);

            var ticketLayoutsDataTable = ExecuteDataTable("GCUSP_GetTicketLayout", CommandType.StoredProcedure);

            return ticketLayoutsDataTable;
        }

        #endregion

        /// <summary>
        /// Runs one procedure call per booking reference and then one per booking id, all for the
        /// same member. Null or empty lists are skipped, and the method returns true whenever it
        /// completes.
        /// </summary>
        public bool UpdateTicketCounter(List<int> bookingRefs, List<string> productIds, int memberId, List<int> bookingIds)
        {

            if (bookingRefs != null && bookingRefs.Count > 0)
            {
                foreach (var bookingRef in bookingRefs)
                {
                    // Parameters are cleared on each pass so that the previous reference is not
                    // sent again.
                    ResetParameters();

                    SetInputParameter("@BookingRef", SqlDbType.Int, bookingRef);
                    SetInputParameter("@MemberId", SqlDbType.Int, memberId);

                    ExecuteNonQuery("GCUSP_UpdateTicketCountBookings");
                }
            }

            if (bookingIds != null && bookingIds.Count > 0)
            {
                foreach (var bookingId in bookingIds)
                {
                    ResetParameters();

                    SetInputParameter("@BookingId", SqlDbType.Int, bookingId);
                    SetInputParameter("@MemberId", SqlDbType.Int, memberId);                    

                    // The procedure names differ by one letter: the plural one takes a booking
                    // reference and the singular one takes a booking id.
                    ExecuteNonQuery("GCUSP_UpdateTicketCountBooking");
                }
            }
 
            return true;
        }

        #endregion

        #region ISaleInvoicesData Members

        /// <summary>
        /// Get place holders data
        /// </summary>
        /// <param name="memberId"></param>
        /// <param name="productId"></param>
        /// <param name="bookingId"></param>
        /// <returns></returns>
        public TicketPlaceHoldersData GetPlaceHoldersData(int memberId, string productId, int bookingId, bool isMemberAlreadyLoaded = false, int? salesInvoiceId = null, int? bookingRef = null)
        {
            // Builds the data in four steps (invoice, member, product, booking), each starting
            // from cleared parameters; the member id found in the first step is used by the later
            // ones.
            var ticketPlaceHoldersData = new TicketPlaceHoldersData();

            // Starts as the given member and is replaced by the invoice's member when they differ,
            // so tickets show the invoice's member.
            int memId = memberId;
            if (salesInvoiceId.HasValue)
            {
                var salesData = GetSalesInvoiceByID(salesInvoiceId.Value);
                if (salesData != null)
                {
                    // Example: the call is for member 10 but invoice 55 is for member 12; memId
                    // becomes 12, and member data is reloaded below even if isMemberAlreadyLoaded
                    // is true.
                    if (salesData.ForMemberID != memberId)
                    {
                        memId = salesData.ForMemberID;
                    }
                    // If the invoice lookup returns null, GeneralInfo is not assigned by this
                    // method.
                    ticketPlaceHoldersData.GeneralInfo = new GeneralInfo();
                    ticketPlaceHoldersData.GeneralInfo.SalesID = salesInvoiceId.Value.ToString();
                    ticketPlaceHoldersData.GeneralInfo.SalesReference = salesData.Reference;
                }
            }
            else
            {
                ticketPlaceHoldersData.GeneralInfo = new GeneralInfo();
            }

            // Member data is loaded when the caller has not loaded it or when the invoice's member
            // differs from the given one.
            if (!isMemberAlreadyLoaded || memId != memberId)
            {
                #region Member Info

                ResetParameters();
                GetMemberDataObject();
                ticketPlaceHoldersData.MemberInfo = _dataMember.Retrieve(memId);
                var memberUserFields = _dataMember.GetMemberUserFields(memId);

                //clear user fields
                for (int i = 1; i <= 50; i++)
                {
                    // All fifty UserField properties are set to empty first, so fields the member
                    // has no value for print as empty. The properties are found by name through
                    // reflection.
                    var pi = ticketPlaceHoldersData.MemberInfo.GetType().GetProperty(string.Format("UserField{0}", i));
                    pi.SetValue(ticketPlaceHoldersData.MemberInfo, string.Empty, null);
                }

                foreach (var memberUserField in memberUserFields)
                {
                    // Each user field id must match an existing UserFieldN property; a null value
                    // is stored as empty.
                    var field = ticketPlaceHoldersData.MemberInfo.GetType().GetProperty(string.Format("UserField{0}", memberUserField.UserFieldId));
                    field.SetValue(ticketPlaceHoldersData.MemberInfo, memberUserField.Val ?? string.Empty, null);
                }
                #endregion
            }

            #region Product Info

            if (!string.IsNullOrEmpty(productId))
            {                
                ResetParameters();
                GetProductDataObject();
                var product = _dataProduct.GetBasicProductDetails(productId);
                // ProductInfo is created even when no product is found, leaving only an empty
                // object.
                ticketPlaceHoldersData.ProductInfo = new ProductTicketInfo();
                if (product != null)
                {
                    ticketPlaceHoldersData.ProductInfo.ProductId = product.ID;
                    ticketPlaceHoldersData.ProductInfo.ProductDesc = product.Description;
                    ticketPlaceHoldersData.ProductInfo.ProductTypeInd = product.TypeInd;

                    bool productReferenceFound = false;
                    List<string> productReferences = null;
                    // Product references are only looked up when a sales invoice id is given.
                    productReferenceFound = salesInvoiceId.HasValue && this.GetProductReferece(salesInvoiceId.Value, product.ID, out productReferences);

                    if (productReferenceFound)
                    {
                        // A single reference fills the barcode fields; several references are
                        // passed on as a list with no barcode.
                        if (productReferences.Count == 1)
                        {
                            ticketPlaceHoldersData.ProductInfo.BarcodeText = productReferences[0];
                            ticketPlaceHoldersData.ProductInfo.ProductReference = productReferences[0];
                            // Example: the reference "123 " is trimmed to "123" and padded to
                            // "0000000123", giving "#$P0000000123#".
                            ticketPlaceHoldersData.ProductInfo.ProductReferenceBarcode = "#$P" + productReferences[0].Trim().PadLeft(10, '0') + "#";
                        }
                        else
                        {
                            ticketPlaceHoldersData.ProductInfo.ProductReferences = productReferences;
                        }
                    }
                }
            }
            #endregion

            #region Booking Info
            // Booking data is read only for a positive booking id; a booking reference is sent as
            // well when it is positive.
            if (bookingId > 0)
            {
                ResetParameters();

                SetInputParameter("@BookingId", SqlDbType.Int, bookingId);
                SetInputParameter("@MemberId", SqlDbType.Int, memId);
                if (bookingRef.HasValue && bookingRef > 0)
                    SetInputParameter("@BookingRef", SqlDbType.Int, bookingRef);
                var dataTable = ExecuteDataTable("GCUSP_GetBookingDetailsForTicket", CommandType.StoredProcedure);

                if (dataTable != null && dataTable.Rows.Count > 0)
                {
                    // Only the first returned row is mapped.
                    ticketPlaceHoldersData.BookingInfo = ReadDataReaderForBookingTicket(dataTable.Rows[0]);

                    if (ticketPlaceHoldersData.BookingInfo != null)
                    {
                        ticketPlaceHoldersData.BookingInfo.BookingId = bookingId.ToString();
                        // A null bookingRef converts to an empty string here.
                        ticketPlaceHoldersData.BookingInfo.BookingRef = bookingRef.ToString();
                    }
                }

                // Skipped when no booking row was found, as BookingInfo is then null.
                if (ticketPlaceHoldersData.BookingInfo != null)
                    PopulateProducts(ticketPlaceHoldersData.BookingInfo, salesInvoiceId, bookingId);

                bool bookingReferenceFound = false;
                string bookingReference = null;
                // The booking reference is only looked up when a sales invoice id is given, as
                // with GetProductReferece in the product section.
                bookingReferenceFound = salesInvoiceId.HasValue && this.GetBookingReference(salesInvoiceId.Value, out bookingReference);
                if (bookingReferenceFound)
                {
                    // The barcode uses the bookingRef argument, not the reference that was looked
                    // up, which only decides whether a barcode is made.
                    if (bookingRef.HasValue && bookingRef > 0 && ticketPlaceHoldersData.BookingInfo != null)
                    {
                        ticketPlaceHoldersData.BookingInfo.BarcodeText = bookingRef.ToString();
                        // Example: bookingRef 4567 gives "#$T0000004567#".
                        ticketPlaceHoldersData.BookingInfo.BookingReferenceBarcode = "#$T" + bookingRef.ToString().Trim().PadLeft(10, '0') + "#";
                    }
                }
            }
            #endregion

            // Sections whose inputs are missing (no product id, or a booking id of zero or less)
            // are left as the new object set them.
            return ticketPlaceHoldersData;
        }
           

        #endregion
    }
}
