/*
 * One related member with contact details, relation status, preferred site, and flags for booking
 * for others and for blocking linked bookings.
 */
using System;

namespace MeldaRen.Core.Transport.ResultObjects
{
    public class MemberRelation
    {
        public int MemberId { get; set; }
        public string FirstNames { get; set; }
        public string LastName { get; set; }
        public RelationStatus RelationStatus{ get; set; }
        public string HomeTelephone { get; set; }
        public string HomeEmail { get; set; }
        public string MobileTelephone { get; set; }
        public string WorkTelephone{ get; set; }
        /// <summary>
        /// Not nullable, so an unset birth date reads as DateTime.MinValue.
        /// </summary>
        public DateTime BirthDate { get; set; }
        public string PreferredSiteID { get; set; }
        public bool CanBookForOthersInd { get; set; }
        public bool BlockLinkedBookingsInd { get; set; }
    }
}
