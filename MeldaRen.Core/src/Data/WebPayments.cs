/*
 * Data access for web payment rows keyed by session, member, sales invoice and booking, together
 * with the receipt posting that settles them. Read methods run a stored procedure and map each
 * row, mostly through ReadDataReader, while write methods set parameters, execute, and report
 * success when the procedure's return value is positive. Methods that set procedure parameters
 * call ResetParameters first, and the return-value writers call it again afterwards.
 * ProcessPayment opens a transaction, and ProcessPaymentWithoutTransaction inserts one receipt,
 * then allocates or records details for each payment and updates or deletes its web payment row.
 * Any exception rolls everything back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using MeldaRen.Core.Buisness;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Data.DataEntities;
using MeldaRen.Core.Errors;
using MeldaRen.Core.HelperClasses;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.ResultObjects;

namespace MeldaRen.Core.Data
{
    class WebPayments : BaseDataObject
    {
        #region Constants

        /// <summary>
        /// Result-set column names read by ReadDataReader and GetMemberWebPaymentsOnly. They are
        /// not the stored-procedure parameter names, which are set separately with an @ prefix.
        /// </summary>
        public const string SalesInvoiceID = "SalesInvoiceID";
        public const string Cost = "Cost";
        public const string BookingID = "BookingID";
        public const string BookingRef = "BookingRef";
        public const string MemberID = "MemberID";
        public const string PaymentInd = "PaymentInd";
        public const string Description = "Description";
        public const string SiteID = "SiteID";
        public const string StartDateTime = "StartDateTime";

        #endregion

        #region Constructors

        #region Default ...

        public WebPayments()
        { }

        #endregion

        #region WithDBName ...

        /// <summary>
        /// Connection settings are handed straight to the base class; this class adds no connection
        /// logic of its own.
        /// </summary>
        public WebPayments(string dbName,
                           string serverName,
                           string userId,
                           string password,
                           bool useTrustedSecurity,
                           string applicationName)
            : base(dbName, serverName, userId, password, useTrustedSecurity, applicationName)
        { }

        #endregion

        #region WithConnectionString ...

        public WebPayments(string connectionString)
            : base(connectionString)
        { }

        #endregion

        #endregion

        #region Public methods

        /// <summary>
        /// Every row is mapped through ReadDataReader with the caller's sessionID stamped onto it,
        /// because the session is not read from a result column. The optional arguments default to
        /// excluding invoicing sales and to account type 0.
        /// </summary>
        public List<WebPaymentDetails> GetMemberWebPayments(int memberID, string sessionID, bool onlyUnpaidSales, bool includeInvoicingSales = false, int accountType = 0)
        {
            ResetParameters();
            var sales = new List<WebPaymentDetails>();

            SetInputParameter("@MemberID", SqlDbType.Int, memberID);
            SetInputParameter("@SessionID", SqlDbType.NVarChar, 36, sessionID);
            SetInputParameter("@OnlyUnpaidSales", SqlDbType.Bit, onlyUnpaidSales);
            SetInputParameter("@IncludeInvoicing", SqlDbType.Bit, includeInvoicingSales);
            SetInputParameter("@AccountType", SqlDbType.Int, accountType);

            // The reader is closed only after the loop reads every row; with no rows the list
            // comes back empty.
            var dr = ExecuteStoredProc("GCUSP_GetWebPayments");
            while (dr.Read())
            {
                sales.Add(ReadDataReader(dr, sessionID));
            }

            dr.Close();

            return sales;
        }

        /// <summary>
        /// A lighter read: only the invoice ID, member ID and payment indicator are filled, so
        /// Cost, booking fields and StartDateTime keep their defaults.
        /// </summary>
        public List<WebPaymentDetails> GetMemberWebPaymentsOnly(int memberID, string sessionID)
        {
            ResetParameters();
            var sales = new List<WebPaymentDetails>();

            SetInputParameter("@MemberID", SqlDbType.Int, memberID);
            SetInputParameter("@SessionID", SqlDbType.NVarChar, 36, sessionID);

            var dr = ExecuteStoredProc("GCUSP_GetWebPaymentsOnly");
            while (dr.Read())
            {
                sales.Add(new WebPaymentDetails { SalesInvoiceID = Convert.ToInt32(dr[SalesInvoiceID]), MemberID = Convert.ToInt32(dr[MemberID]),
                    PaymentInd = Convert.ToInt32(dr[PaymentInd]), DataState = DataState.Loaded });
            }

            dr.Close();

            return sales;
        }

        /// <summary>
        /// Rows are mapped without a session, so SessionID stays null on each result. The location
        /// enum is cast to byte to fit the TinyInt parameter.
        /// </summary>
        public List<WebPaymentDetails> GetMemberPaymentsStartingAtDate(int memberID, DateTime payDate, SaleInvoice.Designation location)
        {
            ResetParameters();
            var sales = new List<WebPaymentDetails>();

            SetInputParameter("@MemberID", SqlDbType.Int, memberID);
            SetInputParameter("@PayDate", SqlDbType.DateTime, payDate);
            SetInputParameter("@Location", SqlDbType.TinyInt, (byte)location);

            var dr = ExecuteStoredProc("GCUSP_GetWebPaymentsOnDate");
            while (dr.Read())
            {
                sales.Add(ReadDataReader(dr));
            }

            dr.Close();

            return sales;

        }

        public bool InsertWebPayment(WebPaymentDetails details)
        {
            ResetParameters();

            SetInputParameter("@BookedDateTime", SqlDbType.DateTime, details.StartDateTime);
            SetInputParameter("@BookingID", SqlDbType.Int, details.BookingID);
            SetInputParameter("@MemberID", SqlDbType.Int, details.MemberID);
            SetInputParameter("@SalesInvoiceID", SqlDbType.Int, details.SalesInvoiceID);
            SetInputParameter("@SessionID", SqlDbType.NVarChar, 36, details.SessionID);


            int returnValue = 0;
            ExecuteStoredProc("GCUSP_ConnectInsertWebPayments", ref returnValue);
            // Clearing parameters again after the call means the next method on this instance
            // starts from an empty parameter set even if it skips its own reset.
            ResetParameters();

            return (returnValue > 0);
        }

        /// <summary>
        /// Deletes all WebPayments for the given session
        /// </summary>
        /// <param name="sessionID"></param>
        /// <returns></returns>
        public bool DeleteWebPayments(string sessionID)
        {
            ResetParameters();

            SetInputParameter("@SessionID", SqlDbType.NVarChar, 36, sessionID);

            int returnValue = 0;
            ExecuteStoredProc("GCUSP_ConnectDeleteWebPayments", ref returnValue);
            ResetParameters();

            return (returnValue > 0);
        }

        /// <summary>
        /// Narrows the delete to one invoice, booking and member within the session.
        /// ProcessPaymentWithoutTransaction calls it once for each payment when updateOnly is
        /// false.
        /// </summary>
        public bool DeleteWebPayments(string sessionID, int salesInvoiceID, int bookingID, int memberId)
        {
            ResetParameters();

            SetInputParameter("@SessionID", SqlDbType.NVarChar, 36, sessionID);
            SetInputParameter("@SalesInvoiceID", SqlDbType.Int, salesInvoiceID);
            SetInputParameter("@BookingID", SqlDbType.Int, bookingID);
            SetInputParameter("@MemberId", SqlDbType.Int, memberId);

            int returnValue = 0;
            ExecuteStoredProc("GCUSP_DeleteWebPaymentsByMemberIDBookingIDAndSaleID", ref returnValue);
            ResetParameters();

            return (returnValue > 0);
        }

        /// <summary>
        /// The enum is sent as its int value and ignoreBookingId as bit 1 or 0, so the procedure
        /// can match rows without the booking ID.
        /// </summary>
        public bool UpdateWebPayments(string sessionID, WebPaymentInd paymentInd, int salesInvoiceID, int bookingID, int memberId, bool ignoreBookingId = false)
        {
            ResetParameters();

            SetInputParameter("@SessionID", SqlDbType.NVarChar, 36, sessionID);
            SetInputParameter("@SalesInvoiceID", SqlDbType.Int, salesInvoiceID);
            SetInputParameter("@BookingID", SqlDbType.Int, bookingID);
            SetInputParameter("@MemberId", SqlDbType.Int, memberId);
            SetInputParameter("@PaymentInd", SqlDbType.Int, (int)paymentInd);
            SetInputParameter("@IgnoreBookingID", SqlDbType.Bit, ignoreBookingId ? 1 : 0);

            int returnValue = 0;
            ExecuteStoredProc("GCUSP_UpdateWebPaymentsByMemberIDBookingIDAndSaleID", ref returnValue);
            ResetParameters();

            return (returnValue > 0);
        }

        /// <summary>
        /// Used once for each payment during processing when updateOnly is true, so the rows stay
        /// but carry the new indicator.
        /// </summary>
        public bool UpdateWebPaymentsBySalesId(string sessionID, WebPaymentInd paymentInd, int salesInvoiceID)
        {
            ResetParameters();

            SetInputParameter("@SessionID", SqlDbType.NVarChar, 36, sessionID);
            SetInputParameter("@SalesInvoiceID", SqlDbType.Int, salesInvoiceID);
            SetInputParameter("@PaymentInd", SqlDbType.Int, (int)paymentInd);

            int returnValue = 0;
            ExecuteStoredProc("GCUSP_UpdateWebPaymentsBySaleID", ref returnValue);
            ResetParameters();

            return (returnValue > 0);
        }

        /// <summary>
        /// A session-wide update with no invoice filter. The processing catch block uses it to set
        /// the session's rows to Failed after the rollback.
        /// </summary>
        internal bool UpdateWebPayments(string sessionID, WebPaymentInd paymentInd)
        {
            ResetParameters();

            SetInputParameter("@SessionID", SqlDbType.NVarChar, 36, sessionID);
            SetInputParameter("@PaymentInd", SqlDbType.Int, (int)paymentInd);

            int returnValue = 0;
            ExecuteStoredProc("GCUSP_ConnectUpdateWebPayments", ref returnValue);
            ResetParameters();

            return (returnValue > 0);
        }


        /// <summary>
        /// Takes the same member, date and location parameters as GetMemberPaymentsStartingAtDate,
        /// sent the same way, with the location as a byte.
        /// </summary>
        public bool DeleteWebPaymentsOnDate(int memberID, DateTime payDate, SaleInvoice.Designation location)
        {
            ResetParameters();

            SetInputParameter("@MemberID", SqlDbType.Int, memberID);
            SetInputParameter("@PayDate", SqlDbType.DateTime, payDate);
            SetInputParameter("@Location", SqlDbType.TinyInt, (byte)location);

            int returnValue = 0;
            ExecuteStoredProc("GCUSP_DeleteWebPaymentsOnDate", ref returnValue);
            ResetParameters();

            return (returnValue > 0);
        }

        /// <summary>
        /// A null or DBNull scalar counts as not verified. Otherwise any non-zero number is true: a
        /// scalar of 1 gives true and 0 gives false.
        /// </summary>
        public bool VerifyWebPaymentMethod(string webPaymentMethodID)
        {
            ResetParameters();

            SetInputParameter("@PaymentMethod", SqlDbType.NVarChar, 30, webPaymentMethodID);
            var data = ExecuteScalar("GCUSP_ConnectVerifyWebPaymentMethod");
            ResetParameters();

            if (data == null || data is DBNull)
            {
                return false;
            }

            return (Convert.ToInt32(data) != 0);
        }


        #endregion

        #region Private Methods

        /// <summary>
        /// sessionId defaults to null for callers whose rows are not tied to a session. Columns are
        /// converted directly, so a DBNull in any of them other than Description and SiteID throws.
        /// </summary>
        private WebPaymentDetails ReadDataReader(SqlDataReader dr, string sessionId = null)
        {
            var WebPayment = new WebPaymentDetails();

            WebPayment.SalesInvoiceID = Convert.ToInt32(dr[SalesInvoiceID]);
            WebPayment.Cost = Convert.ToDecimal(dr[Cost]);
            WebPayment.BookingID = Convert.ToInt32(dr[BookingID]);
            WebPayment.BookingRef = Convert.ToInt32(dr[BookingRef]);
            WebPayment.MemberID = Convert.ToInt32(dr[MemberID]);
            WebPayment.Description = Convert.ToString(dr[Description]);
            WebPayment.SiteID = Convert.ToString(dr[SiteID]);
            WebPayment.StartDateTime = Convert.ToDateTime(dr[StartDateTime]);
            WebPayment.PaymentInd = Convert.ToInt32(dr[PaymentInd]);
            WebPayment.SessionID = sessionId;
            // ForMemberID is read only when the column exists, so this mapper serves procedures
            // with and without it; otherwise the property keeps its default.
            if (dr.FieldExists("ForMemberID"))
            {
                WebPayment.ForMemberID = Convert.ToInt32(dr["ForMemberID"]);
            }
            WebPayment.DataState = DataState.Loaded;

            return WebPayment;
        }

        /// <summary>
        /// This method factory creates the SqlReceipt data object.
        /// </summary>
        /// <param name="reference">SalesReceipt.Reference</param>
        /// <returns></returns>
        private SalesReceipt GetSalesReceiptEntityObject(int SalesReceiptID, int MemberID, decimal Amount, string UserID,
            string SiteID, string PaymentMethodID, int ExternalAuditID, string reference, int PCID, int locationInd, int typeInd, int linkId, bool isCashlessCredit, string overriddenReference, int? cashlessForMemberID, int accountTypeInd = 0)
        {
            // A linkId of 0 means none was supplied, and the receipt links to itself. For example,
            // receipt 501 with linkId 0 gets LinkID 501.
            if (linkId == 0)
            {
                linkId = SalesReceiptID;
            }

            // Starts as an allocated receipt, with the received and processed times taken from the
            // local clock at build time.
            var receipt = new SalesReceipt
                        {
                            ID = SalesReceiptID,
                            MemberID = MemberID,
                            Amount = Amount,
                            UserID = UserID,
                            SiteID = SiteID,
                            PaymentMethodID = PaymentMethodID,
                            ExternalAudit = ExternalAuditID,
                            Reference = reference,
                            StatusInd = (byte)SaleInvoice.SalesReceiptStatus.Allocated,
                            ReceivedDate = DateTime.Now,
                            TypeInd = (byte)typeInd,
                            AccountTypeInd = (byte)accountTypeInd,
                            PCID = PCID,
                            LocationInd = (byte)locationInd,
                            ProcessedDate = DateTime.Now,
                            LinkID = linkId,
                            SplitDate = DateTime.Parse("1899-12-30")
                        };

            // A cashless top-up is left unallocated under the cashless account type. Its reference
            // is replaced by the product ID that GetOverriddenReference found, and it moves to the
            // topped-up member when one is known.
            if (isCashlessCredit)
            {
                

                receipt.StatusInd = (byte)SaleInvoice.SalesReceiptStatus.UnAllocated;
                receipt.AccountTypeInd = (byte)SaleInvoice.AccountType.Cashless;
                receipt.Reference = overriddenReference;
                if (cashlessForMemberID.HasValue)
                {
                    receipt.MemberID = cashlessForMemberID.Value;
                }
            }

            return receipt;
        }

        #region Methods previously in WebPaymentManager

        /// <summary>
        /// Commits only when the inner call returns true. The inner call either returns true or
        /// throws after rolling back, so an exception propagates with nothing committed.
        /// </summary>
        public bool ProcessPayment(Buisness.WebPayments memberPayments, int newSalesReceiptID, int memberID,
            string webPaymentUserId, string siteID, string webPaymentMethodID, string sessionID,
            WebPaymentInd paymentInd, string reference, bool updateOnly, int PCID, int locationInd = 3, int typeInd = 3, int linkId = 0, int accountTypeInd = 0)
        {
            this.StartTransaction();

            var ret = ProcessPaymentWithoutTransaction(memberPayments, newSalesReceiptID, memberID,
            webPaymentUserId, siteID, webPaymentMethodID, sessionID,
            paymentInd, reference, updateOnly, PCID, locationInd, typeInd, linkId, accountTypeInd);
            if (ret)
            {
                this.CommitSqlTransaction();
            }
            return ret;
        }

        /// <summary>
        /// The catch block calls RollbackSqlTransaction, so this expects to run inside a
        /// transaction opened on this instance, as ProcessPayment or StartTransactionInternal
        /// provide.
        /// </summary>
        internal bool ProcessPaymentWithoutTransaction(Buisness.WebPayments memberPayments, int newSalesReceiptID, int memberID, string webPaymentUserId, string siteID, string webPaymentMethodID, string sessionID, WebPaymentInd paymentInd, string reference, bool updateOnly, int PCID, int locationInd = 3, int typeInd = 3, int linkId = 0, int accountTypeInd = 0)
        {
            // Main Entry Point For Processing Payment
            // Shared entry for processing payments AND refunds
            try
            {
                // Insert Receipt
                var saleData = new SaleInvoices(this);
                var loyaltyPtsHelper = new LoyaltyPointHelper(this);

                bool hasNonCashlessProduct;
                int? cashlessForMemberID;
                // Mixed cashless and standard products throw here because the last argument is
                // true, so a true result means a cashless top-up with no standard product.
                bool isCashlessOnly = IsCashlessCredit(memberPayments, out hasNonCashlessProduct, true, out cashlessForMemberID);
                string overriddenReference = GetOverriddenReference(isCashlessOnly, memberPayments);

                // The receipt amount is the sum of every payment's cost. For example, costs of
                // 10.00, 0 and 5.50 give 15.50.
                var sr = GetSalesReceiptEntityObject(newSalesReceiptID, memberID,
                    memberPayments.Sum(paym => paym.Cost), webPaymentUserId, siteID, webPaymentMethodID,
                    memberPayments.OnlineAuthID,
                    reference, PCID, locationInd, typeInd, linkId, isCashlessOnly, overriddenReference, cashlessForMemberID, accountTypeInd);
                saleData.InsertSalesReceipt(sr);

                // Zero-cost payments skip the receipt writes but still go through the loyalty,
                // web-payment update or delete, and cashless cleanup steps below.
                foreach (WebPayment memberPayment in memberPayments)
                {
                    if (memberPayment.Cost != decimal.Zero)
                    {
                        // Standard purchase: the invoice is marked paid for this payment's cost,
                        // then that same cost is allocated from the new receipt to the invoice.
                        if (!isCashlessOnly)
                        {
                            // Add to Receipt Allocations
                            SalesReceiptsAllocations sra = GetSaleReceiptAllocationEntityObject(newSalesReceiptID, memberPayment.SalesInvoiceID,
                                                    webPaymentUserId, memberPayment.Cost, PCID);
                            SalesInvoice si = GetSalesInvoiceEntityObject(memberPayment.SalesInvoiceID, (byte)SaleInvoice.StatusInd.Paid,
                                                    memberPayments.OnlineAuthID,
                                                    memberPayment.Cost, webPaymentMethodID, memberID, locationInd, siteID);
                            saleData.UpdateSalesInvoiceForWeb(si, webPaymentUserId);
                            saleData.InsertSalesReceiptAllocation(sra);
                        }
                        else
                        {
                            // Add to Receipt Additional Details
                            if (!string.IsNullOrEmpty(memberPayment.SessionID))
                            {
                                // The reassignment persists, so later payments in the loop also
                                // use this session ID when their own is empty, for both the update
                                // and delete calls and the Failed marking in the catch.
                                sessionID = memberPayment.SessionID;
                            }
                            // Writes one additional-details row for each product on the invoice,
                            // all under the new receipt's ID.
                            foreach (SaleInvoiceProduct invoiceProduct in memberPayment.InvoiceProducts)
                            {
                                SalesReceiptsAdditionalDetails srad = GetSalesReceiptAdditionalDetailsObject(memberPayment.SalesInvoiceID, invoiceProduct, sr.ID);
                                saleData.InsertSalesReceiptAdditionalDetails(srad);
                            }

                        }
                    }

                    // The configuration is checked again for each payment; loyalty points are
                    // calculated per invoice only when it is enabled.
                    var config = new SharedGlobalConfig();
                    if (config.IsLoyaltyEnabled())
                    {
                        loyaltyPtsHelper.CalculateLoyaltyPoints(memberPayment.SalesInvoiceID, memberID, memberPayment.SiteID, true, true);
                    }

                    // With updateOnly the web payment rows stay and take the new indicator;
                    // otherwise the matching rows are deleted.
                    if (updateOnly)
                    {
                        UpdateWebPaymentsBySalesId(sessionID, paymentInd, memberPayment.SalesInvoiceID);
                    }
                    else
                    {
                        DeleteWebPayments(sessionID, memberPayment.SalesInvoiceID, memberPayment.BookingID, memberPayment.MemberID);
                    }

                    // Cashless invoice updates should be done once the receipt is complete
                    if (isCashlessOnly)
                    {
                        // By this point the invoice's products have already been copied into the
                        // receipt's additional details in this iteration.
                        saleData.DeleteInvoicesAndSubsidiaryTables(memberPayment.SalesInvoiceID);
                    }
                }

                // Cashless receipts skip validation because they were created unallocated, with no
                // allocations to check.
                if (!isCashlessOnly)
                {
                    saleData.ValidateSalesReceipt(sr.ID);
                }
            }
            catch (Exception e)
            {
                // Any data failures, rollback all DB updates.
                RollbackSqlTransaction();

                // Update any webpayments to failed.
                if (updateOnly) UpdateWebPayments(sessionID, WebPaymentInd.Failed);
                // Rethrown after the rollback and failure marking, so ProcessPayment never reaches
                // its commit.
                throw e;
            }

            return true;
        }

        /// <summary>
        /// Internal wrappers expose the base transaction calls to other classes in the assembly
        /// that drive ProcessPaymentWithoutTransaction themselves.
        /// </summary>
        internal void StartTransactionInternal()
        {
            StartTransaction();
        }

        internal void CommitSqlTransactionInternal()
        {
            CommitSqlTransaction();
        }

        /// <summary>
        /// A rollback error is logged and swallowed, so the caller's own error handling goes on
        /// with the original failure.
        /// </summary>
        internal void RollbackSqlTransactionInternalSquashError()
        {
            try
            {
                RollbackSqlTransaction();
            }
            catch (Exception ex)
            {
                AppException.LogError("Attempting to rollback a transaction, but it threw this error. To be ignored - coped with in calling code. RollbackSqlTransactionInternalSquashError", ex);
            }
        }

        /// <summary>
        /// Determines whether the given web payments represent a cashless topup rather than the purchase of standard products and services.
        /// </summary>
        /// <param name="memberPayments">web payments being checked</param>
        /// <param name="hasStandardProduct">whether the web payments represent the purchase of standard products and services</param>
        /// <param name="throwErrorIfBothStandardAndCashless">if true, will throw an error if the payments represent both a cashless top up and the purchase of standard products. A value of false leaves it down to the caller to decide what to do with the hasStandardProduct output</param>
        /// <param name="cashlessForMemberID">if the webpayments are for a cashless topup, this is the memberId that is being topped up (taken from the last cashless topup found)</param>
        /// <returns>true if the web payments are a cashless topup</returns>
        internal static bool IsCashlessCredit(Buisness.WebPayments memberPayments, out bool hasStandardProduct, bool throwErrorIfBothStandardAndCashless, out int? cashlessForMemberID)
        {
            // Every product on every payment is scanned. Type values other than cashless credit
            // and standard count as neither. The member ID comes from the payment holding the last
            // cashless product seen, so a payment for member 12 followed by one for member 34
            // yields 34.
            bool hasCashlessCreditProduct = false;
            hasStandardProduct = false;
            cashlessForMemberID = default(int?);
            foreach (WebPayment webPayment in memberPayments)
            {
                foreach (SaleInvoiceProduct invoiceProd in webPayment.InvoiceProducts)
                {
                    if (invoiceProd.TypeInd == (int)ProductType.CashlessCredit)
                    {
                        hasCashlessCreditProduct = true;
                        cashlessForMemberID = webPayment.ForMemberID;
                    }
                    if (invoiceProd.TypeInd == (int)ProductType.Standard)
                    {
                        hasStandardProduct = true;
                    }
                }
            }
            // When throwing is off, mixed input still returns true, and the caller must check
            // hasStandardProduct.
            if (hasCashlessCreditProduct && hasStandardProduct && throwErrorIfBothStandardAndCashless)
            {
                throw new NotImplementedException("We do not yet support having a cashless topup and standard product in the same transaction");
            }
            return hasCashlessCreditProduct;
        }

        /// <summary>
        /// Returns the product ID of the first cashless product on the payment with the lowest
        /// SalesInvoiceID. It returns an empty string when the payments are not cashless, when the
        /// collection is null or empty, or when that one payment has no cashless product. For
        /// example, with invoices 40 and 37, only invoice 37 is examined.
        /// </summary>
        private string GetOverriddenReference(bool hasCashlessCreditProduct, Buisness.WebPayments memberPayments)
        {
            var reference = string.Empty;

            if (hasCashlessCreditProduct)
            {
                if (memberPayments != null && memberPayments.Count > 0)
                {
                    WebPayment webPayment = memberPayments.OrderBy(s => s.SalesInvoiceID).FirstOrDefault();
                    foreach (SaleInvoiceProduct saleInvoiceProduct in webPayment.InvoiceProducts)
                    {
                        if (saleInvoiceProduct.TypeInd == (int)ProductType.CashlessCredit)
                        {
                            reference = saleInvoiceProduct.ProductID;
                            break;
                        }
                    }
                }
            }
            return reference;
        }

        private SalesInvoice GetSalesInvoiceEntityObject(int salesInvoiceId, int statusInd, int onlineAuthId, decimal amount, string webPaymentMethodID, int memberID, int locationInd, string siteId)
        {
            // ExternalAudit carries the online authorisation ID, and AmountPaid is this single
            // payment's cost, not the receipt total.
            var salesInvoice = new SalesInvoice
            {
                ID = salesInvoiceId,
                MemberID = memberID,
                PaymentMethodID = webPaymentMethodID,
                ExternalAudit = onlineAuthId,
                StatusInd = statusInd,
                AmountPaid = amount,
                LocationInd = locationInd,
                SiteID = siteId,
            };
            return salesInvoice;
        }

        private SalesReceiptsAdditionalDetails GetSalesReceiptAdditionalDetailsObject(int salesInvoiceId, SaleInvoiceProduct salesInvoiceProduct, int salesReceiptId)
        {
            // The product counter is fixed at 1 and the refund ID at 0 for web payments, and the
            // product's quantity is converted to decimal.
            return GetSalesReceiptAdditionalDetailsObject(salesInvoiceId, salesInvoiceProduct.Price, salesInvoiceProduct.PriceLevelID, 1
                , salesInvoiceProduct.ProductID, (decimal)salesInvoiceProduct.Quantity, salesReceiptId, salesInvoiceProduct.TimebandID, 0);
        }

        private SalesReceiptsAdditionalDetails GetSalesReceiptAdditionalDetailsObject(int salesInvoiceId, decimal amount, string priceLevelId, int productCounter, string productId, decimal quantity, int salesReceiptId, string timeBandId,
            int refundId)
        {
            var salesReceiptsAdditionalDetail = new SalesReceiptsAdditionalDetails()
                                                    {
                                                        Amount = amount,
                                                        PriceLevelID = priceLevelId,
                                                        ProductCounter = productCounter,
                                                        ProductID = productId,
                                                        Quantity = quantity,
                                                        RefundID = refundId,
                                                        SalesInvoiceID = salesInvoiceId,
                                                        SalesReceiptID = salesReceiptId,
                                                        TimeBandID = timeBandId
                                                    };
            return salesReceiptsAdditionalDetail;
        }

        private SalesReceiptsAllocations GetSaleReceiptAllocationEntityObject(int newSalesReceiptID, int salesInvoiceId, string webPaymentUserId, decimal amount, int PCID)
        {

            // The allocation date comes from the local clock when the object is built, so it can
            // differ slightly from the receipt's dates.
            var sra = new SalesReceiptsAllocations
            {
                SalesReceiptID = newSalesReceiptID,
                SalesInvoiceID = salesInvoiceId,
                PCID= PCID,
                AmountAllocated = amount,
                DateAllocated = DateTime.Now,
                UserID = webPaymentUserId,
            };
            return sra;
        }


        #endregion

        #region Methods for accepting web payments


        /// <summary>
        /// Stores the confirmation details for a session, with payOffSales sent as bit 1 or 0;
        /// nothing is returned to the caller.
        /// </summary>
        internal void InsertWebPaymentConfirmation(string sessionId, string siteId, int memberId, bool payOffSales,
            string returnUrl, string cancelUrl, string postbackUrl, string paymentManagerAppId)
        {
            ResetParameters();

            SetInputParameter("@SessionId", SqlDbType.NVarChar, 255, sessionId);
            SetInputParameter("@SiteId", SqlDbType.NVarChar, 15, siteId);
            SetInputParameter("@MemberId", SqlDbType.Int, memberId);
            SetInputParameter("@PayOffSales", SqlDbType.Bit, payOffSales ? 1 : 0);
            SetInputParameter("@ReturnUrl", SqlDbType.NVarChar, 255, returnUrl);
            SetInputParameter("@CancelUrl", SqlDbType.NVarChar, 255, cancelUrl);
            SetInputParameter("@PostbackUrl", SqlDbType.NVarChar, 255, postbackUrl);
            SetInputParameter("@AppId", SqlDbType.NVarChar, 25, paymentManagerAppId);
            

            

            this.ExecuteNonQuery("GCUSP_InsertWebPayment_Confirmation");
        }

       
        #endregion




        /// <summary>
        /// Passes both invoice IDs to the procedure so it can copy the original invoice's web
        /// payment onto the new one; no result is read.
        /// </summary>
        public void DuplicateWebPayment(int originalInvoiceId, int NewInvoiceId)
        {
            ResetParameters();

            SetInputParameter("@OriginalInvoiceId", SqlDbType.Int, originalInvoiceId);
            SetInputParameter("@NewInvoiceId", SqlDbType.Int, NewInvoiceId);

            ExecuteNonQuery("GCUSP_DuplicateWebPayment");
        }

        /// <summary>
        /// Returns the SessionId column from each row of the procedure's table, giving an empty
        /// list when no rows come back.
        /// </summary>
        internal List<string> MoveAndSplitCashlessTopups(string originalSessionId)
        {
            ResetParameters();

            SetInputParameter("@OriginalSessionId", SqlDbType.NVarChar, 36, originalSessionId);
            SetInputParameter("@ProductTypeInd", SqlDbType.Int, 2); // CashlessCredit only

            var ret = new List<string>();

            var newSessionIds = ExecuteDataTable("GCUSP_MoveAndSplitWebPayments", CommandType.StoredProcedure);
            foreach (DataRow row in newSessionIds.Rows)
            {
                ret.Add(Convert.ToString(row["SessionId"]));
            }

            return ret;
        }

        /// <summary>
        /// The current session ID is what the procedure matches on, and the desired ID is the value
        /// it is moved back to.
        /// </summary>
        internal void RevertSessionId(string desiredSessionID, string currentSessionID)
        {
            ResetParameters();

            SetInputParameter("@CurrentSessionId", SqlDbType.NVarChar, 36, currentSessionID);
            SetInputParameter("@NewSessionId", SqlDbType.NVarChar, 36, desiredSessionID);

            ExecuteNonQuery("GCUSP_RevertSessionId");
        }

        #endregion
    }
}
