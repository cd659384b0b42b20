using System.Collections.Generic;
using System.Xml.Serialization;
using MeldaRen.Core.Transport.ResultObjects.Base;

namespace MeldaRen.Core.Transport.ResultObjects
{
    /// <summary>
    /// TotalPaid covers every PaymentAmount below. RemainingLoyaltyPoints is the balance after all
    /// payments have been processed.
    /// </summary>
    public sealed class PayInvoicesResponse : BaseResponseObject
    {
        public int SalesReceiptID { get; set; }
        public decimal TotalPaid{get;set;}

        public List<PaymentAmount> PaymentAmounts { get; set; }

        /// <summary>
        /// This will return the remaining loyalty points after all the payments have been processed. The calling object can then decide what to display for this.
        /// </summary>
        public int RemainingLoyaltyPoints { get; set; }
    }

    /// <summary>
    /// The XmlRoot namespace is part of the serialized form, so changing it breaks readers that
    /// expect it.
    /// </summary>
    [XmlRoot(Namespace = "ResponseObject")]
    public class PaymentAmount
    {
        public int SalesReceiptId { get; set; }

        public List<int> SalesInvoiceIds { get; set; }

        public decimal Amount { get; set; }
    }
}
