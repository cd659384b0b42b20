/*
 * Holds one sales receipt row as filled by SalesReceiptMap: its amount, payment method, member,
 * site, status and type indicators, and its processing dates.
 */
using System;

namespace MeldaRen.Core.Data.DataEntities
{
    public sealed class SalesReceipt
    {
        public int AccountTypeInd { get; set; }

        public decimal Amount { get; set; }

         public int ArchivingMemberId { get; set; }

        public int ExternalAudit { get; set; }

        public int ID { get; set; }

        /// <summary>
        /// SalesReceiptMap sets LinkID and ArchivingMemberId to 0 when their columns are DBNull.
        /// </summary>
        public int LinkID { get; set; }

        public int LocationInd { get; set; }

        public int MemberID { get; set; }

        public string PaymentMethodID { get; set; }

        public string PaymentMethodDescription { get; set; }

        public int PCID { get; set; }

        public DateTime ProcessedDate { get; set; }

        public DateTime ReceivedDate { get; set; }

        public string Reference { get; set; }

        public string SiteID { get; set; }

        /// <summary>
        /// SplitDate is the only nullable value-type field; SalesReceiptMap sets it to null when
        /// the column is DBNull.
        /// </summary>
        public DateTime? SplitDate { get; set; }

        /// <summary>
        /// Received, split, altered, closed, post dated
        /// </summary>
        public int StatusInd { get; set; }

        /// <summary>
        /// Split, cash, cheque, other
        /// </summary>
        public int TypeInd { get; set; }

        public string UserID { get; set; }

        public Guid rowguid { get; set; }
    }
}
