/*
 * Adapts a business-layer subscription to the ISubscription interface for outside applications.
 * Most properties read and write straight through to the wrapped object, converting types on the
 * way. Nullable business values become 0 or DateTime.MinValue, and the text reference becomes an
 * int. SubscriptionType and SubscriptionStatus are kept only in this wrapper. The four action
 * methods throw NotImplementedException.
 */
using System;
using System.Collections.Generic;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Interfaces;

namespace MeldaRen.Core.Service
{
    /// <summary>
    /// Allows external applications access to the players subscriptions. (ex. membership)
    /// </summary>
    public class Subscription : ISubscription
    {
        private Buisness.Subscription BusinessSub;

        /// <summary>
        /// The wrapped object is used by every property, so a null argument fails at the first
        /// property access.
        /// </summary>
        public Subscription(Buisness.Subscription Sub)
        {
            BusinessSub = Sub;
        }

        #region ISubscription implementation

        /// <summary>
        /// Stored only here and not written to the business object, so it is lost when a new
        /// wrapper is built.
        /// </summary>
        public ISubscriptionType SubscriptionType { get; set; }
        public string SubscriptionReference {
            get { return this.BusinessSub.SubscriptionRef.ToString();} 
            // Convert.ToInt32 turns a null string into 0 and throws FormatException for text such
            // as "A12".
            set { this.BusinessSub.SubscriptionRef = Convert.ToInt32(value);} 
        }
        /// <summary>
        /// Explicit implementation, visible only through an ISubscription reference. A null
        /// business date reads as DateTime.MinValue.
        /// </summary>
        DateTime ISubscription.OriginalStartDate { 
            get { return this.BusinessSub.OriginalStartDate ?? new DateTime(); } 
            set { this.BusinessSub.OriginalStartDate = value; } 
        }
        DateTime ISubscription.StartDate { 
            get { return this.BusinessSub.StartDate ?? new DateTime(); } 
            set { this.BusinessSub.StartDate = value; } 
        }
        DateTime ISubscription.EndDate { 
            get { return this.BusinessSub.EndDate ?? new DateTime(); } 
            set { this.BusinessSub.EndDate = value; } 
        }
        public string PaymentMethod { get { return this.BusinessSub.PayementMethodDescription; } set { this.BusinessSub.PayementMethodDescription = value; } }
        private SubscriptionStatus _subscriptionStatus;
        /// <summary>
        /// Held in this wrapper only, like SubscriptionType, and starts at the enum's default
        /// value.
        /// </summary>
        public SubscriptionStatus SubscriptionStatus { get { return _subscriptionStatus; } set { _subscriptionStatus = value; } }
        // Nullable data types in the business layer
        int ISubscription.Instalments { get {
            // Null reads as 0, so callers cannot tell "not set" from zero instalments.
            return BusinessSub.Instalments.GetValueOrDefault(0);
        } set { this.BusinessSub.Instalments = value; } }
        public int RemainingUsages { get {
            // Null usage count reads as 0. Setting a value always stores a non-null count.
            return BusinessSub.UsageRemaining.GetValueOrDefault(0);
        } set { this.BusinessSub.UsageRemaining = value; } }

        /// <summary>
        /// The total amount the player owes for the sub.
        /// </summary>
        public decimal TotalAmountOwing { get { return this.BusinessSub.AmountOwing; } }
        public string Description { get { return this.BusinessSub.Description; } set{ this.BusinessSub.Description = value; } }
        /// <summary>
        /// The amount the player has paid.
        /// </summary>
        public decimal AmountPaid { get { return this.BusinessSub.AmountPaid; } }
        /// <summary>
        /// The amount the player owes up to now.
        /// </summary>
        public decimal AmountOwingToDate { get { return this.BusinessSub.AmountOwingToDate; } }
        /// <summary>
        /// Like Pay, Renew and Unpaid, this throws NotImplementedException on every call.
        /// </summary>
        public bool CanRenew()
        {
            throw new NotImplementedException();
        }

        public bool Pay()
        {
            throw new NotImplementedException();
        }

        public bool Renew()
        {
            throw new NotImplementedException();
        }

        public bool Unpaid()
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
