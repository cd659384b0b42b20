/*
 * Holds a subscription type's settings and finds a member's current subscription of that type at a
 * site. It returns that subscription as a Service.Subscription that points back to this type.
 */
using System;
using System.Linq;
using System.Data.SqlTypes;
using System.Data.Sql;
using MeldaRen.Core.Interfaces;


namespace MeldaRen.Core.Buisness
{
    public class SubscriptionType : ISubscriptionType
    {
        #region ISubscriptionType Members

        public string SubscriptionTypeId
        {
            get;
            set;
        }

        public string Description
        {
            get;
            set;
        }

        public string PayementMethod
        {
            get;
            set;
        }

        public int Instalments
        {
            get;
            set;
        }

        public int Duratioin
        {
            get;
            set;
        }

        public decimal Price
        {
            get;
            set;
        }

        /// <summary>
        /// The member's subscription of this type at the site that is current on startDate, wrapped
        /// for external applications; null when the member holds none.
        /// </summary>
        public ISubscription GetSubscriptionDetailsForMember(string siteId, DateTime startDate, string memberId)
        {
            // memberId must be numeric. Convert.ToInt32 throws FormatException otherwise, and a
            // null string becomes 0.
            var memberSubs = new Business.Subscriptions(Convert.ToInt32(memberId), null, siteId);
            // Takes the first of the member's site subscriptions with this SubscriptionTypeId for
            // which IsCurrentSub(startDate) holds; any later matches are ignored.
            var sub = memberSubs.FirstOrDefault(s => s.SubTypeId == SubscriptionTypeId && s.IsCurrentSub(startDate));
            if (sub == null)
                return null;

            // The wrapper's SubscriptionType is this instance itself, not a fresh lookup.
            return new Service.Subscription(sub) { SubscriptionType = this };
        }

        #endregion
    }
}
