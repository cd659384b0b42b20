using System;

namespace MeldaRen.Core.Transport
{
    /// <summary>
    /// A sales invoice of a member that is not paid yet.
    /// </summary>
    public class UnpaidSale
    {
        public int SalesInvoiceId { get; set; }
        public string Reference { get; set; }
        public string Description { get; set; }
        public DateTime DueDate { get; set; }
        public decimal Total { get; set; }
    }
}
