/*
 * Turns one data row about a prospect interaction into a typed object through the static Map
 * method. Column names are held in private static fields, and Map reads each one from the row by
 * name. Numeric and date columns that may hold DBNull become null values, and string columns pass
 * through Convert.ToString. Id must hold a number. The result records who raised and last actioned
 * the interaction, its scheduling, outcome, priority and status codes, and the member's name and
 * site.
 */
using System;
using System.Data;

namespace MeldaRen.Core.Transport
{
    public class ProspectInteraction
    {
        /// <summary>
        /// These are the column names the row must contain. A row missing any of them makes the
        /// DataRow indexer in Map throw, so renaming a database column means changing the matching
        /// name here.
        /// </summary>
        private static string _columnId = "Id";
        private static string _columnMemberId = "MemberId";
        private static string _columnLastActionUserId = "LastActionUserId";
        private static string _columnLastActionDate = "LastActionDate";
        private static string _columnRaisedByUserId = "RaisedByUserId";
        private static string _columnRaisedDate = "RaisedDate";
        private static string _columnInteractionSubTypeId = "InteractionSubTypeId";
        private static string _columnDetails = "Details";
        private static string _columnNextActionDate = "NextActionDate";
        private static string _columnScheduledWithId = "ScheduledWithId";
        private static string _columnScheduledWithName = "ScheduledWithName";
        private static string _columnScheduledBy = "ScheduledBy";
        private static string _columnScheduledByName = "ScheduledByName";
        private static string _columnOutcomeOfInteractionTypeId = "OutcomeOfInteractionTypeId";
        private static string _columnDuration = "Duration";
        private static string _columnPriority = "Priority";
        private static string _columnEmailConfirmationType = "EmailConfirmationType";
        private static string _columnInteractionStatus = "InteractionStatus";
        private static string _columnReminder = "Reminder";
        private static string _columnMemberName = "MemberName";
        private static string _columnInteractionSubType = "InteractionSubType";
        private static string _columnInteractionTypeId = "InteractionTypeId";
        /// <summary>
        /// This column name keeps its own casing, which differs from that of the
        /// OutcomeOfInteractionDesc property it fills.
        /// </summary>
        private static string _columnOutcomeofinteractionDesc = "OutcomeofinteractionDesc";
        /// <summary>
        /// EmailConfirmationDesc is filled from the EmailTemplateName column, not from a column
        /// named after the property.
        /// </summary>
        private static string _columnEmailConfirmationDesc = "EmailTemplateName";
        private static string _columnMemberSite = "MemberSite";

        public int Id { get; set; }
        public int? MemberId { get; set; }
        public string LastActionUserId { get; set; }
        public DateTime? LastActionDate { get; set; }
        public string RaisedByUserId { get; set; }
        public DateTime? RaisedDate { get; set; }
        public string InteractionSubTypeId { get; set; }
        public string Details { get; set; }
        public DateTime? NextActionDate { get; set; }
        public string ScheduledWithId { get; set; }
        public string ScheduledWithName { get; set; }
        public string ScheduledBy { get; set; }
        public string ScheduledByName { get; set; }
        public int? OutcomeOfInteractionTypeId { get; set; }
        public int? Duration { get; set; }
        public int? Priority { get; set; }
        public int? EmailConfirmationType { get; set; }
        public int? InteractionStatus { get; set; }
        public int? Reminder { get; set; }
        public string MemberName { get; set; }
        public string InteractionSubType { get; set; }
        public string InteractionTypeId { get; set; }
        public string OutcomeOfInteractionDesc { get; set; }
        public string EmailConfirmationDesc { get; set; }
        public string MemberSite { get; set; }

        /// <summary>
        /// Reads every listed column from the row and builds a new instance; the row itself is not
        /// checked for null. Nullable numeric and date columns are compared with DBNull.Value
        /// before conversion, because Convert.ToInt32 and Convert.ToDateTime throw on DBNull. For
        /// example, a Priority cell holding DBNull gives a null Priority, while a cell holding 3
        /// gives 3.
        /// </summary>
        public static ProspectInteraction Map(DataRow row)
        {
            // Id is converted with no DBNull test, so an empty Id cell throws instead of giving a
            // default. Convert.ToString turns DBNull into an empty string, so the string
            // properties hold an empty string rather than null when their cell is empty.
            var prospectInteraction = new ProspectInteraction
            {
                Id = Convert.ToInt32(row[_columnId]),
                MemberId = row[_columnMemberId] == DBNull.Value ? (int?)null : Convert.ToInt32(row[_columnMemberId]),
                LastActionUserId = Convert.ToString(row[_columnLastActionUserId]),
                LastActionDate = row[_columnLastActionDate] == DBNull.Value ? (DateTime?)null : Convert.ToDateTime(row[_columnLastActionDate]),
                RaisedByUserId = Convert.ToString(row[_columnRaisedByUserId]),
                RaisedDate = row[_columnRaisedDate] == DBNull.Value ? (DateTime?)null : Convert.ToDateTime(row[_columnRaisedDate]),
                InteractionSubTypeId = Convert.ToString(row[_columnInteractionSubTypeId]),
                Details = Convert.ToString(row[_columnDetails]),
                NextActionDate = row[_columnNextActionDate] == DBNull.Value ? (DateTime?)null : Convert.ToDateTime(row[_columnNextActionDate]),
                ScheduledWithId = Convert.ToString(row[_columnScheduledWithId]),
                ScheduledWithName = Convert.ToString(row[_columnScheduledWithName]),
                ScheduledBy = Convert.ToString(row[_columnScheduledBy]),
                ScheduledByName = Convert.ToString(row[_columnScheduledByName]),
                OutcomeOfInteractionTypeId = row[_columnOutcomeOfInteractionTypeId] == DBNull.Value ? (int?)null : Convert.ToInt32(row[_columnOutcomeOfInteractionTypeId]),
                Duration = row[_columnDuration] == DBNull.Value ? (int?)null : Convert.ToInt32(row[_columnDuration]),
                Priority = row[_columnPriority] == DBNull.Value ? (int?)null : Convert.ToInt32(row[_columnPriority]),
                EmailConfirmationType = row[_columnEmailConfirmationType] == DBNull.Value ? (int?)null : Convert.ToInt32(row[_columnEmailConfirmationType]),
                InteractionStatus = row[_columnInteractionStatus] == DBNull.Value ? (int?)null : Convert.ToInt32(row[_columnInteractionStatus]),
                Reminder = row[_columnReminder] == DBNull.Value ? (int?)null : Convert.ToInt32(row[_columnReminder]),
                MemberName = Convert.ToString(row[_columnMemberName]),
                InteractionSubType = Convert.ToString(row[_columnInteractionSubType]),
                InteractionTypeId = Convert.ToString(row[_columnInteractionTypeId]),
                OutcomeOfInteractionDesc = Convert.ToString(row[_columnOutcomeofinteractionDesc]),
                EmailConfirmationDesc = Convert.ToString(row[_columnEmailConfirmationDesc]),
                MemberSite = Convert.ToString(row[_columnMemberSite])
            };

            // The instance is returned as built, with no check of the combined values.
            return prospectInteraction;
        }
    }
}
