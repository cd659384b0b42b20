/*
 * Declares an activity with an id, description and resources, plus an availability check for a
 * time window. It also offers booking lookups for one member, for several members, or for members
 * plus a count of non-members.
 */
using System.Collections.Generic;
using MeldaRen.Core.Business;
using MeldaRen.Core.Constants;
using System;


namespace MeldaRen.Core.Interfaces
{
    public  interface IActivity
    {
      
         string ActivityId { get; set; }

         string Description { get; set; }

         /// <summary>
         /// Maps each key to a sequence of string key/value pairs.
         /// </summary>
         IDictionary<string, IEnumerable<KeyValuePair<string, string>>> Resources { get; set; }

         /// <summary>
         /// Checks a start and end time for a member against resource ids grouped by key, the same
         /// keyed shape as Resources.
         /// </summary>
         Constants.Available IsActivityAndResourcesAvailableAtDateTime(DateTime startdateTime, DateTime endDateTime,
                                                           int memberId,
                                                           IDictionary<string, IEnumerable<string>> ResourceIds);

         IBooking GetBookingDetailsForMember(int MemberId, string Resource);

         IEnumerable<IBooking> GetBookingDetailsForMembers(IEnumerable<int> MemberIds, IEnumerable<string> ResourceIds);

         /// <summary>
         /// Non-members are given only as a count, with no ids.
         /// </summary>
         IEnumerable<IBooking> GetBookingDetailsForMembersAndNonMembers(IEnumerable<int> MemberIds, int NoOfNonMembers,
                                                            IEnumerable<string> ResourceIds);
    }

}
