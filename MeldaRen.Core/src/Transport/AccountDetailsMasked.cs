/*
 * Carries a payment account's details as plain properties with no logic. The account number, sort
 * code, card number and IBAN sit in fields named as masked, and nothing here masks or checks them.
 * Card dates, issue number and signature date are nullable, so each can be absent.
 */
using System;

namespace MeldaRen.Core.Transport
{
    public class AccountDetailsMasked 
    {
        public string AccountName { get; set; }

        public string AccountNumberMasked { get; set; }

        public int EftSystemId { get; set; }

        public string EftSystemDesc { get; set; }

        public string SortCodeMasked { get; set; }

        public string Reference { get; set; }

        public string CardNumberMasked { get; set; }

        public DateTime? ExpiryDate { get; set; }

        public DateTime? StartDate { get; set; }

        public int? IssueNumber { get; set; }

        public string BankCode { get; set; }

        public string BIC { get; set; }

        public string IBANMasked { get; set; }

        public DateTime? SignatureDate { get; set; }

        public Core.MemberReference.AuddisAction AuddisAction { get; set; }
    }
}
