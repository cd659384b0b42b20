/*
 * Reads activity groups through stored procedures and returns the rows as dictionaries, lists or
 * raw DataTables. No method passes parameters to the Execute calls directly. Instead, each method
 * that takes input first calls SetInputParameter on this instance, and most clear earlier values
 * with ResetParameters before doing so. The two dictionary methods key a Descriptions pair by the
 * group ID. The GetActivityGroups overloads return either ActivityGroup objects for a site or a
 * DataTable for a comma-joined ID list. The obsolete filter overload only packs its arguments into
 * an ActivityGroupsAndDescriptionsRequest and delegates to the request overload.
 */
using System;
using System.Linq;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Transport.QueryObjects;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Utilities;
using System.Collections.Generic;
using System.Data;

namespace MeldaRen.Core.Data
{
    /// <summary>
    /// Handles database calls for the ActivityGroup data access
    /// </summary>
    internal class ActivityGroups : BaseDataObject, IActivityGroupData
    {
        /// <summary>
        /// Constructor to create a new instance based on the passed in string
        /// </summary>
        /// <param name="dbName">Connection string for the database</param>
        /// <param name="serverName">Computer to connect to</param>
        /// <param name="userId">User's name to login with</param>
        /// <param name="password">User's password to login with</param>
        /// <param name="useTrustedSecurity">false if sql server authentication, true for windows authentication </param>
        /// <param name="applicationName">The name of the application instantiation this object.</param>
        public ActivityGroups(string dbName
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
        {}

        public ActivityGroups()
        {

        }

        /// <summary>
        /// Returns the list of all activity groups ids and descriptions
        /// 
        /// </summary>
        public Dictionary<string, Descriptions> GetActivityGroupsAndDescriptions()
        {
            // No input parameters are set here, so the procedure returns its full list. The reader
            // is disposed by the using block even when a conversion throws.
            using (var dr = ExecuteStoredProc("GCUSP_GetActivityGroupsAndDescriptions"))
            {
                var result = new Dictionary<string, Descriptions>();
                // Each row becomes one entry keyed by ID, and Dictionary.Add throws
                // ArgumentException if two rows share an ID. Convert.ToString turns a DBNull
                // column into an empty string, so a null second-language description arrives as
                // "".
                while (dr.Read())
                    result.Add(Convert.ToString(dr["ID"]),
                               new Descriptions
                                   {
                                       Description = Convert.ToString(dr["Description"]),
                                       SecondLanguageDescription = Convert.ToString(dr["SecondLanguageDescription"])
                                   });
                return result;
            }
        }

        /// <summary>
        /// Retrieve all ectivity group activities for a paticular site
        /// </summary>
        /// <param name="siteId"></param>
        public DataTable GetActivityGroupInfo(string siteId)
        {
            // Only @SiteId is supplied to the procedure, whereas the GetActivityGroups overload
            // below calls the same procedure and also sends @WebBookable.
            SetInputParameter("@SiteId", System.Data.SqlDbType.NVarChar, siteId);
            DataTable data = this.ExecuteDataTable("GCUSP_GetActivityGroupInfo", CommandType.StoredProcedure);
            return data;
        }

        /// <summary>
        /// Get the activity group info from the database, convert the results in to a list of activity group objects
        /// </summary>
        /// <param name="siteId"></param>
        public List<ActivityGroup> GetActivityGroups(string siteId, bool webBookable)
        {
            // Clears parameters from any earlier call on this instance, so a stale value does not
            // reach the procedure.
            ResetParameters();
            List<ActivityGroup> activityGroupList = new List<ActivityGroup>();
            SetInputParameter("@SiteId", System.Data.SqlDbType.NVarChar, siteId);
            SetInputParameter("@WebBookable", System.Data.SqlDbType.Bit, webBookable);
            // The procedure is the same one GetActivityGroupInfo calls. Here the rows are streamed
            // through a reader and mapped one by one instead of being loaded into a DataTable.
            using (IDataReader agDataReader = this.ExecuteStoredProc("GCUSP_GetActivityGroupInfo"))
            {
                while (agDataReader.Read())
                {
                    // The first three columns fall back to string.Empty when IsNotNull is false
                    // for them. WebComments goes through Convert.ToString, which also yields an
                    // empty string for DBNull.
                    ActivityGroup resultObject = new ActivityGroup()
                    {
                        ID = agDataReader["ID"].IsNotNull() ? agDataReader["ID"].ToString() : string.Empty
                        ,
                        Description = agDataReader["Description"].IsNotNull() ? agDataReader["Description"].ToString() : string.Empty
                        ,
                        SecondLanguageDescription = agDataReader["SecondLanguageDescription"].IsNotNull() ? agDataReader["SecondLanguageDescription"].ToString() : string.Empty
                        ,
                        WebComments = Convert.ToString(agDataReader["WebComments"])
                    };
                    
                    activityGroupList.Add(resultObject);
                }
            }

            // An empty list is returned when the procedure yields no rows; it is never null.
            return activityGroupList;
        }

        /// <summary>
        /// Returns details of the passed in activity groups in datatable format
        /// </summary>
        /// <param name="activityGroupIds">Array of activity group ids</param>
        public DataTable GetActivityGroups(IList<string> activityGroupIds)
        {
            // The Reset runs before the single @ActivityGroupIds parameter is set, so values from
            // an earlier call do not leak in.
            ResetParameters();
            DataTable dtData = null;
            // The IDs are sent as one comma-separated string, for example ["A1","B2"] becomes
            // "A1,B2". A null list and an empty list both send "".
            string agIds = activityGroupIds == null ? string.Empty : string.Join(",", activityGroupIds.ToArray());
            SetInputParameter("@ActivityGroupIds", SqlDbType.NVarChar, agIds);
            dtData = this.ExecuteDataTable("GCUSP_GetActivityGroupByIds", CommandType.StoredProcedure);
            return dtData;

        }

        /// <summary>
        /// Packs the positional arguments into a request object and delegates. Defaults used when
        /// the caller omits them are isInfringed = true, bookAllSlotsInd = 0 and type = 1.
        /// </summary>
        [Obsolete("Use public Dictionary<string, Descriptions> GetActivityGroupsAndDescriptions(Transport.QueryObjects.ActivityGroupsAndDescriptionsRequest request)")]
        public Dictionary<string, Descriptions> GetActivityGroupsAndDescriptions(
            string siteID
            , string activityDescription
            , string location
            , int advBookingPeriod
            , string priceLevelId
            , bool isInfringed = true
            , int bookAllSlotsInd = 0
            , int type = 1
            )
        {
            var criteria = new ActivityGroupsAndDescriptionsRequest
                {
                    SiteID = siteID,
                    ActivityDescription = activityDescription,
                    Location = location,
                    AdvanceBookingPeriod = advBookingPeriod,
                    PriceLevelId = priceLevelId,
                    IsInfringed = isInfringed,
                    BookAllSlotsInd = bookAllSlotsInd,
                    ActivityType = type,
                };

            return GetActivityGroupsAndDescriptions(criteria);
        }

        public Dictionary<string, Descriptions> GetActivityGroupsAndDescriptions(
            ActivityGroupsAndDescriptionsRequest request
            )
        {
            // Reading request members here throws NullReferenceException if request is null,
            // before any parameter is set.
            string siteID = request.SiteID;
            string activityDescription = request.ActivityDescription;
            string location = request.Location;
            int advBookingPeriod = request.AdvanceBookingPeriod;
            string priceLevelId = request.PriceLevelId;
            bool isInfringed = request.IsInfringed;
            int bookAllSlotsInd = request.BookAllSlotsInd;
            int type = request.ActivityType;

            ResetParameters();

            // SiteID is always sent, and as VarChar, even when it is null or empty.
            SetInputParameter("@SiteID", System.Data.SqlDbType.VarChar, siteID);

            // The description, location and price-level filters are only added when they are
            // non-empty, so an empty string means the parameter is absent rather than blank.
            if (!string.IsNullOrEmpty(activityDescription))
                SetInputParameter("@Description", System.Data.SqlDbType.NVarChar, activityDescription);

            if (!string.IsNullOrEmpty(location))
                SetInputParameter("@Location", System.Data.SqlDbType.NVarChar, location);
            
            if (!string.IsNullOrEmpty(priceLevelId))
                SetInputParameter("@PriceLevelId", System.Data.SqlDbType.NVarChar, priceLevelId);
            
            // The advance booking period is passed as @ActivityTimeSpanDays, together with the
            // slot flag, the activity type and the party-booking flag from the request.
            SetInputParameter("@ActivityTimeSpanDays", System.Data.SqlDbType.Int, advBookingPeriod);
            SetInputParameter("@BookAllSlotsInd", System.Data.SqlDbType.Int, bookAllSlotsInd);
            SetInputParameter("@Type", System.Data.SqlDbType.Int, type);
                SetInputParameter("@IncludePartyBookings", System.Data.SqlDbType.Bit, request.ReturnPartyBookings);

            // The result has the same ID-to-Descriptions shape as the parameterless
            // GetActivityGroupsAndDescriptions, and a duplicate ID makes Add throw.
            using (var dr = ExecuteStoredProc("GCUSP_GetActivityGroupsByFilter"))
            {

                var result = new Dictionary<string, Descriptions>();

                while (dr.Read())
                    result.Add(Convert.ToString(dr["ID"]),
                               new Descriptions
                               {
                                   Description = Convert.ToString(dr["Description"]),
                                   SecondLanguageDescription = Convert.ToString(dr["SecondLanguageDescription"])
                               });

                return result;
            }
        }
    }
}
