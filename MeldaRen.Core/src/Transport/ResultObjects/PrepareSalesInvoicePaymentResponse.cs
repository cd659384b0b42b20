using MeldaRen.Core.Transport.ResultObjects.Base;



namespace MeldaRen.Core.Transport.ResultObjects
{
    /// <summary>
    /// Response parameters object for the PrepareSalesInvoicePayment method.
    /// </summary>
    public class PrepareSalesInvoicePaymentResponse : BaseResponseObject
    {
        /// <summary>
        /// This will contain the Universal Payment Manager URL string which must be appened to the
        /// SERVER URL before invoking the redirect.
        /// </summary>
        public string PaymentManagerUrl { get; set; }
    }
}
