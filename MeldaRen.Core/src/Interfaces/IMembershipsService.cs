/*
 * Declares reads of a member's memberships and of the membership types available to that member at
 * a site.
 */
using System.Collections.Generic;

namespace MeldaRen.Core.Interfaces
{
    public  interface IMembershipsService
    {
        IEnumerable<ISubscription> GetMemberships(int MemberId);
        IEnumerable<ISubscriptionType> GetAvailableMemberships(int memberId, string SiteId);
    }
}
