/*
 * Reads a member's basket from a stored procedure and refunds paid sales invoices by writing
 * credit notes, all against the shared command parameters and SQL transaction of the base data
 * object. CreditMember opens the transaction, picks either CreditAllInvoices (when no product IDs
 * are given) or CreditSpecifiedProducts, then commits, or rolls back on any exception. Both credit
 * paths follow the same pattern. They reserve a new sales receipt ID and insert a negative refund
 * receipt. For each credited invoice they update its status, insert a credit note, re-insert the
 * receipt allocation with a negated amount, and copy the invoice lines onto the credit note with
 * negated quantities.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using MeldaRen.Core.Constants;

namespace MeldaRen.Core.Data
{
    using MeldaRen.Core.Business;
    using MeldaRen.Core.Buisness;
    using MeldaRen.Core.Data.BaseObjects;
    using MeldaRen.Core.Data.DataEntities;
    using MeldaRen.Core.Transport.ResultObjects;
    using SalesInvoiceProduct = MeldaRen.Core.Data.DataEntities.SalesInvoiceProduct;

    ///<summary>
    /// Controller class for SQL Table dbo.SaleInvoices
    ///</summary>
    public partial class SaleInvoices : BaseDataObject, ISaleInvoicesData, ISalesInvoiceData
    {
        /// <summary>
        /// Builds the basket from up to two result sets of GCUSP_GetMemberBasketWithPartyBooking.
        /// Rows of the first table become full basket items. Rows of a second table, if there is
        /// one, become product-booking items with TypeInd 2. The returned list holds all
        /// first-table items, in row order, before any second-table items.
        /// </summary>
        public List<MemberBasketItems> GetMemberBasketWithPartyBooking(int memberId, int pcId)
        {
            var returnBasketItems = new List<MemberBasketItems>();
            // Parameters live on the shared data object, so they are cleared before the two inputs
            // are set; otherwise parameters from an earlier call would still be sent.
            this.ResetParameters();
            this.SetInputParameter("@MemberId", System.Data.SqlDbType.Int, memberId);
            this.SetInputParameter("@PCId", System.Data.SqlDbType.Int, pcId);

            System.Data.DataSet dst = ExecuteDataSet("GCUSP_GetMemberBasketWithPartyBooking");
            MemberBasketItems memberBasket = null;
            // Columns read without a DBNull check here and in the initializer above are required
            // to be non-null; a DBNull there makes the Convert call throw.
            foreach (DataRow memberBasketItem in dst.Tables[0].Rows)
            {
                var tempBasket = new MemberBasketItems()
                {
                    SalesInvoiceId = Convert.ToInt32(memberBasketItem[SalesInvoiceId]),
                    ProductId = Convert.ToString(memberBasketItem[ProductId]),
                    ProductDescription = Convert.ToString(memberBasketItem["ProductDesc"]),
                    Quantity = Convert.ToInt16(memberBasketItem["Quantity"]),
                    RaisedDate = Convert.ToDateTime(memberBasketItem[RaisedDate]),
                    Total = Convert.ToDecimal(memberBasketItem[Total]),
                    TypeInd = Convert.ToByte(memberBasketItem[TypeInd]),
                    PriceLevelId = Convert.ToString(memberBasketItem["PriceLevelID"]),
                    StatusDate = Convert.ToDateTime(memberBasketItem[StatusDate]),
                    DueDate = Convert.ToDateTime(memberBasketItem[DueDate])
                };

                // A null start time becomes DateTime.MinValue, so callers must treat MinValue as
                // "no start time"; the subscription start and end dates below follow the same
                // rule.
                tempBasket.StartDateTime =  (memberBasketItem["StartDateTime"] == System.DBNull.Value) ? DateTime.MinValue : Convert.ToDateTime(memberBasketItem["StartDateTime"]);
                tempBasket.ProductAmount = Convert.ToDecimal(memberBasketItem["ProductAmount"]);
                tempBasket.ActivityDescription = Convert.ToString(memberBasketItem["ActivityDescription"]);
                tempBasket.SubscriptionDescription = Convert.ToString(memberBasketItem["SubcriptionDesc"]);
                tempBasket.SubStartDate = (memberBasketItem["StartDate"] == System.DBNull.Value) ? DateTime.MinValue : Convert.ToDateTime(memberBasketItem["StartDate"]);
                tempBasket.SubEndDate = (memberBasketItem["EndDate"] == System.DBNull.Value) ? DateTime.MinValue : Convert.ToDateTime(memberBasketItem["EndDate"]);
                tempBasket.TaxAmount = Convert.ToDecimal(memberBasketItem["TaxAmount"]);
                tempBasket.GrossAmount = Convert.ToDecimal(memberBasketItem["GrossAmount"]);
                tempBasket.NetAmount = Convert.ToDecimal(memberBasketItem["NetAmount"]);
                // A missing booking becomes 0 rather than null, while LinkID, SaleLinkID, HostID
                // and BasketDiscountPercentage keep null.
                tempBasket.BookingId = (memberBasketItem["bookingId"] == DBNull.Value) ? 0 : Convert.ToInt32(memberBasketItem["bookingId"]);
                tempBasket.MemberId = Convert.ToInt32(memberBasketItem["MemberID"]);
                // A null activity type maps to ActivityType.Unspecified; any other integer is cast
                // to the enum without a range check.
                tempBasket.ActType = (memberBasketItem["ActivityType"] == DBNull.Value ? Constants.Activity.ActivityType.Unspecified : (Constants.Activity.ActivityType)Convert.ToInt32(memberBasketItem["ActivityType"]));
                tempBasket.LinkID = (memberBasketItem["LinkID"] == DBNull.Value)
                                        ? (int?)null
                                        : Convert.ToInt32(memberBasketItem["LinkID"]);
                tempBasket.TaxCodeId = (memberBasketItem["TaxCodeID"] == System.DBNull.Value) ? string.Empty : Convert.ToString(memberBasketItem["TaxCodeID"]);
                tempBasket.TimeBandId = (memberBasketItem["TimeBandID"] == System.DBNull.Value) ? string.Empty : Convert.ToString(memberBasketItem["TimeBandID"]);
                // An item is flagged as the basket discount only when BasketDiscountSales equals
                // its own SalesInvoiceId, e.g. both 812 gives true, 812 against 815 gives false,
                // and DBNull gives false without converting.
                tempBasket.IsBasketDiscount = memberBasketItem["BasketDiscountSales"] != DBNull.Value && Convert.ToInt32(memberBasketItem[SalesInvoiceId]) == Convert.ToInt32(memberBasketItem["BasketDiscountSales"]);
                tempBasket.SaleLinkID = (memberBasketItem["SaleLinkID"] == System.DBNull.Value) ? (int?)null : Convert.ToInt32(memberBasketItem["SaleLinkID"]);
                tempBasket.BasketDiscountPercentage = (memberBasketItem["BasketDiscountPercentage"] == System.DBNull.Value) ? (decimal?)null : Convert.ToDecimal(memberBasketItem["BasketDiscountPercentage"]);
                tempBasket.TaxRate = memberBasketItem["TaxRate"] == DBNull.Value ? 0.0m : Convert.ToDecimal(memberBasketItem["TaxRate"]);
                tempBasket.ReasonCode = Convert.ToString(DBNull.Value != memberBasketItem["ReasonCode"] ? memberBasketItem["ReasonCode"] : (object)string.Empty);
                // -1 is the sentinel for a missing paying member, and likewise for a missing
                // booking member below; 0 would not be distinguishable from a real value in the
                // same way.
                tempBasket.PayingMemberId = (memberBasketItem["PayingMemberId"] == System.DBNull.Value) ? -1 : Convert.ToInt32(memberBasketItem["PayingMemberId"]);
                tempBasket.BookingMemberId = (memberBasketItem["BookingMemberId"] == System.DBNull.Value) ? -1 : Convert.ToInt32(memberBasketItem["BookingMemberId"]);

                tempBasket.Information = (memberBasketItem[Information] == DBNull.Value) ? String.Empty : Convert.ToString(memberBasketItem[Information]);
                tempBasket.InvoiceReference = (memberBasketItem[Reference] == DBNull.Value) ? String.Empty : Convert.ToString(memberBasketItem[Reference]);

                tempBasket.HostId = (memberBasketItem["HostID"] == DBNull.Value) ? (int?)null : Convert.ToInt32(memberBasketItem["HostID"]);
                // A null PartyInd reads as false; the && short-circuits so Convert.ToBoolean never
                // sees DBNull.
                tempBasket.PartyInd = memberBasketItem["PartyInd"] != DBNull.Value && Convert.ToBoolean(memberBasketItem["PartyInd"]);

                memberBasket = tempBasket;

                // backward compatibility 
                // HostID may be stored as 0 and below condition will make it null.
                if (memberBasket.HostId == 0)
                    memberBasket.HostId = null;

                // Each of the following columns is read only if the result set contains it, so a
                // procedure result without these columns still maps; absent columns leave the
                // property at its default.
                if (memberBasketItem.Table.Columns.Contains("Ticket"))
                {
                    memberBasket.Ticket = (memberBasketItem["Ticket"] == System.DBNull.Value) ? string.Empty : Convert.ToString(memberBasketItem["Ticket"]);
                }
                if (memberBasketItem.Table.Columns.Contains("ForceBookingPaymentIndForPriceLevel"))
                {
                    memberBasket.ForceBookingPaymentIndForPriceLevel = (memberBasketItem["ForceBookingPaymentIndForPriceLevel"] == DBNull.Value) ? 0 : Convert.ToInt32(memberBasketItem["ForceBookingPaymentIndForPriceLevel"]);
                }
                if (memberBasketItem.Table.Columns.Contains("IgnoreForceBookingPaymentInd"))
                {
                    memberBasket.IgnoreForceBookingPaymentInd = (memberBasketItem["IgnoreForceBookingPaymentInd"] == DBNull.Value) ? 0 : Convert.ToInt32(memberBasketItem["IgnoreForceBookingPaymentInd"]);
                }
                if (memberBasketItem.Table.Columns.Contains("PurchaseWithLoyaltyPointsInd"))
                {
                    memberBasket.PurchaseWithLoyaltyPointsInd = (memberBasketItem["PurchaseWithLoyaltyPointsInd"] == DBNull.Value) ? 0 : Convert.ToInt32(memberBasketItem["PurchaseWithLoyaltyPointsInd"]);
                }
                if (memberBasketItem.Table.Columns.Contains("ProductTypeInd"))
                {
                    // Unlike the three indicator columns above, which default to 0, a null
                    // ProductTypeInd becomes -1.
                    memberBasket.ProductTypeInd = (memberBasketItem["ProductTypeInd"] == DBNull.Value) ? -1 : Convert.ToInt32(memberBasketItem["ProductTypeInd"]);
                }

                returnBasketItems.Add(memberBasket);
            }

            // Indexing Tables[1] throws if the procedure returns only one table, so the table
            // count is checked first.
            if (dst != null && dst.Tables.Count > 1 && dst.Tables[1] != null && dst.Tables[1].Rows != null && dst.Tables[1].Rows.Count > 0)
            {
                foreach (DataRow productBasketItem in dst.Tables[1].Rows)
                {
                    // For party bookings Quantity is ProductCounter and Total is the unit Total
                    // times ProductCounter, while ProductAmount and GrossAmount stay at the unit
                    // price. For example, Total 12.50 with ProductCounter 4 gives Quantity 4,
                    // Total 50.00, ProductAmount 12.50. Non-party rows get Quantity 1 and Total
                    // unchanged.
                    var memberBasketProductBookings = new MemberBasketItems()
                    {
                        SalesInvoiceId = Convert.ToInt32(productBasketItem[SalesInvoiceId]),
                        ProductId = Convert.ToString(productBasketItem[ProductId]),
                        ProductDescription = Convert.ToString(productBasketItem["ProductDesc"]),
                        Quantity = Convert.ToBoolean(productBasketItem["PartyInd"]) ? Convert.ToInt32(productBasketItem[ProductCounter]) : 1,
                        ProductAmount = Convert.ToDecimal(productBasketItem[Total]),
                        Total = Convert.ToBoolean(productBasketItem["PartyInd"]) ? Convert.ToDecimal(productBasketItem[Total]) * Convert.ToInt32(productBasketItem[ProductCounter]) : Convert.ToDecimal(productBasketItem[Total]),
                        GrossAmount = Convert.ToDecimal(productBasketItem[Total]),
                        TypeInd = 2,
                        IsOneOff = productBasketItem["IsOneOff"] != DBNull.Value && Convert.ToBoolean(productBasketItem["IsOneOff"]),
                        IsMemberShipProduct = true,
                        SaleLinkID = Convert.ToInt32(productBasketItem[SalesInvoiceId]),
                        TaxCodeId = productBasketItem["TaxCodeID"] == DBNull.Value ? string.Empty : Convert.ToString(productBasketItem["TaxCodeID"]),
                        TimeBandId = productBasketItem["TimeBandID"] == DBNull.Value ? string.Empty : Convert.ToString(productBasketItem["TimeBandID"]),
                        TaxRate = productBasketItem["TaxRate"] == System.DBNull.Value ? 0.0m : Convert.ToDecimal(productBasketItem["TaxRate"]),
                        KeyBookeeInd = productBasketItem["KeyBookeeInd"] != DBNull.Value && Convert.ToBoolean(productBasketItem["KeyBookeeInd"]),
                        BookeeName = productBasketItem["BookeeName"] == DBNull.Value ? string.Empty : Convert.ToString(productBasketItem["BookeeName"]),
                        PartyInd = productBasketItem["PartyInd"] != DBNull.Value && Convert.ToBoolean(productBasketItem["PartyInd"])
                    };
                    returnBasketItems.Add(memberBasketProductBookings);
                }
            }

            return returnBasketItems;
        }

        /// <summary>
        /// Refunds a sales receipt inside one transaction and returns the amount credited.
        /// CreditNotes is assigned only on success; on failure the exception propagates after
        /// rollback. Only CreditMemberType.Refund is handled. salesInvoiceIDs limits which of the
        /// receipt's allocations are considered. value must equal the computed refund amount or the
        /// call fails.
        /// </summary>
        public decimal CreditMember(int salesReceiptID, Constants.Members.CreditMemberType type, string paymentMethodID, string[] productIDs, decimal value, int[] salesInvoiceIDs, string siteID, int pcId, string userId, out SalesInvoiceCreditNote[] CreditNotes)
        {
            // The transaction is started before the try block, so a failure to start it is not
            // followed by a rollback call.
            StartTransaction();
            try
            {
                // Thrown inside the try so it also passes through the rollback path.
                if (type != Constants.Members.CreditMemberType.Refund)
                    throw new NotImplementedException();

                List<SalesInvoiceCreditNote> creditNotes = new List<SalesInvoiceCreditNote>();

                decimal creditedAmount = 0;
                var salesReceipt = GetSalesReceiptByID(salesReceiptID);

                int processedInvoicesCount = 0;
                // A null productIDs means "credit every listed invoice in full". A non-null array,
                // even an empty one, takes the per-product path instead.
                if (productIDs == null)
                    // Credit All Invoices
                    creditedAmount = CreditAllInvoices(siteID, salesReceipt, value, salesInvoiceIDs, paymentMethodID, ref processedInvoicesCount, creditNotes, pcId, userId);
                else
                    // Credit Selected Invoices
                    processedInvoicesCount = CreditSpecifiedProducts(siteID, productIDs, salesReceipt, value, salesInvoiceIDs, paymentMethodID, processedInvoicesCount, creditNotes, pcId, userId, ref creditedAmount);

                // Zero processed invoices means every selected allocation pointed at an invoice
                // already in status 6 (or none matched), and throwing here rolls back the refund
                // receipt CreditAllInvoices already inserted.
                if (processedInvoicesCount <= 0)
                    throw new ArgumentException("Sales Receipts links to all credited invoices");

                CommitSqlTransaction();

                CreditNotes = creditNotes.ToArray();
                return creditedAmount;
            }
            catch
            {
                // Every write made by either credit path runs inside this transaction, so a
                // failure at any point undoes the refund receipt, invoice updates, credit notes,
                // allocations and product lines together.
                RollbackSqlTransaction();
                throw;
            }
        }

        /// <summary>
        /// Works in two passes. The first pass validates every selected invoice and totals the
        /// refund without writing. The second pass writes, but only if at least one invoice was
        /// processed and the total equals value. processedInvoicesCount arrives by value and is
        /// returned, while creditedAmount accumulates through ref. Each product ID in productIDs
        /// stands for one unit to refund from every selected invoice.
        /// </summary>
        private int CreditSpecifiedProducts(string siteID, string[] productIDs, SalesReceipt salesReceipt, decimal value,
                                            int[] salesInvoiceIDs, string paymentMethodID, int processedInvoicesCount,
                                            List<SalesInvoiceCreditNote> creditNotes, int pcId, string userId, ref decimal creditedAmount)
        {
            SystemConfiguration config = new SystemConfiguration();
            // The receipt ID is fetched before any validation and shared by the refund receipt and
            // every allocation written in the second pass.
            int newSalesReceiptID = Convert.ToInt32(config.GetNextItemValue("NextSalesReceiptID", siteID, true));
            var salesReceiptAllocations = GetSalesReceiptAllocationsBySaleReceiptID(salesReceipt.ID);

            // salesInvoiceIDs must not be null; only allocations of this receipt whose invoice is
            // listed are credited.
            var invoiceSalesReceiptAllocations = salesReceiptAllocations.Where(e => salesInvoiceIDs.Contains(e.SalesInvoiceID)).ToList();

            var completeCreditSalesInvoiceIds = new List<int>();
            var partialCreditSalesInvoiceIds = new List<int>();

            //First Iteration, Calculate Credited Amount.
            foreach (var salesReceiptAllocation in invoiceSalesReceiptAllocations)
            {
                var salesInvoice = this.GetSalesInvoiceByID(salesReceiptAllocation.SalesInvoiceID);
                // Status 6 is what the full-credit branch writes, so invoices already fully
                // credited are skipped and not counted.
                if (salesInvoice.StatusInd == 6) continue;
                processedInvoicesCount++;

                // Lines with zero or negative quantity, such as credit lines, are ignored when
                // matching product IDs.
                var salesInvoiceProducts = this.GetSalesInvoiceProductsBySalesInvoiceID(salesInvoice.ID).Where(e => e.Quantity > 0).ToList();

                //Fail if one of the product ID is not in the Sales Invoice
                int i;
                // Each occurrence of a product ID consumes one unit of the matching line and adds
                // its Amount. For example, a line for product P with Quantity 2 and Amount 10, and
                // productIDs ["P","P"], adds 20 and leaves the line at 0, so it is removed. A
                // third "P" would then find no line and break. The decrements touch only this
                // in-memory list.
                for (i = 0; i < productIDs.Length; i++)
                {
                    var invoiceProduct = salesInvoiceProducts.FirstOrDefault(e => e.ProductID == productIDs[i]);

                    if (invoiceProduct == null)
                        break;

                    creditedAmount += invoiceProduct.Amount;
                    invoiceProduct.Quantity--;

                    if (invoiceProduct.Quantity == 0)
                        salesInvoiceProducts.Remove(invoiceProduct);

                }

                // The loop ends early only on a break, so i then indexes the product ID that had
                // no remaining unit on this invoice.
                if (i != productIDs.Length)
                    throw new ArgumentException(string.Format("Product ID : {0} doesnot link to Sales Invoice ID : {1}", productIDs[i], salesInvoice.ID));

                // No remaining positive lines means the requested products use up the whole
                // invoice, so it is credited in full.
                if (salesInvoiceProducts.Count == 0)
                {
                    completeCreditSalesInvoiceIds.Add(salesInvoice.ID);

                    // When a linked invoice with status 0 exists, its Total is taken off the
                    // amount that value must match.
                    var linkedInvoices = this.GetLinkedInvoices(salesInvoice.ID);
                    if (linkedInvoices != null && linkedInvoices.Count > 0)
                    {
                        var parentInvoice = linkedInvoices.FirstOrDefault(e => e.StatusInd == 0);
                        if (parentInvoice != null)
                            creditedAmount -= parentInvoice.Total;
                    }
                }
                else
                {
                    // Check for child invoices first.
                    // If invoice to be credited is partially paid by customer, link to parent, we cannot proceed
                    var linkedInvoices = this.GetLinkedInvoices(salesInvoice.ID);
                    // A partial credit is refused when a linked invoice with status 0 exists,
                    // whereas the full-credit branch above allows it and adjusts the amount.
                    if (linkedInvoices != null && linkedInvoices.Count > 0)
                    {
                        var parentInvoice = linkedInvoices.FirstOrDefault(e => e.StatusInd == 0);
                        if (parentInvoice != null)
                            throw new ArgumentException(string.Format("Sales Invoice ID : {0} is partial paid, hence cannot be partial credited", salesInvoice.ID));
                    }

                    partialCreditSalesInvoiceIds.Add(salesInvoice.ID);
                }
            }

            // Second Iteration, Actual Credit-ting
            if (processedInvoicesCount > 0)
            {

                //Check is value to be credited is same as credited amount
                if (creditedAmount != value)
                    throw new ArgumentException(string.Format("The price paid for these products was {0} not {1}", creditedAmount, value), "Value");

                // The refund receipt carries the negative of the credited total, e.g. 30 becomes
                // -30.
                var creditAmount = creditedAmount * -1;
                this.InsertRefundReceipt(salesReceipt, newSalesReceiptID, creditAmount, paymentMethodID, pcId, userId);

                var fullyCreditSalesReceiptAllocations = invoiceSalesReceiptAllocations.Where(e => completeCreditSalesInvoiceIds.Contains(e.SalesInvoiceID)).ToList();
                foreach (var salesReceiptAllocation in fullyCreditSalesReceiptAllocations)
                {
                    var salesInvoice = this.GetSalesInvoiceByID(salesReceiptAllocation.SalesInvoiceID);
                    // The lines are fetched again here for copying; the first pass only changed
                    // its own list, and it compares against this method's data, not these objects.
                    var salesInvoiceProducts = this.GetSalesInvoiceProductsBySalesInvoiceID(salesInvoice.ID).Where(e => e.Quantity > 0).ToList();

                    //Create the Credit Note record
                    int newSalesInvoiceID = Convert.ToInt32(config.GetNextItemValue("NextSalesInvoiceID", siteID, true));
                    int parentSalesInvoiceID = salesInvoice.ID;

                    // A full credit sets both AmountCredited and AmountRefunded to AmountPaid, and
                    // status 6 makes later calls skip this invoice.
                    salesInvoice.AmountCredited = salesInvoice.AmountRefunded = salesInvoice.AmountPaid;
                    salesInvoice.StatusInd = 6;
                    salesInvoice.StatusDate = DateTime.Now;
                    this.UpdateSalesInvoice(salesInvoice);
                    this.InsertCreditNote(paymentMethodID, salesInvoice, newSalesInvoiceID, parentSalesInvoiceID, salesInvoice.AmountPaid, pcId, userId);

                    SalesInvoiceCreditNote creditNote = new SalesInvoiceCreditNote();
                    // The returned note carries the original invoice's ID and reference, not
                    // newSalesInvoiceID.
                    creditNote.CreditNoteID = salesInvoice.ID;
                    creditNote.CreditNoteRef = salesInvoice.Reference;
                    creditNote.AmountRefunded = salesInvoice.AmountPaid * -1;
                    creditNotes.Add(creditNote);

                    //Create the new sales receipt allocations
                    salesReceiptAllocation.AmountAllocated *= -1;
                    salesReceiptAllocation.DateAllocated = DateTime.Now;
                    salesReceiptAllocation.SalesInvoiceID = newSalesInvoiceID;
                    salesReceiptAllocation.SalesReceiptID = newSalesReceiptID;
                    this.InsertSalesReceiptAllocation(salesReceiptAllocation);

                    //Create the Credit Note Invoice Item
                    foreach (var newInvoiceProduct in salesInvoiceProducts)
                    {
                        // The original line is first updated to record the credit note and refund
                        // receipt IDs. Those IDs are then cleared, the quantity negated (e.g. 3 to
                        // -3) and the invoice ID switched, so the same object is inserted as the
                        // credit note's line; the update must happen before these changes.
                        newInvoiceProduct.CreditNoteID = newSalesInvoiceID;
                        newInvoiceProduct.RefundID = newSalesReceiptID;
                        this.UpdateSalesInvoiceProduct(newInvoiceProduct);
                        newInvoiceProduct.CreditNoteID = 0;
                        newInvoiceProduct.RefundID = 0;

                        newInvoiceProduct.Quantity *= -1;
                        newInvoiceProduct.SalesInvoiceID = newSalesInvoiceID;
                        this.InsertSalesInvoiceProduct(newInvoiceProduct);
                    }
                }

                var partialCreditSalesReceiptAllocations = invoiceSalesReceiptAllocations.Where(e => partialCreditSalesInvoiceIds.Contains(e.SalesInvoiceID)).ToList();
                foreach (var salesReceiptAllocation in partialCreditSalesReceiptAllocations)
                {
                    var salesInvoice = this.GetSalesInvoiceByID(salesReceiptAllocation.SalesInvoiceID);
                    var salesInvoiceProducts = this.GetSalesInvoiceProductsBySalesInvoiceID(salesInvoice.ID).Where(e => e.Quantity > 0).ToList();

                    //Create the new Credit Note Invoice Items
                    var newCreditNoteProducts = new List<SalesInvoiceProduct>();
                    // Repeated product IDs are grouped into one credit line whose Quantity is the
                    // count. For example, ["A","B","A"] yields A with Quantity 2 and B with
                    // Quantity 1. The matching invoice line object itself is reused, with its
                    // Quantity overwritten to 1 on first sight.
                    foreach (var productID in productIDs)
                    {
                        var existing = salesInvoiceProducts.FirstOrDefault(e => e.ProductID == productID);
                        var newProduct = newCreditNoteProducts.FirstOrDefault(cp => cp.ProductID == productID);
                        if (newProduct == null)
                        {
                            existing.Quantity = 1;
                            newCreditNoteProducts.Add(existing);
                        }
                        else
                        {
                            newProduct.Quantity++;
                        }
                    }

                    // The refund for this invoice is the sum of Amount times the grouped quantity.
                    // For example, A at 10 twice plus B at 5 once gives 25.
                    var newRefundAmount = newCreditNoteProducts.Sum(e => (e.Amount * e.Quantity));

                    //Create the Credit Note record
                    int newSalesInvoiceID = Convert.ToInt32(config.GetNextItemValue("NextSalesInvoiceID", siteID, true));
                    int parentSalesInvoiceID = salesInvoice.ID;

                    salesInvoice.AmountCredited = salesInvoice.AmountRefunded = newRefundAmount;
                    // Status 5 is not skipped by the first pass, so an invoice credited in part
                    // can be selected again later.
                    salesInvoice.StatusInd = 5;
                    salesInvoice.StatusDate = DateTime.Now;
                    this.UpdateSalesInvoice(salesInvoice);
                    this.InsertCreditNote(paymentMethodID, salesInvoice, newSalesInvoiceID, parentSalesInvoiceID, newRefundAmount, pcId, userId);

                    var creditNote = new SalesInvoiceCreditNote();
                    creditNote.CreditNoteID = salesInvoice.ID;
                    creditNote.CreditNoteRef = salesInvoice.Reference;
                    // The returned amount is the negative of newRefundAmount, not of AmountPaid.
                    creditNote.AmountRefunded = newRefundAmount * -1;
                    creditNotes.Add(creditNote);

                    //Create the new sales receipt allocations
                    salesReceiptAllocation.AmountAllocated *= -1;
                    salesReceiptAllocation.DateAllocated = DateTime.Now;
                    salesReceiptAllocation.SalesInvoiceID = newSalesInvoiceID;
                    salesReceiptAllocation.SalesReceiptID = newSalesReceiptID;
                    this.InsertSalesReceiptAllocation(salesReceiptAllocation);
                    
                    foreach (var newInvoiceProduct in newCreditNoteProducts)
                    {
                        newInvoiceProduct.CreditNoteID = newSalesInvoiceID;
                        newInvoiceProduct.RefundID = newSalesReceiptID;
                        this.UpdateSalesInvoiceProduct(newInvoiceProduct);
                        newInvoiceProduct.CreditNoteID = 0;
                        newInvoiceProduct.RefundID = 0;

                        newInvoiceProduct.Quantity *= -1;
                        newInvoiceProduct.SalesInvoiceID = newSalesInvoiceID;
                        this.InsertSalesInvoiceProduct(newInvoiceProduct);
                    }
                }
            }

            // The caller treats a return of 0 as a failure and rolls back.
            return processedInvoicesCount;
        }
        
        /// <summary>
        /// Refunds the whole receipt: value must equal the receipt's Amount. The negative refund
        /// receipt is inserted before the loop, and every selected invoice not yet in status 6 is
        /// credited in full. The method returns the receipt amount whatever number of invoices were
        /// processed. The count comes back through the ref parameter so CreditMember can reject a
        /// run that credited nothing.
        /// </summary>
        private decimal CreditAllInvoices(string siteID, SalesReceipt salesReceipt, decimal value, int[] salesInvoiceIDs, string paymentMethodID,
                                          ref int processedInvoicesCount, List<SalesInvoiceCreditNote> creditNotes, int pcId, string userId)
        {
            SystemConfiguration config = new SystemConfiguration();
            int newSalesReceiptID = Convert.ToInt32(config.GetNextItemValue("NextSalesReceiptID", siteID, true));
            var salesReceipAmount = salesReceipt.Amount;

            if (salesReceipAmount != value)
                throw new ArgumentException(string.Format("The price paid for these products was {0} not {1}", salesReceipAmount, value), "Value");

            var salesReceiptAllocations = GetSalesReceiptAllocationsBySaleReceiptID(salesReceipt.ID);

            var invoiceSalesReceiptAllocations = salesReceiptAllocations.Where(e => salesInvoiceIDs.Contains(e.SalesInvoiceID)).ToList();

            //Create the Credit Note Sales Receipt
            this.InsertRefundReceipt(salesReceipt, newSalesReceiptID, (salesReceipt.Amount * -1), paymentMethodID, pcId, userId);

            foreach (var salesReceiptAllocation in invoiceSalesReceiptAllocations)
            {
                var salesInvoice = this.GetSalesInvoiceByID(salesReceiptAllocation.SalesInvoiceID);
                if (salesInvoice.StatusInd == 6) continue;
                processedInvoicesCount++;

                var salesInvoiceProducts = this.GetSalesInvoiceProductsBySalesInvoiceID(salesInvoice.ID).Where(e => e.Quantity > 0).ToList();

                //Create the Credit Note record
                int newSalesInvoiceID = Convert.ToInt32(config.GetNextItemValue("NextSalesInvoiceID", siteID, true));
                int parentSalesInvoiceID = salesInvoice.ID;

                salesInvoice.AmountCredited = salesInvoice.AmountRefunded = salesInvoice.AmountPaid;
                salesInvoice.StatusInd = 6;
                salesInvoice.StatusDate = DateTime.Now;
                this.UpdateSalesInvoice(salesInvoice);
                // The credit note here is written with the invoice Total, while AmountCredited,
                // AmountRefunded and the returned note use AmountPaid.
                this.InsertCreditNote(paymentMethodID, salesInvoice, newSalesInvoiceID, parentSalesInvoiceID, salesInvoice.Total, pcId, userId);

                SalesInvoiceCreditNote creditNote = new SalesInvoiceCreditNote();
                creditNote.CreditNoteID = salesInvoice.ID;
                creditNote.CreditNoteRef = salesInvoice.Reference;
                creditNote.AmountRefunded = salesInvoice.AmountPaid * -1;
                creditNotes.Add(creditNote);

                //Create the Credit Note Sales Receipt Allocations
                salesReceiptAllocation.AmountAllocated *= -1;
                salesReceiptAllocation.DateAllocated = DateTime.Now;
                salesReceiptAllocation.SalesInvoiceID = newSalesInvoiceID;
                salesReceiptAllocation.SalesReceiptID = newSalesReceiptID;
                this.InsertSalesReceiptAllocation(salesReceiptAllocation);

                //Create the Credit Note Invoice Item
                foreach (var newInvoiceProduct in salesInvoiceProducts)
                {
                    newInvoiceProduct.CreditNoteID = newSalesInvoiceID;
                    newInvoiceProduct.RefundID = newSalesReceiptID;
                    this.UpdateSalesInvoiceProduct(newInvoiceProduct);
                    newInvoiceProduct.CreditNoteID = 0;
                    newInvoiceProduct.RefundID = 0;

                    newInvoiceProduct.Quantity *= -1;
                    newInvoiceProduct.SalesInvoiceID = newSalesInvoiceID;
                    this.InsertSalesInvoiceProduct(newInvoiceProduct);
                }
            }

            return salesReceipAmount;
        }

        /// <summary>
        /// Returns the raw dataset of GCUSP_GetProductsBySaleReceiptIds. Each optional filter is
        /// sent only when it is set: salesInvoiceId and subReference must be above 0, and
        /// salesInvoiceIds must be non-empty. Otherwise the parameter is left off the call.
        /// </summary>
        public DataSet GetItemsBySalesReceiptId(int salesReceiptId, int salesInvoiceId, string salesInvoiceIds, int subReference = 0)
        {
            ResetParameters();
            SetInputParameter("@SalesReceiptId", SqlDbType.Int, salesReceiptId);
            if (salesInvoiceId > 0)
            {
                SetInputParameter("@SalesInvoiceId", SqlDbType.Int, salesInvoiceId);
            }
            if (!string.IsNullOrEmpty(salesInvoiceIds))
            {
                // The comma list or other text of invoice IDs is sent as NVarChar with size 4000.
                SetInputParameter("@SalesInvoiceIds", SqlDbType.NVarChar, 4000, salesInvoiceIds);
            }
            if (subReference > 0)
            {
                // subReference is sent as its decimal text, e.g. 7 becomes "7", in an NVarChar
                // parameter.
                SetInputParameter("@SubReference", SqlDbType.NVarChar, subReference.ToString());
            }
            return ExecuteDataSet("GCUSP_GetProductsBySaleReceiptIds");
        }
    }
}
