/*
 * Business facade for tills: existence and site group checks, saving, deleting and reading tills,
 * their details, colour combinations and item types. Every method gets its ITillData from
 * GetTillData and passes its arguments straight through, so the actual rules live in the data
 * layer. The data object is created on first use from the constructor's connection settings, or
 * can be supplied through TillData beforehand.
 */
using System.Collections.Generic;

using MeldaRen.Core.Data;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Transport;

namespace MeldaRen.Core.Buisness
{
    public class Till : ITill, IBaseDataObject
    {
        #region Properties and Constructors

        private string _dbName;
        private string _serverName;
        private string _userId;
        private string _password;
        private bool _useTrustedSecurity;
        private string _applicationName;

        /// <summary>
        /// Only stores connection settings; nothing connects until GetTillData runs.
        /// </summary>
        public Till(string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
        {
            _dbName = dbName;
            _serverName = serverName;
            _userId = userId;
            _password = password;
            _useTrustedSecurity = useTrustedSecurity;
            _applicationName = applicationName;
        }

        /// <summary>
        /// Leaves the server name null, so GetTillData uses the default Data.Till constructor.
        /// </summary>
        public Till()
        { }

        #endregion

        #region Properties

        public string DbName
        {
            get { return _dbName; }
        }

        public string ServerName
        {
            get { return _serverName; }
        }

        /// <summary>
        /// A value set here before the first call is returned as is by GetTillData instead of a
        /// newly built one.
        /// </summary>
        public ITillData TillData { get; set; }

        #endregion

        #region Methods


        #region Get Data objects

        /// <summary>
        /// Returns data class
        /// </summary>
        public ITillData GetTillData()
        {
            if (TillData == null)
            {

                // A null or empty server name selects the default Data.Till; otherwise all six
                // settings are passed.
                if (string.IsNullOrEmpty(_serverName))
                {
                    TillData = new Data.Till();
                }
                else
                {

                    TillData = new Data.Till(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
                }


            }
            return TillData;
        }

        #endregion

        #region Check Till exist

        public bool IsTillAlreadyExist(string tillName)
        {
            ITillData tillData = GetTillData();
            return tillData.IsTillAlreadyExist(tillName);
        }

        #endregion

        #region Check current ID

        /// <summary>
        /// Validiates the till id
        /// </summary>
        /// <param name="tillId"></param>
        /// <param name="siteId"></param>
        /// <param name="deviceType"></param>
        public bool IsTillFromCurrentSiteGroupID(int tillId, string siteId, string deviceType)
        {
            ITillData tillData = GetTillData();
            return tillData.IsTillFromCurrentSiteGroupID(tillId, siteId, deviceType);
        }

        #endregion

        #region Save

        /// <summary>
        /// Passes the till and its detail rows, with siteId, userId and pcId, to the data layer and
        /// returns its result.
        /// </summary>
        public bool Save(Transport.Till till, List<TillDetail> tillDetails, string siteId, string userId, int pcId)
        {
            ITillData tillData = GetTillData();
            return tillData.Save(till, tillDetails, siteId, userId, pcId);
        }

        #endregion

        #region Delete

        public bool Delete(int tillId, string siteId, string userId, int pcId)
        {
            ITillData tillData = GetTillData();
            return tillData.Delete(tillId, siteId, userId, pcId);
        }

        #endregion

        #region Get Till

        /// <summary>
        /// Both the ID and the name go to the data layer, which decides how they pick the till.
        /// </summary>
        public List<TillDetail> GetTillDetail(int tillId, string tillName)
        {
            ITillData tillData = GetTillData();
            return tillData.GetTillDetail(tillId, tillName);
        }

        public List<TillColorCombo> GetRecentColorCombo()
        {
            ITillData tillData = GetTillData();
            return tillData.GetRecentColorCombo();
        }
        #endregion

        #region Get Item Types

        /// <summary>
        /// Defaults to TillType.EPOS.
        /// </summary>
        public List<TillItemType> GetTillItemTypes()
        {
            return GetTillItemTypes(TillType.EPOS);
        }

        public List<TillItemType> GetTillItemTypes(TillType tillType)
        {
            ITillData tillData = GetTillData();
            return tillData.GetTillItemTypes(tillType);
        }

        #endregion

        #region Get Tills

        /// <summary>
        /// Takes a numeric device type ID, whereas FilterTills takes a device type name.
        /// </summary>
        public List<Transport.Till> GetTills(string siteId, int deviceTypeId)
        {
            ITillData tillData = GetTillData();
            return tillData.GetTills(siteId, deviceTypeId);
        }

        /// <summary>
        /// Same TillType.EPOS default as GetTillItemTypes.
        /// </summary>
        public List<Transport.Till> FilterTills(string siteGroupId, string deviceTypeName, string description)
        {
            return this.FilterTills(siteGroupId, deviceTypeName, description, TillType.EPOS);
        }

        public List<Transport.Till> FilterTills(string siteGroupId, string deviceTypeName, string description, TillType tillType)
        {
            ITillData tillData = GetTillData();
            return tillData.FilterTills(siteGroupId, deviceTypeName, description, tillType);
        }

        public Transport.Till GetTill(int tillId)
        {
            ITillData tillData = GetTillData();
            return tillData.GetTill(tillId);
        }
        #endregion
        #endregion
    }
}
