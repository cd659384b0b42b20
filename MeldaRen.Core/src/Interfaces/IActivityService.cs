/*
 * Declares activity lookup by id or by site and activity group for a member, and reading a
 * member's bookings.
 */
using System.Collections.Generic;

namespace MeldaRen.Core.Interfaces
{
    public interface IActivityService
    {
        IActivity GetActivity(string ActivityId);
        IEnumerable<IActivity> GetActivitiesFromSiteAndActivityGroup(int memberId, string SiteId, string activityGroupId);
        IEnumerable<IBooking> GetMemberActivityBookings(int MemberId);
    }
}
