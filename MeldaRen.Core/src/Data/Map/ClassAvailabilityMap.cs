/*
 * Converts rows of a DataTable into ClassAvailiblity objects, reading each field from the column
 * named by one of the static strings below. Map(DataTable) walks the rows in order and passes each
 * one to Map(DataRow). That method copies all sixteen columns onto a new object, using an empty
 * string for text and null for numbers, dates and flags whenever IsNotNull rejects the value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MeldaRen.Core.Data.DataEntities;
using MeldaRen.Core.Utilities;

namespace MeldaRen.Core.Data.Map
{
    public class ClassAvailabilityMap
    {
        /// <summary>
        /// Column names read by Map(DataRow). Each must exist in the row's table, because indexing
        /// a DataRow by an unknown column name throws ArgumentException rather than yielding null.
        /// </summary>
        public static string ACTIVITYID = "ActivityID";
        public static string DESCRIPTION = "Description";
        public static string MEMBERBOOKED = "MemberBooked";
        public static string ID = "ID";
        public static string STARTDATETIME = "StartDateTime";
        public static string ENDDATETIME = "EndDateTime";
        public static string TYPE = "Type";
        public static string MAXBOOKEES = "MaxBookees";
        public static string BMPARTYSIZE = "BMPartySize";
        public static string FORWARDBOOKINGPERIOD = "ForwardBookingPeriod";
        public static string WAITINGLISTIND = "WaitingListInd";
        public static string ACTIVITYSECONDLANGUAGEDESCRIPTION = "ActivitySecondLanguageDescription";
        public static string BOOKINGMEMBERWAITINGLISTIND = "BookingMemberWaitingListInd";
        public static string MAXBOOKINGMEMBERWAITINGLISTIND = "MaxBookingMemberWaitingListInd";
        public static string WAITINGLISTCOUNT = "WaitingListCount";
        public static string PRICELEVELIDUSED = "PriceLevelIdUsed";

        /// <summary>
        /// Every field follows the same pattern: test the value with IsNotNull, then convert it
        /// with the matching helper.
        /// </summary>
        public static ClassAvailiblity Map(DataRow row)
        {
            ClassAvailiblity item = new ClassAvailiblity();

            // Text fields never end up null, so callers cannot tell a missing description from an
            // empty one.
            item.ActivityID = (row[ACTIVITYID].IsNotNull()) ? row[ACTIVITYID].ToString() : string.Empty;
            item.Description = (row[DESCRIPTION].IsNotNull()) ? row[DESCRIPTION].ToString() : string.Empty;
            item.MemberBooked = (row[MEMBERBOOKED].IsNotNull()) ? row[MEMBERBOOKED].ToInt() : (int?)null;
            item.ID = (row[ID].IsNotNull()) ? row[ID].ToInt() : (int?)null;
            item.StartDateTime = (row[STARTDATETIME].IsNotNull()) ? row[STARTDATETIME].ToDateTime() : (DateTime?)null;
            item.EndDateTime = (row[ENDDATETIME].IsNotNull()) ? row[ENDDATETIME].ToDateTime() : (DateTime?)null;
            item.Type = (row[TYPE].IsNotNull()) ? row[TYPE].ToInt() : (int?)null;
            item.MaxBookees = (row[MAXBOOKEES].IsNotNull()) ? row[MAXBOOKEES].ToInt() : (int?)null;
            item.BMPartySize = (row[BMPARTYSIZE].IsNotNull()) ? row[BMPARTYSIZE].ToInt() : (int?)null;
            item.ForwardBookingPeriod = (row[FORWARDBOOKINGPERIOD].IsNotNull()) ? row[FORWARDBOOKINGPERIOD].ToInt() : (int?)null;
            // This flag is read as bool?, while the two waiting-list indicators further down are
            // read as int?.
            item.WaitingListInd = (row[WAITINGLISTIND].IsNotNull()) ? row[WAITINGLISTIND].ToBool() : (bool?)null;
            item.ActivitySecondLanguageDescription = (row[ACTIVITYSECONDLANGUAGEDESCRIPTION].IsNotNull()) ? row[ACTIVITYSECONDLANGUAGEDESCRIPTION].ToString() : string.Empty;
            item.BookingMemberWaitingListInd = (row[BOOKINGMEMBERWAITINGLISTIND].IsNotNull()) ? row[BOOKINGMEMBERWAITINGLISTIND].ToInt() : (int?)null;
            item.MaxBookingMemberWaitingListInd = (row[MAXBOOKINGMEMBERWAITINGLISTIND].IsNotNull()) ? row[MAXBOOKINGMEMBERWAITINGLISTIND].ToInt() : (int?)null;
            item.WaitingListCount = (row[WAITINGLISTCOUNT].IsNotNull()) ? row[WAITINGLISTCOUNT].ToInt() : (int?)null;
            // PriceLevelIdUsed is kept as text, unlike the integer ID column above.
            item.PriceLevelIdUsed = (row[PRICELEVELIDUSED].IsNotNull()) ? row[PRICELEVELIDUSED].ToString() : string.Empty;

            return item;
        }
        /// <summary>
        /// Returns one object per row, in table order. A table with no rows yields an empty list,
        /// and a null table throws NullReferenceException at table.Rows.
        /// </summary>
        public static List<ClassAvailiblity> Map(DataTable table)
        {
            List<ClassAvailiblity> item = new List<ClassAvailiblity>();

            foreach (DataRow row in table.Rows)
            {
                // Calls the DataRow overload, so a missing column stops the whole conversion and
                // no partial list is returned.
                item.Add(Map(row));
            }

            return item;
        }
    }
}
