/*
 * Holds account totals for one member as decimals. The credit limits and the sub-member and
 * main-member figures are nullable, so they stay null when not supplied.
 */
using System;

namespace MeldaRen.Core.Data.DataEntities
{
    public sealed class MemberAccountSummary
    {
        public int Type { get; set; }

        public decimal TotalDebt { get; set; }

        public decimal DebtToDate { get; set; }

        public decimal Pro_Forma { get; set; }

        public decimal TotalPaid { get; set; }

        public decimal Unallocated { get; set; }

        /// <summary>
        /// For main member this is the current balance, for sub members this is their spend this period including today
        /// </summary>
        public decimal CurrentBalance { get; set; }

        /// <summary>
        /// CreditLimit and CreditRemaining are decimal?, so null is distinct from a zero limit.
        /// </summary>
        public decimal? CreditLimit { get; set; }

        public decimal? CreditRemaining { get; set; }

        public string PaymentMethodID { get; set; }

        public string PaymentMethodDescription { get; set; }

        public int MemberID { get; set; }

        public bool HasAccount { get; set; }

        /// <summary>
        /// SubMemberID and MainMemberID are int?, while MemberID is a plain int that defaults to
        /// zero.
        /// </summary>
        public int? SubMemberID { get; set; }

        public decimal? SubMemberCreditLimit { get; set; }

        public decimal? SubMemberSpend { get; set; }

        public int? MainMemberID { get; set; }

        public decimal? MainMemberCreditLimit { get; set; }

        public decimal? MainMemberSpent { get; set; }
    }
}
