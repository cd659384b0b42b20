namespace MeldaRen.Core.Buisness
{
    /// <summary>
    /// Status of a sales receipt row read for a till reading (ProcessSalesReceiptsForPOSReading.StatusInd).
    /// The numbers are those of the sales receipt status held in the database.
    /// </summary>
    public enum ReceiptStatus
    {
        Unallocated = Constants.SaleInvoice.SalesReceiptStatus.UnAllocated,
        Active = Constants.SaleInvoice.SalesReceiptStatus.Allocated,
        Refund = Constants.SaleInvoice.SalesReceiptStatus.Refunded
    }
}
