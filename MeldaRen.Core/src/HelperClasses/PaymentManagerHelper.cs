using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using MeldaRen.Core.Data;
using MeldaRen.Core.LoyaltyLink.Cryptography;
using MeldaRen.Core.Transport;
using SaleInvoiceConstants = MeldaRen.Core.Constants.SaleInvoice;

namespace MeldaRen.Core.HelperClasses
{
    /// <summary>
    /// Gets a member's invoices or receipts ready to be paid or refunded through the payment
    /// manager: checks them, puts them into the payment session (the WebPayments lines that
    /// ProcessWebPayment later reads by session id), records the session's confirmation details
    /// and builds the payment manager URL. All data calls share one connection.
    /// </summary>
    public class PaymentManagerHelper
    {
        public const string NextOnlineAuthId = "NextOnlineAuthID";

        private readonly WebPayments _webPaymentsData;

        /// <summary>
        /// An empty dbName uses the default connection.
        /// </summary>
        public PaymentManagerHelper(string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
        {
            _webPaymentsData = string.IsNullOrEmpty(dbName)
                ? new WebPayments()
                : new WebPayments(dbName, serverName, userId, password, useTrustedSecurity, applicationName);
        }

        /// <summary>
        /// Throws when the invoice does not exist, is neither the member's nor raised for the
        /// member, or is in a state that takes no payment (paid, void, credited or a credit note).
        /// </summary>
        public void ValidateInvoiceForPayment(int salesInvoiceId, int memberId)
        {
            var invoice = new SaleInvoices(_webPaymentsData).Retrieve(salesInvoiceId);
            if (invoice.DataState != DataState.Loaded || invoice.ID != salesInvoiceId)
                throw new Exception(string.Format("Sales invoice {0} does not exist.", salesInvoiceId));

            if (invoice.MemberId != memberId && invoice.ForMemberId != memberId)
                throw new Exception(string.Format("Sales invoice {0} does not belong to member {1}.", salesInvoiceId, memberId));

            switch (invoice.StatusInd)
            {
                case SaleInvoiceConstants.StatusInd.Paid:
                case SaleInvoiceConstants.StatusInd.Paid_PartCredited:
                case SaleInvoiceConstants.StatusInd.Void:
                case SaleInvoiceConstants.StatusInd.Credited:
                case SaleInvoiceConstants.StatusInd.Credit_Note:
                    throw new Exception(string.Format("Sales invoice {0} cannot be paid, its status is {1}.", salesInvoiceId, invoice.StatusInd));
            }
        }

        /// <summary>
        /// Throws when the receipt does not exist, is not the member's, or is already voided or
        /// refunded.
        /// </summary>
        public void ValidateReceiptForRefund(int salesReceiptId, int memberId)
        {
            var saleInvoices = new SaleInvoices(_webPaymentsData);
            Data.DataEntities.SalesReceipt receipt;
            try
            {
                receipt = saleInvoices.GetSalesReceiptByID(salesReceiptId);
            }
            catch (IndexOutOfRangeException)
            {
                receipt = null;
            }

            if (receipt == null)
                throw new Exception(string.Format("Sales receipt {0} does not exist.", salesReceiptId));

            if (receipt.MemberID != memberId)
                throw new Exception(string.Format("Sales receipt {0} does not belong to member {1}.", salesReceiptId, memberId));

            var status = (SaleInvoiceConstants.SalesReceiptStatus)receipt.StatusInd;
            if (status == SaleInvoiceConstants.SalesReceiptStatus.Voided || status == SaleInvoiceConstants.SalesReceiptStatus.Refunded)
                throw new Exception(string.Format("Sales receipt {0} cannot be refunded, its status is {1}.", salesReceiptId, status));
        }

        /// <summary>
        /// Puts the invoices into the payment session, takes the next online authorisation id of
        /// the site and records the session's confirmation; returns the payment manager URL.
        /// </summary>
        public string PreparePayments(string paymentSessionId, string siteId, int memberId, bool encryptData, bool payOffSales,
            List<int> salesInvoiceIds, string returnUrl, string cancelUrl, string postbackUrl, string preferredPaymentProvider,
            string paymentManagerBaseUrl, string paymentManagerAppId, string paymentMethodId, string additionalQueryStringItems,
            out string onlineAuthId)
        {
            return Prepare(paymentSessionId, siteId, memberId, encryptData, payOffSales, salesInvoiceIds, null, returnUrl, cancelUrl, postbackUrl,
                preferredPaymentProvider, paymentManagerBaseUrl, paymentManagerAppId, paymentMethodId, additionalQueryStringItems, out onlineAuthId);
        }

        /// <summary>
        /// As PreparePayments, for refunds: the session holds the invoices the receipts paid, and
        /// the URL names the receipts.
        /// </summary>
        public string PreparePaymentsForRefund(string paymentSessionId, string siteId, int memberId, bool encryptData, bool payOffSales,
            List<int> salesReceiptIds, string returnUrl, string cancelUrl, string postbackUrl, string preferredPaymentProvider,
            string paymentManagerBaseUrl, string paymentManagerAppId, string paymentMethodId, string additionalQueryStringItems,
            out string onlineAuthId)
        {
            var saleInvoices = new SaleInvoices(_webPaymentsData);
            var salesInvoiceIds = salesReceiptIds
                .SelectMany(r => saleInvoices.GetSalesReceiptAllocationsBySaleReceiptID(r))
                .Select(a => a.SalesInvoiceID)
                .Distinct()
                .ToList();

            return Prepare(paymentSessionId, siteId, memberId, encryptData, payOffSales, salesInvoiceIds, salesReceiptIds, returnUrl, cancelUrl, postbackUrl,
                preferredPaymentProvider, paymentManagerBaseUrl, paymentManagerAppId, paymentMethodId, additionalQueryStringItems, out onlineAuthId);
        }

        /// <summary>
        /// Records the session's confirmation and builds its URL, with no invoices in the session
        /// and no online authorisation id.
        /// </summary>
        public string PrepareUrlWithoutChecks(string paymentSessionId, string siteId, int memberId, bool encryptData, bool payOffSales,
            string returnUrl, string cancelUrl, string postbackUrl, string preferredPaymentProvider,
            string paymentManagerBaseUrl, string paymentManagerAppId, string paymentMethodId, string additionalQueryStringItems)
        {
            _webPaymentsData.InsertWebPaymentConfirmation(paymentSessionId, siteId, memberId, payOffSales, returnUrl, cancelUrl, postbackUrl, paymentManagerAppId);

            return BuildUrl(paymentSessionId, siteId, memberId, encryptData, preferredPaymentProvider, paymentManagerBaseUrl,
                paymentManagerAppId, paymentMethodId, null, null, additionalQueryStringItems);
        }

        /// <summary>
        /// The steps both preparations share; the URL names the receipts when they are given.
        /// </summary>
        private string Prepare(string paymentSessionId, string siteId, int memberId, bool encryptData, bool payOffSales,
            IEnumerable<int> salesInvoiceIds, IEnumerable<int> salesReceiptIds, string returnUrl, string cancelUrl, string postbackUrl,
            string preferredPaymentProvider, string paymentManagerBaseUrl, string paymentManagerAppId, string paymentMethodId,
            string additionalQueryStringItems, out string onlineAuthId)
        {
            AddToSession(paymentSessionId, memberId, salesInvoiceIds);
            onlineAuthId = TakeNextOnlineAuthId(siteId);
            _webPaymentsData.InsertWebPaymentConfirmation(paymentSessionId, siteId, memberId, payOffSales, returnUrl, cancelUrl, postbackUrl, paymentManagerAppId);

            return BuildUrl(paymentSessionId, siteId, memberId, encryptData, preferredPaymentProvider, paymentManagerBaseUrl,
                paymentManagerAppId, paymentMethodId, onlineAuthId, salesReceiptIds, additionalQueryStringItems);
        }

        private void AddToSession(string paymentSessionId, int memberId, IEnumerable<int> salesInvoiceIds)
        {
            foreach (var salesInvoiceId in salesInvoiceIds)
            {
                var details = new WebPaymentDetails
                {
                    SessionID = paymentSessionId,
                    MemberID = memberId,
                    SalesInvoiceID = salesInvoiceId,
                    BookingID = 0,
                    StartDateTime = DateTime.Now
                };
                if (!_webPaymentsData.InsertWebPayment(details))
                    throw new Exception(string.Format("Sales invoice {0} could not be added to payment session {1}.", salesInvoiceId, paymentSessionId));
            }
        }

        private string TakeNextOnlineAuthId(string siteId)
        {
            var systemConfiguration = new Buisness.SystemConfiguration
            {
                SystemConfigurationData = new SystemConfigurations(_webPaymentsData)
            };
            return systemConfiguration.GetNextItemValue(NextOnlineAuthId, siteId, true);
        }

        /// <summary>
        /// The base URL followed by the session's query string. With encryptData the query string
        /// is sent encrypted as the single item "data". Items left empty are not sent; the
        /// additional items are added as given.
        /// </summary>
        private static string BuildUrl(string paymentSessionId, string siteId, int memberId, bool encryptData,
            string preferredPaymentProvider, string paymentManagerBaseUrl, string paymentManagerAppId, string paymentMethodId,
            string onlineAuthId, IEnumerable<int> salesReceiptIds, string additionalQueryStringItems)
        {
            var query = new StringBuilder();
            AddItem(query, "SessionId", paymentSessionId);
            AddItem(query, "SiteId", siteId);
            AddItem(query, "MemberId", memberId.ToString());
            AddItem(query, "AppId", paymentManagerAppId);
            AddItem(query, "PaymentMethodId", paymentMethodId);
            AddItem(query, "PreferredPaymentProvider", preferredPaymentProvider);
            AddItem(query, "OnlineAuthId", onlineAuthId);
            if (salesReceiptIds != null)
                AddItem(query, "SalesReceiptIds", string.Join(",", salesReceiptIds));
            if (!string.IsNullOrEmpty(additionalQueryStringItems))
            {
                if (query.Length > 0)
                    query.Append('&');
                query.Append(additionalQueryStringItems.TrimStart('?', '&'));
            }

            var queryString = encryptData
                ? "data=" + HttpUtility.UrlEncode(CryptoHelper.EncryptText(query.ToString()))
                : query.ToString();

            var baseUrl = paymentManagerBaseUrl ?? string.Empty;
            return baseUrl + (baseUrl.Contains("?") ? "&" : "?") + queryString;
        }

        private static void AddItem(StringBuilder query, string name, string value)
        {
            if (string.IsNullOrEmpty(value))
                return;
            if (query.Length > 0)
                query.Append('&');
            query.Append(name).Append('=').Append(HttpUtility.UrlEncode(value));
        }
    }
}
