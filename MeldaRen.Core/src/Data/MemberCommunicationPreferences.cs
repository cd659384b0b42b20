/*
 * Reads and writes a member's communication preferences through stored procedures on the members
 * database. Each update method clears the shared parameter list, then sets the member id, one or
 * two inverted indicator flags and the event-log fields. It then runs a non-query and reports
 * success when at least one row changed. The read method sends a comma-separated id list and maps
 * each returned row to a details object.
 */
using System;
using MeldaRen.Core.Data;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Transport;
using System.Collections.Generic;
using System.Data;

namespace MeldaRen.Core.Data
{
    public class MemberCommunicationPreferences : BaseDataObject
    {
        private const string SpGetMemberCommunicationPreferences = "GCUSP_GetMemberCommunicationPreferences";

        /// <summary>
        /// The default constructor targets the members database prefix, and the second appends
        /// "_Members" to the given prefix, so "Test" becomes "Test_Members".
        /// </summary>
        public MemberCommunicationPreferences() : base(DatabasePrefix.Members) { }
        public MemberCommunicationPreferences(string prefix, string serverName, string userName, string password) 
            : base(prefix + "_Members", serverName, userName, password) { }
        public MemberCommunicationPreferences(string connectionString) : base(connectionString) { }


        public bool UpdateMarketingPreferences(MemberCommunicationPreferenceDetails parameters)
        {
            // Parameters accumulate on the shared base object, so every public method resets them
            // before setting its own.
            ResetParameters();

            SetInputParameter("MemberId", SqlDbType.Int, parameters.MemberId);
            // The double negation reduces to AllowEmail && AllowBulkEmail, so 0 is sent only when
            // both are true. For example, AllowEmail true with AllowBulkEmail false sends 1.
            SetInputParameter("EmailsForMktgInd", SqlDbType.TinyInt, !(!parameters.AllowEmail || !parameters.AllowBulkEmail) ? 0 : 1); 
            SetInputParameter("WriteToEventLog", SqlDbType.Bit, parameters.WriteToEventLog);
            SetInputParameter("UserIDToLog", SqlDbType.NVarChar, 15, parameters.UserId);
            SetInputParameter("PCIDToLog", SqlDbType.SmallInt, parameters.PCID);  

            // Success is judged only by the affected-row count, so an update that changes no row
            // returns false.
            var updated = ExecuteNonQuery("GCUSP_UpdateMarketingPrefernces");
            return updated > 0;
        }

        public bool UpdateBookingCommunicationPreferences(MemberCommunicationPreferenceDetails parameters)
        {
            ResetParameters();

            SetInputParameter("MemberId", SqlDbType.Int, parameters.MemberId);
            // The indicator is inverted relative to the flag: AllowBooking true sends 0 and false
            // sends 1. The course update and the combined insert/update follow the same mapping.
            SetInputParameter("BookingCommInd", SqlDbType.TinyInt, parameters.AllowBooking ? 0 : 1);        
            SetInputParameter("WriteToEventLog", SqlDbType.Bit, parameters.WriteToEventLog);
            SetInputParameter("UserIDToLog", SqlDbType.NVarChar, 15, parameters.UserId);
            SetInputParameter("PCIDToLog", SqlDbType.SmallInt, parameters.PCID);                 

            var updated = ExecuteNonQuery("GCUSP_UpdateBookingCommunicationPrefernces");
            return updated > 0;
        }

        public bool UpdateCourseCommunicationPreferences(MemberCommunicationPreferenceDetails parameters)
        {
            ResetParameters();

            SetInputParameter("MemberId", SqlDbType.Int, parameters.MemberId);
            SetInputParameter("CourseCommInd", SqlDbType.TinyInt, parameters.AllowCourse ? 0 : 1);         
            SetInputParameter("WriteToEventLog", SqlDbType.Bit, parameters.WriteToEventLog);
            SetInputParameter("UserIDToLog", SqlDbType.NVarChar, 15, parameters.UserId);
            SetInputParameter("PCIDToLog", SqlDbType.SmallInt, parameters.PCID);

            var updated = ExecuteNonQuery("GCUSP_UpdateCourseCommunicationPrefernces");
            return updated > 0;
        }

        /// <summary>
        /// This method will give Communication preferences for each member.
        /// </summary>
        /// <param name="memberIds"></param>
        /// <returns></returns>
        public List<MemberCommunicationPreferenceDetails> GetMemberCommunicationPreferences(List<int> memberIds)
        {
            var lstMemberCommunicationPreferences = new List<MemberCommunicationPreferenceDetails>();
            ResetParameters();

            // A null list yields an empty result without calling the database, but an empty list
            // is still sent, as an empty string.
            if (memberIds == null) 
                return lstMemberCommunicationPreferences;
            var tmp = new System.Text.StringBuilder();
            memberIds.ForEach(id => tmp.Append(id + ","));
            // Ids are joined with commas and the trailing comma is trimmed, so [3, 7] becomes
            // "3,7".
            var memeberIdsXml = tmp.ToString().TrimEnd(',');

            SetInputParameter("@MemberIDs", SqlDbType.VarChar, memeberIdsXml);
            var dt = ExecuteDataTable(SpGetMemberCommunicationPreferences, CommandType.StoredProcedure);
            // Each row becomes one details object, and a null or empty table returns the empty
            // list. Every mapped column must be present and non-null, since Convert.ToBoolean on
            // DBNull throws.
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    var parameters = new MemberCommunicationPreferenceDetails()
                    {
                        MemberId = Convert.ToInt32(row["MemberID"]),
                        AllowEmail = Convert.ToBoolean(row["AllowEmail"]),
                        AllowBulkEmail = Convert.ToBoolean(row["AllowBulkEmail"]),
                        AllowSms = Convert.ToBoolean(row["AllowSms"]),
                        AllowBooking = Convert.ToBoolean(row["AllowBooking"]),
                        AllowCourse = Convert.ToBoolean(row["AllowCourse"]),
                        IsContactManagerFound = Convert.ToBoolean(row["IsContactManagerFound"])
                    };
                    lstMemberCommunicationPreferences.Add(parameters);
                }
            }
            return lstMemberCommunicationPreferences;
        }

        /// <summary>
        /// To Insert/Update Booking and Course Communication Preferences for a Member.     
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public bool InsertUpdateMemberCommunicationPreferences(MemberCommunicationPreferenceDetails parameters)
        {
            ResetParameters();

            SetInputParameter("MemberId", SqlDbType.Int, parameters.MemberId);
            SetInputParameter("BookingCommInd", SqlDbType.TinyInt, parameters.AllowBooking ? 0 : 1);
            // Booking and course indicators go to one procedure in a single call, each inverted as
            // in the separate update methods.
            SetInputParameter("CourseCommInd", SqlDbType.TinyInt, parameters.AllowCourse ? 0 : 1);            
            SetInputParameter("WriteToEventLog", SqlDbType.Bit, parameters.WriteToEventLog);
            SetInputParameter("UserIDToLog", SqlDbType.NVarChar, 15, parameters.UserId);
            SetInputParameter("PCIDToLog", SqlDbType.SmallInt, parameters.PCID);

            var updated = ExecuteNonQuery("GCUSP_InsertUpdateMemberCommunicationPrefernces");
            return updated > 0;
        }
    }
}
