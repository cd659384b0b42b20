/*
 * Checks swipes at entry points through two stored procedures, both stamped with the server's
 * local current time. GetMemberForSwipe resolves a card at an entry point to a member id,
 * returning -1 when no row comes back. CheckMember asks whether an already known member is valid
 * at an entry point. Both read only the first row, and both log the inputs and rethrow on any
 * failure.
 */
using MeldaRen.Core.Data.BaseObjects;
using System;
using System.Data;
using System.Data.SqlClient;

namespace AccessControl.Helpers
{
    public class ExternalDataHelper : BaseDataObject
    {
        public int GetMemberForSwipe(string cardId, string entryPointId)
        {
            var log = new LogHelper();
            var memberId = -1;
            try
            {
                ResetParameters();
                SetInputParameter("@CardID", System.Data.SqlDbType.NVarChar, 255, cardId);
                SetInputParameter("@EntryPointID", System.Data.SqlDbType.NVarChar, 15, entryPointId);
                // DateTime.Now is local server time, not UTC.
                SetInputParameter("@SwipeDateTime", System.Data.SqlDbType.DateTime, DateTime.Now);

                var reader = ExecuteStoredProc("ACUSP_ExternalDataCheck");

                if (reader.Read())
                {
                    // Only the first row is read. A DBNull MemberID would throw
                    // InvalidCastException rather than return -1.
                    memberId = Convert.ToInt32(reader["MemberID"]);
                }
                reader.Close();
            }
            catch (Exception e)
            {
                var msg = string.Format(
                    "Exception during GetMemberForSwipe, cardId {0}, entryPoint {1}\n\n{2}\n", 
                    cardId, entryPointId, e.Message
                );
                log.Error.Log(msg);
                throw;
            }
            return memberId;
        }

        /// <summary>
        /// True only when the first row's Valid is above 0: 1 or 2 gives true, while 0, a negative
        /// value or no row gives false.
        /// </summary>
        public bool CheckMember(int memberId, string entryPointId)
        {
            var log = new LogHelper();
            var valid = 0;
            try
            {
                ResetParameters();
                SetInputParameter("@MemberID", System.Data.SqlDbType.Int, memberId);
                SetInputParameter("@EntryPointID", System.Data.SqlDbType.NVarChar, 15, entryPointId);
                SetInputParameter("@SwipeDateTime", System.Data.SqlDbType.DateTime, DateTime.Now);

                var reader = ExecuteStoredProc("ACUSP_ExternalDataCheckByMember");

                if (reader.Read())
                {
                    valid = Convert.ToInt32(reader["Valid"]);
                }
                reader.Close();
            }
            catch (Exception e)
            {
                var msg = string.Format(
                    "Exception during ExternalDataHelper.CheckMember, memberId {0}, entryPoint {1}\n\n{2}\n", 
                    memberId, entryPointId, e.Message
                );
                log.Error.Log(msg);
                throw;
            }
            return (valid > 0);
        }
    }
}
