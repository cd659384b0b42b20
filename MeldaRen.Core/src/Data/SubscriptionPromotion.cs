/*
 * Plain field holders passed between the promotion data methods: usage records to save, lock keys
 * and dates, a promotion code row, and a Promotion extended with invoice, lock and subscription
 * details.
 */
namespace MeldaRen.Core.Data
{
    #region Using Directives

    using MeldaRen.Core.Data.BaseObjects;
    using System;
    using System.Data.SqlClient;
    using MeldaRen.Core.Transport;

    #endregion


    public class SubscriptionPromotionUsage
    {
        public string PromoCode;
        public int SubscriptionRef;
        public int SalesInvoiceID;
        public DateTime? AppliedDate;
    }

    public class SubscriptionPromotionLock
    {
        public int? PromotionID;
        public int? SubscriptionRef;
        public int? Zidentity;
        public DateTime? LockedDate;
    }

    public class PromotionCode
    {
        public int ID;
        public string Code;
        public DateTime ValidFrom;
        public DateTime ValidTo;
        public int MaxUsages;
        public int UsagesRemaining;
        public bool Active;
    }

    public class PromotionWithInvoice : Promotion
    {
        public int SalesInvoiceID;
        /// <summary>
        /// Passed on as the lock identity when the lock for a paid invoice is deleted.
        /// </summary>
        public int? PromotionLockID;
        public int SubscriptionRef;
        public string SubTypeID;
    }
}
