using MeldaRen.Core.Constants;
using MeldaRen.Core.Utilities;
using MeldaRen.Core.Errors;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Data;
using MeldaRen.Core.Transport;

namespace MeldaRen.Core.Data
{
    /// <summary>
    ///  Data class for the entrypoints table
    /// </summary>
    public class EntryPoints : Data.BaseObjects.BaseDataObject, IEntryPointsData
    {
        #region Column Names
        public const string BookingEndingSoundFileName = "BookingEndingSoundFileName";
        public const string BookingsExitSwipeGracePeriod = "BookingsExitSwipeGracePeriod";
        public const string BookingsSwipeGracePeriod = "BookingsSwipeGracePeriod";
        public const string CheckInfringementsInd = "CheckInfringementsInd";
        public const string Description = "Description";
        public const string DisplayFullScreenMugshotInd = "DisplayFullScreenMugshotInd";
        public const string DisplayPOSInd = "DisplayPOSInd";
        public const string DisplayReceptionInd = "DisplayReceptionInd";
        public const string DoormanCode = "DoormanCode";
        public const string DuplicateSwipeDuration = "DuplicateSwipeDuration";
        public const string DuplicateSwipeScope = "DuplicateSwipeScope";
        public const string EntryAllowedSoundFileName = "EntryAllowedSoundFileName";
        public const string EntryDeniedSoundFileName = "EntryDeniedSoundFileName";
        public const string EntryInfPLSoundFileName = "EntryInfPLSoundFileName";
        public const string EquipmentLocationID = "EquipmentLocationID";
        public const string ExitPointInd = "ExitPointInd";
        public const string ExpiredSubscriptionsInd = "ExpiredSubscriptionsInd";
        public const string ID = "ID";
        public const string InvalidEntryTimeInd = "InvalidEntryTimeInd";
        public const string Kwik440DoorOpenTime = "Kwik440DoorOpenTime";
        public const string Kwik440Ind = "Kwik440Ind";
        public const string Kwik440SlaveNo = "Kwik440SlaveNo";
        public const string MessagesInd = "MessagesInd";
        public const string MessagesOfficeInd = "MessagesOfficeInd";
        public const string NoSubscriptionsInd = "NoSubscriptionsInd";
        public const string OpenDoorsForDuplicateSwipes = "OpenDoorsForDuplicateSwipes";
        public const string PrimaryLinkUnpaidSalesInvoicesInd = "PrimaryLinkUnpaidSalesInvoicesInd";
        public const string RecordAttendanceInd = "RecordAttendanceInd";
        public const string RestrictedProductInd = "RestrictedProductInd";
        public const string RestrictedSitesInd = "RestrictedSitesInd";
        public const string RestrictedSubscriptionsInd = "RestrictedSubscriptionsInd";
        public const string SiteID = "SiteID";
        public const string SwipeDecoderPrefix = "SwipeDecoderPrefix";
        public const string UnpaidSalesInvoicesInd = "UnpaidSalesInvoicesInd";
        #endregion

        #region Constructors / Destructors
        public EntryPoints() : base() { }
        public EntryPoints(string connectionString) : base(connectionString) { }
        public EntryPoints(string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName) : base(dbName, serverName, userId, password, useTrustedSecurity, applicationName) { }
        #endregion

        #region Public Methods
        /// <summary>Retrieves the details of an entry/exit point by site and prefix.</summary>
        /// <param name="siteID">the site ID of the point</param>
        /// <param name="entryPointPrefix">the card reader prefix</param>
        /// <returns>The details of the entrypoint if it is found</returns>
        public EntryPointDetails Retrieve(string siteID, string entryPointPrefix)
        {
            this.SetInputParameter("@nvSiteID", SqlDbType.NVarChar, siteID);
            this.SetInputParameter("@nvSwipeDecoderPrefix", SqlDbType.NVarChar, entryPointPrefix);

            SqlDataReader drEntryPoint = this.ExecuteStoredProc("GCUSP_GetEntryPointRecord");
            EntryPointDetails result = new EntryPointDetails();

            // When no row matches, the caller gets an empty EntryPointDetails rather than null.
            // Its ProfileId is empty, so no profile lookup follows.
            if (drEntryPoint.Read())
            {
                result = this.ReadDataReader(drEntryPoint);
            }
            drEntryPoint.Close();
            if(!string.IsNullOrEmpty(result.ProfileId))
            {
                List<EntryPointProfile> profiles = this.RetrieveProfiles(result.ProfileId);
                // The profile is applied only when exactly one profile matches the id. With none
                // or several, the entry point keeps the values read from its own row.
                if(profiles.Count == 1) this.SetProfileDetails(profiles[0], ref result);
            }
            return result;
        }

        /// <summary>Retrieves the details of an entry/exit point by device type.</summary>
        /// <param name="device">the barrier device type</param>
        /// <returns>A list of entrypoints with the device type</returns>
        public List<EntryPointDetails> RetrieveByType(BarrierDevice device)
        {
            List<EntryPointDetails> results = new List<EntryPointDetails>();

            this.SetInputParameter("@Type", SqlDbType.TinyInt, (int)device);

            SqlDataReader drEntryPoint = this.ExecuteStoredProc("GCUSP_GetEntryPointsByType");

            while (drEntryPoint.Read())
            {
                results.Add(this.ReadDataReader(drEntryPoint));
            }

            drEntryPoint.Close();

            return results;
        }

        /// <summary>Retrieves the details of an entry/exit point by swipe prefix and slave no.</summary>
        /// <param name="swipePrefix">the prefix of the swipe point</param>
        /// <param name="slaveNo">the card reader device slave no.</param>
        /// <returns>The entry point id if available</returns>
        public string RetrieveByPrefixAndSlaveNo(int swipePrefix, int slaveNo) { return RetrieveByPrefixAndSlaveNo(swipePrefix, slaveNo, null); }
        public string RetrieveByPrefixAndSlaveNo(int swipePrefix, int slaveNo, string siteId)
        {
            string entryPointId = null;

            this.SetInputParameter("@Prefix", SqlDbType.Int, swipePrefix);
            this.SetInputParameter("@SlaveNo", SqlDbType.Int, slaveNo);
            this.SetInputParameter("@SiteId", SqlDbType.NVarChar, 15, siteId);

            DataTable dt = this.ExecuteDataTable("GCUSP_GetEntryPointBySlaveNoAndPrefix", CommandType.StoredProcedure);
            // Only the first matching row's ID is used. Null is returned when nothing matches.
            if (dt.Rows.Count > 0)
            {
                entryPointId = Convert.ToString(dt.Rows[0][ID]);
            }
            return entryPointId;
        }

        /// <summary>Retrieves the entrypoint by entrypoint id.</summary>
        /// <param name="entryPointId">the id of the point</param>
        /// <returns>The details of the entrypoint if it is found</returns>
        public EntryPointDetails Retrieve(string entryPointId)
        {
            return Retrieve(entryPointId, true);
        }

        /// <summary>Retrieves the entrypoint by entrypoint id and with a flag whether to include additional profile details</summary>
        /// <param name="entryPointId">the id of the point</param>
        /// <returns>The details of the entrypoint if it is found</returns>
        public EntryPointDetails Retrieve(string entryPointId, bool slipstreamProfile)
        {
            this.ResetParameters();
            this.SetInputParameter("@Id", SqlDbType.NVarChar, entryPointId);

            SqlDataReader drEntryPoint = this.ExecuteStoredProc("GCUSP_GetEntryPointsById");
            EntryPointDetails result = new EntryPointDetails();

            // No matching row returns a new, empty EntryPointDetails, never null.
            if (drEntryPoint.Read())
            {
                result = this.ReadDataReader(drEntryPoint);
            }
            drEntryPoint.Close();

            // Pass false to get the settings stored on the entry point itself, without the
            // profile's values layered on top.
            if(slipstreamProfile)
            {
                if(!string.IsNullOrEmpty(result.ProfileId))
                {
                    List<EntryPointProfile> profiles = this.RetrieveProfiles(result.ProfileId);
                    // Same rule as the prefix lookup: profile values replace the point's own
                    // values only when exactly one profile matches.
                    if(profiles.Count == 1) this.SetProfileDetails(profiles[0], ref result);
                }
            }

            return result;
        }

        /// <summary>applies the profile to the entry point for direct lookups</summary>
        /// <param name="profile">the profile to apply</param>
        /// <param name="entryPoint">the entrypoint to apply the profile to</param>
        private void SetProfileDetails(EntryPointProfile profile, ref EntryPointDetails entryPoint)
        {
            // Every field copied here replaces the value read from the entry point row, so the
            // profile wins over the point's own settings. Fields not listed, such as sound files,
            // prefix, slave number and site, stay as read.
            entryPoint.IgnoreInfringements = profile.IgnoreInfringements;
            entryPoint.Description = profile.Description;
            entryPoint.ExpiredSubscriptionInd = profile.ExpiredSubscriptionsInd;
            entryPoint.InvalidEntryTimeInd = profile.InvalidEntryTimeInd;
            entryPoint.MessagesInd = profile.MessagesInd;
            entryPoint.MessagesOfficeInd = profile.MessagesOfficeInd;
            entryPoint.NoSubscriptionInd = profile.NoSubscriptionsInd;
            entryPoint.RestrictedProductInd = profile.RestrictedProductInd;
            entryPoint.RestrictedSubscriptionInd = profile.RestrictedSubscriptionsInd;
            entryPoint.UnpaidSalesInvoicesInd = profile.UnpaidSalesInvoicesInd;
            entryPoint.PrimaryLinkUnpaidSalesInvoices = profile.PrimaryLinkUnpaidSalesInvoicesInd;
            entryPoint.RestrictedSitesInd = profile.RestrictedSitesInd;
            entryPoint.RecordAttendance = profile.RecordAttendanceInd;
            entryPoint.ExitPointInd = profile.ExitPointInd;
            entryPoint.DisplayReceptionInd = profile.DisplayReceptionInd;
            entryPoint.DisplayPOSInd = profile.DisplayPOSInd;
            entryPoint.DuplicateSwipeDuration = profile.DuplicateSwipeDuration;
            entryPoint.DuplicateSwipeScope = profile.DuplicateSwipeScope;
            entryPoint.BookingSwipeGracePeriod = profile.BookingsSwipeGracePeriod;
            entryPoint.BookingsExitSwipeGracePeriod = profile.BookingsExitSwipeGracePeriod;
            entryPoint.OpenDoorsForDuplicateSwipes = profile.OpenDoorsForDuplicateSwipes;
            // This is the only place ApplyToAllCardIDs can become true for an entry point, because
            // ReadDataReader always sets it to false.
            entryPoint.ApplyToAllCardIDs = profile.ApplyToAllCardIDs;
        }
        /// <summary>Retrieves the details of all entry points on a site.</summary>
        /// <param name="siteID">the site with the entry points on</param>
        public DataTable GetDetails(string siteID)
        {
            this.ResetParameters();
            this.SetInputParameter("@SiteID", SqlDbType.NVarChar, siteID);
            DataTable dt = null;
            try
            {
                dt = this.ExecuteDataTableWithErrorDetails("GCUSP_GetEntryPointDetails");
            }
            catch { throw; }
            return dt;
        }

        /// <summary>Records the member entry into the system at this point</summary>
        /// <param name="entryPointId">The id of the point</param>
        /// <param name="memberId">The id of the member who has swiped</param>
        public void RecordAttendance(string entryPointId, int memberId)
        {
            RecordAttendance(entryPointId, memberId, null);
        }
        public void RecordAttendance(string entryPointId, int memberId, string CardId)
        {
            RecordAttendance(entryPointId, memberId, CardId, 1);
        }

        public void RecordAttendance(string entryPointId, int memberId, string CardId, int qty)
        {
            this.ResetParameters();
            this.SetInputParameter("EntryPointId", System.Data.SqlDbType.NVarChar, entryPointId);
            this.SetInputParameter("MemberId", System.Data.SqlDbType.Int, memberId);
            // Attendance is stamped with this machine's local time, which must match the clock
            // used by CheckIfDuplicateSwipe for the duplicate window to line up.
            this.SetInputParameter("Time", System.Data.SqlDbType.DateTime, System.DateTime.Now);
            this.SetInputParameter("CardID", System.Data.SqlDbType.NVarChar, CardId);
            this.SetInputParameter("Qty", System.Data.SqlDbType.Int, qty);
            this.ExecuteNonQuery("GCUSP_RecordEntryPointAttendance");
        }

        /// <summary>Gets the list of restriciton IDs for the entrypoint.</summary>
        /// <param name="entryPointId">The id of the point to get the restrictions for</param>
        /// <param name="restrictionType">The restriction type.</param>
        public List<string> GetRestrictionID(string entryPointId, RestrictionType restrictionType)
        {
            List<string> ids = new List<string>();

            this.ResetParameters();
            this.SetInputParameter("EntryPointId", System.Data.SqlDbType.NVarChar, entryPointId);
            this.SetInputParameter("RestrictionType", System.Data.SqlDbType.SmallInt, (int)restrictionType);

            SqlDataReader drRestrictionsIDs = this.ExecuteStoredProc("GCUSP_GetRestrictionID");

            // Only the first row is read, so the list holds at most one restriction id, and is
            // empty when there is none.
            if (drRestrictionsIDs.Read())
            {
                ids.Add(Convert.ToString(drRestrictionsIDs["RestrictionID"]));
            }
            drRestrictionsIDs.Close();
            return ids;
        }

        /// <summary>Checks for activity restrictions for a member at a site on a specific day/time</summary>
        /// <param name="memberId">the id of the member</param>
        /// <param name="entryPointId">the entry point id</param>
        /// <param name="entryGracePeriod">number of mins grace after the booking timeslot has passed</param>
        /// <param name="exitGracePeriod">number of minutes before the booking timeslot has finished</param>
        /// <param name="currentTime">the time now.</param>
        /// <returns>true if a booking exists</returns>
        public bool CheckActivityRestrictions(int memberId, string entryPointId, int entryGracePeriod, int exitGracePeriod, DateTime currentTime)
        {
            bool hasBooking = false;

            this.ResetParameters();
            this.SetInputParameter("MemberId", System.Data.SqlDbType.Int, memberId);
            this.SetInputParameter("EntryPointId", System.Data.SqlDbType.NVarChar, entryPointId);
            this.SetInputParameter("EntryGracePeriod", System.Data.SqlDbType.Int, entryGracePeriod);
            this.SetInputParameter("ExitGracePeriod", System.Data.SqlDbType.Int, exitGracePeriod);
            this.SetInputParameter("Time", System.Data.SqlDbType.DateTime, currentTime);

            SqlDataReader drBooking = this.ExecuteStoredProc("GCUSP_CheckActivityRestriction");
            // Any returned row counts as a valid booking. No row means no booking, so the caller
            // treats the restriction as unmet.
            if (drBooking.Read())
            {
                hasBooking = true;
            }
            drBooking.Close();

            return hasBooking;
        }

        /// <summary>Checks for activity restrictions for a member at a site on a specific day/time using a booking ref</summary>
        /// <param name="bookingRef">The booking ref of the member</param>
        /// <param name="entryPointId">the entry point id</param>
        /// <param name="entryGracePeriod">number of mins grace after the booking timeslot has passed</param>
        /// <param name="exitGracePeriod">number of minutes before the booking timeslot has finished</param>
        /// <param name="currentTime">the time now.</param>
        /// <returns>true if a booking exists</returns>
        public bool CheckActivityRestrictionsByBookingRef(int bookingRef, string entryPointId, int entryGracePeriod, int exitGracePeriod, DateTime currentTime)
        {
            bool hasBooking = false;

            this.ResetParameters();
            this.SetInputParameter("BookingRef", System.Data.SqlDbType.Int, bookingRef);
            this.SetInputParameter("EntryPointId", System.Data.SqlDbType.NVarChar, entryPointId);
            this.SetInputParameter("EntryGracePeriod", System.Data.SqlDbType.Int, entryGracePeriod);
            this.SetInputParameter("ExitGracePeriod", System.Data.SqlDbType.Int, exitGracePeriod);
            this.SetInputParameter("Time", System.Data.SqlDbType.DateTime, currentTime);

            SqlDataReader drBooking = this.ExecuteStoredProc("GCUSP_CheckActivityRestrictionByBookingRef");
            // As with the member check, any returned row counts as a booking found for this
            // reference.
            if (drBooking.Read())
            {
                hasBooking = true;
            }
            drBooking.Close();

            return hasBooking;
        }

        public bool CheckIfDuplicateSwipe(string entryPointId, int memberId, string CardId, int duplicateSwipeDuration)
        {
            bool retVal = false;

            this.ResetParameters();
            this.SetInputParameter("MemberId", System.Data.SqlDbType.Int, memberId);
            this.SetInputParameter("EntryPointId", System.Data.SqlDbType.NVarChar, entryPointId);
            // The parameter name comes from the column-name constant, not a literal, so renaming
            // that constant also renames the parameter the procedure receives.
            this.SetInputParameter(DuplicateSwipeDuration, System.Data.SqlDbType.Int, duplicateSwipeDuration);
            this.SetInputParameter("CardID", System.Data.SqlDbType.NVarChar, CardId);
            // The check is made against the local clock of the machine running this code, not the
            // database server's clock.
            this.SetInputParameter("Time", System.Data.SqlDbType.DateTime, System.DateTime.Now);

            SqlDataReader drResults = this.ExecuteStoredProc("GCUSP_CheckDuplicateSwipe");
            if (drResults.Read())
            {
                // A duplicate is reported only when the first row's DuplicateSwipe value is 1. No
                // row, or any other value, counts as not a duplicate.
                retVal = Convert.ToByte(drResults["DuplicateSwipe"]) == 1;
            }
            drResults.Close();

            return retVal;
        }

        /// <summary>
        /// Get all entry points
        /// </summary>
        /// <returns>A list of all entry points</returns>
        public List<EntryPointDetail> GetAllEntryPoints()
        {
            this.ResetParameters();
            SqlDataReader drEntrypoints = this.ExecuteStoredProc("GCUSP_GetEntryPoints");
            List<EntryPointDetail> entrypoints = new List<EntryPointDetail>();
            while (drEntrypoints.Read())
            {
                // This listing never works out the point type, so every item is Unknown.
                EntryPointDetail entrypoint = new EntryPointDetail()
                {
                    Description = Convert.ToString(drEntrypoints[Description]),
                    Id = Convert.ToString(drEntrypoints[ID]),
                    SiteId = Convert.ToString(drEntrypoints[SiteID]),
                    SwipeReaderPrefix = Convert.ToString(drEntrypoints[SwipeDecoderPrefix]),
                    Type = EntryPointType.Unknown,
                    ProfileId = Convert.ToString(drEntrypoints["ProfileID"])
                };
                entrypoints.Add(entrypoint);
            }
            drEntrypoints.Close();
            return entrypoints;
        }

        public string ValidateEntryPointsAsString(string[] entrypointIds, int maximum)
        {
            string valid = null;
            // Ids are joined with a comma and no spaces, so {"A","B"} is sent as "A,B". An id that
            // itself contains a comma would be split by the procedure.
            string ids = string.Join(",", entrypointIds);

            this.ResetParameters();
            this.SetInputParameter("@EntrypointIds", System.Data.SqlDbType.VarChar, ids);
            // A maximum of 0 is sent as 5, so callers that leave it unset get a limit of 5.
            this.SetInputParameter("@Max", System.Data.SqlDbType.Int, (maximum == 0 ? 5 : maximum));

            SqlDataReader dr = this.ExecuteStoredProc("GCUSP_ValidateEntrypointIds");

            // Only the first row is read. The result is null when the procedure returns no row.
            if(dr.Read())
                valid = Convert.ToString(dr["EntrypointIds"]);
            dr.Close();
            
            return valid;
        }

        /// <summary>
        /// Get a list of entry point profiles
        /// </summary>
        /// <param name="profileId">the profile id to return, null or blank for all</param>
        /// <returns>A list of profiles</returns>
        public List<EntryPointProfile> RetrieveProfiles(string profileId)
        {
            List<EntryPointProfile> profiles = new List<EntryPointProfile>();

            this.ResetParameters();
            this.SetInputParameter("@ProfileId", SqlDbType.NVarChar, 15, profileId);
            SqlDataReader dr = this.ExecuteStoredProc("GCUSP_GetEntryPointProfiles");

            while (dr.Read())
            {
                EntryPointProfile profile = new EntryPointProfile()
                {
                    Id = Convert.ToString(dr[ID]),
                    Description = Convert.ToString(dr[Description]),
                    MessagesInd = (EntrypointResponse)Convert.ToByte(dr[MessagesInd]),
                    MessagesOfficeInd = (EntrypointResponse)Convert.ToByte(dr[MessagesOfficeInd]),
                    NoSubscriptionsInd = (EntrypointResponse)Convert.ToByte(dr[NoSubscriptionsInd]),
                    PrimaryLinkUnpaidSalesInvoicesInd = (EntrypointResponse)Convert.ToByte(dr[PrimaryLinkUnpaidSalesInvoicesInd]),
                    UnpaidSalesInvoicesInd = (EntrypointResponse)Convert.ToByte(dr[UnpaidSalesInvoicesInd]),
                    RestrictedProductInd = (EntrypointResponse)Convert.ToByte(dr[RestrictedProductInd]),
                    RestrictedSitesInd = (EntrypointResponse)Convert.ToByte(dr[RestrictedSitesInd]),
                    RestrictedSubscriptionsInd = (EntrypointResponse)Convert.ToByte(dr[RestrictedSubscriptionsInd]),
                    ExpiredSubscriptionsInd = (EntrypointResponse)Convert.ToByte(dr[ExpiredSubscriptionsInd]),
                    InvalidEntryTimeInd = (EntrypointResponse)Convert.ToByte(dr[InvalidEntryTimeInd]),
                    IgnoreInfringements = Convert.ToBoolean(dr[CheckInfringementsInd]),
                    RecordAttendanceInd = Convert.ToBoolean(dr[RecordAttendanceInd]),
                    ExitPointInd = Convert.ToBoolean(dr[ExitPointInd]),
                    DisplayReceptionInd = Convert.ToBoolean(dr[DisplayReceptionInd]),
                    DisplayPOSInd = Convert.ToBoolean(dr[DisplayPOSInd]),
                    DuplicateSwipeDuration = Convert.ToInt32(dr[DuplicateSwipeDuration]),
                    DuplicateSwipeScope = Convert.ToInt32(dr[DuplicateSwipeScope]),
                    BookingsSwipeGracePeriod = Convert.ToInt32(dr[BookingsSwipeGracePeriod]),
                    BookingsExitSwipeGracePeriod = Convert.ToInt32(dr[BookingsExitSwipeGracePeriod]),
                    OpenDoorsForDuplicateSwipes = Convert.ToBoolean(dr[OpenDoorsForDuplicateSwipes]),
                    ApplyToAllCardIDs = Convert.ToBoolean(dr["ApplyToAllCardIDs"])
                };
                profiles.Add(profile);
            }
            dr.Close();

            return profiles;
        }

        /// <summary>adds or updates an entry point profile, if the id is null or blank a new profile is created</summary>
        /// <param name="profile">the profile details to update or add</param>
        public void UpdateProfile(EntryPointProfile profile)
        {
            this.ResetParameters();
            // A null or blank id makes the procedure create a new profile instead of updating one,
            // as the summary states.
            this.SetInputParameter("@ID", SqlDbType.NVarChar, 15, profile.Id);
            this.SetInputParameter("@Description", SqlDbType.NVarChar, 25, profile.Description);
            this.SetInputParameter("@MessagesInd", SqlDbType.Int, profile.MessagesInd);
            this.SetInputParameter("@MessagesOfficeInd", SqlDbType.Int, profile.MessagesOfficeInd);
            this.SetInputParameter("@NoSubscriptionsInd", SqlDbType.Int, profile.NoSubscriptionsInd);
            this.SetInputParameter("@PrimaryLinkUnpaidSalesInvoicesInd", SqlDbType.Int, profile.PrimaryLinkUnpaidSalesInvoicesInd);
            this.SetInputParameter("@UnpaidSalesInvoicesInd", SqlDbType.Int, profile.UnpaidSalesInvoicesInd);
            this.SetInputParameter("@RestrictedProductInd", SqlDbType.Int, profile.RestrictedProductInd);
            this.SetInputParameter("@RestrictedSitesInd", SqlDbType.Int, profile.RestrictedSitesInd);
            this.SetInputParameter("@RestrictedSubscriptionsInd", SqlDbType.Int, profile.RestrictedSubscriptionsInd);
            this.SetInputParameter("@ExpiredSubscriptionsInd", SqlDbType.Int, profile.ExpiredSubscriptionsInd);
            this.SetInputParameter("@InvalidEntryTimeInd", SqlDbType.Int, profile.InvalidEntryTimeInd);
            // Boolean settings are sent as 1 or 0, and the response enums are sent as their
            // integer values. ReadDataReader and RetrieveProfiles read them back as byte, so enum
            // values must stay within 0 to 255.
            this.SetInputParameter("@CheckInfringementsInd", SqlDbType.Int, (profile.IgnoreInfringements ? 1 : 0));
            this.SetInputParameter("@RecordAttendanceInd", SqlDbType.Int, (profile.RecordAttendanceInd ? 1 : 0));
            this.SetInputParameter("@ExitPointInd", SqlDbType.Int, (profile.ExitPointInd ? 1 : 0));
            this.SetInputParameter("@DisplayReceptionInd", SqlDbType.Int, (profile.DisplayReceptionInd ? 1 : 0));
            this.SetInputParameter("@DisplayPOSInd", SqlDbType.Int, (profile.DisplayPOSInd ? 1 : 0));
            this.SetInputParameter("@DuplicateSwipeDuration", SqlDbType.Int, profile.DuplicateSwipeDuration);
            this.SetInputParameter("@DuplicateSwipeScope", SqlDbType.Int, profile.DuplicateSwipeScope);
            this.SetInputParameter("@BookingsSwipeGracePeriod", SqlDbType.Int, profile.BookingsSwipeGracePeriod);
            this.SetInputParameter("@BookingsExitSwipeGracePeriod", SqlDbType.Int, profile.BookingsExitSwipeGracePeriod);
            this.SetInputParameter("@OpenDoorsForDuplicateSwipes", SqlDbType.Int, (profile.OpenDoorsForDuplicateSwipes ? 1 : 0));
            this.SetInputParameter("@ApplyToAllCardIDs", System.Data.SqlDbType.Int, (profile.ApplyToAllCardIDs ? 1 : 0));

            this.ExecuteNonQuery("GCUSP_UpdateEntryPointProfile");
        }

        /// <summary>updates an entry point, if there is no id then it is created</summary>
        /// <param name="entryPoint">the entry point to update</param>
        public void UpdateEntryPoint(EntryPointDetails entryPoint)
        {
            this.ResetParameters();
            // A null or blank id creates a new entry point, as the summary states.
            this.SetInputParameter("@ID", SqlDbType.NVarChar, 15, entryPoint.EntryPointId);
            this.SetInputParameter("@Description", SqlDbType.NVarChar, 25, entryPoint.Description);
            this.SetInputParameter("@SiteID", SqlDbType.NVarChar, 15, entryPoint.SiteId);
            // The door open time and device type go into TinyInt parameters, so their values must
            // fit in 0 to 255.
            this.SetInputParameter("@Kwik440DoorOpenTime", SqlDbType.TinyInt, entryPoint.CrcDoorOpenTime);
            this.SetInputParameter("@Kwik440Ind", SqlDbType.TinyInt, (int)entryPoint.BarrierDevice);
            // Converts the one-based slave number back to the zero-based value stored in the
            // column, so CrcSlaveNo 3 is saved as 2. The column is TinyInt, so CrcSlaveNo must be
            // between 1 and 256.
            this.SetInputParameter("@Kwik440SlaveNo", SqlDbType.TinyInt, entryPoint.CrcSlaveNo - 1);
            // The prefix parameter allows 4 characters here, while the search and uniqueness
            // checks send it as 2.
            this.SetInputParameter("@SwipeDecoderPrefix", SqlDbType.NVarChar, 4, entryPoint.SwipeDecoderPrefix);
            this.SetInputParameter("@ProfileID", SqlDbType.NVarChar, 15, entryPoint.ProfileId);
            this.SetInputParameter("@PelnorexReader", SqlDbType.NVarChar, 50, entryPoint.PelnorexReader);

            this.ExecuteNonQuery("GCUSP_UpdateEntryPoint");
        }

        /// <summary>deletes an entry point profile as long as it is not being used by an entry point</summary>
        /// <param name="profileId">the id of the profile to delete</param>
        public void DeleteProfile(string profileId)
        {
            this.ResetParameters();
            this.SetInputParameter("@ProfileId", SqlDbType.NVarChar, 15, profileId);
            this.ExecuteNonQuery("GCUSP_DeleteEntryPointProfile");
        }

        /// <summary>deletes an entry point if not referenced by other tables</summary>
        /// <param name="entryPointId">the id of the entrypoint to delete</param>
        /// <returns>true if the operation is a success</returns>
        public bool DeleteEntryPoint(string entryPointId)
        {
            // Any failure, including a reference that blocks the delete, is logged and reported as
            // false. Callers cannot tell the causes apart.
            try
            {
                this.ResetParameters();
                this.SetInputParameter("@EntryPointId", SqlDbType.NVarChar, 15, entryPointId);
                this.ExecuteNonQuery("GCUSP_DeleteEntryPoint");
                return true;
            }
            catch (Exception ex)
            {
                AppException.LogError(String.Format("Error in DeleteEntryPoint {0}", entryPointId), ex);
                return false;
            }
        }

        /// <summary>Search the profiles for a term, if blank all profiles are returned</summary>
        /// <param name="pageNumber">page to return</param>
        /// <param name="pageSize">number of records per page</param>
        /// <param name="sortBy">the column to sort by</param>
        /// <param name="sortOrder">ascending or descending</param>
        /// <param name="search">the term to search with</param>
        /// <param name="entryPointID">the id of the entry point to search for</param>
        /// <returns>A list of entry point profiles</returns>
        public List<EntryPointProfile> SearchEntryPointProfiles(int pageNumber, int pageSize, int sortBy, int sortOrder, string search, string entryPointID)
        {
            this.ResetParameters();
            this.SetInputParameter("@PageNo", SqlDbType.Int, pageNumber);
            this.SetInputParameter("@PageSize", SqlDbType.Int, pageSize);
            this.SetInputParameter("@SortBy", SqlDbType.Int, sortBy);
            this.SetInputParameter("@SortOrder", SqlDbType.Int, sortOrder);
            this.SetInputParameter("@Search", SqlDbType.NVarChar, 25, search);
            this.SetInputParameter("@EntryPointID", SqlDbType.NVarChar, 15, entryPointID);

            DataTable dt = ExecuteDataTable("GCUSP_SearchEntryPointProfiles", CommandType.StoredProcedure);
            List<EntryPointProfile> profiles = new List<EntryPointProfile>();

            foreach (DataRow dr in dt.Rows)
            {
                EntryPointProfile profile = new EntryPointProfile()
                {
                    Id = Convert.ToString(dr[ID]),
                    Description = Convert.ToString(dr[Description]),
                    EntryPointIds = Convert.ToString(dr["EntryPoints"])
                };
                // EntryPoints stays unset (null) for a profile used by no entry point.
                if(!string.IsNullOrEmpty(profile.EntryPointIds))
                {
                    // The list comes back with a trailing ", " that is cut off first. Each item
                    // split on ',' has its leading space removed, so "A, B, " becomes "A,
                    // B" and then "A" and "B".
                    if(profile.EntryPointIds.EndsWith(", ")) profile.EntryPointIds = profile.EntryPointIds.Remove(profile.EntryPointIds.Length - 2);
                    profile.EntryPoints = new List<string>();
                    profile.EntryPoints.AddRange(profile.EntryPointIds.Split(',').Select(s => s.TrimStart(' ')));
                }
                profiles.Add(profile);
            }
            return profiles;
        }

        public int GetEntryPointsCount(string search, string siteId, string swipePrefix)
        {
            this.ResetParameters();
            this.SetInputParameter("@Search", SqlDbType.NVarChar, 25, search);
            this.SetInputParameter("@Site", SqlDbType.NVarChar, 25, siteId);
            this.SetInputParameter("@Prefix", SqlDbType.NVarChar, 2, swipePrefix);

            // A null result from the procedure becomes 0 through Convert.ToInt32.
            int count = Convert.ToInt32(ExecuteScalar("GCUSP_SearchEntryPointsCount"));
            return count;
        }

        /// <summary>Search entry points for a term, if blank all entry points are returned</summary>
        /// <param name="pageNumber">page to return</param>
        /// <param name="pageSize">number of records per page</param>
        /// <param name="sortBy">the column to sort by</param>
        /// <param name="sortOrder">ascending or descending</param>
        /// <param name="search">the term to search with</param>
        /// <param name="siteId">the site to search within</param>
        /// <param name="swipePrefix">the swipe prefix to search within</param>
        /// <returns>A list of entry point</returns>
        public List<EntryPointDetail> SearchEntryPoints(int pageNumber, int pageSize, int sortBy, int sortOrder, string search, string siteId, string swipePrefix)
        {
            this.ResetParameters();
            this.SetInputParameter("@PageNo", SqlDbType.Int, pageNumber);
            this.SetInputParameter("@PageSize", SqlDbType.Int, pageSize);
            this.SetInputParameter("@SortBy", SqlDbType.Int, sortBy);
            this.SetInputParameter("@SortOrder", SqlDbType.Int, sortOrder);
            this.SetInputParameter("@Search", SqlDbType.NVarChar, 25, search);
            this.SetInputParameter("@Site", SqlDbType.NVarChar, 25, siteId);
            this.SetInputParameter("@Prefix", SqlDbType.NVarChar, 2, swipePrefix);

            DataTable dt = ExecuteDataTable("GCUSP_SearchEntryPoints", CommandType.StoredProcedure);
            List<EntryPointDetail> entryPoints = new List<EntryPointDetail>();

            foreach (DataRow dr in dt.Rows)
            {
                EntryPointDetail entryPoint = new EntryPointDetail()
                {
                    Id = Convert.ToString(dr[ID]),
                    Description = Convert.ToString(dr[Description]),
                    SiteId = Convert.ToString(dr[SiteID]),
                    SwipeReaderPrefix = Convert.ToString(dr[SwipeDecoderPrefix])
                };
                entryPoints.Add(entryPoint);
            }
            return entryPoints;
        }

        /// <summary>Get a count of the entry point profiles, if search is supplied then the query becomes filtered</summary>
        /// <param name="search">optional search term to filter with</param>
        /// <param name="entryPointID">Optional id of an entry point, will also indicate if the profile is applied to it</param>
        /// <returns>The number of profiles applicable</returns>
        public int GetEntryPointProfilesCount(string search, string entryPointID)
        {
            this.ResetParameters();
            this.SetInputParameter("@Search", SqlDbType.NVarChar, 25, search);
            this.SetInputParameter("@EntryPointID", SqlDbType.NVarChar, 15, entryPointID);

            // A null result from the procedure becomes 0 through Convert.ToInt32.
            int count = Convert.ToInt32(ExecuteScalar("GCUSP_SearchEntryPointProfilesCount"));
            return count;
        }

        /// <summary>Applies a profile to an entry point</summary>
        /// <param name="entryPointId">the id of the entry point</param>
        /// <param name="profileId">the id of the profile to apply</param>
        public void UpdateEntryPointWithProfile(string entryPointId, string profileId)
        {
            this.ResetParameters();
            this.SetInputParameter("@EntryPointID", SqlDbType.NVarChar, 15, entryPointId);
            this.SetInputParameter("@ProfileID", SqlDbType.NVarChar, 15, profileId);

            this.ExecuteNonQuery("GCUSP_UpdateEntryPointWithProfile");
        }

        /// <summary>Removes the profile from all entry points</summary>
        /// <param name="profileId">the id of the profile to remove</param>
        public void RemoveProfileFromEntryPoints(string profileId)
        {
            this.ResetParameters();
            this.SetInputParameter("@ProfileID", SqlDbType.NVarChar, 15, profileId);

            this.ExecuteNonQuery("GCUSP_RemoveProfileFromEntryPoints");
        }

        public List<EntryPointDetail> GetEntryPointsForProfile(string profileId)
        {
            List<EntryPointDetail> entryPoints = new List<EntryPointDetail>();

            this.ResetParameters();
            this.SetInputParameter("@ProfileID", SqlDbType.NVarChar, 15, profileId);

            DataTable dt = this.ExecuteDataTable("GCUSP_GetEntryPointsForProfile", System.Data.CommandType.StoredProcedure);

            foreach (DataRow dr in dt.Rows)
            {
                EntryPointDetail ep = new EntryPointDetail()
                {
                    Id = Convert.ToString(dr[ID]),
                    Description = Convert.ToString(dr[Description]),
                    ProfileId = profileId,
                    SiteId = Convert.ToString(dr[SiteID])
                };
                entryPoints.Add(ep);
            }
            return entryPoints;
        }

        /// <summary>Gets a list of available prefixes for an entry point.</summary>
        /// <param name="siteId">the site id to search.</param>
        /// <param name="entryPointId">the entry point id to search.</param>
        /// <returns>A list of prefixes</returns>
        public List<int> GetAvailableEntryPointPrefixes(string siteId, string entryPointId)
        {
            List<int> prefixes = new List<int>();

            this.ResetParameters();
            this.SetInputParameter("@EntryPointId", SqlDbType.NVarChar, 15, entryPointId);
            this.SetInputParameter("@SiteId", SqlDbType.NVarChar, 15, siteId);

            DataTable dt = this.ExecuteDataTable("GCUSP_GetAvailableEntryPointPrefixes", System.Data.CommandType.StoredProcedure);

            foreach (DataRow dr in dt.Rows)
            {
                // Prefixes come back as integers, while entry points store them as text.
                prefixes.Add(Convert.ToInt32(dr["Prefix"]));
            }
            return prefixes;
        }

        /// <summary>Checks the prefix is unique for this entry point.</summary>
        /// <param name="siteId">the site id to search.</param>
        /// <param name="entryPointId">the entry point id to search.</param>
        /// <param name="prefix">the prefix to check</param>
        /// <param name="slaveNumber">the slave number, can be -1 for no card readers.</param>
        /// <returns>True if available</returns>
        public bool CheckEntryPointPrefixIsUnique(string siteId, string entryPointId, string prefix, int slaveNumber)
        {
            bool unique = false;
            this.ResetParameters();
            this.SetInputParameter("@EntryPointId", SqlDbType.NVarChar, 15, entryPointId);
            this.SetInputParameter("@Prefix", SqlDbType.NVarChar, 2, prefix);
            this.SetInputParameter("@SiteId", SqlDbType.NVarChar, 15, siteId);
            // A slave number of -1 stands for an entry point without card readers, as the
            // parameter doc states.
            this.SetInputParameter("@SlaveNumber", SqlDbType.Int, slaveNumber);

            DataTable dt = this.ExecuteDataTable("GCUSP_CheckUniqueEntryPointPrefix", System.Data.CommandType.StoredProcedure);

            // The prefix counts as unique only when exactly one row comes back and its Unique
            // value is 1. No rows, several rows or any other value all count as not unique.
            if (dt.Rows.Count == 1 && Convert.ToInt32(dt.Rows[0]["Unique"]) == 1) unique = true;

            return unique;
        }

        #endregion

        #region Data Access
        private EntryPointDetails ReadDataReader(SqlDataReader dr)
        {
            EntryPointDetails ret = new EntryPointDetails();

            ret.BookingEndingSoundFileName = Convert.ToString(dr[BookingEndingSoundFileName]);
            // Columns read through GetValue may hold database nulls. Columns read with Convert are
            // expected to always hold a value.
            ret.BookingsExitSwipeGracePeriod = GetValue<int>(BookingsExitSwipeGracePeriod, dr);
            ret.BookingSwipeGracePeriod = GetValue<int>(BookingsSwipeGracePeriod, dr);
            ret.IgnoreInfringements = Convert.ToBoolean(dr[CheckInfringementsInd]);
            ret.Description = Convert.ToString(dr[Description]);
            ret.DisplayFullScreenMugshotInd = Convert.ToBoolean(dr[DisplayFullScreenMugshotInd]);
            ret.DisplayPOSInd = Convert.ToBoolean(dr[DisplayPOSInd]);
            ret.DisplayReceptionInd = Convert.ToBoolean(dr[DisplayReceptionInd]);

            ret.DuplicateSwipeDuration = GetValue<int>(DuplicateSwipeDuration, dr);
            ret.DuplicateSwipeScope = GetValue<byte>(DuplicateSwipeScope, dr);
            ret.EntryAllowedSoundFileName = Convert.ToString(dr[EntryAllowedSoundFileName]);
            ret.EntryDeniedSoundFileName = Convert.ToString(dr[EntryDeniedSoundFileName]);
            ret.EntryInfPLSoundFileName = Convert.ToString(dr[EntryInfPLSoundFileName]);
            ret.EquipmentLocationId = Convert.ToString(dr[EquipmentLocationID]);
            ret.ExpiredSubscriptionInd = (EntrypointResponse)Convert.ToByte(dr[ExpiredSubscriptionsInd]);
            ret.EntryPointId = Convert.ToString(dr[ID]);
            ret.InvalidEntryTimeInd = (EntrypointResponse)Convert.ToByte(dr[InvalidEntryTimeInd]);
            ret.SwipeDecoderPrefix = Convert.ToString(dr[SwipeDecoderPrefix]);

            ret.BarrierDevice = (BarrierDevice)Convert.ToByte(dr[Kwik440Ind]);
            // Read as a byte, so the stored slave number is 0 to 255 and the exposed one 1 to 256.
            int slaveNo = Convert.ToByte(dr[Kwik440SlaveNo]);
            // The reader's slave number is stored zero-based and exposed one-based, so a stored 0
            // is shown as slave 1. UpdateEntryPoint subtracts the 1 again, and both sides must
            // change together.
            slaveNo = slaveNo + 1;
            ret.CrcSlaveNo = slaveNo;
            ret.CrcDoorOpenTime = Convert.ToByte(dr[Kwik440DoorOpenTime]);

            ret.DoormanCode = GetValue<byte>(DoormanCode, dr);

            ret.MessagesInd = (EntrypointResponse)Convert.ToByte(dr[MessagesInd]);
            ret.MessagesOfficeInd = (EntrypointResponse)Convert.ToByte(dr[MessagesOfficeInd]);
            ret.NoSubscriptionInd = (EntrypointResponse)Convert.ToByte(dr[NoSubscriptionsInd]);

            ret.OpenDoorsForDuplicateSwipes = Convert.ToBoolean(dr[OpenDoorsForDuplicateSwipes]);

            ret.PrimaryLinkUnpaidSalesInvoices = (EntrypointResponse)Convert.ToByte(dr[PrimaryLinkUnpaidSalesInvoicesInd]);
            ret.RecordAttendance = Convert.ToBoolean(dr[RecordAttendanceInd]);

            // This is the only column read with a fallback. If it cannot be converted, the error
            // is logged and the point denies entry for restricted products instead of failing the
            // whole read. Every other column conversion throws to the caller.
            try
            {
                ret.RestrictedProductInd = (EntrypointResponse)Convert.ToByte(dr[RestrictedProductInd]);
            }
            catch (Exception ex)
            {
                AppException.LogError("Error in EntryPoints.ReadDataReader", ex);
                ret.RestrictedProductInd = EntrypointResponse.DenyEntry;
            }
   
            ret.RestrictedSitesInd = (EntrypointResponse)Convert.ToByte(dr[RestrictedSitesInd]);
            ret.RestrictedSubscriptionInd = (EntrypointResponse)Convert.ToByte(dr[RestrictedSubscriptionsInd]);
            ret.SiteId = Convert.ToString(dr[SiteID]);
            ret.UnpaidSalesInvoicesInd = (EntrypointResponse)Convert.ToByte(dr[UnpaidSalesInvoicesInd]);
            ret.ProfileId = Convert.ToString(dr["ProfileID"]);
            // Always false here; only an applied profile can set it.
            ret.ApplyToAllCardIDs = false;
            ret.PelnorexReader = Convert.ToString(dr["PelnorexReader"]);

            // Marks the object as loaded from the database rather than new.
            ret.DataState = DataState.Loaded;

            return ret;
        }
        #endregion
    }
}
