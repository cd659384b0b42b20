/*
 * Loads and maintains the sales records behind cashless sales and top-ups through stored
 * procedures. Read paths run one procedure that returns several result tables, map those tables by
 * position onto a CashlessSaleDetail and its child lists, then derive totals such as net, tax and
 * unallocated amounts. Write paths insert extra sales receipt detail rows, delete an invoice
 * together with its product members, and update an invoice's payment details. Private helpers fill
 * a caller's receipt or invoice entity as a refund receipt or credit note before inserting it.
 * Every database call builds its inputs on the object's shared parameter set, which
 * ResetParameters clears first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Constants;
using System.Data;
using System.Data.Linq;
using MeldaRen.Core.Data.DataEntities;
using MeldaRen.Core.Data.BaseObjects;
using System.Data.SqlClient;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Business;
using MeldaRen.Core.Buisness;


namespace MeldaRen.Core.Data
{
    public partial class SaleInvoices : BaseDataObject, ISaleInvoicesData, ISalesInvoiceData
    {
        #region Methods

        /// <summary>
        /// This method is used for inserting data in to additional sales receipt details
        /// </summary>
        /// <param name="salesReceiptsAdditionalDetails"></param>
        /// <returns></returns>
        public bool InsertSalesReceiptAdditionalDetails(SalesReceiptsAdditionalDetails salesReceiptsAdditionalDetails)
        {
            // Clears the shared parameters, binds each field of the details object to a named
            // procedure input, and runs the insert.
            ResetParameters();
            SetInputParameter("@Amount", SqlDbType.Decimal, 9, salesReceiptsAdditionalDetails.Amount, 18, 2);
            SetInputParameter("@PriceLevelID", SqlDbType.NVarChar, salesReceiptsAdditionalDetails.PriceLevelID);
            SetInputParameter("@ProductCounter", SqlDbType.Int, salesReceiptsAdditionalDetails.ProductCounter);
            SetInputParameter("@ProductID", SqlDbType.NVarChar, salesReceiptsAdditionalDetails.ProductID);
            SetInputParameter("@Quantity", SqlDbType.Decimal, 9, salesReceiptsAdditionalDetails.Quantity, 18, 2);
            SetInputParameter("@RefundID", SqlDbType.Int, salesReceiptsAdditionalDetails.RefundID);
            SetInputParameter("@SalesInvoiceID", SqlDbType.Int, salesReceiptsAdditionalDetails.SalesInvoiceID);
            SetInputParameter("@SalesReceiptID", SqlDbType.Int, salesReceiptsAdditionalDetails.SalesReceiptID);
            SetInputParameter("@TimeBandID", SqlDbType.NVarChar, salesReceiptsAdditionalDetails.TimeBandID);

            ExecuteNonQuery("GCUSP_InsertSalesReceiptAdditionalDetails");
            // The result does not depend on what the procedure did: true comes back whenever
            // ExecuteNonQuery returns without throwing.
            return true;
        }

        /// <summary>
        /// This method deletes an invoice
        /// </summary>
        /// <param name="salesInvoiceId">a <see cref="System.Int32"/></param>
        public void DeleteInvoices(int salesInvoiceId)
        {
            ResetParameters();
            SetInputParameter("@salesInvoiceId", SqlDbType.Int, salesInvoiceId);
            // Only the invoice id is sent; the procedure decides which rows go.
            ExecuteNonQuery("GCUSP_DeleteInvoices");
        }

        /// <summary>
        /// This method deletes an product member
        /// </summary>
        /// <param name="salesInvoiceId">a <see cref="System.Int32"/></param>
        public void DeleteProductMembers(int salesInvoiceId)
        {
            ResetParameters();
            SetInputParameter("@salesInvoiceId", SqlDbType.Int, salesInvoiceId);
            ExecuteNonQuery("GCUSP_DeleteProductMembers");
        }

        /// <summary>
        /// This method deletes an invoice and its subsidiary tables
        /// </summary>
        /// <param name="salesInvoiceId">a <see cref="System.Int32"/></param>
        public void DeleteInvoicesAndSubsidiaryTables(int salesInvoiceId)
        {
            // Product members are deleted before the invoice itself, each through its own
            // procedure call with its own parameter reset.
            DeleteProductMembers(salesInvoiceId);
            DeleteInvoices(salesInvoiceId);
        }

        /// <summary>
        /// This method gets the cashless sales invoice data for Sales confirmation screen by passing sales invoice id
        /// </summary>
        /// <param name="salesInvoiceId"></param>
        /// <returns></returns>
        public MeldaRen.Core.Transport.ResultObjects.CashlessSaleDetail GetCashlessSaleDetailBySalesInvoiceId(int salesInvoiceId)
        {
            // Builds the sales confirmation view of one invoice from a single procedure call that
            // returns up to four result tables.
            ResetParameters();
            MeldaRen.Core.Transport.ResultObjects.CashlessSaleDetail cashlessSaleDetail = null;
            SetInputParameter("@SaleInvoiceID", SqlDbType.Int, salesInvoiceId);
            // The tables are read by position: 0 holds the invoice header, 1 its products, 2 its
            // receipt allocations and 3 its bookings.
            DataSet dataSet = ExecuteDataSet("GCUSP_GetCashlessSaleLine");
            // A null or empty dataset skips all mapping, and the method returns null.
            if (dataSet != null && dataSet.Tables.Count > 0)
            {
                DataTable dataTable = dataSet.Tables[0];
                if (dataTable != null && dataTable.Rows.Count > 0)
                {
                    // Only the first header row is used; if table 0 has no rows,
                    // cashlessSaleDetail stays null and every later block is skipped.
                    cashlessSaleDetail = MapCashlessSaleDetail(dataTable.Rows[0]);
                }
                // Each child table is read only if it exists and a header was mapped, so the child
                // lists stay null rather than empty when their table is missing or has no rows.
                if (dataSet.Tables.Count > 1 && cashlessSaleDetail != null)
                {
                    DataTable invoiceProductsTable = dataSet.Tables[1];
                    if (invoiceProductsTable != null && invoiceProductsTable.Rows.Count > 0)
                    {
                        // Product rows are needed before the totals below, which sum over this
                        // list.
                        cashlessSaleDetail.CashlessSalesInvoiceProductList = MapCashlessSaleInvoiceProducts(invoiceProductsTable);
                    }
                }
                if (dataSet.Tables.Count > 2 && cashlessSaleDetail != null)
                {
                    DataTable receiptAllocationTable = dataSet.Tables[2];
                    if (receiptAllocationTable != null && receiptAllocationTable.Rows.Count > 0)
                    {
                        // Sale allocations treat a null allocated amount as zero.
                        cashlessSaleDetail.CashlessSalesReceiptAllocationList = MapCashlessSalesReceiptAllocation(receiptAllocationTable);
                    }
                }
                if (dataSet.Tables.Count > 3 && cashlessSaleDetail != null)
                {
                    DataTable bookingTable = dataSet.Tables[3];
                    if (bookingTable != null && bookingTable.Rows.Count > 0)
                    {
                        // Bookings only fill a list here; nothing else in this method reads them.
                        cashlessSaleDetail.CashlessBookingList = MapCashlessBooking(bookingTable);
                    }
                }

                // NetTotal and Tax are set only when at least one product was mapped; otherwise
                // they keep whatever the object starts with.
                if (cashlessSaleDetail != null && cashlessSaleDetail.CashlessSalesInvoiceProductList != null && cashlessSaleDetail.CashlessSalesInvoiceProductList.Count > 0)
                {
                    decimal totalNetAmount = 0;
                    decimal totalTaxAmount = 0;
                    foreach (var invoiceProduct in cashlessSaleDetail.CashlessSalesInvoiceProductList)
                    {
                        // Each product's Amount is treated as gross and split by the helper using
                        // its quantity and tax rate. The net and tax parts are summed separately,
                        // so the two totals are built from the same per-product split.
                        totalNetAmount += MeldaRen.Core.HelperClasses.TaxAndRoundingHelper.CalculateNetAmountFromGross(invoiceProduct.Amount, invoiceProduct.ProductQuantity, invoiceProduct.TaxRate);
                        totalTaxAmount += MeldaRen.Core.HelperClasses.TaxAndRoundingHelper.CalculateTaxAmountFromGross(invoiceProduct.Amount, invoiceProduct.ProductQuantity, invoiceProduct.TaxRate);
                    }
                    cashlessSaleDetail.NetTotal = totalNetAmount;
                    cashlessSaleDetail.Tax = totalTaxAmount;
                }
            }


            return cashlessSaleDetail;
        }

        /// <summary>
        /// This method gets the cashless top up sales data by passing sales receipt id
        /// </summary>
        /// <param name="salesReceiptId"></param>
        /// <returns></returns>
        public MeldaRen.Core.Transport.ResultObjects.CashlessSaleDetail GetCashlessTopupSaleDetail(int salesReceiptId)
        {
            // Builds the view of one top-up sales receipt, with its allocations and the amount of
            // the receipt not yet allocated.
            ResetParameters();
            MeldaRen.Core.Transport.ResultObjects.CashlessSaleDetail cashlessSaleDetail = null;
            SetInputParameter("@SalesReceiptID", SqlDbType.Int, salesReceiptId);
            // Table 0 holds the receipt row and table 1 holds its allocations.
            DataSet dataSet = ExecuteDataSet("GCUSP_GetCashlessTopupSaleLine");
            if (dataSet != null && dataSet.Tables.Count > 0)
            {
                DataTable dataTable = dataSet.Tables[0];
                if (dataTable != null && dataTable.Rows.Count > 0)
                {
                    // The header mapper always creates CashlessTopupSaleDetails, so that object is
                    // present whenever cashlessSaleDetail is not null.
                    cashlessSaleDetail = MapCashlessTopupSaleDetail(dataTable.Rows[0]);
                }
                // The running total starts at zero so that a receipt with no allocation rows ends
                // up fully unallocated.
                decimal allocatedAmount = 0;
                if (dataSet.Tables.Count > 1 && cashlessSaleDetail != null)
                {
                    DataTable allocationTable = dataSet.Tables[1];
                    if (allocationTable != null && allocationTable.Rows.Count > 0)
                    {
                        // The top-up mapper also reads each allocation's top-up amount, unpaid
                        // amount and type.
                        cashlessSaleDetail.CashlessSalesReceiptAllocationList = MapCashlessTopupSalesReceiptAllocation(allocationTable);
                    }
                }
                // Without a header row nothing is derived, and null is returned.
                if (cashlessSaleDetail != null)
                {
                    if (cashlessSaleDetail.CashlessSalesReceiptAllocationList != null)
                    {
                        foreach (var item in cashlessSaleDetail.CashlessSalesReceiptAllocationList)
                        {
                            // Every allocation row adds its AmountAllocated, so several
                            // allocations against one receipt are summed.
                            allocatedAmount += item.AmountAllocated;
                        }
                    }
                    // Example: a receipt of 50.00 with allocations of 20.00 and 15.00 gives
                    // UnAllocated = 50.00 - 35.00 = 15.00. With a null list, UnAllocated equals
                    // the whole receipt amount.
                    cashlessSaleDetail.CashlessTopupSaleDetails.UnAllocated = (cashlessSaleDetail.CashlessTopupSaleDetails.SalesReceiptAmount - allocatedAmount);
                }
            }

            return cashlessSaleDetail;
        }

        /// <summary>
        ///  This method maps the cashless sale detail
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        private CashlessSaleDetail MapCashlessSaleDetail(DataRow dr)
        {
            // Copies one invoice header row onto a new CashlessSaleDetail and derives the printed
            // flag and two totals from the copied values.
            CashlessSaleDetail cashlessSaleDetail = new CashlessSaleDetail();
            // Numeric and date columns are converted with no DBNull check, so the row must supply
            // values for them, because Convert throws for DBNull. String columns come back empty
            // instead.
            cashlessSaleDetail.SalesInvoiceAccountTypeInd = Convert.ToByte(dr[AccountTypeInd]);
            cashlessSaleDetail.SalesInvoiceAmountCredited = Convert.ToDecimal(dr[AmountCredited]);
            cashlessSaleDetail.SalesInvoiceAmountDiscounted = Convert.ToDecimal(dr[AmountDiscounted]);
            cashlessSaleDetail.SalesInvoiceAmountPaid = Convert.ToDecimal(dr[AmountPaid]);
            cashlessSaleDetail.SalesInvoiceAmountRefunded = Convert.ToDecimal(dr[AmountRefunded]);
            cashlessSaleDetail.SalesInvoiceDueDate = Convert.ToDateTime(dr[DueDate]);
            cashlessSaleDetail.SalesInvoiceExternalAudit = Convert.ToInt32(dr[ExternalAudit]);
            cashlessSaleDetail.SalesInvoiceForMemberId = Convert.ToInt32(dr[ForMemberId]);
            cashlessSaleDetail.SalesInvoiceId = Convert.ToInt32(dr[ID]);
            cashlessSaleDetail.SalesInvoicePrintedDate = Convert.ToDateTime(dr[InvoicePrintedDate]);
            // A printed date in the year 1899 means not printed; any other year marks the invoice
            // as printed.
            if (cashlessSaleDetail.SalesInvoicePrintedDate.HasValue && cashlessSaleDetail.SalesInvoicePrintedDate.Value.Year == 1899)
            {
                cashlessSaleDetail.IsSalesInvoicePrinted = false;
            }
            else
            {
                cashlessSaleDetail.IsSalesInvoicePrinted = true;
            }
            cashlessSaleDetail.SalesInvoiceLoyaltyPoints = Convert.ToInt32(dr[LoyaltyPoints]);
            cashlessSaleDetail.SalesInvoiceMemberId = Convert.ToInt32(dr[MemberId]);
            cashlessSaleDetail.SalesInvoicePaymentMethodId = Convert.ToString(dr[PaymentMethodId]);
            cashlessSaleDetail.PCID = Convert.ToInt32(dr[PCID]);
            cashlessSaleDetail.SalesInvoiceProFormaInd = Convert.ToByte(dr[ProFormaInd]);
            cashlessSaleDetail.SaleInvoiceRaisedDate = Convert.ToDateTime(dr[RaisedDate]);
            cashlessSaleDetail.SalesInvoiceReference = Convert.ToString(dr[Reference]);
            cashlessSaleDetail.SalesInvoiceSiteId = Convert.ToString(dr[SiteId]);
            cashlessSaleDetail.SalesInvoiceSiteDesc = Convert.ToString(dr[SiteDescription]);
            cashlessSaleDetail.SalesInvoiceStatusDate = Convert.ToDateTime(dr[StatusDate]);
            // Status and type bytes are cast straight to their enums, so a byte with no named
            // member is kept as an unnamed enum value.
            cashlessSaleDetail.SalesInvoiceStatusInd = (Constants.SaleInvoice.StatusInd)Convert.ToByte(dr[StatusInd]);
            cashlessSaleDetail.SalesInvoiceTotal = Convert.ToDecimal(dr[Total]);
            cashlessSaleDetail.SalesInvoiceTypeInd = (Constants.SaleInvoice.TypeInd)Convert.ToByte(dr[TypeInd]);
            cashlessSaleDetail.SalesInvoiceUserId = Convert.ToString(dr[UserId]);
            cashlessSaleDetail.SalesInvoiceUserDesc = Convert.ToString(dr[UserDescription]);
            cashlessSaleDetail.SalesInvoiceInformation = Convert.ToString(dr[Information]);
            cashlessSaleDetail.SalesInvoiceCorporateDiscountAmount = Convert.ToDecimal(dr[CorporateDiscountAmount]);
            cashlessSaleDetail.SalesInvoiceRaisedSiteId = Convert.ToString(dr[RaisedSiteId]);
            cashlessSaleDetail.SalesInvoiceRaisedSiteDesc = Convert.ToString(dr[RaisedSiteDescription]);
            cashlessSaleDetail.SalesInvoicePaymentMethodDesc = Convert.ToString(dr[PayementDescription]);
            cashlessSaleDetail.SalesInvoiceCollectionInterfaceInd = (Constants.Subscriptions.CollectionInterfaceInd)Convert.ToInt32(dr[CollectionInterfaceInd]);
            // Example: paid 90.00 plus discounted 10.00 gives a product total of 100.00.
            cashlessSaleDetail.SalesInvoiceProductTotal = cashlessSaleDetail.SalesInvoiceAmountPaid + cashlessSaleDetail.SalesInvoiceAmountDiscounted;
            // Example: a total of 100.00 with 60.00 paid leaves TotalUnpaid at 40.00. An overpaid
            // invoice gives a negative result.
            cashlessSaleDetail.TotalUnpaid = cashlessSaleDetail.SalesInvoiceTotal - cashlessSaleDetail.SalesInvoiceAmountPaid;
            return cashlessSaleDetail;
        }

        /// <summary>
        /// This method maps the data from database to top up sale type to cashless sale detail object
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        private CashlessSaleDetail MapCashlessTopupSaleDetail(DataRow dr)
        {
            // Copies one sales receipt row into the nested top-up details object rather than the
            // invoice-level fields of CashlessSaleDetail.
            CashlessSaleDetail cashlessTopupSaleDetail = new CashlessSaleDetail();
            // The nested object is created here, which is why the top-up reader can set
            // UnAllocated without a null check.
            cashlessTopupSaleDetail.CashlessTopupSaleDetails = new CashlessTopupSaleDetails();
            cashlessTopupSaleDetail.CashlessTopupSaleDetails.SalesReceiptAccountTypeInd = Convert.ToByte(dr[AccountTypeInd]);
            cashlessTopupSaleDetail.CashlessTopupSaleDetails.SalesReceiptAmount = Convert.ToDecimal(dr[Amount]);
            cashlessTopupSaleDetail.CashlessTopupSaleDetails.SalesReceiptExternalAudit = Convert.ToInt32(dr[ExternalAudit]);
            cashlessTopupSaleDetail.CashlessTopupSaleDetails.SalesReceiptId = Convert.ToInt32(dr[ID]);
            cashlessTopupSaleDetail.CashlessTopupSaleDetails.SalesReceiptLinkId = Convert.ToInt32(dr[LinkId]);
            cashlessTopupSaleDetail.CashlessTopupSaleDetails.SalesReceiptPaymentMethodId = Convert.ToString(dr[PaymentMethodId]);
            cashlessTopupSaleDetail.CashlessTopupSaleDetails.SalesReceiptPCId = Convert.ToInt32(dr[PCID]);
            cashlessTopupSaleDetail.CashlessTopupSaleDetails.SalesReceiptReceivedDate = Convert.ToDateTime(dr[ReceivedDate]);
            cashlessTopupSaleDetail.CashlessTopupSaleDetails.SalesReceiptReference = Convert.ToString(dr[Reference]);
            cashlessTopupSaleDetail.CashlessTopupSaleDetails.SalesReceiptStatusInd = (Constants.SaleInvoice.SalesReceiptStatus)Convert.ToByte(dr[StatusInd]);
            cashlessTopupSaleDetail.CashlessTopupSaleDetails.SalesReceiptUserId = Convert.ToString(dr[UserId]);
            cashlessTopupSaleDetail.CashlessTopupSaleDetails.SalesReceiptSiteDesc = Convert.ToString(dr[SiteDescription]);
            cashlessTopupSaleDetail.CashlessTopupSaleDetails.SalesReceiptPaymentMethodDesc = Convert.ToString(dr[PayementDescription]);
            cashlessTopupSaleDetail.CashlessTopupSaleDetails.SalesReceiptUserDesc = Convert.ToString(dr[UserDescription]);
            cashlessTopupSaleDetail.CashlessTopupSaleDetails.SalesReceiptSplitDate = Convert.ToDateTime(dr[SplitDate]);
            // As with the printed date, a split date in the year 1899 means the receipt has not
            // been split.
            if (cashlessTopupSaleDetail.CashlessTopupSaleDetails.SalesReceiptSplitDate.Value.Year == 1899)
            {
                cashlessTopupSaleDetail.CashlessTopupSaleDetails.IsDateSplitted = false;
            }
            else
            {
                cashlessTopupSaleDetail.CashlessTopupSaleDetails.IsDateSplitted = true;
            }

            return cashlessTopupSaleDetail;
        }

        /// <summary>
        /// This method maps the product details retreived from database to CashlessInvoiceProduct
        /// </summary>
        /// <param name="dataTable"></param>
        /// <returns></returns>
        private List<CashlessSalesInvoiceProduct> MapCashlessSaleInvoiceProducts(DataTable dataTable)
        {
            // Builds one CashlessSalesInvoiceProduct per row, in the order the procedure returns
            // them. An empty table gives an empty list.
            List<CashlessSalesInvoiceProduct> productList = new List<CashlessSalesInvoiceProduct>();
            foreach (DataRow dr in dataTable.Rows)
            {
                CashlessSalesInvoiceProduct product = new CashlessSalesInvoiceProduct();
                product.Amount = Convert.ToDecimal(dr[Amount]);
                product.AmountDiscounted = Convert.ToDecimal(dr[AmountDiscounted]);
                product.CorporateDiscountAmount = Convert.ToDecimal(dr[CorporateDiscountAmount]);
                // A missing credit note or refund link becomes 0, not an error.
                product.CreditNoteId = dr["CreditNoteID"] == DBNull.Value ? 0 : Convert.ToInt32(dr["CreditNoteID"]);
                product.PriceLevelId = Convert.ToString(dr["PriceLevelID"]);
                product.ProductCounter = Convert.ToInt32(dr[ProductCounter]);
                product.ProductId = Convert.ToString(dr["ProductID"]);
                product.ProductQuantity = Convert.ToInt32(dr["Quantity"]);
                product.RefundId = dr["RefundID"] == DBNull.Value ? 0 : Convert.ToInt32(dr["RefundID"]);
                // The invoice id is turned into text and then parsed back into an int.
                product.SalesInvoiceId = Convert.ToInt32(dr["SalesInvoiceID"].ToString());
                product.SubscriptionDiscountAmount = Convert.ToDecimal(dr[SubscriptionDiscountAmount]);
                product.TaxCodeId = Convert.ToString(dr["TaxCodeID"]);
                product.TaxRate = Convert.ToDecimal(dr["TaxRate"]);
                product.TimeBandId = Convert.ToString(dr["TimeBandID"]);
                product.ProductDesc = Convert.ToString(dr["ProductDescription"]);
                product.PriceLevelDesc = Convert.ToString(dr["PriceLevelDescription"]);
                product.TimeBandDesc = Convert.ToString(dr["TimeBandDescription"]);
                product.TaxCodeDesc = Convert.ToString(dr["TaxCodeDescription"]);
                // Quantity is read as a whole number, and the gross-to-net split in the invoice
                // reader uses that integer.
                productList.Add(product);
            }
            return productList;
        }

        /// <summary>
        /// This method maps the sales receipt allocation data retreived from database to CashlessSalesReceiptAllocation
        /// </summary>
        /// <param name="dataTable"></param>
        /// <returns></returns>
        private List<CashlessSalesReceiptAllocation> MapCashlessSalesReceiptAllocation(DataTable dataTable)
        {
            // Maps every allocation row for a sale invoice, keeping the row order.
            List<CashlessSalesReceiptAllocation> salesReceiptAllocationList = new List<CashlessSalesReceiptAllocation>();
            foreach (DataRow dr in dataTable.Rows)
            {
                CashlessSalesReceiptAllocation salesReceiptAllocation = new CashlessSalesReceiptAllocation();
                salesReceiptAllocation.SalesReceiptId = Convert.ToInt32(dr["SalesReceiptID"]);
                salesReceiptAllocation.SalesInvoiceId = Convert.ToInt32(dr[SalesInvoiceId]);
                // A null allocated amount becomes 0, so such a row adds nothing to any sum over
                // the list.
                salesReceiptAllocation.AmountAllocated = dr["AmountAllocated"] != DBNull.Value ? Convert.ToDecimal(dr["AmountAllocated"]) : 0;
                salesReceiptAllocation.DateAllocated = Convert.ToDateTime(dr["DateAllocated"]);
                salesReceiptAllocationList.Add(salesReceiptAllocation);
            }
            return salesReceiptAllocationList;
        }

        /// <summary>
        ///  This method maps the sales receipt allocation details retreived from database to CashlessSalesReceiptAllocation
        /// </summary>
        /// <param name="dataTable"></param>
        /// <returns></returns>
        private List<CashlessSalesReceiptAllocation> MapCashlessTopupSalesReceiptAllocation(DataTable dataTable)
        {
            // Maps top-up allocation rows. AmountAllocated is converted with no null check here,
            // so a top-up row must always carry it.
            List<CashlessSalesReceiptAllocation> salesReceiptAllocationList = new List<CashlessSalesReceiptAllocation>();
            foreach (DataRow dr in dataTable.Rows)
            {
                CashlessSalesReceiptAllocation salesReceiptAllocation = new CashlessSalesReceiptAllocation();
                salesReceiptAllocation.SalesReceiptId = Convert.ToInt32(dr["SalesReceiptID"]);
                salesReceiptAllocation.SalesInvoiceId = Convert.ToInt32(dr[SalesInvoiceId]);
                salesReceiptAllocation.AmountAllocated = Convert.ToDecimal(dr["AmountAllocated"]);
                salesReceiptAllocation.DateAllocated = Convert.ToDateTime(dr["DateAllocated"]);
                // A null top-up total or unpaid amount becomes 0.
                salesReceiptAllocation.TopupTotal = dr[Amount] != DBNull.Value ? Convert.ToDecimal(dr[Amount]) : 0;
                salesReceiptAllocation.TopupDescription = dr[TypeInd] != DBNull.Value ? Convert.ToString(dr[TypeInd]) : string.Empty;
                salesReceiptAllocation.TopupUnpaidAmount = dr["UnpaidAmount"] != DBNull.Value ? Convert.ToDecimal(dr["UnpaidAmount"]) : 0;
                // A null type gives the enum's default value, which is its zero member; any other
                // value is cast from a byte.
                salesReceiptAllocation.TopupTypeInd = dr[TypeInd] == DBNull.Value ? default(Constants.SaleInvoice.TypeInd) : (Constants.SaleInvoice.TypeInd)Convert.ToByte(dr[TypeInd]);
                salesReceiptAllocationList.Add(salesReceiptAllocation);
            }
            return salesReceiptAllocationList;
        }

        /// <summary>
        /// This method maps the booking details retreived from database to CashlessBooking
        /// </summary>
        /// <param name="dataTable"></param>
        /// <returns></returns>
        private List<CashlessBooking> MapCashlessBooking(DataTable dataTable)
        {
            // Each booking row becomes one CashlessBooking; every column is converted with no null
            // check.
            List<CashlessBooking> bookingList = new List<CashlessBooking>();
            foreach (DataRow dr in dataTable.Rows)
            {
                CashlessBooking booking = new CashlessBooking();
                booking.SalesInvoiceId = Convert.ToInt32(dr["SalesInvoiceID"]);
                booking.BookingId = Convert.ToInt32(dr["BookingID"]);
                booking.StartDateTime = Convert.ToDateTime(dr["StartDateTime"]);
                booking.BookingEndDateTime = Convert.ToDateTime(dr["EndDateTime"]);
                booking.BookedDateTime = Convert.ToDateTime(dr["BookedDateTime"]);
                booking.ActivityId = Convert.ToString(dr["ActivityId"]);
                booking.ActivityDesc = Convert.ToString(dr["ActivityDescription"]);
                bookingList.Add(booking);
            }
            return bookingList;
        }

        /// <summary>
        /// This method inserts a row on the sales receipt table for a refund amount
        /// </summary>
        /// <param name="salesReceipt"></param>
        /// <param name="nextSalesReceiptID"></param>
        /// <param name="amount"></param>
        /// <param name="paymentMethodID"></param>
        /// <param name="userId"></param>
        private void InsertRefundReceipt(SalesReceipt salesReceipt, int nextSalesReceiptID, decimal amount, string paymentMethodID, int pcId, string userId)
        {
            // Fills the caller's receipt object in place, so the caller's instance is changed and
            // also passed on to be inserted.
            salesReceipt.ID = nextSalesReceiptID;
            salesReceipt.Amount = amount;
            salesReceipt.StatusInd = (int)Constants.SaleInvoice.SalesReceiptStatus.Refunded;
            // The processed and received dates get the same DateTime.Now value, set through a
            // chained assignment.
            salesReceipt.ProcessedDate = salesReceipt.ReceivedDate = DateTime.Now; 
            // A null payment method keeps whatever PaymentMethodID the receipt already carries.
            if (paymentMethodID != null)
                salesReceipt.PaymentMethodID = paymentMethodID;
            
            salesReceipt.PCID = pcId;

            salesReceipt.UserID = userId;
            salesReceipt.LocationInd = (int)Constants.SaleInvoice.LocationInd.ExternalTerminal;
            // The receipt is written only after every field is set, marked Refunded and flagged as
            // coming from an external terminal.
            this.InsertSalesReceipt(salesReceipt);
        }

        /// <summary>
        /// This method of inserts a credit note
        /// </summary>
        /// <param name="salesInvoice"></param>
        /// <param name="nextSalesInvoiceID"></param>
        /// <param name="previousSalesInvoiceID"></param>
        /// <param name="refundAmount"></param>
        /// <param name="userId"></param>
        private void InsertCreditNote(string paymentMethodID, DataEntities.SalesInvoice salesInvoice, int nextSalesInvoiceID, int previousSalesInvoiceID, decimal refundAmount, int pcId, string userId)
        {
            // Turns the caller's invoice object into a credit note for a refund, changing that
            // instance in place.
            salesInvoice.ID = nextSalesInvoiceID;
            salesInvoice.AmountCredited = 0;
            salesInvoice.AmountRefunded = 0;
            // The refund is stored as a negative amount in both AmountPaid and Total. Example:
            // refundAmount 25.00 gives -25.00 for each.
            salesInvoice.AmountPaid = -refundAmount;
            salesInvoice.Total = -refundAmount;
            salesInvoice.StatusInd = (int)Constants.SaleInvoice.StatusInd.Credit_Note;
            // The reference points back to the sale that was refunded. Example:
            // previousSalesInvoiceID 1234 gives "Sale 1234".
            salesInvoice.Reference = "Sale " + previousSalesInvoiceID;
            salesInvoice.RaisedDate = salesInvoice.StatusDate = DateTime.Now;
            if (paymentMethodID != null)
                salesInvoice.PaymentMethodID = paymentMethodID;
            
            salesInvoice.PCID = pcId;
            
            salesInvoice.UserID = userId;
            salesInvoice.LocationInd = (int)Constants.SaleInvoice.LocationInd.ExternalTerminal;
            // As with the refund receipt, a null payment method keeps the invoice's existing one,
            // and the note is inserted only after every field is set.
            this.InsertSalesInvoice(salesInvoice);
        }

        /// <summary>
        /// Fetches invoice details for all invoices named in one text parameter, mapping each row
        /// with ReadDataReader.
        /// </summary>
        private List<SaleInvoiceDetails> GetInvoices(String invoices)
        {
            ResetParameters();
            List<SaleInvoiceDetails> returnValues = new List<SaleInvoiceDetails>();
            SetInputParameter("@InvoiceList", SqlDbType.NVarChar, invoices);
            // The reader is streamed rather than loaded into a DataSet, so rows are mapped while
            // the reader is open.
            SqlDataReader dataReader = ExecuteStoredProc("GCUSP_GetInvoiceDetails");
            // One SaleInvoiceDetails is added per row. No rows give an empty list.
            while (dataReader.Read())
            {
                returnValues.Add(ReadDataReader(dataReader));
            }
            // The reader is closed only after every row has been read.
            dataReader.Close();
            return returnValues;
        }

        #endregion

        #region Read Data
        /// <summary>
        /// This method reads the sales invoice values into a populated entity object
        /// </summary>
        /// <param name="dr">a <see cref="SqlDataReader"/> object</param>
        /// <returns>a <see cref="SaleInvoiceDetails"/> object</returns>
        private SaleInvoiceDetails ReadDataReader(SqlDataReader dr, SaleInvoiceDetails result = null)
        {
            // When a result object is passed in, it is filled and returned, so callers can reuse
            // an instance; otherwise a new one is created.
            result = result ?? new SaleInvoiceDetails();
            result.AccountTypeInd = Convert.ToByte(dr[AccountTypeInd]);
            // These amount columns are read with GetDouble and then cast, so the result set must
            // supply them as floating-point values. Other amounts go through Convert.
            result.AmountCredited = (decimal)dr.GetDouble(dr.GetOrdinal(AmountCredited));
            result.AmountDiscounted = (decimal)dr.GetDouble(dr.GetOrdinal(AmountDiscounted));
            result.AmountPaid = Convert.ToDecimal(dr[AmountPaid]);
            result.AmountRefunded = (decimal)dr.GetDouble(dr.GetOrdinal(AmountRefunded));
            result.CollatedInvoiceId = Convert.ToInt32(dr[CollatedInvoiceId]);
            result.DueDate = Convert.ToDateTime(dr[DueDate]);
            result.ExternalAudit = Convert.ToInt32(dr[ExternalAudit]);
            result.ForMemberId = Convert.ToInt32(dr[ForMemberId]);
            result.ID = Convert.ToInt32(dr[ID]);
            result.InvoicePrintedDate = Convert.ToDateTime(dr[InvoicePrintedDate]);
            result.LinkId = Convert.ToString(dr[LinkId]);
            result.LocationInd = Convert.ToByte(dr[LocationInd]);
            result.LoyaltyPoints = Convert.ToInt32(dr[LoyaltyPoints]);
            result.MemberId = Convert.ToInt32(dr[MemberId]);
            result.PaymentMethodId = Convert.ToString(dr[PaymentMethodId]);
            result.PCID = Convert.ToInt32(dr[PCID]);
            result.ProFormaInd = Convert.ToByte(dr[ProFormaInd]);
            result.RaisedDate = Convert.ToDateTime(dr[RaisedDate]);
            result.Reference = Convert.ToString(dr[Reference]);
            result.SiteId = Convert.ToString(dr[SiteId]);
            result.StatusDate = Convert.ToDateTime(dr[StatusDate]);
            result.StatusInd = (Constants.SaleInvoice.StatusInd)Convert.ToByte(dr[StatusInd]);
            result.Total = Convert.ToDecimal(dr[Total]);
            result.TypeInd = (Constants.SaleInvoice.TypeInd)Convert.ToByte(dr[TypeInd]);
            result.UserId = Convert.ToString(dr[UserId]);
            result.Information = Convert.ToString(dr[Information]);
            result.SaleLinkId = Convert.ToInt32(dr[SaleLinkId]);
            result.SaleModified = GetValue<byte?>(SaleModified, dr);
            result.CorporateDiscountAmount = (decimal)dr.GetDouble(dr.GetOrdinal(CorporateDiscountAmount));
            result.RaisedSiteId = Convert.ToString(dr[RaisedSiteId]);
            result.DishonourBookingId = GetValue<int>(DishonourBookingId, dr);
            result.SubscriptionDiscountAmount = (decimal)Convert.ToDouble(dr[SubscriptionDiscountAmount]);
            result.PaymentDescription = Convert.ToString(dr[PayementDescription]);
            result.CollectionInterfaceInd = (Constants.Subscriptions.CollectionInterfaceInd)Convert.ToInt32(dr[CollectionInterfaceInd]);
            // IsInBasket is set only when FieldExists reports that column, so result sets without
            // it leave the property unchanged.
            if(dr.FieldExists(IsInBasket))
            {
                result.IsInBasket = Convert.ToBoolean(dr[IsInBasket]);
            }
            // DiscountLinkId also needs a non-null value; a null link leaves the property as it
            // was.
            if (dr.FieldExists(Discount_LinkId) && dr[Discount_LinkId] != DBNull.Value)
            {
                result.DiscountLinkId = Convert.ToInt32(dr[Discount_LinkId]);
            }
            // The entity is marked Loaded only after all fields are copied.
            result.DataState = DataState.Loaded;
            return result;
        }

        /// <summary>
        /// This method reads the sales receipt discount values into a populated entity object
        /// </summary>
        /// <param name="dr">a <see cref="SqlDataReader"/> object</param>
        /// <returns>a <see cref="SaleInvoiceDiscount"/> object</returns>
        private SaleInvoiceDiscount PopulateSalesReceiptDiscount(SqlDataReader dr)
        {
            // Maps one discount row. Every column is converted with no null check, so the row must
            // carry values for all numeric columns.
            SaleInvoiceDiscount result = new SaleInvoiceDiscount();
            result.SalesInvoiceId = Convert.ToInt32(dr[SalesInvoiceId]);
            result.DiscountAmount = Convert.ToDecimal(dr[DiscountAmount]);
            result.DiscountDescription = Convert.ToString(dr[DiscountDescription]);
            result.DiscountQuantity = Convert.ToInt32(dr[DiscountQuantity]);
            result.DiscountId = Convert.ToInt32(dr[DiscountId]);
            result.DiscountRecipeDescription = Convert.ToString(dr[DiscountRecipeDescription]);
            result.ProductId = Convert.ToString(dr[ProductId]);
            result.ProductCounter = Convert.ToInt32(dr[ProductCounter]);
            // The discount type id is cast straight to DiscountType.
            result.DiscountType = (DiscountType)Convert.ToInt32(dr[DiscountTypeId]);
            return result;
        }

        /// <summary>
        /// This method reads the sales invoice values into a populated entity object
        /// </summary>
        /// <param name="dr">a <see cref="SqlDataReader"/> object</param>
        /// <returns>a <see cref="Business.SalesInvoice"/> object</returns>
        private Business.SalesInvoice PopulateSalesInvoice(SqlDataReader dr)
        {
            // Builds a business-layer invoice summary that also carries the member's name and
            // booking start time from the same row.
            Business.SalesInvoice result = new Business.SalesInvoice();
            result.ID = Convert.ToInt32(dr[SalesInvoiceId]);
            result.TotalPrice = Convert.ToDecimal(dr[Total]);
            result.MemberID = Convert.ToInt32(dr[MemberId]);
            result.ForMemberID = Convert.ToInt32(dr[ForMemberId]);
            // A Member is always created, even when the name columns are empty.
            result.Member = new Member();
            result.Member.FirstNames = Convert.ToString(dr["FirstNames"]);
            result.Member.LastName = Convert.ToString(dr["LastName"]);
            // A null due date becomes DateTime.MinValue rather than an error.
            result.DueDate = dr[DueDate] == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(dr[DueDate]);
            result.SalesType = (MeldaRen.Core.Constants.SaleInvoice.TypeInd)Convert.ToInt32(dr[TypeInd]);
            result.SalesStatus = (MeldaRen.Core.Constants.SaleInvoice.StatusInd)Convert.ToInt32(dr[StatusInd]);
            result.LinkId = Convert.ToInt32(dr[LinkId]);
            result.SaleLinkId = Convert.ToInt32(dr["SaleLinkID"]);
            result.SalesReference = Convert.ToString(dr[Reference]);
            result.PaymentMethodDescription = Convert.ToString(dr["PaymentMethodDescription"]);
            // Null start times and booking-slot flags fall back to DateTime.MinValue and 0.
            result.StartDateTime = dr["StartDateTime"] == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(dr["StartDateTime"]);
            result.BookAllSlotsInd = dr["BookAllSlotsInd"] == DBNull.Value ? (byte)0 : Convert.ToByte(dr["BookAllSlotsInd"]);
            result.SiteDescription = Convert.ToString(dr[SiteDescription]);
            return result;
        }
        #endregion

        #region Update Stored Procedures
        /// <summary>
        /// This method updates the sales invoice details
        /// </summary>
        /// <param name="salesInvoiceId">a <see cref="System.Int32"/> value</param>
        /// <param name="status">a <see cref="Constants.SaleInvoice.StatusInd"/> value</param>
        /// <param name="externalAuditId">a <see cref="System.Int32"/> value</param>
        /// <param name="amountPaid">a <see cref="System.Decimal"/> value</param>
        /// <param name="paymentMethodId">a <see cref="System.String"/> value</param>
        /// <param name="locationInd"></param>
        private void UpdateSalesInvoiceDetails(int salesInvoiceId,
            Constants.SaleInvoice.StatusInd status, int externalAuditId, decimal amountPaid,
            string paymentMethodId, int? locationInd)
        {
            // Sets status, audit id, paid amount and payment method on one invoice through a
            // single procedure call.
            ResetParameters();
            SetInputParameter("@SalesInvoiceID", SqlDbType.Int, salesInvoiceId);
            // The status enum is sent as a tinyint.
            SetInputParameter("@Status", SqlDbType.TinyInt, status);
            SetInputParameter("@ExternalAudit", SqlDbType.Int, externalAuditId);
            SetInputParameter("@AmountPaid", SqlDbType.Decimal, 9, amountPaid, 18, 2);
            SetInputParameter("@PaymentMethodID", SqlDbType.NVarChar, 15, paymentMethodId);
            // The location is sent only when a value is given; with null, @LocationInd is left out
            // and the procedure uses its own handling for it.
            if (locationInd != null)
            {
                SetInputParameter("@LocationInd", SqlDbType.Int, locationInd.Value);
            }
            int size = 0;
            // The size argument goes in as 0 by reference. The returned value is not read by this
            // method.
            ReturnValue returnValue = ExecuteStoredProc("GCUSP_ConnectUpdateSalesInvoiceDetails", ref size);
        }
        #endregion
    }
}
