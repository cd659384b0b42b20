/*
 * Refunds a sales receipt inside one database transaction: it loads the invoices behind the chosen
 * sale lines, marks the original receipt refunded where its account type allows, and inserts a new
 * negative refund receipt. The sale lines are then split into whole bookings, part bookings,
 * all-slot course bookings and plain products, and each group is cancelled or credited through the
 * booking and invoice data objects. Every group adds to the shared running total, and the refund
 * receipt's amount is rewritten to its negation after each step. Finally it cancels any
 * subscription, records refund reasons and an event, reverses loyalty points and commits, or rolls
 * back on any exception.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Linq;
using MeldaRen.Core.Buisness;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Data.DataEntities;
using MeldaRen.Core.Errors;
using MeldaRen.Core.HelperClasses;
using MeldaRen.Core.Transport.QueryObjects;
using MeldaRen.Core.Transport.ResultObjects;
using Booking = MeldaRen.Core.Buisness.Booking;

namespace MeldaRen.Core.Data
{
    /// <summary>
    /// Data object for refunds. It keeps helper data objects that are built with the same
    /// connection details, or with the shared connection object, that its own base object uses.
    /// </summary>
    public class SaleRefunds : BaseDataObject, ISaleRefundsData
    {
        private SaleInvoices _salesInvoices;
        private EventLog _eventLogger;
        private Bookings _bookings;
        private Booking _businessBooking;
        
        /// <summary>
        /// Created only when a subscription has to be cancelled, by GetSubHelper.
        /// </summary>
        private ChangeSubHelper _subHelper;

        /// <summary>
        /// Only the six-argument constructor sets these connection values. GetSubHelper checks
        /// _serverName to choose which ChangeSubHelper constructor to call.
        /// </summary>
        private string _dbName;
        private string _serverName;
        private string _userId;
        private string _password;
        private bool _useTrustedSecurity;
        private string _applicationName;

        /// <summary>
        /// This running total is a field, not a local, and RefundSales resets it at the start of
        /// each call. Each booking branch and HandleProducts add to it and rewrite the
        /// refund receipt amount as its negation.
        /// </summary>
        private decimal totalSalesReceiptAmount = 0;

        /// <summary>
        /// Builds every helper with its parameterless constructor and leaves the connection fields
        /// null, so GetSubHelper later uses the parameterless ChangeSubHelper.
        /// </summary>
        public SaleRefunds()
        {
            _salesInvoices = new SaleInvoices();
            _eventLogger = new EventLog();
            _bookings = new Bookings();
            _businessBooking = new Booking();
        }

        /// <summary>
        /// Passes the same connection values to the base object and to each helper, and keeps a
        /// copy of them so a ChangeSubHelper can be built with them later.
        /// </summary>
        public SaleRefunds(string dbName, string serverName, string userId, string password,
            bool useTrustedSecurity, string applicationName)
            : base(dbName, serverName, userId, password, useTrustedSecurity, applicationName)
        {
            _salesInvoices = new SaleInvoices(dbName, serverName, userId, password, useTrustedSecurity, applicationName);
            _eventLogger = new EventLog(dbName, serverName, userId, password, useTrustedSecurity, applicationName);
            _bookings = new Bookings(dbName, serverName, userId, password, useTrustedSecurity, applicationName);
            _businessBooking =
                new Booking(dbName, serverName, userId, password, useTrustedSecurity, applicationName);

            _dbName = dbName;
            _serverName = serverName;
            _userId = userId;
            _password = password;
            _useTrustedSecurity = useTrustedSecurity;
            _applicationName = applicationName;
        }

        /// <summary>
        /// Shares the given object's connection with the invoice helper and the event logger only.
        /// The booking helpers use their parameterless constructors, and the connection fields stay
        /// null.
        /// </summary>
        public SaleRefunds(BaseDataObject shareConnectionWithObject)
            : base(shareConnectionWithObject)
        {
            _salesInvoices = new SaleInvoices(shareConnectionWithObject);
            _eventLogger = new EventLog(shareConnectionWithObject);
            _bookings = new Bookings();
            _businessBooking = new Booking();
        }

        /// <summary>
        /// Returns a summary whose SalesReceiptId is the new refund receipt ID on success. After a
        /// rollback it is -2 if an invoice was not fully paid, and 0 for any other failure, because
        /// the catch block swallows the exception and result keeps its last value.
        /// </summary>
        public SaleRefundSummary RefundSales(int salesReceiptId, List<SaleRefundDetail> saleDetails,
            string paymentMethodId, int pcId, int locationInd, string userName, string userId, string siteId,
            bool isDishonoured = false, string cancellationComments = null, bool noChargeInd = false, int memberId = 0,
            string priceLevelId = "STAND", string bookingIds = null, DateTime? cancelledFromDate = null, int reasonCodeId = 0, int subscriptionRef = 0)
        {
            // Holds the error code until the commit succeeds, when it becomes the new receipt ID.
            var result = 0;
            var timeStamp = DateTime.Now;
            var totalRewardAmount = 0;
            // The field must be reset here because the booking branches and HandleProducts add to
            // it during this call.
            totalSalesReceiptAmount = 0;

            var refund = new SaleRefundSummary();

            // Everything up to CommitSqlTransaction runs in this transaction. Any exception below
            // jumps to the catch block, which rolls back.
            StartTransaction();

            var nextSalesReceiptId = 0;

            try
            {
                var salesInvoices = new List<SalesInvoice>();
                var invoicesRefData = new List<int>();
                // Collects the invoice IDs cancelled by the booking branches. HandleProducts then
                // skips product lines whose invoice is already in this list, so an invoice is
                // never credited twice.
                var invoicesToVoid = new List<int>();

                // Builds the list of invoices being refunded. A detail with TypeInd 2 adds its
                // invoice only once, while any other detail adds its invoice every time it
                // appears. For example, two TypeInd 2 details for an invoice of 50 add one entry,
                // and two other details for it add two entries.
                foreach (var saleRefInfo in saleDetails)
                {
                    var invoice = _salesInvoices.GetSalesInvoiceByID(saleRefInfo.SalesInvoiceId);

                    // Loyalty points are summed once per detail row, including repeated invoices,
                    // and are reversed at the end when loyalty is enabled.
                    totalRewardAmount += invoice.LoyaltyPoints;


                    // A single invoice that is not in Paid status aborts the whole refund. The -2
                    // set here is what the caller receives.
                    if (invoice.StatusInd != (int) SaleInvoice.StatusInd.Paid)
                    {
                        // 2 = Fully Paid
                        result = -2;

                        throw new Exception($"Incorrect SalesInvoice Status, ID = {invoice.ID}");
                    }

                    // The PC ID is changed only on the loaded invoice object. This method does not
                    // save that object.
                    if (invoice.PCID != pcId)
                    {
                        invoice.PCID = pcId;
                    }

                    if (saleRefInfo.TypeInd == 2)
                    {
                        if (!invoicesRefData.Contains(saleRefInfo.SalesInvoiceId))
                        {
                            salesInvoices.Add(invoice);
                            invoicesRefData.Add(saleRefInfo.SalesInvoiceId);
                        }

                        continue;
                    }

                    salesInvoices.Add(invoice);
                }

                // The sum covers every entry in salesInvoices, so an invoice added twice is
                // counted twice. The value only seeds the refund receipt amount, which the later
                // steps overwrite with the running total.
                decimal totalSalesInvoicesPaidAmount = 0.0M;

                if (salesInvoices.Count > 0)
                {
                    totalSalesInvoicesPaidAmount = salesInvoices.Sum(e => e.Total);                  
                }  

                // Loaded before any changes are made. HandleProducts looks up each product's
                // allocation in this list first.
                var salesReceiptAllocations = _salesInvoices.GetSalesReceiptAllocationsBySaleReceiptID(salesReceiptId);

                var currentSalesReceipt = _salesInvoices.GetSalesReceiptByID(salesReceiptId);

                // A second load of the original receipt. It becomes the refund receipt after its
                // ID, link, status and amount fields are overwritten below, and any field not set
                // here keeps the original receipt's value.
                var refundSalesReceipt = _salesInvoices.GetSalesReceiptByID(salesReceiptId);

                // Receipts with account type 1 keep their status. All others are marked Refunded
                // before the refund receipt is created.
                if (currentSalesReceipt != null && currentSalesReceipt.AccountTypeInd != 1)
                {
                    currentSalesReceipt.StatusInd = (int)  SaleInvoice.SalesReceiptStatus.Refunded;
                    if (!_salesInvoices.UpdateSalesReceipt(currentSalesReceipt))
                    {
                        throw new ApplicationException();
                    }
                }

                // Takes the next receipt number from the per-site counter. The same number becomes
                // the refund receipt's ID and LinkID, and is later passed to every cancellation
                // and credit note.
                var configPage = new SystemConfiguration();
                nextSalesReceiptId =
                    Convert.ToInt32(configPage.GetNextItemValue("NextSalesReceiptID", siteId,
                        true));

                refundSalesReceipt.ID = nextSalesReceiptId;
                refundSalesReceipt.SiteID = siteId;
                refundSalesReceipt.LinkID = nextSalesReceiptId;
                refundSalesReceipt.StatusInd = 4;
                refundSalesReceipt.Reference = $"Receipt {currentSalesReceipt.ID}";


                refundSalesReceipt.PaymentMethodID = paymentMethodId;
                refundSalesReceipt.UserID = userId;
                // Negative because it is a refund. For example, invoices totalling 120 give an
                // initial amount of -120.
                refundSalesReceipt.Amount = -1M * totalSalesInvoicesPaidAmount;
                refundSalesReceipt.SiteID = siteId;
                refundSalesReceipt.ProcessedDate = timeStamp;
                refundSalesReceipt.ReceivedDate = timeStamp;
                refundSalesReceipt.PCID = pcId;

            

                // The refund receipt has to exist before the booking branches run, because they
                // pass its ID to the cancellation calls and rewrite its amount.
                if (!_salesInvoices.InsertSalesReceipt(refundSalesReceipt))
                {
                    throw new ApplicationException();
                }

                // Detail rows with neither a BookingId nor a BookingRef are treated as plain
                // products. These are deferred queries, evaluated when each loop below runs.
                var productsSale = saleDetails.Where(e => e.BookingId == null && string.IsNullOrEmpty(e.BookingRef));                

                // ActivityType 0 marks a whole activity booking refund.
                var allBookingSaleRefund = saleDetails.Where(x => x.ActivityType != null && x.ActivityType.Value == 0);

                // ActivityType 1 without the book-all-slots flag (null or 0) is a part refund of a
                // class booking.
                var partRefundSaleItem = saleDetails.Where(x => x.ActivityType != null && 
                                                                x.ActivityType.Value == 1 && 
                                                                (x.BookAllSlotInd == null || x.BookAllSlotInd.Value == 0));

                // ActivityType 1 with BookAllSlotInd equal to 1 is a course booking where all
                // slots were booked. These rows are grouped by BookingRef below.
                var bookingAllSlotSaleItem = saleDetails.Where(x => x.ActivityType != null && 
                                                                    x.ActivityType.Value == 1 && (x.BookAllSlotInd != null && x.BookAllSlotInd.Value == 1));

                // Set through the out parameter of ApplyDishonour. It stays 0 when isDishonoured
                // is false, and only the value from the last dishonoured row reaches
                // refund.CancellationRefNo.
                int cancellationRefernceCode = 0;

                DataTable remainingInvoices = null;

                // For each whole-booking row, the remaining linked invoices are cancelled when any
                // are found. Otherwise every invoice sharing the row's SaleLinkId is cancelled.
                // Either way each cancelled invoice ID goes into invoicesToVoid.
                foreach (var partClassSale in allBookingSaleRefund)
                {
                    if (isDishonoured)
                    {
                        _businessBooking.ApplyDishonour(partClassSale.BookingId.Value, memberId, siteId, priceLevelId, pcId, userId, cancellationComments, noChargeInd, isDishonoured, out cancellationRefernceCode);
                    }

                     remainingInvoices = _salesInvoices.GetRemainingInvoicesForPartRefund(partClassSale.SalesInvoiceId);

                    // When remaining invoices exist, the refund is the sum of their "total"
                    // column, not the detail's Total. For example, rows of 20 and 30 add 50, and a
                    // running total that was 0 makes the receipt amount -50.
                    if (remainingInvoices != null && remainingInvoices.Rows.Count>0)
                    {
                        decimal CurrentSlotsAmount = 0;
                        for (int i = 0; i < remainingInvoices.Rows.Count; i++)
                        {
                            DataRow currentInvoice = remainingInvoices.Rows[i];
                            CurrentSlotsAmount = CurrentSlotsAmount + Convert.ToDecimal(currentInvoice["total"]);

                            _bookings.CancelActivityBooking(Convert.ToInt32(currentInvoice["BookingRef"]), pcId, Convert.ToInt32(currentInvoice["BookingId"]), Convert.ToInt32(currentInvoice["Id"]), true, userId, true, siteId, refundSalesReceipt.ID, false, paymentMethodId);
                            invoicesToVoid.Add(Convert.ToInt32(currentInvoice["Id"]));
                        }
                        totalSalesReceiptAmount = totalSalesReceiptAmount + CurrentSlotsAmount;
                        UpdateSalesReceiptAmount(refundSalesReceipt.ID, totalSalesReceiptAmount);
                    }
                    else
                    {
                        // With no remaining invoices, the detail row's own Total is used, and
                        // invoices are found through its SaleLinkId. Distinct stops the same ID
                        // from being cancelled twice. BookingId 0 is passed because no booking row
                        // is known.
                        decimal CurrentSlotsAmount = 0;

                        CurrentSlotsAmount = CurrentSlotsAmount + partClassSale.Total;

                       var saleInvoiceIds = _salesInvoices.GetSalesInvoiceIdBySaleLinkId(Convert.ToString(partClassSale.SaleLinkId));

                       saleInvoiceIds = saleInvoiceIds.Distinct().ToList();

                        foreach (var saleInvoiceId in saleInvoiceIds)
                        {                           
                        _bookings.CancelActivityBooking(Convert.ToInt32(partClassSale.BookingRef), pcId, 0, saleInvoiceId, true, userId, true, siteId, refundSalesReceipt.ID, false, paymentMethodId);                            
                        invoicesToVoid.Add(saleInvoiceId);
                        }

                        totalSalesReceiptAmount = totalSalesReceiptAmount + CurrentSlotsAmount;
                        UpdateSalesReceiptAmount(refundSalesReceipt.ID, totalSalesReceiptAmount);
                    }

                }

                foreach (var partClassSale in partRefundSaleItem)
                {
                    // Only the first row's total is added to the refund until the host's row is
                    // found. After that, isFirstInvoice stops further totals, and isHostedAndRefunded is
                    // passed as true to the later cancellations.
                    var isFirstInvoice = true;
                    bool isHostedAndRefunded = false;
                    if (isDishonoured)
                    {
                        _businessBooking.ApplyDishonour(partClassSale.BookingId.Value, memberId, siteId, priceLevelId, pcId, userId, cancellationComments, noChargeInd, isDishonoured, out cancellationRefernceCode);
                    }

                    // Same lookup as the whole-booking loop, but each row is cancelled through
                    // CancelClassBookingRequest, which carries the hosted flag.
                    remainingInvoices = _salesInvoices.GetRemainingInvoicesForPartRefund(partClassSale.SalesInvoiceId);

                    if (remainingInvoices != null && remainingInvoices.Rows.Count > 0)
                    {
                        decimal CurrentSlotsAmount = 0; //Total For Receipt
                        for (int i = 0; i < remainingInvoices.Rows.Count; i++)
                        {
                            DataRow currentInvoice = remainingInvoices.Rows[i];

                            if (isFirstInvoice)
                            {
                                CurrentSlotsAmount = CurrentSlotsAmount + Convert.ToDecimal(currentInvoice["total"]);
                            }

                            CancelClassBookingRequest cancelRequest = new CancelClassBookingRequest(Convert.ToInt32(currentInvoice["BookingRef"]), pcId, Convert.ToInt32(currentInvoice["BookingId"]), Convert.ToInt32(currentInvoice["Id"]), true, userId, true, siteId, refundSalesReceipt.ID, paymentMethodId, isHostedAndRefunded);

                            _bookings.CancelClassBooking(cancelRequest);

                            invoicesToVoid.Add(Convert.ToInt32(currentInvoice["Id"]));


                            // The check compares the detail's HostId with the ForMemberID of that
                            // detail's own invoice, so it gives the same answer on every row of
                            // this loop. The lookup always finds a match because the first loop
                            // added every detail's invoice. For example, with rows of 15, 15 and
                            // 15 and a matching host, only 15 is added and the last two rows are
                            // cancelled with isHostedAndRefunded true. Without a match, 45 is
                            // added.
                            if (partClassSale.HostId == salesInvoices.First(inv => inv.ID == partClassSale.SalesInvoiceId).ForMemberID)
                            {
                                isFirstInvoice = false;
                                isHostedAndRefunded = true; 
                            }                       
                        }
                        // The running total grows by this booking's amount, and the refund receipt
                        // is rewritten right away with the negated total.
                        totalSalesReceiptAmount = totalSalesReceiptAmount + CurrentSlotsAmount;
                        UpdateSalesReceiptAmount(refundSalesReceipt.ID, totalSalesReceiptAmount);
                    }
                    else
                    {
                        // Fallback when no remaining invoices exist. It matches the whole-booking
                        // fallback: it uses the detail's Total and cancels every distinct invoice
                        // under its SaleLinkId.
                        decimal CurrentSlotsAmount = 0;

                        CurrentSlotsAmount = CurrentSlotsAmount + partClassSale.Total;

                        var saleInvoiceIds = _salesInvoices.GetSalesInvoiceIdBySaleLinkId(Convert.ToString(partClassSale.SaleLinkId));

                        saleInvoiceIds = saleInvoiceIds.Distinct().ToList();

                        foreach (var saleInvoiceId in saleInvoiceIds)
                        {
                            _bookings.CancelActivityBooking(Convert.ToInt32(partClassSale.BookingRef), pcId, 0, saleInvoiceId, true, userId, true, siteId, refundSalesReceipt.ID, false, paymentMethodId);
                            invoicesToVoid.Add(saleInvoiceId);
                        }

                        totalSalesReceiptAmount = totalSalesReceiptAmount + CurrentSlotsAmount;
                        UpdateSalesReceiptAmount(refundSalesReceipt.ID, totalSalesReceiptAmount);
                    }
                    
                }
                refund.CancellationRefNo = cancellationRefernceCode;

                // Each distinct BookingRef is handled once, together with all of its detail rows.
                var bookingRefToBookingSaleInvoices = bookingAllSlotSaleItem.Select(e => e.BookingRef).Distinct();                

                foreach (var bookingRef in bookingRefToBookingSaleInvoices)
                {
                    IEnumerable<SaleRefundDetail> allInvoices =
                        bookingAllSlotSaleItem.Where(e => e.BookingRef == bookingRef);
                    // Looked up from the first row's invoice. It is used only in the single-row
                    // branch when ProduceOneInvoiceInd is 1.
                    var remainingBookingInvoices =
                        _salesInvoices.GetLinkedBookingDetailsPartRefund(allInvoices.First().SalesInvoiceId);

                    // A single detail row is handled apart from a group of rows, because a single
                    // row may stand for one combined invoice that covers several linked invoices.
                    if (allInvoices.Count() == 1)
                    {
                        var currentBookingRefs = new List<int>();

                        // For a combined invoice, every remaining linked invoice is collected for
                        // cancellation, and their totals are added to the running total now. The
                        // amount update below then only rewrites the receipt.
                        if (allInvoices.First().ProduceOneInvoiceInd == 1)
                        {
                            if (remainingBookingInvoices != null && remainingBookingInvoices.Rows != null && remainingBookingInvoices.Rows.Count > 0)
                            {
                                decimal CurrentSlotsAmount = 0;

                                for (int i = 0; i < remainingBookingInvoices.Rows.Count; i++)
                                {
                                    CurrentSlotsAmount = CurrentSlotsAmount + Convert.ToDecimal(remainingBookingInvoices.Rows[i]["total"]);
                                    currentBookingRefs.Add(Convert.ToInt32(remainingBookingInvoices.Rows[i]["salesInvoiceId"]));
                                }
                                totalSalesReceiptAmount = totalSalesReceiptAmount + CurrentSlotsAmount;
                            }

                        }
                        else
                        {
                            // Without a combined invoice, only the detail's own invoice is
                            // cancelled.
                            currentBookingRefs = allInvoices.Select(e => e.SalesInvoiceId).ToList();
                        }

                        var masterInvoice = _salesInvoices.GetSalesInvoiceByID(allInvoices.First().SalesInvoiceId);
                       

                        string bookingIdsConcatinated = null;
                        // A bookingIds argument from the caller takes precedence over the
                        // BookingId on the detail row.
                        if (bookingIds != null)
                        {
                            bookingIdsConcatinated = bookingIds;
                        }
                        else
                        {
                            if (allInvoices.First().BookingId.HasValue)
                            {
                                bookingIdsConcatinated = string.Join(",", allInvoices.Select(x => x.BookingId.Value.ToString()).ToArray());
                            }
                            else
                            {
                                // With no booking IDs at all, each collected invoice is voided
                                // directly. bookingIdsConcatinated stays null, so the course
                                // cancellation below is skipped.
                                foreach (int salesInvoice in currentBookingRefs)
                                {
                                    _bookings.VoidSaleInvoiceAndRelatedEntries(salesInvoice, masterInvoice.ForMemberID, 0,
                                        Convert.ToInt32(bookingRef), siteId, userId, pcId, refundSalesReceipt.ID, false,
                                        null, paymentMethodId);
                                }
                            }
                        }

                        // Cancels the course booking for the collected invoices. The detail's
                        // status and the original receipt ID are passed, unlike the multi-row
                        // branch, which passes Unpaid and 0.
                        if (bookingIdsConcatinated != null)
                        {
                            _bookings.CancelCourseBookingTransactionLess(Convert.ToInt32(bookingRef),
                                masterInvoice.ForMemberID,
                                allInvoices.First().BookingId ?? 0, true,
                                currentBookingRefs, pcId, userId, true,
                                siteId, refundSalesReceipt.ID, bookingIdsConcatinated, false,
                                allInvoices.First().ActivityId, cancelledFromDate,
                                allInvoices.First().ChargeProductsOnceInd,
                                allInvoices.First().ProduceOneInvoiceInd, (SaleInvoice.StatusInd) allInvoices
                                .First().StatusInd, salesReceiptId, paymentMethodId);
                        }

                        // Combined invoices already added their totals above. Otherwise the detail
                        // row's Total is added here.
                        if (allInvoices.First().ProduceOneInvoiceInd == 1)
                        {
                            UpdateSalesReceiptAmount(refundSalesReceipt.ID, totalSalesReceiptAmount);
                        }
                        else
                        {
                            totalSalesReceiptAmount = totalSalesReceiptAmount + allInvoices.First().Total;
                            UpdateSalesReceiptAmount(refundSalesReceipt.ID, totalSalesReceiptAmount);

                            // If the master invoice total differs from this line's refund total,
                            // the linked invoice and allocation amounts are rewritten to the
                            // refunded figure. For example, a master total of 100 and a refund of
                            // 40 rewrite the linked amounts to -40.
                            if (masterInvoice.Total != allInvoices.First().Total)
                            {
                                UpdateSalesInvoiceAndReceiptAllocationAmount(masterInvoice.SaleLinkID, allInvoices.First().Total, masterInvoice.Total);

                            }
                        }

                    }
                    else
                    {
                        // Multi-row branch: every invoice linked by SaleLinkID to any detail
                        // invoice is collected, and the linked totals are summed to
                        // CurrentSlotsAmount.
                        List<int> salesInvoiceIds = allInvoices.Select(e => e.SalesInvoiceId).ToList();

                        decimal CurrentSlotsAmount = 0;

                        var currentBookingRefs = new List<int>();    
                        
                        foreach (int salesInvoice in salesInvoiceIds)
                        {
                            var saleInvoices = _salesInvoices.GetSalesInvoicesBySaleLinkID(salesInvoice);
                            foreach (var saleInvoice in saleInvoices)
                            {
                              currentBookingRefs.Add(saleInvoice.ID);
                              CurrentSlotsAmount = CurrentSlotsAmount + saleInvoice.Total;
                            }
                        }
                        
                        var refundedBookingRefs = new List<int>();

                        string bookingIdsConcatinated = null;

                        bool thereAreNoBookingIdReferences = false;
                        // The booking IDs are joined only when the first row has a BookingId. In
                        // that case the detail invoice IDs become the ones whose amounts may be
                        // split below.
                        if (allInvoices != null && allInvoices.Count() > 0 && allInvoices.First().BookingId != null)
                        {
                            bookingIdsConcatinated = string.Join(",",
                                allInvoices.Select(x => x.BookingId.Value.ToString()).ToArray());

                            refundedBookingRefs =
                                allInvoices.Select(e => e.SalesInvoiceId).ToList();
                        }
                        else
                        {
                            thereAreNoBookingIdReferences = true;

                        }
                        // The member for voiding and cancelling comes from the first detail row's
                        // invoice.
                        var masterInvoice = _salesInvoices.GetSalesInvoiceByID(salesInvoiceIds.First());                       
                        if (thereAreNoBookingIdReferences)
                        {
                            foreach (int salesInvoice in currentBookingRefs)
                            {
                                _bookings.VoidSaleInvoiceAndRelatedEntries(salesInvoice, masterInvoice.ForMemberID, 0,
                                    Convert.ToInt32(bookingRef), siteId, userId, pcId, refundSalesReceipt.ID, false,
                                    null, paymentMethodId);
                            }
                        }
                        else
                        {
                            // Cancels the course with status Unpaid and an original receipt ID of
                            // 0, which differs from the single-row call.
                            _bookings.CancelCourseBookingTransactionLess(Convert.ToInt32(bookingRef),
                                masterInvoice.ForMemberID,
                                allInvoices.First().BookingId ?? 0, true,
                                currentBookingRefs, pcId, userId, true,
                                siteId, refundSalesReceipt.ID, bookingIdsConcatinated, false,
                                allInvoices.First().ActivityId, cancelledFromDate,
                                allInvoices.First().ChargeProductsOnceInd,
                                allInvoices.First().ProduceOneInvoiceInd, SaleInvoice.StatusInd.Unpaid, 0, paymentMethodId);
                        }
                      
                        // If the linked invoice totals differ from the detail totals, the detail
                        // totals win and are split evenly across the refunded invoices. For
                        // example, linked totals of 60 and 60 with details of 30 and 30 give 60,
                        // and each of the two invoices is rewritten to 30. When
                        // refundedBookingRefs is empty, the loop body and its division never run.
                        decimal actualRefundTotal = allInvoices.Sum(course => course.Total);

                        if (actualRefundTotal != CurrentSlotsAmount)
                        {
                            CurrentSlotsAmount = actualRefundTotal;

                            foreach (int currentSalesInvoice in refundedBookingRefs)
                            {
                                UpdateSalesInvoiceAndReceiptAllocationAmount(currentSalesInvoice, (CurrentSlotsAmount / refundedBookingRefs.Count), masterInvoice.Total);
                            }
                        }

                        totalSalesReceiptAmount = totalSalesReceiptAmount + CurrentSlotsAmount;
                        UpdateSalesReceiptAmount(refundSalesReceipt.ID, totalSalesReceiptAmount);
                    }

                }
                
                // Process the product rows
                HandleProducts(invoicesToVoid, productsSale, salesReceiptAllocations, configPage, paymentMethodId, nextSalesReceiptId, pcId, locationInd, userName, userId, siteId, timeStamp);

                // HandleProducts has already credited the product rows by this point. A positive
                // subscription reference also cancels that subscription as within its cooling-off
                // period.
                if (subscriptionRef > 0)
                {
                    _subHelper = GetSubHelper();
                    _subHelper.CancelSub(new CancelSubRequest
                    {
                        IsInCoolingOffPeriod = true,
                        SubscriptionRef = subscriptionRef,
                        MemberId = memberId,
                        SiteId = siteId,
                        UserId = userId,
                        PcId = pcId
                    }, false);
                }

                // Inserts one reason row for each entry in salesInvoices. The first failed insert
                // throws and rolls back the whole refund.
                foreach (var salesInvoice in salesInvoices)
                {
                    var reasonAdded = AddRefundReason(reasonCodeId, salesReceiptId, nextSalesReceiptId, salesInvoice.ID);

                    if (!reasonAdded)
                    {
                        throw new ApplicationException();
                    }
                }

                // The event log entry records the original receipt ID and reason code, against the
                // original receipt's member.
                var log = $"SalesReceiptId:{currentSalesReceipt.ID}, ReasonCodeId:{reasonCodeId}";

                if (
                    !_eventLogger.WriteEventLog(siteId, 33, userId, pcId, currentSalesReceipt.MemberID, 0L, log,
                        "SalesReceipts", string.Empty, string.Empty, string.Empty))
                {
                    throw new ApplicationException();
                }

                var globalConfig = new SharedGlobalConfig();

                // The points summed in the first loop are subtracted from the member, for example
                // 10 and 5 points give -15.
                if (globalConfig.IsLoyaltyEnabled())
                {
                    var members = new Members();
                    members.UpdateLoyaltyPoints(currentSalesReceipt.MemberID, totalRewardAmount * -1);
                }

                // Only after the commit does result take the new receipt ID. Anything that throws
                // before this point leaves the earlier value.
                CommitSqlTransaction();
                result = nextSalesReceiptId;
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, and the caller sees the failure only
                // through SalesReceiptId.
                AppException.LogError("Error in RefundSales", ex);
                RollbackSqlTransaction();
            }

            refund.SalesReceiptId = result;
            return refund;
        }


        /// <summary>
        /// Picks the constructor by whether connection details were kept. Only the six-argument
        /// SaleRefunds constructor stores them.
        /// </summary>
        private ChangeSubHelper GetSubHelper()
        {
            if (string.IsNullOrEmpty(_serverName))
            {
                return new ChangeSubHelper();
            }

            return
                new ChangeSubHelper(_dbName, _serverName, _userId, _password, _useTrustedSecurity,
                    _applicationName);
        }

        // This method updates refund amount when there are MET enabled multi slot booked products
        private void UpdateSalesReceiptAmount(int newSalesReceiptId, decimal totalRefundAmount)
        {

            // Reloads the refund receipt by ID and stores the negated running total. For example,
            // a total of 75 is saved as -75. A missing receipt is skipped silently, and the update
            // result is not checked.
            var currentSalesReceipt =
                _salesInvoices.GetSalesReceiptByID(newSalesReceiptId);

            if (currentSalesReceipt != null)
            {
                currentSalesReceipt.Amount = -1M * totalRefundAmount;

                _salesInvoices.UpdateSalesReceipt(currentSalesReceipt);
            }
        }

        /// <summary>
        /// Updates sales invoice amounts when MET enabled multiple sots are booked and first slot is refunded partialy 
        /// </summary>
        /// <param name="saleLinkId"></param>
        /// <param name="totalRefundAmount"></param>
        private void UpdateSalesInvoiceAndReceiptAllocationAmount(int saleLinkId, decimal totalRefundAmount,decimal preDiscountValue)
        {
            // The stored values take their sign from these two variables, not from the sign of the
            // input. An input of 40 or -40 gives a refunded total of -40 and a credit total of 40.
            decimal refundedTotal = -1M * Math.Abs(totalRefundAmount);
            decimal creditTotal = Math.Abs(totalRefundAmount);                

            // Loads every invoice whose SaleLinkID equals the given value. In the single-row
            // course branch this value is the master invoice's SaleLinkID, and in the multi-row
            // branch it is a detail invoice ID.
            List<SalesInvoice> invoices = _salesInvoices.GetSalesInvoicesBySaleLinkID(saleLinkId);
            foreach (SalesInvoice currentSaleInvoice in invoices)
            {

                // For credited invoices, the paid, total and refunded amounts become negative, the
                // credited amount becomes positive, and the invoice's first receipt allocation is
                // set to the same negative amount.
                if (currentSaleInvoice.StatusInd == (int)SaleInvoice.StatusInd.Credited)
                {
                    currentSaleInvoice.AmountPaid = refundedTotal;
                    currentSaleInvoice.Total = refundedTotal;
                    currentSaleInvoice.AmountRefunded = refundedTotal;
                    currentSaleInvoice.AmountCredited = creditTotal;
                    var currentReceiptAllocation = _salesInvoices.GetSalesReceiptAllocationsBySaleInvoiceID(currentSaleInvoice.ID).First();
                    currentReceiptAllocation.AmountAllocated = refundedTotal;
                    _salesInvoices.UpdateSalesReceiptAllocation(currentReceiptAllocation);
                }
                else if (currentSaleInvoice.StatusInd == (int)SaleInvoice.StatusInd.Credited)
                {
                    currentSaleInvoice.AmountCredited = creditTotal;
                    currentSaleInvoice.AmountRefunded = creditTotal;
                }

                // Every loaded invoice is saved, including those whose fields were not changed.
                _salesInvoices.UpdateSalesInvoice(currentSaleInvoice);

            }




        }

        /// <summary>
        /// Returns the reason codes of the given type from the stored procedure, one ReasonCode per
        /// row, read from the Id, Name and Description columns. The list is empty when no rows
        /// match.
        /// </summary>
        public List<ReasonCode> GetAllRefundCode(string reasonCodeType)
        {
            ResetParameters();

            SetInputParameter("@ReasonType", SqlDbType.NVarChar, reasonCodeType);

            var reader = ExecuteStoredProc("GCUSP_GetReasonCodeByType");

            var result = new List<ReasonCode>();

            ReasonCode retailCode = null;

            while (reader.Read())
            {
                retailCode = new ReasonCode();

                retailCode.Id = Convert.ToInt32(reader["Id"]);

                retailCode.Name = reader["Name"].ToString();

                retailCode.Description = reader["Description"].ToString();

                result.Add(retailCode);
            }

            reader.Close();

            return result;
        }

        /// <summary>
        /// Links the reason code to both the original and refund receipts for one invoice. It
        /// reports success only when the procedure affects at least one row, and RefundSales throws
        /// on false.
        /// </summary>
        internal bool AddRefundReason(int reasonCodeId, int originalReceiptId, int refundReceiptId, int salesInvoiceId)
        {
            ResetParameters();

            SetInputParameter("@ReasonCodeId", SqlDbType.Int, reasonCodeId);

            SetInputParameter("@OriginalReceiptId", SqlDbType.Int, originalReceiptId);

            SetInputParameter("@RefundReceiptId", SqlDbType.Int, refundReceiptId);

            SetInputParameter("@SalesInvoiceId", SqlDbType.Int, salesInvoiceId);

            var rows = ExecuteNonQuery("GCUSP_InsertRefundReason");

            return rows > 0;
        }

        /// <summary>
        /// Credits each product line: it marks the original linked invoices Credited, inserts a
        /// negative credit note invoice with copied product lines and a receipt allocation, removes
        /// product memberships and logs an event. Each credited invoice ID is added to
        /// refundedAlready, so a second detail row for the same invoice is skipped.
        /// </summary>
        internal void HandleProducts(List<int> refundedAlready, IEnumerable<SaleRefundDetail> productsSales,
            List<SalesReceiptsAllocations> salesReceiptAllocations, SystemConfiguration config,
            string paymentMethodId, int nextSalesReceiptID,
            int pcId, int locationInd, string userName, string userId, string siteId, DateTime now)
        {
            // Lines whose invoice a booking branch already cancelled are skipped before anything
            // changes, so their totals never reach the refund amount.
            foreach (var product in productsSales)
            {
                //1. get product sales invoice info
                if (refundedAlready.Contains(product.SalesInvoiceId))
                {
                    continue;
                }

                // The refund receipt is reloaded for every product, and its amount is rewritten
                // from the shared running total. For example, a booking total of 50 plus a product
                // of 25 makes the receipt -75.
                var refundReceipt =
                    _salesInvoices.GetSalesReceiptByID(nextSalesReceiptID);

                if (refundReceipt != null)
                {
                    // The receipt total is increased after the duplicate check. A product line
                    // whose invoice was already voided does not add its total to the refund amount.
                    totalSalesReceiptAmount = totalSalesReceiptAmount + product.Total;
                    refundReceipt.Amount = totalSalesReceiptAmount * -1;

                    if (!_salesInvoices.UpdateSalesReceipt(refundReceipt))
                    {
                        throw new ApplicationException();
                    }
                }

                //2. get all sales invoices with LinkID = invoice.SalesReceiptInfo.SalesInvoiceId
                var salesInvoices = _salesInvoices.GetSalesInvoicesBySaleLinkID(product.SalesInvoiceId);

                // Every invoice linked to this product's invoice is marked Credited, with refunded
                // and credited amounts equal to what was paid, and the location is recorded.
                foreach (var invoice in salesInvoices)
                {
                    invoice.AmountRefunded = invoice.AmountCredited = invoice.AmountPaid;
                    invoice.StatusInd = (int)SaleInvoice.StatusInd.Credited; //6.
                    invoice.LocationInd = locationInd;

                    if (!_salesInvoices.UpdateSalesInvoice(invoice))
                    {
                        throw new ApplicationException();
                    }
                }

                //3. get sales invoice by invoiceid
                var orignalSalesInvoice = _salesInvoices.GetSalesInvoiceByID(product.SalesInvoiceId);

                // The credit note takes the next number from the per-site invoice counter.
                var newCreditId =
                    Convert.ToInt32(config.GetNextItemValue("NextSalesInvoiceID", siteId, true));

                // A fresh copy of the original invoice is loaded and turned into the credit note.
                // Fields not overwritten below keep the original's values.
                var creditSale = _salesInvoices.GetSalesInvoiceByID(product.SalesInvoiceId);

                //create a new entry in gcusalesinvoices table as Credit Note
                creditSale.ID = newCreditId;
                // Credit note amounts are the negated detail total. For example, 25 is stored as
                // -25.
                creditSale.AmountRefunded = creditSale.AmountPaid = product.Total * -1;
                creditSale.SaleLinkID = orignalSalesInvoice.SaleLinkID;
                creditSale.Reference = $"Sale {orignalSalesInvoice.ID}";
                creditSale.StatusInd = (int)SaleInvoice.StatusInd.Credited; //7.
                creditSale.Total = product.Total * -1;
                creditSale.PaymentMethodID = paymentMethodId;
                creditSale.UserID = userId;
                creditSale.SiteID = siteId;
                creditSale.RaisedDate = now;
                creditSale.StatusDate = now;
                creditSale.AccountTypeInd = 0;

                if (orignalSalesInvoice.PCID != pcId)
                {
                    creditSale.PCID = pcId;
                }

                if (!_salesInvoices.InsertSalesInvoice(creditSale))
                {
                    throw new ApplicationException();
                }

                var salesInvoiceProducts =
                    _salesInvoices.GetSalesInvoiceProductsBySalesInvoiceID(product.SalesInvoiceId);

                // Each product line of the original invoice is first saved with references to the
                // credit note and refund receipt. The same object is then cleared, pointed at the
                // credit note and inserted as a new line. The update must come first, because the
                // reset fields would otherwise overwrite the original line.
                foreach (var salesInvoiceProduct in salesInvoiceProducts)
                {
                    //set to old invoice
                    salesInvoiceProduct.CreditNoteID = newCreditId;
                    salesInvoiceProduct.RefundID = nextSalesReceiptID;

                    if (!_salesInvoices.UpdateSalesInvoiceProduct(salesInvoiceProduct))
                    {
                        throw new ApplicationException();
                    }

                    // A quantity of 0 is treated as 1, so the division below never divides by
                    // zero.
                    var quantity = product.Quantity == 0 ? 1 : product.Quantity;

                    //set to new invoice
                    salesInvoiceProduct.CreditNoteID = 0;
                    salesInvoiceProduct.RefundID = 0;
                    salesInvoiceProduct.SalesInvoiceID = newCreditId;

                    // Quantity and amount come from the refund detail, not from the copied line.
                    // For example, a total of 25 with quantity 2 gives quantity -2 and amount -25
                    // / -2 = 12.5, and with quantity 0 it gives -1 and 25.
                    salesInvoiceProduct.Quantity = quantity * -1;
                    salesInvoiceProduct.Amount = (product.Total * -1) / salesInvoiceProduct.Quantity;

                    if (!_salesInvoices.InsertSalesInvoiceProduct(salesInvoiceProduct))
                    {
                        throw new ApplicationException();
                    }
                }

                //5. update gcusalesreceiptallocations
                var allocation =
                    salesReceiptAllocations.FirstOrDefault(
                        e => e.SalesInvoiceID == orignalSalesInvoice.ID);

                // Falls back to a database lookup when the original receipt's preloaded
                // allocations have no entry for this invoice.
                if (allocation == null)
                {
                    var orginalReceiptAllocations =
                        _salesInvoices.GetSalesReceiptAllocationsBySaleInvoiceID(orignalSalesInvoice.ID);

                    allocation =
                        orginalReceiptAllocations.FirstOrDefault(
                            e => e.SalesInvoiceID == orignalSalesInvoice.ID);
                }

                //set to new invoice's allocation
                allocation.SalesInvoiceID = newCreditId;
                // The allocation object is reused as a new row that ties the credit note to the
                // refund receipt for the negated total.
                allocation.SalesReceiptID = nextSalesReceiptID;
                allocation.AmountAllocated = product.Total * -1;
                allocation.DateAllocated = now; 

                if (!_salesInvoices.InsertSalesReceiptAllocation(allocation))
                {
                    throw new ApplicationException();
                }

                // Called without a product reference, so only the invoice ID is passed to the
                // procedure.
                if (!RemoveSalesInvoiceFromProductMembers(orignalSalesInvoice.ID))
                {
                    throw new ApplicationException();
                }

                if (
                    !_eventLogger.WriteEventLog(siteId, 34, userId, pcId, orignalSalesInvoice.MemberID, 0L,
                        orignalSalesInvoice.ID.ToString(), "SalesInvoices",
                        string.Empty, string.Empty, string.Empty))
                {
                    throw new ApplicationException();
                }

                // Recording the invoice here means a later detail row for the same invoice is
                // skipped by the check at the top of the loop.
                refundedAlready.Add(product.SalesInvoiceId);
            }
        }

   

        /// <summary>
        /// Runs the removal procedure and returns true once the call returns. The affected row
        /// count is not read.
        /// </summary>
        public bool RemoveSalesInvoiceFromProductMembers(int salesInvoiceId, int? productReference = null)
        {
            ResetParameters();

            SetInputParameter("@SalesInvoiceID", System.Data.SqlDbType.Int, salesInvoiceId);

            // The product reference parameter is added only when a value is given, so a call
            // without it sends only the invoice ID.
            if (productReference != null)
            {
                SetInputParameter("@ProductReference", System.Data.SqlDbType.Int, productReference.Value);
            }


            ExecuteNonQuery("GCUSP_RemoveSalesInvoiceFromProductMembers");

            return true;
        }

    }
}
