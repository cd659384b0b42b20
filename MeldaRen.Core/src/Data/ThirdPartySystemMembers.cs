/*
 * Adds and removes links between a named third-party system and the given member ids, one stored
 * procedure call per method. Adding returns any ids the procedure reports as failed; removing
 * returns true once the call completes.
 */
using MeldaRen.Core.Data.BaseObjects;
using System;
using System.Data;
using System.Data.SqlClient;

namespace MeldaRen.Core.Data
{
    /// <summary>
    /// Data access class for ThirdPartySystemMembers, currently only required for insert and delete.
    /// </summary>
    internal class ThirdPartySystemMembers : BaseDataObject
    {
        public ThirdPartySystemMembers() : base(DatabasePrefix.Members) { }

        public String AddThirdPartySystemMembers(String thirdPartySystemName, String memberIds)
        {
            // Reset the parameters
            ResetParameters();

            // Setup the appropriate parameters
            SetInputParameter("@SystemName", SqlDbType.NVarChar, thirdPartySystemName);
            SetInputParameter("@MemberIds", SqlDbType.NVarChar, memberIds);
            // The output parameter is sized at 4000 characters.
            SetOutputParameter("@MemberIdsInError", SqlDbType.NVarChar, 4000);

            int recordsAffected = -1;
            try
            {
                // Execute the stored procedure
                BaseDataObject.ReturnValue status = base.ExecuteStoredProcWithErrorDetails("GCUSP_InsertThirdPartySystemMembers", ref recordsAffected);
            }
            catch
            {
                throw;
            }

            // SqlParameters[2] is read by position, which matches @MemberIdsInError as the third
            // parameter set above, so adding a parameter before it would change what is read.
            if (SqlParameters[2].Value != DBNull.Value)
                return Convert.ToString(SqlParameters[2].Value);
            else
                return string.Empty;
        }

        public Boolean RemoveThirdPartySystemMembers(String thirdPartySystemName, String memberIds)
        {
            // Reset the parameters
            ResetParameters();

            // Setup the appropriate parameters
            SetInputParameter("@SystemName", SqlDbType.NVarChar, thirdPartySystemName);
            SetInputParameter("@MemberIds", SqlDbType.NVarChar, memberIds);
            

            int recordsAffected = -1;
            try
            {
                // Execute the stored procedure
                BaseDataObject.ReturnValue status = base.ExecuteStoredProcWithErrorDetails("GCUSP_RemoveThirdPartySystemMembers", ref recordsAffected);
            }
            catch
            {
                throw;
            }

            // Returns true whenever the procedure call does not throw; the result depends on
            // nothing else.
            return true;
        }
    }
}
