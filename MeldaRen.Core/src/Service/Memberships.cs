/*
 * Gives callers a member's current subscriptions and the subscriptions they could take up, read
 * from business-layer objects and copied into interface types. Both methods are explicit interface
 * members, so they can be called only through an IMembershipsService reference, and each returns a
 * new list that is empty when nothing is found.
 */
using System.Collections.Generic;
using MeldaRen.Core.Buisness;
using MeldaRen.Core.Interfaces;

namespace MeldaRen.Core.Service
{
    public partial class Memberships : IMembershipsService
    {
        /// <summary>
        /// The member's subscriptions, each wrapped for external applications.
        /// </summary>
        IEnumerable<ISubscription> IMembershipsService.GetMemberships(int MemberId)
        {
            List<ISubscription> returnVal = new List<ISubscription>();

            foreach (Buisness.Subscription subscription in new Business.Subscriptions(MemberId))
            {
                // Each business subscription is wrapped rather than returned directly, so callers
                // see only ISubscription.
                returnVal.Add(new Subscription(subscription));
            }

            return returnVal;
        }

        IEnumerable<ISubscriptionType> IMembershipsService.GetAvailableMemberships(int memberId, string SiteId)
        {
            List<ISubscriptionType> returnVal = new List<ISubscriptionType>();

            Buisness.Subscription subscriptionBS = new Buisness.Subscription();
            var available = subscriptionBS.GetAvailableSubscriptions(memberId, SiteId, true);

            foreach (var result in available)
            {
                // Fields are copied one by one, with PaymentMethodDescription going to
                // PayementMethod and SubTypeId to SubscriptionTypeId.
                returnVal.Add(
                    new SubscriptionType() { Description = result.Description
                                            , Duratioin = result.Duration
                                            , Instalments = result.Instalments
                                            , PayementMethod = result.PaymentMethodDescription
                                            , Price = result.Price
                                            , SubscriptionTypeId = result.SubTypeId
                    }
                    );
            }

            return returnVal;
        }
    }
}
