/*
 * Updates sales invoices, records sales receipts and allocations, and settles invoices after a
 * course transfer by spending the credit held on credit notes. ProcessInvoicesFromCourseTransfer
 * drives the flow: for each credit note with a negative AmountPaid, it passes the credit as a
 * running balance first over the result's NewSaleInvoices, then over the booking's
 * SalesInvoiceIds, and turns anything left into a refund receipt. PayOffCourseTransferInvoice
 * settles one invoice at a time, writing a receipt and allocation for the amount used. When the
 * credit runs short, it splits the unpaid remainder onto a new invoice. Settled invoice IDs are
 * removed from the transfer result's lists, and split-off invoice IDs added, only after each loop
 * ends.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.QueryObjects;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Data.DataEntities;
using SysConfiguration = MeldaRen.Core.Buisness.SystemConfiguration;
using SaleInvoiceConstants = MeldaRen.Core.Constants.SaleInvoice;
using Bookings = MeldaRen.Core.Data.Bookings;

namespace MeldaRen.Core.Data
{
    public partial class SaleInvoices : BaseDataObject, ISaleInvoicesData, ISalesInvoiceData
    {
        #region Data Accesss

        private void UpdateSalesInvoiceDetailsWithoutRef(SalesInvoice salesInvoice, int? proFormaInd, string userId = null)
        {
            ResetParameters();

            SetInputParameter("@SalesInvoiceID", SqlDbType.Int, salesInvoice.ID);
            SetInputParameter("@Status", SqlDbType.TinyInt, salesInvoice.StatusInd);
            SetInputParameter("@ExternalAudit", SqlDbType.Int, salesInvoice.ExternalAudit);
            SetInputParameter("@AmountPaid", SqlDbType.Decimal, 9, salesInvoice.AmountPaid, 18, 2);
            SetInputParameter("@PaymentMethodID", SqlDbType.NVarChar, 15, salesInvoice.PaymentMethodID);
            SetInputParameter("@LocationInd", SqlDbType.Int, salesInvoice.LocationInd);
            if (proFormaInd.HasValue)
            {
                SetInputParameter("@ProFormaInd", SqlDbType.Int, proFormaInd.Value);
            }
            if (!string.IsNullOrEmpty(userId))
            {
                SetInputParameter("@UserId", SqlDbType.NVarChar, userId);
            }
            SetInputParameter("@PayingMemberID", SqlDbType.Int, salesInvoice.MemberID);
            SetInputParameter("@SiteID", SqlDbType.NVarChar, salesInvoice.SiteID);

            int recordsAffected = 0;
            ReturnValue retVal = ExecuteStoredProc("GCUSP_ConnectUpdateSalesInvoiceDetailsWithoutRef",
                ref recordsAffected);
        }

        /// <summary>
        /// Derives the pro-forma flag from the status: Unpaid gives 1 and any other status gives 0,
        /// so a Paid invoice is written with ProFormaInd 0. An optional payingMemberId is passed on
        /// and sent only when it has a value.
        /// </summary>
        public void UpdateSalesInvoiceDetails(int salesInvoiceId, SaleInvoiceConstants.StatusInd status,
            int externalAuditId, decimal amountPaid, string paymentMethodId, string reference, int? payingMemberId = null)
        {
            int proFormaInd = 0;
            if (status == SaleInvoiceConstants.StatusInd.Unpaid)
            {
                proFormaInd = 1;
            }
            UpdateSalesInvoice(salesInvoiceId, status, externalAuditId, amountPaid, paymentMethodId, reference,
                proFormaInd, payingMemberId);
        }

        /// <summary>
        /// Same update as the other overload, but with an explicit pro-forma flag and no paying
        /// member. A call whose seventh argument is an int binds here, because int matches
        /// proFormaInd exactly while the other overload would need a conversion to int?.
        /// </summary>
        public void UpdateSalesInvoiceDetails(int salesInvoiceId, SaleInvoiceConstants.StatusInd status,
            int externalAuditId, decimal amountPaid, string paymentMethodId, string reference, int proFormaInd)
        {
            // Resolves to the private eight-parameter UpdateSalesInvoice with payingMemberId left
            // null; the public overload is not applicable because it requires a total.
            UpdateSalesInvoice(salesInvoiceId, status, externalAuditId, amountPaid, paymentMethodId, reference,
                proFormaInd);
        }

        private void UpdateSalesInvoice(int salesInvoiceId, SaleInvoiceConstants.StatusInd status, int externalAuditId,
            decimal amountPaid, string paymentMethodId, string reference, int proFormaInd, int? payingMemberId = null)
        {
            ResetParameters();

            SetInputParameter("@SalesInvoiceID", SqlDbType.Int, salesInvoiceId);
            SetInputParameter("@Status", SqlDbType.TinyInt, status);
            SetInputParameter("@ExternalAudit", SqlDbType.Int, externalAuditId);
            SetInputParameter("@AmountPaid", SqlDbType.Decimal, 9, amountPaid, 18, 2);
            SetInputParameter("@PaymentMethodID", SqlDbType.NVarChar, 15, paymentMethodId);
            SetInputParameter("@Reference", SqlDbType.NVarChar, 50, reference);
            SetInputParameter("@ProFormaInd", SqlDbType.TinyInt, proFormaInd);
            if (payingMemberId.HasValue)
            {
                SetInputParameter("@PayingMemberID", SqlDbType.Int, payingMemberId);
            }

            int recordsAffected = 0;
            ReturnValue retVal = ExecuteStoredProc("GCUSP_ConnectUpdateSalesInvoiceDetails",
                ref recordsAffected);
        }

        public void UpdateSalesInvoice(int salesInvoiceId, SaleInvoiceConstants.StatusInd status, int externalAuditId,
            decimal amountPaid, string paymentMethodId, string reference, int proFormaInd, decimal total,
            int locationInd = 0)
        {
            ResetParameters();

            SetInputParameter("@SalesInvoiceID", SqlDbType.Int, salesInvoiceId);
            SetInputParameter("@Status", SqlDbType.TinyInt, status);
            SetInputParameter("@ExternalAudit", SqlDbType.Int, externalAuditId);
            SetInputParameter("@AmountPaid", SqlDbType.Decimal, 9, amountPaid, 18, 2);
            SetInputParameter("@Total", SqlDbType.Decimal, 9, total, 18, 2);
            SetInputParameter("@PaymentMethodID", SqlDbType.NVarChar, 15, paymentMethodId);
            SetInputParameter("@Reference", SqlDbType.NVarChar, 50, reference);
            SetInputParameter("@ProFormaInd", SqlDbType.TinyInt, proFormaInd);
            if (locationInd != 0)
            {
                SetInputParameter("@LocationInd", SqlDbType.Int, locationInd);
            }

            int recordsAffected = 0;
            ReturnValue retVal = ExecuteStoredProc("GCUSP_ConnectUpdateSalesInvoiceDetails",
                ref recordsAffected);
        }

        public void InsertSalesReceiptsForSubs(int salesReceiptId, int memberId, decimal amount, string userId,
            string siteId, string paymentMethodId, int externalAuditId, string reference, int pcid)
        {
            ResetParameters();

            SetInputParameter("@SalesReceiptID", SqlDbType.Int, salesReceiptId);
            SetInputParameter("@MemberID", SqlDbType.Int, memberId);
            SetInputParameter("@Amount", SqlDbType.Decimal, 9, amount, 18, 2);
            SetInputParameter("@UserID", SqlDbType.NVarChar, 15, userId);
            SetInputParameter("@SiteID", SqlDbType.NVarChar, 15, siteId);
            SetInputParameter("@PaymentMethodID", SqlDbType.NVarChar, 15, paymentMethodId);
            SetInputParameter("@ExternalAudit", SqlDbType.Int, externalAuditId);
            SetInputParameter("@Reference", SqlDbType.NVarChar, 25, reference);
            if (_locationIndForSalesReceipt.HasValue)
                SetInputParameter("@LocationInd", SqlDbType.Int, _locationIndForSalesReceipt.Value);
            if (_typeIndForSalesReceipt.HasValue)
                SetInputParameter("@TypeInd", SqlDbType.Int, _typeIndForSalesReceipt.Value);
            SetInputParameter("@PCID", SqlDbType.Int, pcid);

            int recordsAffected = 0;
            ReturnValue retVal = ExecuteStoredProc("GCUSP_ConnectInsertSalesReceiptForSubs", ref recordsAffected);
        }

        /// <summary>
        /// Inserts an allocation that ties a sales receipt ID to a sales invoice ID for the given
        /// amount, through GCUSP_ConnectInsertSalesRecAllocationsForSubs.
        /// </summary>
        public void InsertSalesRecAllocationsForSubs(int salesReceiptId, int salesInvoiceId, string userId,
            decimal amount, int pcId)
        {
            ResetParameters();

            SetInputParameter("@SalesReceiptID", SqlDbType.Int, salesReceiptId);
            SetInputParameter("@SalesInvoiceID", SqlDbType.Int, salesInvoiceId);
            SetInputParameter("@UserID", SqlDbType.NVarChar, 15, userId);
            SetInputParameter("@PCID", SqlDbType.Int, pcId);
            SetInputParameter("@Amount", SqlDbType.Decimal, 9, amount, 18, 2);

            int recordsAffected = 0;
            ReturnValue retVal = ExecuteStoredProc("GCUSP_ConnectInsertSalesRecAllocationsForSubs", ref recordsAffected);
        }

        /// <summary>
        /// Joins invoice IDs into a string separated by a comma and a space, returning an empty
        /// string for a null or empty list. For [3, 7] the builder holds "3, 7, " and the trailing
        /// two characters are cut, giving "3, 7".
        /// </summary>
        private string FormatInvoiceList(List<int> invoiceList)
        {
            if (invoiceList == null || !(invoiceList.Count > 0))
            {
                return string.Empty;
            }

            var formattedList = new StringBuilder();
            foreach (int invoiceId in invoiceList)
            {
                formattedList.AppendFormat("{0}, ", invoiceId);
            }
            if (formattedList.Length > 2)
            {
                formattedList.Length -= 2;
            }
            return formattedList.ToString();
        }

        /// <summary>
        /// Looks up the type indicator of each listed invoice. salesInvoiceIds is passed as one
        /// string of up to 1000 characters, and each returned row is mapped from the columns named
        /// by the ID and TypeInd constants; no rows yield an empty list.
        /// </summary>
        public List<SalesInvoiceTypeInd> GetTypeInds(string salesInvoiceIds)
        {
            var result = new List<SalesInvoiceTypeInd>();

            ResetParameters();
            SetInputParameter("@InvoiceIds", SqlDbType.NVarChar, 1000, salesInvoiceIds);

            SqlDataReader dr = ExecuteStoredProc("GCUSP_GetSalesInvoiceTypeInds");

            while (dr.Read())
            {
                result.Add(new SalesInvoiceTypeInd()
                {
                    Id = Convert.ToInt32(dr[ID]),
                    TypeInd = Convert.ToInt32(dr[TypeInd])
                });
            }
            dr.Close();

            return result;
        }

        /// <summary>
        /// Reads the invoice's Information text with a parameterised query and returns true only
        /// when that text, lowercased and trimmed, starts with "membership fee due for". A missing
        /// invoice leaves the text null, and a NULL column converts to an empty string, so both
        /// cases return false.
        /// </summary>
        public bool HasInvoiceBeenFrozen(int salesInvoiceId)
        {

            string frozenInformation = null;

            ResetParameters();
            SetInputParameter("@InvoiceId", SqlDbType.Int, salesInvoiceId);
            SqlDataReader dr = ExecuteCommand("SELECT Information from [dbo].SalesInvoices where ID = @InvoiceId");
            if (dr.Read())
            {
                frozenInformation = Convert.ToString(dr[Information]);
            }
            dr.Close();

            return (frozenInformation != null && frozenInformation.ToLower().Trim().StartsWith("membership fee due for"));

        }


        #endregion

        #region Public Methods

        /// <summary>
        /// For each credit note in transferResult.CreditNoteInvoices, a negative AmountPaid becomes
        /// a positive credit balance; a credit note with AmountPaid of zero or above is skipped and
        /// stays in the list. Example: AmountPaid -100 gives a balance of 100, which is spent on
        /// NewSaleInvoices, then on the booking's SalesInvoiceIds. Any remainder, say 15, becomes a
        /// refund receipt for 15.
        /// </summary>
        public void ProcessInvoicesFromCourseTransfer(CourseTransferResult transferResult, CourseTransferRequest request, int originalSalesInvoiceId)
        {
            var creditNotesProcessed = new List<int>();
            using (var invoices = new SaleInvoices())
            {
                foreach (int creditNoteInvoice in transferResult.CreditNoteInvoices)
                {
                    SalesInvoice creditNote = invoices.GetSalesInvoiceByID(creditNoteInvoice);
                    
                    if (creditNote.AmountPaid < 0)
                    {
                        decimal balanceToAllocate = -(creditNote.AmountPaid); // ammount of credit
                        TryAndPaySalesInvoicesFromOriginalCourse(transferResult, request, ref balanceToAllocate);
                        // Only the part of the credit that the first pass could not use reaches
                        // the booking's invoices.
                        if (balanceToAllocate > 0)
                        {
                            TryAndPaySalesInvoicesFromNewCourse(transferResult, request, ref balanceToAllocate);
                        }
                        if (balanceToAllocate > 0)
                        {
                            // The refund goes to the credit note's paying member, site, user, PC
                            // and payment method. The original invoice ID is carried so the refund
                            // can reference the receipt allocated to it.
                            var refundRequest = new CourseTransferRefundRequest
                            {
                                PaymentMethodId = creditNote.PaymentMethodID,
                                OriginalPayingMemberId = creditNote.MemberID,
                                SiteId = creditNote.SiteID,
                                UserId = creditNote.UserID,
                                RefundAmount = balanceToAllocate,
                                PcId = creditNote.PCID,
                                OriginalSalesInvoiceId = originalSalesInvoiceId
                            };

                            CreateRefundAfterCourseTransfer(refundRequest);
                        }

                        // Collected rather than removed here, because removing from
                        // CreditNoteInvoices while the foreach enumerates it would throw
                        // InvalidOperationException.
                        creditNotesProcessed.Add(creditNoteInvoice);
                    }
                }
            }
            // Spent credit notes leave the result's list; credit notes with no credit remain.
            foreach (int i in creditNotesProcessed)
            {
                transferResult.CreditNoteInvoices.Remove(i);
            }
        }

        /// <summary>
        /// Creates one sales receipt for the unspent credit, taking its ID from the site's
        /// NextSalesReceiptID counter and reusing that value as LinkID. The original invoice must
        /// have at least one receipt allocation, because First() throws on an empty result; the
        /// reference names that first allocation's receipt. No allocation is written for this
        /// receipt, and a failed insert raises ApplicationException.
        /// </summary>
        private void CreateRefundAfterCourseTransfer(CourseTransferRefundRequest request)
        {
            using (var invoices = new SaleInvoices())
            {

                var config = new SysConfiguration();
                var nextSaleInvoiceId = Convert.ToInt32(config.GetNextItemValue("NextSalesReceiptID", request.SiteId, true));

                var originalAllocation = invoices.GetSalesReceiptAllocationsBySaleInvoiceID(request.OriginalSalesInvoiceId);
                var originalAllocationFirst = originalAllocation.First();
                var salesReceipt = new SalesReceipt
                    {
                        ID = nextSaleInvoiceId,
                        MemberID = request.OriginalPayingMemberId,
                        SiteID = request.SiteId,
                        LinkID = nextSaleInvoiceId,
                        StatusInd = 0,
                        Reference = string.Format("Payment {0}", originalAllocationFirst.SalesReceiptID),
                        PaymentMethodID = request.PaymentMethodId,
                        UserID = request.UserId,
                        Amount = request.RefundAmount,
                        ProcessedDate = DateTime.Now,
                        ReceivedDate = DateTime.Now,
                        PCID = request.PcId
                    };
                if (!invoices.InsertSalesReceipt(salesReceipt))
                {
                    throw new ApplicationException();
                }
            }
        }

        /// <summary>
        /// Spends the remaining credit on the invoices in
        /// transferResult.BookingInfo.SalesInvoiceIds, in list order. The payment method and paying
        /// member come from the credit note and are passed to each pay-off, so settled invoices are
        /// recorded with that method and member.
        /// </summary>
        private void TryAndPaySalesInvoicesFromNewCourse(CourseTransferResult transferResult, CourseTransferRequest request, ref decimal balanceToAllocate)
        {
            var salesInvoicesToRemove = new List<int>();
            var salesInvoicesToAdd = new List<int>();
            string paymentMethodId = null;
            int? originalPayingMemberId = null;
            using (var invoices = new SaleInvoices())
            {
                // Reads the first entry of CreditNoteInvoices, whichever credit note the caller is
                // currently spending.
                var creditNote = invoices.GetSalesInvoiceByID(transferResult.CreditNoteInvoices.First());
                paymentMethodId = creditNote.PaymentMethodID;
                originalPayingMemberId = creditNote.MemberID;
            }
            // Each pass builds a request around the running balance and the shared to-remove and
            // to-add lists. It then copies the balance and lists back, because
            // PayOffCourseTransferInvoice updates them on the request.
            foreach (int invoiceId in transferResult.BookingInfo.SalesInvoiceIds)
            {
                var payOffRequest = new PayOffCourseTransferInvoiceRequest
                                        {
                                            CourseTransferRequest = request,
                                            BalanceToAllocate = balanceToAllocate,
                                            SalesInvoicesToRemove = salesInvoicesToRemove,
                                            SalesInvoiceId =  invoiceId,
                                            SalesInvoicesToAdd = salesInvoicesToAdd,
                                            CreditNotePaymentMethodId = paymentMethodId,
                                            OriginalPayingMemberId = originalPayingMemberId
                                        };
                PayOffCourseTransferInvoice(payOffRequest);
                balanceToAllocate = payOffRequest.BalanceToAllocate;
                salesInvoicesToRemove = payOffRequest.SalesInvoicesToRemove;
                salesInvoicesToAdd = payOffRequest.SalesInvoicesToAdd;
                
                // A balance of exactly 0 stops the loop; it cannot go below 0, because each
                // pay-off uses at most the balance it is given.
                if (balanceToAllocate == 0)
                {
                    break;
                }
            }
            // The list edits are applied after the loop, since changing SalesInvoiceIds while it
            // is enumerated would throw. Settled invoices are removed and split-off remainder
            // invoices appended.
            foreach (int i in salesInvoicesToRemove)
            {
                transferResult.BookingInfo.SalesInvoiceIds.Remove(i);
            }
            foreach (int i in salesInvoicesToAdd)
            {
                transferResult.BookingInfo.SalesInvoiceIds.Add(i);
            }

        }

        /// <summary>
        /// Runs the same allocation pass over transferResult.NewSaleInvoices, which
        /// ProcessInvoicesFromCourseTransfer calls first. Only the paying member is taken from the
        /// credit note; no credit-note payment method is passed, so each settled invoice keeps its
        /// own PaymentMethodID.
        /// </summary>
        private void TryAndPaySalesInvoicesFromOriginalCourse(CourseTransferResult transferResult, CourseTransferRequest request, ref decimal balanceToAllocate)
        {
            var salesInvoicesToRemove = new List<int>();
            var salesInvoicesToAdd = new List<int>();
            int? originalPayingMemberId = null;
            using (var invoices = new SaleInvoices())
            {
                var creditNoteInvoiceId = transferResult.CreditNoteInvoices.First();
                var creditNote = invoices.GetSalesInvoiceByID(creditNoteInvoiceId);
                originalPayingMemberId = creditNote.MemberID;
            }
            foreach (int invoiceId in transferResult.NewSaleInvoices)
            {
                var payOffRequest = new PayOffCourseTransferInvoiceRequest
                {
                    CourseTransferRequest = request,
                    BalanceToAllocate = balanceToAllocate,
                    SalesInvoicesToRemove = salesInvoicesToRemove,
                    SalesInvoiceId = invoiceId,
                    SalesInvoicesToAdd = salesInvoicesToAdd,
                    OriginalPayingMemberId = originalPayingMemberId
                };
                PayOffCourseTransferInvoice(payOffRequest);
                balanceToAllocate = payOffRequest.BalanceToAllocate;
                salesInvoicesToRemove = payOffRequest.SalesInvoicesToRemove;
                salesInvoicesToAdd = payOffRequest.SalesInvoicesToAdd;

                if (balanceToAllocate == 0)
                {
                    break;
                }
            }
            // Applied after enumeration for the same reason as in the booking pass. Invoices added
            // here are new unpaid invoices that the loop above did not visit.
            foreach (int i in salesInvoicesToRemove)
            {
                transferResult.NewSaleInvoices.Remove(i);
            }
            foreach (int i in salesInvoicesToAdd)
            {
                transferResult.NewSaleInvoices.Add(i);
            }
        }

        /// <summary>
        /// Settles one invoice from the credit on the request. The outstanding amount is Total
        /// minus AmountPaid; an invoice with nothing outstanding is left untouched and is not
        /// queued for removal. If the outstanding amount fits within the balance, the invoice is
        /// paid in full; otherwise only the balance is used and the rest moves to a new invoice.
        /// Example: balance 40, Total 50 and AmountPaid 0 give 50 outstanding, so 40 is used and
        /// the invoice is saved as Paid with AmountPaid 40 and Total 40, leaving a balance of 0.
        /// </summary>
        private void PayOffCourseTransferInvoice(PayOffCourseTransferInvoiceRequest request)
        {
            SalesInvoice invoice;
            using (var invoices = new SaleInvoices())
            {
                // The invoice is read through a separate SaleInvoices instance that is disposed
                // once the invoice is loaded; the later writes go through this instance.
                invoice = invoices.GetSalesInvoiceByID(request.SalesInvoiceId);
            }

            decimal remainingAmount = invoice.Total - invoice.AmountPaid;
            string invoicePaymentMethod = invoice.PaymentMethodID;

            if (remainingAmount > 0)
            {
                // When the invoice owes more than the credit left, only the balance is used and
                // the invoice is flagged Part_Paid so that the split below runs. An exact match
                // falls to the Paid branch.
                if (remainingAmount > request.BalanceToAllocate)
                {
                    remainingAmount = request.BalanceToAllocate;
                    invoice.StatusInd = (byte)SaleInvoiceConstants.StatusInd.Part_Paid;
                }
                else
                {
                    invoice.StatusInd = (byte)SaleInvoiceConstants.StatusInd.Paid;
                }
                // Every invoice that receives credit is queued for removal from the caller's
                // outstanding list, whether it is fully paid or split.
                request.SalesInvoicesToRemove.Add(request.SalesInvoiceId);

                // The amount taken from the credit is added to what was already paid.
                invoice.AmountPaid += remainingAmount;
                // A supplied credit-note payment method and original paying member replace the
                // invoice's own values, so the receipt below is recorded against them; without
                // them the invoice keeps its values.
                invoice.PaymentMethodID = request.CreditNotePaymentMethodId ?? invoice.PaymentMethodID;
                invoice.MemberID = request.OriginalPayingMemberId ?? invoice.MemberID;

                //Payment will actual be via credit note, so create valid sales receipt and allocation.
                CreateSalesReceiptAndAllocationForCourseTransferInvoice(request, invoice, remainingAmount);
                
                if (invoice.StatusInd == (byte)SaleInvoiceConstants.StatusInd.Part_Paid)
                {
                    // The invoice's own payment method is restored around the split and the
                    // credit-note method is put back afterwards. As a result, the invoice saved
                    // below still carries the credit-note method when one was given.
                    invoice.PaymentMethodID = invoicePaymentMethod;
                    // AmountPaid here already includes the credit just used, and the split sets
                    // the invoice's Total to that figure.
                    ApplyPartPaymentToCourseTransferInvoice(request, invoice, invoice.AmountPaid);
                    invoice.PaymentMethodID = request.CreditNotePaymentMethodId ?? invoice.PaymentMethodID;
                }

                // Set to Paid in both branches: after a split the remainder lives on the new
                // invoice, and this invoice's Total equals its AmountPaid. ProFormaInd is cleared
                // to 0.
                invoice.StatusInd = (byte)SaleInvoiceConstants.StatusInd.Paid;
                invoice.ProFormaInd = 0;
                // A false result raises ApplicationException before the balance is reduced.
                if (!UpdateSalesInvoice(invoice))
                {
                    throw new ApplicationException();
                }

                //Deduct the credit to the transfer so that it knows how much it needs to allocate to the next one
                request.BalanceToAllocate -= remainingAmount;
            }
        }

        /// <summary>
        /// Records the credit used on one invoice as a sales receipt plus a matching allocation.
        /// The receipt takes the next NextSalesReceiptID for the invoice's site as both ID and
        /// LinkID. Its member and payment method come from the invoice as already overridden by
        /// PayOffCourseTransferInvoice, and its reference names the invoice. The allocation ties
        /// that receipt ID to the invoice for the same amount, so the receipt is inserted first;
        /// either insert failing raises ApplicationException.
        /// </summary>
        private static void CreateSalesReceiptAndAllocationForCourseTransferInvoice(PayOffCourseTransferInvoiceRequest request, SalesInvoice salesInvoice, decimal amountToUse)
        {
            var invoices = new SaleInvoices();
            var config = new SysConfiguration();
            var nextSaleInvoiceId = Convert.ToInt32(config.GetNextItemValue("NextSalesReceiptID", salesInvoice.SiteID, true));
            var salesReceipt = new SalesReceipt
                {
                    ID = nextSaleInvoiceId,
                    MemberID = salesInvoice.MemberID,
                    SiteID = salesInvoice.SiteID,
                    LinkID = nextSaleInvoiceId,
                    StatusInd = 2,
                    Reference = string.Format("Sale {0}", request.SalesInvoiceId), 
                    PaymentMethodID = salesInvoice.PaymentMethodID,
                    UserID = request.CourseTransferRequest.UserId,
                    Amount = amountToUse,
                    ProcessedDate = DateTime.Now,
                    ReceivedDate = DateTime.Now,
                    PCID = request.CourseTransferRequest.PcIdForLogging
                };
            if (!invoices.InsertSalesReceipt(salesReceipt))
            {
                throw new ApplicationException();
            }

            var allocation = new SalesReceiptsAllocations
                {
                    AmountAllocated = amountToUse,
                    DateAllocated = DateTime.Now,
                    PCID = request.CourseTransferRequest.PcIdForLogging,
                    SalesInvoiceID = request.SalesInvoiceId,
                    SalesReceiptID = nextSaleInvoiceId,
                    UserID = request.CourseTransferRequest.UserId
                };

            if (!invoices.InsertSalesReceiptAllocation(allocation))
            {
                throw new ApplicationException();
            }
        }

        /// <summary>
        /// Moves the unpaid part of a part-paid invoice onto a new invoice. The original invoice's
        /// first product with a positive Amount is rewritten to quantity 1 at amountToUse, so the
        /// invoice must have such a product. A new unpaid pro-forma invoice is then created from
        /// the stored invoice, with Total reduced by amountToUse. The member booking is pointed at
        /// it, its ID is queued for the caller's list, and two products are written to it.
        /// </summary>
        private void ApplyPartPaymentToCourseTransferInvoice(PayOffCourseTransferInvoiceRequest request, SalesInvoice salesInvoice, decimal amountToUse)
        {
            var invoices = new SaleInvoices();
            var config = new SysConfiguration();
            
            salesInvoice.Total = amountToUse; //need salesInvoice total for subsequent validation code

            var membershipFeesToBeCharged = GetSalesInvoiceProductsBySalesInvoiceID(request.SalesInvoiceId).FirstOrDefault(a => a.Amount > 0);
            // The original quantity is kept for pricing the new invoice's product, because the
            // product is then overwritten to quantity 1.
            var quantity = membershipFeesToBeCharged.Quantity;

            membershipFeesToBeCharged.Quantity = 1;
            membershipFeesToBeCharged.Amount = amountToUse;
            if (!UpdateSalesInvoiceProduct(membershipFeesToBeCharged))
            {
                throw new ApplicationException();
            }

            // Reloaded from the store, so the new invoice starts as a copy of the stored invoice
            // after the product update above, not of the in-memory object the caller holds.
            var newInvoice = invoices.GetSalesInvoiceByID(request.SalesInvoiceId);

            // The new invoice is charged to ForMemberID, not to the paying member copied from the
            // credit note. Its ID comes from the site's NextSalesInvoiceID counter, and its Total
            // is the stored Total minus the credit used: a stored Total of 50 with 40 used gives
            // 10, with nothing yet paid.
            newInvoice.MemberID = newInvoice.ForMemberID;
            newInvoice.ID = Convert.ToInt32(config.GetNextItemValue("NextSalesInvoiceID", salesInvoice.SiteID, true));
            newInvoice.StatusInd = (byte)SaleInvoiceConstants.StatusInd.Unpaid;
            newInvoice.Total -= amountToUse;
            newInvoice.AmountPaid = 0;
            newInvoice.ProFormaInd = 1;

            if (!InsertSalesInvoice(newInvoice))
            {
                throw new ApplicationException();
            }

            using (var bookings = new Bookings())
            {
                // UpdateMemberBooking is given the member, the old invoice ID and the new invoice
                // ID, and must return a value above 0; otherwise ApplicationException is raised.
                if (!(bookings.UpdateMemberBooking(newInvoice.MemberID, request.SalesInvoiceId, newInvoice.ID) > 0))
                {
                    throw new ApplicationException();
                }
            }

            // Queued so the caller adds the new invoice to the list it is paying once its loop
            // finishes.
            request.SalesInvoicesToAdd.Add(newInvoice.ID);

            // The same product object is reused as the template for two products on the new
            // invoice: counter 1 with quantity -1 and amount 0, then counter 2 priced from the new
            // Total.
            membershipFeesToBeCharged.ProductCounter = 1;
            membershipFeesToBeCharged.Amount = 0;
            membershipFeesToBeCharged.Quantity = -1;
            membershipFeesToBeCharged.SalesInvoiceID = newInvoice.ID;
            if (!InsertSalesInvoiceProduct(membershipFeesToBeCharged))
            {
                throw new ApplicationException();
            }

            membershipFeesToBeCharged.ProductCounter = 2;
            // Example: a new Total of 10 with an original quantity of 2 gives an Amount of 5 per
            // unit; the original quantity must be non-zero for this division.
            membershipFeesToBeCharged.Amount = newInvoice.Total / quantity;
            membershipFeesToBeCharged.Quantity = quantity;
            if (!InsertSalesInvoiceProduct(membershipFeesToBeCharged))
            {
                throw new ApplicationException();
            }
        }

        #endregion

    }

    /// <summary>
    /// Carries one pay-off step's inputs and outputs. PayOffCourseTransferInvoice lowers
    /// BalanceToAllocate in place and appends to the two lists, which are the same list objects the
    /// calling loop shares across iterations. A null CreditNotePaymentMethodId or
    /// OriginalPayingMemberId leaves the invoice's own value in place.
    /// </summary>
    public class PayOffCourseTransferInvoiceRequest
    {
        public CourseTransferRequest CourseTransferRequest { get; set; }
        public decimal BalanceToAllocate { get; set; }
        public List<int> SalesInvoicesToRemove { get; set; }
        public int SalesInvoiceId { get; set; }
        public List<int> SalesInvoicesToAdd { get; set; }
        public int? OriginalPayingMemberId { get; set; }
        public string CreditNotePaymentMethodId { get; set; }
    }
}
