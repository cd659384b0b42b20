/*
 * Records the state of one web payment session, with its timestamps, result status, return
 * addresses and flags. WebPaymentDetails lists the invoice, cost and booking behind a payment.
 * Only SuccessfulPayment computes anything; every other member is stored as set.
 */
using System;
namespace MeldaRen.Core.Transport
{
    public class WebPaymentConfirmation
    {
        #region Constructors

        /// <summary>
        /// Empty constructor, so every member starts at its type default.
        /// </summary>
        public WebPaymentConfirmation()
        {
        }

        #endregion

        #region Properties

        public string SessionId { get; set; }
        public int OlaRef { get; set; }
        public DateTime DatePaymentRequested { get; set; }
        /// <summary>
        /// Nullable, unlike DatePaymentRequested, so it may be unset.
        /// </summary>
        public DateTime? DatePaymentCompleted { get; set; }
        public int TransactionStatus { get; set; }

        public bool IsDeleted { get; set; }

        public bool SentToHost { get; set; }
        public string TransactionId { get; set; }
        public string Authcode { get; set; }
        public string SiteId { get; set; }
        /// <summary>
        /// Nullable member ID, so null and 0 are different states.
        /// </summary>
        public int? MemberId { get; set; }
        public string PostbackUrl { get; set; }
        public string ReturnUrl { get; set; }
        public string CancelUrl { get; set; }
        public bool PayOffSales { get; set; }
        public bool EncryptPostbackData { get; set; }
        public string AppId { get; set; }
        /// <summary>
        /// Read-only and derived: TransactionStatus 1 gives true, while 0, 2 or any other value
        /// gives false.
        /// </summary>
        public bool SuccessfulPayment { get { return TransactionStatus == 1; } }
        public int LoyaltyPoints { get; set; }
        public decimal CashlessAmount { get; set; }
        public string Language { get; set; }
        #endregion
    }

    public class WebPaymentDetails
    {
        #region Properties

        public int SalesInvoiceID { get; set; }
        public decimal Cost { get; set; }
        public int BookingID { get; set; }
        public int BookingRef { get; set; }
        public string Description { get; set; }
        public string SiteID { get; set; }
        public DateTime StartDateTime { get; set; }
        public int MemberID { get; set; }
        public string SessionID { get; set; }
        public int PaymentInd { get; set; }
        /// <summary>
        /// Nullable, whereas MemberID is a plain int.
        /// </summary>
        public int? ForMemberID { get; set; }
        public DataState DataState { get; set; }
        #endregion
    }
}
