/*
 * Fetches UI screen profile data through an IUIConfiguratorData object that is created on first
 * use. The constructor only records connection settings; GetUIConfiguratorData later picks the
 * default UIConfigurators constructor when no server name is set, or passes all six settings
 * otherwise. Once created, or assigned through the internal UIConfiguratorData property, the same
 * data object serves every later call.
 */
using System.Collections.Generic;
using MeldaRen.Core.Buisness.BaseObjects;
using MeldaRen.Core.Data;

namespace MeldaRen.Core.Buisness
{
    public class UIConfigurator : BaseBusinessObject, IUIConfigurator
    {
        #region Fields

        private string _dbName = null;
        private string _serverName = null;
        private string _userId = null;
        private string _password = null;
        private bool _useTrustedSecurity = false;
        private string _applicationName = null;

        #endregion

        #region Database information

        /// <summary>
        /// Returns the constructor value, or null after the default constructor, as does
        /// ServerName.
        /// </summary>
        public string DbName
        {
            get { return _dbName; }
        }

        public string ServerName
        {
            get { return _serverName; }
        }

        #endregion


        /// <summary>
        /// Internal so code in the same assembly can supply the data object; a value set here is
        /// used instead of one built from the settings.
        /// </summary>
        internal IUIConfiguratorData UIConfiguratorData {get; set;}

        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public UIConfigurator()
        {
            
        }

       

        /// <summary>
        /// UIConfigurator constructor which takes speicified database and server names
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="serverName"></param>
        public UIConfigurator(string dbName, string serverName, string userId, string password
                                , bool useTrustedSecurity, string applicationName)
        {
            _dbName = dbName;
            _serverName = serverName;
            _userId = userId;
            _password = password;
            _useTrustedSecurity = useTrustedSecurity;
            _applicationName = applicationName;
        }

        #endregion

        private IUIConfiguratorData GetUIConfiguratorData()
        {
            if (UIConfiguratorData == null)
            {
                // A null server name and an empty one are both treated as unset.
                if (string.IsNullOrEmpty(_serverName))
                {
                    UIConfiguratorData = new UIConfigurators();
                }
                else
                {
                    UIConfiguratorData = new UIConfigurators(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
                }
            }

            return UIConfiguratorData;
        }
       


        #region IUIConfigurator Members

        /// <summary>
        /// Calls the UIConfigurator data class to get the screen profiles detail of the specified id.
        /// </summary>
        /// <param name="screenProfileId">Screen Profile Id</param>
        public MeldaRen.Core.Transport.UIScreenProfile GetScreenProfileDetails(int screenProfileId)
        {
            IUIConfiguratorData uiConfiguratorData = GetUIConfiguratorData();
            return uiConfiguratorData.GetScreenProfileDetails(screenProfileId);
        }

        /// <summary>
        /// Both filters default to null and are passed through unchanged; the data layer decides
        /// what a null filter means.
        /// </summary>
        public List<Data.DataEntities.ScreenProfile> GetScreenProfiles(int? screenProfileId = null, string deviceTypeName = null)
        {
            IUIConfiguratorData uiConfiguratorData = GetUIConfiguratorData();
            return uiConfiguratorData.GetScreenProfiles(screenProfileId, deviceTypeName);
        }

        #endregion
    }
}
