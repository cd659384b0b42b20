/*
 * Describes the invoice raised for an added subscription: the amount payable, the end date and
 * whether it renews automatically.
 */
using System;



namespace MeldaRen.Core.Transport.ResultObjects
{
    public class AddedSubsInvoiceDetail
    {
        /// <summary>
        /// Both ids start at -1 rather than the int default of 0, so -1 marks an id that was never
        /// assigned.
        /// </summary>
        public AddedSubsInvoiceDetail()
        {
            SalesInvoiceId = -1;
            SubscriptionRef = -1;
        }

        public int SubscriptionRef { get; set; }

        public decimal AmountPayable { get; set; }

        public int SalesInvoiceId { get; set; }

        public DateTime EndDate { get; set; }

        public bool AutoRenew { get; set; }
    }
}
