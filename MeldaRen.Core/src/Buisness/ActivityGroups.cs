using System;
using System.Collections.Generic;
using System.Data;
using MeldaRen.Core.Data;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.QueryObjects;
using MeldaRen.Core.Transport.ResultObjects;

namespace MeldaRen.Core.Buisness
{
    /// <summary>
    /// Business wrapper over the activity group data layer; it either takes an injected data object
    /// or connection settings used to build one on first need.
    /// </summary>
    public class ActivityGroups : IActivityGroup, IBaseDataObject
    {
        private readonly string _dbName;
        private readonly string _serverName;
        private readonly string _userId;
        private readonly string _password;
        private readonly bool _useTrustedSecurity;
        private readonly string _applicationName;

        private IActivityGroupData _activityGroupsData;

        #region Constructors

        public string DbName
        {
            get { return _dbName; }
        }

        public string ServerName
        {
            get { return _serverName; }
        }

        public ActivityGroups()
        {

        }

        /// <summary>
        /// The injected object is returned by GetActivityGroupsData and never replaced, so it
        /// serves every call routed through that method.
        /// </summary>
        public ActivityGroups(IActivityGroupData activityGroupsData)
        {
            _activityGroupsData = activityGroupsData;
        }

        public ActivityGroups(string dbName, string serverName, string userId, string password, bool useTrustedSecurity,
                              string applicationName)
        {
            _dbName = dbName;
            _serverName = serverName;
            _userId = userId;
            _password = password;
            _useTrustedSecurity = useTrustedSecurity;
            _applicationName = applicationName;
        }

        #endregion

        /// <summary>
        /// Get the activity Group data object
        /// </summary>
        /// <returns>IActivityGroupData - data class for the acyivity group</returns>
        internal IActivityGroupData GetActivityGroupsData()
        {
            // Built once and then cached; a null _serverName, as after the parameterless or
            // injecting constructor, selects the parameterless data class.
            if (_activityGroupsData == null)
            {
                if (_serverName == null)
                    _activityGroupsData = new MeldaRen.Core.Data.ActivityGroups();
                else
                    _activityGroupsData = new MeldaRen.Core.Data.ActivityGroups(_dbName,
                                                                             _serverName, _userId, _password,
                                                                             _useTrustedSecurity
                                                                             , _applicationName);
            }
            return _activityGroupsData;
        }

        private MeldaRen.Core.Data.ActivityGroups GetConcreteActivityGroupsData()
        {
            // Only the injecting constructor gives a data object of another type, and it leaves
            // _serverName null, so in its place the parameterless concrete one is built.
            return GetActivityGroupsData() as MeldaRen.Core.Data.ActivityGroups ?? new MeldaRen.Core.Data.ActivityGroups();
        }

        /// <summary>
        /// Get all activity Groups and the descriptions data
        /// </summary>
        /// <returns>Dictionary of type string , Details - a colelction of entities containg ID, Description, Secondary Language Description and comments</returns>
        public Dictionary<string, Descriptions> GetActivityGroupsAndDescriptions()
        {
            var data = GetActivityGroupsData();
            return data.GetActivityGroupsAndDescriptions();
        }

        /// <summary>
        /// Get all activity Groups and the descriptions data
        /// </summary>
        /// <param name="siteId">the site id related to the activityGroup</param>
        /// <returns>Dictionary of type string , Details - a colelction of entities containg ID, Description, Secondary Language Description and comments</returns>
        [Obsolete("Use public Dictionary<string, Descriptions> GetActivityGroupsAndDescriptions(Transport.QueryObjects.ActivityGroupsAndDescriptionsRequest request)")]
        public Dictionary<string, Descriptions> GetActivityGroupsAndDescriptions(
            string siteId,
            string activityDescription,
            string location,
            int advBookingPeriod,
            string priceLevelId,
            bool isInfringed = true,
            int bookAllSlotsInd = 0,
            int type = 1)
        {
            var data = GetActivityGroupsData();
            return data.GetActivityGroupsAndDescriptions(siteId, activityDescription, location, advBookingPeriod, priceLevelId, isInfringed, bookAllSlotsInd,type);
        }

        public Dictionary<string, Descriptions> GetActivityGroupsAndDescriptions(ActivityGroupsAndDescriptionsRequest request)
        {
            // The request overload exists only on the concrete data class, so for any other
            // IActivityGroupData a concrete data object is built from the stored settings.
            var data = GetConcreteActivityGroupsData();
            return data.GetActivityGroupsAndDescriptions(request);
        }

        /// <summary>
        /// Get the activity Group information for a site
        /// </summary>
        /// <returns>DataTable with the activity Group information</returns>
        public DataTable GetActivityGroupInfo(string siteId)
        {
            // This and the methods below use the injected or cached concrete data object, or one
            // built from the stored settings.
            var data = GetConcreteActivityGroupsData();
            return data.GetActivityGroupInfo(siteId);
        }

        /// <summary>
        /// Get the Activity Groups
        /// </summary>
        /// <param name="siteId">The Site Id</param>
        /// <param name="webBookableOnly">True to Fetch only WebBookable Activites, False to fetch all the Activites</param>
        public List<ActivityGroup> GetActivityGroups(string siteId, bool webBookableOnly)
        {
            var data = GetConcreteActivityGroupsData();
            return data.GetActivityGroups(siteId, webBookableOnly);
        }

        /// <summary>
        /// Get the Activity Groups for Certain Activity Group Id(s) 
        /// </summary>
        /// <param name="activityGroupIds">Activity Group Id(s) for which Activity Groups should be fetched</param>
        public IList<ActivityGroup> GetActivityGroups(IList<string> activityGroupIds)
        {
            var data = GetConcreteActivityGroupsData();

            var dataTable = data.GetActivityGroups(activityGroupIds);

            var result = new List<ActivityGroup>();
            // Convert.ToString maps DBNull columns to empty strings, so every field of the result
            // is set; an empty table gives an empty list.
            foreach (var row in dataTable.AsEnumerable())
            {
                var activityGroup = new ActivityGroup() {
                                                        ID = Convert.ToString(row["ID"]),
                                                        Description = Convert.ToString(row["Description"]),
                                                        SecondLanguageDescription = Convert.ToString(row["SecondLanguageDescription"]),
                                                        KioskComments = Convert.ToString(row["KioskComments"]),
                                                        WebComments = Convert.ToString(row["WebComments"])
                                                        };

                result.Add(activityGroup);
            }

            return result;
        }
    }
}
