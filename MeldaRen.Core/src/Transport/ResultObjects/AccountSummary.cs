using System;
using System.Collections.Generic;



namespace MeldaRen.Core.Transport.ResultObjects
{
    /// <summary>
    /// This summary object contains the information for a members account balance.
    /// </summary>
    public sealed class AccountSummary
    {
        /// <summary>
        /// The type of account:Main, Sub or Unlimited
        /// </summary>
        public HelperClasses.Enums.AccountTypeEnum Type { get; set; }

        /// <summary>
        /// The status of the account: Active, Suspended or Void.
        /// </summary>
        public HelperClasses.Enums.AccountStatus Status { get; set; }

        /// <summary>
        /// The total debt outstanding on the whole account. This includes all 'spending' and may include some payments too
        /// </summary>
        public decimal TotalDebt{get;set;}

        /// <summary>
        /// The the sum of the invoices that are due today or before. Used for the calculation to be debited in the night debit module
        /// </summary>
        public decimal DebtToDate { get; set; }

        /// <summary>
        /// Pro Forma, also known as debt in advance or already booked transactions. Invoices that are in the future.  PRO FORMA changed to PROFORMA for column mapping to be correct
        /// </summary>
        public decimal ProForma { get; set; }

        /// <summary>
        /// The total amount paid
        /// </summary>
        public decimal TotalPaid { get; set; }

        /// <summary>
        /// Unallocated money on the account - perhaps a member has overpaid or paid ahead for transactions that have not yet been raised.
        /// When the transactions are raised these will become the invoices that are used to obtain the debt positions above.
        /// </summary>
        public decimal Unallocated { get; set; }

        /// <summary>
        /// The Current balance or 'Balance Owing' is the total debt minus the total paid.
        /// </summary>
        public decimal CurrentBalance{get;set;}

        /// <summary>
        /// If there is a credit limit available this will be included. Used for debit authority
        /// </summary>
        public decimal? CreditLimit { get; set; }

        /// <summary>
        /// If there is a credit limit available this will be the remaining credit you have. (credit limit minus balance owing).  Used for debit authority
        /// </summary>
        public decimal? CreditRemaining { get; set; }

        /// <summary>
        /// This is the preferred payment method of either the main account holder (for a main or sub account) or the individual account holder - for a sub account holder with unlimited access.
        /// </summary>
        public string PaymentMethodID { get; set; }

        /// <summary>
        /// The description of the payment method id.
        /// </summary>
        public string PaymentMethodDescription { get; set; }

        /// <summary>
        /// If this is a main account it will have a list of sub account holders associated
        /// </summary>
        public List<AccountHolder> SubAccountHolders { get; set; }

        /// <summary>
        /// basically for info for the sub accounts, so that the main member's name can be displayed
        /// </summary>
        public AccountHolder MainAccountHolder { get; set; }
    }

    /// <summary>
    /// Holds one person's credit position on an account. For a main account each sub account holder
    /// in AccountSummary.SubAccountHolders gets one of these, and MainAccountHolder uses the same
    /// type so the main member can be named from a sub account. MemberID, CreditLimit and Spent are
    /// all nullable, so a caller must handle a holder with no limit or no spend recorded rather
    /// than reading zero. Nothing here ties Spent to CreditLimit; any remaining credit for a holder
    /// has to be worked out by the caller, in the way AccountSummary.CreditRemaining is described
    /// as credit limit minus balance owing. For example, a limit of 200.00 with 150.00 spent leaves
    /// 50.00. The class is not sealed, unlike AccountSummary.
    /// </summary>
    public class AccountHolder
    {
        /// <summary>
        /// the id of the account holder - these will only be populated for main and sub accounts
        /// </summary>
        public int? MemberID { get; set; }

        /// <summary>
        /// the credit limit of the account holder. This will populate the same credit limit attribute  on the <see cref="AccountSummary"/> object for single account holders.
        /// The plural of this attribute will only be populated for Main and sub accounts.
        /// </summary>
        public decimal? CreditLimit { get; set; }

        /// <summary>
        /// How much this person has spent towards the credit limit
        /// </summary>
        public decimal? Spent { get; set; }
    }
}
