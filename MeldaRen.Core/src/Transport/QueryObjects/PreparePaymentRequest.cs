/*
 * Carries the inputs to prepare a payment for a member session: the site, the return, cancel and
 * postback URLs, the payment manager address and app id, the preferred provider, the payment
 * method and a booking. It also holds extra query string items and optional loyalty points,
 * cashless amount, PC and additional members, with switches for data encryption and paying off
 * sales.
 */
using System.Collections.Generic;

namespace MeldaRen.Core.Transport.QueryObjects
{
    public class PreparePaymentRequest
    {
        public string SessionId { get; set; }
        public string SiteId { get; set; }
        public int MemberId { get; set; }
        public string UserID { get; set; } = null;
        public bool EncryptData { get; set; }
        public bool PayOffSales { get; set; }
        public string ReturnUrl { get; set; }
        public string CancelUrl { get; set; }
        public string PostbackUrl { get; set; }
        public string PreferredPaymentProvider { get; set; }
        public string PaymentManagerBaseUrl { get; set; }
        public string PaymentManagerAppId { get; set; }
        public string PaymentMethodId { get; set; }
        public int BookingRef { get; set; }
        public string AdditionalQueryStringItems { get; set; }
        public string OnlineAuthId { get; set; }
        public int? PCID { get; set; }
        public int? LoyaltyPoints { get; set; }
        public decimal? CashlessAmount { get; set; }
        public IEnumerable<int> AdditionalMemberIds { get; set; }
    }
}
