/*
 * Describes a booked class or course with its time span, capacity and attending count, plus the
 * booked members, each with an attended flag.
 */
using System;
using System.Collections.Generic;

namespace AccessControl.Models
{
    public class Classes
    {
        public String ActivityId { get; set; }
        public String ActivityDescription { get; set; }
        public String ResourceDescription { get; set; }
        public Int32 BookingId { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public Int32 MaxBookees { get; set; }
        public Int32 AttendingBookees { get; set; }
        public List<BookedMembers> Members { get; set; }
        public Int32 ClassOrCourse { get; set; }

        /// <summary>
        /// Members starts as an empty list, so callers can add to it or loop over it without a null
        /// check.
        /// </summary>
        public Classes()
        {
            Members = new List<BookedMembers>();
        }
    }

    public class BookedMembers
    {
        public Int32 MemberId { get; set; }
        public String FirstNames { get; set; }
        public String LastName { get; set; }
        public Boolean Attended { get; set; }
        public Int32 Gender { get; set; }
        public String Picture { get; set; }
        public Int32 BookingRef { get; set; }
        public Int32 SaleStatusInd { get; set; }
        /// <summary>
        /// Joins with one space: "Ann" and "Lee" give "Ann Lee". A null part becomes an empty
        /// string, so a null FirstNames gives " Lee".
        /// </summary>
        public string FullName
        {
            get { return FirstNames + " " + LastName; }
        }
    }
}
