/*
 * Holds one invoice product line for a reading, with its status, tax, cost centre and department
 * details.
 */
using System;

namespace MeldaRen.Core.Data.DataEntities
{
    public sealed class SalesInvoicesForPOSReading
    {
        public int StatusInd { get; set; }

        public DateTime StatusDate { get; set; }

        /// <summary>
        /// CreditNoteID is int?, so a line with no credit note holds null, not the zero that
        /// SalesInvoiceProduct would hold.
        /// </summary>
        public int? CreditNoteID { get; set; }

        public decimal Amount { get; set; }

        public int Quantity { get; set; }

        public int SalesInvoiceID { get; set; }

        public string ProductId { get; set; }

        public string ProductDesc { get; set; }

        public string TaxCodeId { get; set; }

        public decimal TaxRate { get; set; }

        public string CostCentreId { get; set; }

        public string CostCentreDesc { get; set; }

        public string DepartmentId { get; set; }

        public string DeparmentDesc { get; set; }

        public int AccountTypeInd { get; set; }
    }
}
