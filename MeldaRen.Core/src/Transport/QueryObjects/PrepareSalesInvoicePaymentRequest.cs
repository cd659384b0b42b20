/*
 * Carries what is needed to prepare a payment of a member's sales invoices through a preferred
 * payment provider, with return, cancel and postback URLs, a session id and optional loyalty
 * redemption. Validation checks CancelUrl, MemberId, PaymentSiteId, PreferredPaymentProvider,
 * ReturnUrl, SalesInvoiceIds and SessionId in that order, returning at the first failure.
 */
using System.Collections.Generic;
using System.Linq;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Errors;
using MeldaRen.Core.Transport.QueryObjects.Base;

namespace MeldaRen.Core.Transport.QueryObjects
{
    public sealed class PrepareSalesInvoicePaymentRequest : BaseRequestObject
    {
        public int MemberId { get; set; }
        public System.Collections.Generic.List<int> SalesInvoiceIds { get; set; }
        public string PreferredPaymentProvider { get; set; }
        public string PaymentSiteId { get; set; }
        public string SessionId { get; set;}
        public string ReturnUrl { get; set; }
        public string CancelUrl { get; set; }
        public string PostbackUrl { get; set; }
        public bool? EncryptCallbackData { get; set; }
        public bool? PayOffSales { get; set; }
        public string PaymentMethodId { get; set; }

        public int? LoyaltyPointsToRedeem { get; set; }

        public override bool ValidateRequestParameters(out ErrorMessage errorMessage)
        {
            if (string.IsNullOrEmpty(CancelUrl))
            {
                errorMessage = new ErrorMessage(CustomErrorMessages.ValidationFieldRequired, "CancelUrl");
                return false;
            }

            // Any id below 1 fails, so zero and negatives are rejected, with InvalidInput rather
            // than ValidationFieldRequired.
            if (MemberId < 1)
            {
                errorMessage = new ErrorMessage(CustomErrorMessages.InvalidInput, "MemberId");
                return false;
            }

            // The labels passed to ErrorMessage use ID casing (PaymentSiteID, SalesInvoiceIDs,
            // SessionID) that differs from the property names.
            if (string.IsNullOrEmpty(PaymentSiteId))
            {
                errorMessage = new ErrorMessage(CustomErrorMessages.ValidationFieldRequired, "PaymentSiteID");
                return false;
            }

            if (string.IsNullOrEmpty(PreferredPaymentProvider))
            {
                errorMessage = new ErrorMessage(CustomErrorMessages.ValidationFieldRequired, "PreferredPaymentProvider");
                return false;
            }

            if (string.IsNullOrEmpty(ReturnUrl))
            {
                errorMessage = new ErrorMessage(CustomErrorMessages.ValidationFieldRequired, "ReturnUrl");
                return false;
            }

            // A null list and an empty list both fail; the invoice ids themselves are not checked.
            if (SalesInvoiceIds == null || SalesInvoiceIds.Count < 1)
            {
                errorMessage = new ErrorMessage(CustomErrorMessages.ValidationFieldRequired, "SalesInvoiceIDs");
                return false;
            }

            if (string.IsNullOrEmpty(SessionId))
            {
                errorMessage = new ErrorMessage(CustomErrorMessages.ValidationFieldRequired, "SessionID");
                return false;
            }

            // PostbackUrl, EncryptCallbackData, PayOffSales, PaymentMethodId and
            // LoyaltyPointsToRedeem are optional and unchecked.
            errorMessage = null;
            return true;
        }
    }
}
