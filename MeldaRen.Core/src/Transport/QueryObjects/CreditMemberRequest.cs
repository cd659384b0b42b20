/*
 * Carries the details for crediting a member against a sale receipt: credit type, payment method,
 * products, value, invoices and site.
 */
using System;
using MeldaRen.Core.Constants.Members;
using MeldaRen.Core.Errors;
using MeldaRen.Core.Transport.QueryObjects.Base;

namespace MeldaRen.Core.Transport.QueryObjects
{
    public sealed class CreditMemberRequest : BaseRequestObject
    {
        public int SaleReceiptID { get; set; }
        public CreditMemberType Type { get; set; }
        public string PaymentMethodID { get; set; }
        public string[] ProductIDs { get; set; }
        public decimal Value { get; set; }
        public int[] SalesInvoiceIDs { get; set; }
        public string SiteID { get; set; }

        /// <summary>
        /// Always true with a null message, so none of these fields is checked here.
        /// </summary>
        public override bool ValidateRequestParameters(out ErrorMessage errorMessage)
        {
            errorMessage = null;
            return true;
        }
    }
}
