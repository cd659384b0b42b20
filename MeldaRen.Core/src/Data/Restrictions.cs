using System;
using System.Collections.Generic;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Transport;

namespace MeldaRen.Core.Data
{
    /// <summary>
    /// Handles database calls for the Restrictions data access
    /// </summary>
    public class Restrictions : BaseDataObject, IRestrictionsData
    {
        #region Private variables

        public const string EntryPointID = "EntryPointID";
        public const string RestrictionID = "RestrictionID";
        public const string RestrictionType = "RestrictionType";
        public const string RestrictionInd = "RestrictionInd";

        #endregion

        /// <summary>
        /// Default constructor
        /// </summary>
        public Restrictions()
        {
        }

        /// <summary>
        /// Constructor to create a new instance based on the passed in string
        /// </summary>
        /// <param name="dbName">Connection string for the database</param>
        /// <param name="serverName">Computer to connect to</param>
        /// <param name="userId">User's name to login with</param>
        /// <param name="password">User's password to login with</param>
        /// <param name="useTrustedSecurity">false if sql server authentication, true for windows authentication </param>
        /// <param name="applicationName">The name of the application instantiation this object.</param>
        public Restrictions(string dbName
            , string serverName
            , string userId
            , string password
            , bool useTrustedSecurity
            , string applicationName)
            : base(dbName
                , serverName
                , userId
                , password
                , useTrustedSecurity
                , applicationName)
        {
        }

        /// <summary>
        /// Gets the restrictions
        /// </summary>
        public List<EntryPointRestrictions> GetRestrictions(string siteID, string entryPointPrefix)
        {
            // Clears parameters left from an earlier call on this instance, so the prefix and site
            // values are the only ones sent to the procedure.
            ResetParameters();
            var entryPointStateList = new List<EntryPointRestrictions>();

            // The prefix parameter is sized to 4 characters and the site ID to 15, so the value
            // sent to the procedure is bounded to those sizes.
            SetInputParameter("@nvSwipeDecoderPrefix", System.Data.SqlDbType.NVarChar, 4, entryPointPrefix);
            SetInputParameter("@nvSiteID", System.Data.SqlDbType.NVarChar, 15, siteID);

            var dr = ExecuteStoredProc("GCUSP_GetEntryPointRestrictions");
            // Each row becomes one restriction; no matching rows gives an empty list, not null.
            while (dr.Read())
            {
                entryPointStateList.Add(ReadDataReader(dr));
            }

            // The reader is closed only on the normal path; an exception thrown while reading
            // leaves it open.
            dr.Close();

            return entryPointStateList;
        }

        /// <summary>
        /// Gets the entry point restrictions for the passed in entry point.
        /// </summary>
        public List<EntryPointRestrictions> GetRestrictions(string entryPointId)
        {
            // Clears parameters from earlier calls so only the entry point ID reaches the
            // procedure.
            ResetParameters();
            var entryPointStateList = new List<EntryPointRestrictions>();

            SetInputParameter("@EntryPointId", System.Data.SqlDbType.NVarChar, 15, entryPointId);

            // Rows are mapped by the same ReadDataReader as the site and prefix overload, so both
            // procedures must return the same column names.
            var dr = ExecuteStoredProc("GCUSP_GetEntryPointRestrictionsById");
            while (dr.Read())
            {
                entryPointStateList.Add(ReadDataReader(dr));
            }

            dr.Close();

            return entryPointStateList;
        }

        /// <summary>
        /// Reads the entry point restriction information from the passed in datarecord.
        /// </summary>
        private EntryPointRestrictions ReadDataReader(System.Data.SqlClient.SqlDataReader dr)
        {
            var restrictions = new EntryPointRestrictions();
            // Convert.ToString turns a database null into an empty string, so missing IDs come
            // back as "" rather than null.
            restrictions.EntryPointId = Convert.ToString(dr[EntryPointID]);
            restrictions.RestrictionId = Convert.ToString(dr[RestrictionID]);
            // The indicator and type columns are read as bytes, so values above 255 throw an
            // OverflowException; a database null becomes 0 before the enum cast.
            restrictions.RestrictionInd = (EntrypointResponse)Convert.ToByte(dr[RestrictionInd]);
            restrictions.RestrictionType = (RestrictionType)Convert.ToByte(dr[RestrictionType]);
            // Marks the object as freshly read so later save logic can tell it apart from new or
            // edited objects.
            restrictions.DataState = DataState.Loaded;
            return restrictions;
        }

        /// <summary>
        /// Get the profile restrictions
        /// </summary>
        public List<EntryPointProfileRestriction> GetProfileRestrictions(
            string profileId, 
            RestrictionType? restrictionType, 
            EntrypointResponse? entrypointResponse)
        {
            // Clears parameters from earlier calls so only the profile ID is sent.
            ResetParameters();
            var profileRestrictionsList = new List<EntryPointProfileRestriction>();

            SetInputParameter("@ProfileId", System.Data.SqlDbType.NVarChar, 15, profileId);
            System.Data.SqlClient.SqlDataReader dr;
            // When a response filter is given, the raw procedure is used; otherwise the other
            // procedure is used. Both are filtered again below on the client.
            if (entrypointResponse.HasValue) dr = ExecuteStoredProc("GCUSP_GetEntryPointProfileRestrictionsRaw");
            else dr = ExecuteStoredProc("GCUSP_GetEntryPointProfileRestrictions");

            while (dr.Read())
            {
                // A null filter matches every row. For example, with restrictionType null and
                // entrypointResponse set, only rows whose RestrictionInd byte equals that enum
                // value are kept.
                if ((!restrictionType.HasValue || (int)restrictionType.Value == Convert.ToByte(dr[RestrictionType]))
                    && (!entrypointResponse.HasValue || (int)entrypointResponse.Value == Convert.ToByte(dr[RestrictionInd])))
                {
                    // The profile ID is read from a literal "ProfileID" column because no constant
                    // exists for it in this class.
                    var restriction = new EntryPointProfileRestriction
                    {
                        ProfileId = Convert.ToString(dr["ProfileID"])
                        ,
                        RestrictionId = Convert.ToString(dr[RestrictionID])
                        ,
                        RestrictionInd = (EntrypointResponse)Convert.ToByte(dr[RestrictionInd])
                        ,
                        RestrictionType = (RestrictionType)Convert.ToByte(dr[RestrictionType])
                    };

                    profileRestrictionsList.Add(restriction);
                }
            }

            // Closed only after the loop completes; an exception while reading leaves the reader
            // open.
            dr.Close();

            return profileRestrictionsList;
        }

        /// <summary>
        /// Deletes all entry point profile restrictions for a given profile and entry point.
        /// </summary>
        public void DeleteProfileRestrictions(
            string profileId, 
            RestrictionType restrictionType, 
            EntrypointResponse entrypointResponse)
        {
            // Clears earlier parameters so the three delete keys are the only values sent.
            ResetParameters();

            SetInputParameter("@ProfileId", System.Data.SqlDbType.NVarChar, 15, profileId);
            // Enums are sent as Int here, while the read methods expect byte-sized values, so enum
            // values must stay within 0–255 to read back.
            SetInputParameter("@RestrictionType", System.Data.SqlDbType.Int, (int)restrictionType);
            SetInputParameter("@RestrictionInd", System.Data.SqlDbType.Int, (int)entrypointResponse);

            ExecuteNonQuery("GCUSP_DeleteEntryPointProfileRestrictions");
        }

        /// <summary>
        /// Deletes all entry point profile restrictions for a given profile and restriction type.
        /// </summary>
        public void DeleteProfileRestrictionsForType(
            string profileId,
            RestrictionType restrictionType)
        {
            // Clears earlier parameters so only the profile and type keys are sent.
            ResetParameters();

            SetInputParameter("@ProfileId", System.Data.SqlDbType.NVarChar, 15, profileId);
            SetInputParameter("@RestrictionType", System.Data.SqlDbType.Int, (int)restrictionType);

            // Deletes across every response indicator for this type, unlike
            // DeleteProfileRestrictions, which also matches the indicator.
            ExecuteNonQuery("GCUSP_DeleteEntryPointProfileRestrictionsForType");
        }

        /// <summary>
        /// Saves an entry point restriction for a profile.
        /// </summary>
        public void SaveProfileRestriction(
            string profileId,
            string restrictionId,
            RestrictionType restrictionType,
            EntrypointResponse entrypointResponse)
        {    
            // Clears earlier parameters so a save never carries values from a previous call.
            ResetParameters();
            
            SetInputParameter("@ProfileId", System.Data.SqlDbType.NVarChar, 15, profileId);
	        // Restriction IDs are sized to 15 characters, matching the profile ID.
	        SetInputParameter("@RestrictionID", System.Data.SqlDbType.NVarChar, 15, restrictionId);
	        SetInputParameter("@RestrictionType", System.Data.SqlDbType.Int, (int)restrictionType);
	        SetInputParameter("@RestrictionInd", System.Data.SqlDbType.Int, (int)entrypointResponse);
  
            // Duplicate handling for an existing profile, restriction and type combination rests
            // with the procedure.
            ExecuteNonQuery("GCUSP_SaveEntryPointProfileRestriction");
        }
    }
}
