/*
 * Holds a read-only snapshot of one member's account figures, copied once from a DataRow in the
 * constructor. The private constants name the columns read, and every property has a private
 * setter, so values change only by building a new instance.
 */
using System;
using System.Data;

namespace MeldaRen.Core.Buisness
{
    /// <summary>
    /// A class to hold infomation about an oveview of a members account balance
    /// </summary>
    public class MemberAccount
    {
        #region Constants

        private const string MEMBERID = "MemberId";
        private const string TYPEIND = "TypeInd";
        private const string LINKEDTO = "LinkedTo";
        private const string PAYMENTMETHODID = "PaymentMethodId";
        private const string LIMIT = "Limit";
        private const string MINIMUMBALANCE = "MinimumBalance";
        /// <summary>
        /// The column is CreditedAmount, although the property is CreditAmount.
        /// </summary>
        private const string CREDITAMOUNT = "CreditedAmount";
        private const string UNALLOCATEDAMOUNT = "UnAllocatedAmount";
        private const string BALANCE = "Balance";

        #endregion

        #region Properties (9)

        public Int32 MemberId { get; private set; }

        public Byte TypeInd { get; private set; }

        public Int32 LinkedTo { get; private set; }

        public String PaymentMethodId { get; private set; }

        public Decimal Limit { get; private set; }

        public Decimal MinimumBalance { get; private set; }

        public Decimal CreditAmount { get; private set; }

        public Decimal UnAllocatedAmount { get; private set; }

        public Decimal Balance { get; private set; }
        #endregion Properties

        #region Constructors (1)

        /// <summary>
        /// Each column must exist and convert: a DBNull in a numeric column makes Convert throw,
        /// and a TypeInd outside 0 to 255 overflows Byte; only PaymentMethodId turns DBNull into an
        /// empty string.
        /// </summary>
        public MemberAccount(DataRow detail)
        {
            this.MemberId = Convert.ToInt32(detail[MEMBERID]);
            this.TypeInd = Convert.ToByte(detail[TYPEIND]);
            this.LinkedTo = Convert.ToInt32(detail[LINKEDTO]);
            this.PaymentMethodId = Convert.ToString(detail[PAYMENTMETHODID]);
            this.Limit = Convert.ToDecimal(detail[LIMIT]);
            this.MinimumBalance = Convert.ToDecimal(detail[MINIMUMBALANCE]);
            this.CreditAmount = Convert.ToDecimal(detail[CREDITAMOUNT]);
            this.UnAllocatedAmount = Convert.ToDecimal(detail[UNALLOCATEDAMOUNT]);
            this.Balance = Convert.ToDecimal(detail[BALANCE]);
        }

        #endregion Constructors
    }
}
