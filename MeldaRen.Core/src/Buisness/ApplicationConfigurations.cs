using System;
using System.Collections.Generic;
using System.Linq;
using MeldaRen.Core;
using MeldaRen.Core.Data;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Transport;

namespace MeldaRen.Core.Buisness
{	
	/// <summary>
	/// Facade over the Applications, AppConfigurations and AppConfigurationProperties data objects.
	/// Many methods ignore the instances built by the credentialed constructor and create
	/// default-connection data objects instead, so only some calls honour the database and server
	/// passed in.
	/// </summary>
	public class ApplicationConfigurations : IApplicationConfiguration, IBaseDataObject
	{
		#region Properties
		private string _dbName;
		public string DbName
		{
			get
			{
				return _dbName;
			}
		}
		private string _serverName;
		public string ServerName
		{
			get
			{
				return _serverName;
			}
		}
		#endregion
		
		#region Constructors
		/// <summary>
		/// Leaves every data object null. Methods that use the "?? new" pattern then create
		/// default-connection instances on first use.
		/// </summary>
		public ApplicationConfigurations()
		{
		}

		/// <summary>
		/// An empty or null userId selects the data objects' own connection constructors, and
		/// password, useTrustedSecurity and applicationName are then not passed on. Any non-empty
		/// userId passes all six values through.
		/// </summary>
		public ApplicationConfigurations(string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
		{
            _dbName = dbName;
            _serverName = serverName;
            if (string.IsNullOrEmpty(userId))
            {
                Applications = new Applications(dbName, serverName);
                AppConfigurations = new AppConfigurations(dbName, serverName);
                AppConfigurationProperties = new AppConfigurationProperties(dbName, serverName);
            }
            else
            {
                Applications = new Applications(dbName, serverName, userId, password, useTrustedSecurity, applicationName);
                AppConfigurations = new AppConfigurations(dbName, serverName, userId, password, useTrustedSecurity, applicationName);
                AppConfigurationProperties = new AppConfigurationProperties(dbName, serverName, userId, password, useTrustedSecurity, applicationName);
            }
		}
		#endregion

        #region Data Object Properties

        private Applications Applications
        {
            get;
            set;
        }

        private AppConfigurations AppConfigurations
        {
            get;
            set;
        }

        private AppConfigurationProperties AppConfigurationProperties
        {
            get;
            set;
        }

        #endregion
        #region Business Functions

        /// <summary>
        /// Will Delete a categories configuration and all its related properties
        /// Never call this directly as it would make the system inconsistent, Instead Call DeleteAppConfigurationProperties() then DeleteAppConfiguration();
        /// </summary>
        /// <param name="areaId">Area Id, Please refer to AreaId Enumerator for availble Values</param>
        /// <returns>Boolean</returns>
        public bool DeleteAppConfiguration(int areaId)
        {
            //Delete the category
            bool success = new AppConfigurations().DeleteAppConfiguration(areaId);
            return success;
        }

        /// <summary>
        /// Will Delete a list of configuration properties
        /// </summary>
        /// <param name="applicationproperties">Properties to be deleted</param>
        public void DeleteAppConfigurationProperties(List<AppConfigurationProperty> applicationproperties)
        {
            // A null list throws; an empty list does nothing. Each property is deleted with its
            // own call, so a failure part way through leaves earlier deletions applied.
            foreach (var property in applicationproperties)
            {
                this.DeleteAppConfigurationProperty(property.AreaId, property.PropertyKey, property.PropertyGroup);
            }
           
        }

        /// <summary>
        /// Will Delete a configuration property for a particlar category
        /// </summary>
        /// <param name="areaId">Area Id, Please refer to AreaId Enumerator for availble Values</param>
        /// <param name="propertyKey">Unique name of the Property to be deleted</param>
        /// <param name="propertyGroup">Propert Group, Please refer to PropertyGroup Enumerator for availble Values</param>
        /// <returns>Boolean</returns>
        public bool DeleteAppConfigurationProperty(int areaId, string propertyKey, int propertyGroup)
        {
            //Delete the ApplicationProperties
            return new AppConfigurationProperties().DeleteAppConfigurationProperty( areaId, propertyKey, propertyGroup);
        }

        /// <summary>
        /// Returns an AppConfiguration class of the details of a particular category as per specifies by the areaId
        /// </summary>
        /// <param name="areaId">Area Id, Please refer to AreaId Enumerator for availble Values</param>
        /// <returns>AppConfiguration class</returns>
        public AppConfiguration GetAppConfigurationByAreaId(int areaId)
        {
            return new AppConfigurations().GetAppConfigurationByAreaId(areaId);
        }

        /// <summary>
        /// Returns an AppConfigurationProperty class of the details of a particular configuration property as per specifies by areaId,propertyKey & PropertyGroup
        /// </summary>
        /// <param name="areaId">Area Id, Please refer to AreaId Enumerator for availble Values</param>
        /// <param name="propertyKey">Unique name of the Property</param>
        /// <param name="propertyGroup">Propert Group, Please refer to PropertyGroup Enumerator for availble Values</param>
        /// <returns>AppConfigurationProperty class</returns>
        public AppConfigurationProperty GetAppConfigurationProperty(int areaId, string propertyKey, int propertyGroup)
        {
            return new AppConfigurationProperties().GetAppConfigurationProperty( areaId, propertyKey, propertyGroup);
        }

        /// <summary>
        /// Resolution of a site-specific value versus the default is left to the data object. The
        /// property is assigned lazily, so later calls on this instance reuse it.
        /// </summary>
        public AppConfigurationProperty GetAppConfigurationPropertyForSiteOrDefault(int areaId, string propertyKey, string siteId)
        {
            // Reuses the instance from the credentialed constructor when present, so the
            // configured database is honoured here, unlike most sibling methods.
            AppConfigurationProperties = AppConfigurationProperties ?? new AppConfigurationProperties();
            return AppConfigurationProperties.GetAppConfigurationPropertyForSiteOrDefault(areaId, propertyKey, siteId);
        }

        /// <summary>
        /// Returns an AppConfigurationProperty class of the details of a particular configuration property as per specifies by areaName,propertyKey,PropertyGroup,appId & appCategory
        /// </summary>
        /// <param name="areaName">Name of the Area</param>
        /// <param name="propertyKey">Unique name of the Property</param>
        /// <param name="propertyGroup">Propert Group, Please refer to PropertyGroup Enumerator for availble Values</param>
        /// <param name="appId">Application Id</param>
        /// <param name="appCategory">Module, Eg: Fitness CRM</param>
        /// <returns>AppConfigurationProperty class</returns>
        public AppConfigurationProperty GetAppConfigurationProperty(string areaName, string propertyKey, int propertyGroup, string appId, string appCategory)
        {
            // Area name, key and category are lowered before lookup, while appId is passed
            // unchanged. A null areaName, propertyKey or appCategory throws
            // NullReferenceException.
            return (AppConfigurationProperties ?? new AppConfigurationProperties()).GetAppConfigurationProperty (areaName.ToLower(), propertyKey.ToLower(), propertyGroup, appId, appCategory.ToLower());
        }

        /// <summary>
        /// Returns a list of AppConfigurationProperty class of all the configuration properties for a particular category as per specifies by areaId
        /// </summary>
        /// <param name="areaId">Area Id, Please refer to AreaId Enumerator for availble Values</param>
        /// <returns>List of AppConfigurationProperty class</returns>
        public List<AppConfigurationProperty> GetAppConfigurationPropertyByArea(int areaId)
        {
            // Same as passing privateOnly = false.
            return GetAppConfigurationPropertyByArea(areaId, false);
        }

        /// <summary>
        /// Returns a list of AppConfigurationProperty class of all the configuration properties for a particular category as per specifies by areaId
        /// </summary>
        /// <param name="areaId">Area Id, Please refer to AreaId Enumerator for availble Values</param>
        /// <param name="privateOnly">Return private properties only</param>
        /// <returns>List of AppConfigurationProperty class</returns>
        public List<AppConfigurationProperty> GetAppConfigurationPropertyByArea(int areaId, bool privateOnly)
        {
            AppConfigurationProperties = AppConfigurationProperties ?? new AppConfigurationProperties();
            return AppConfigurationProperties.GetAppConfigurationPropertyByArea(areaId, privateOnly);
        }

        /// <summary>
        /// Returns a list of AppConfiguration class of all a particluar Category as per specifies by Category
        /// </summary>
        /// <param name="category">Module, Eg: Fitness CRM</param>
        /// <returns>List of AppConfiguration class</returns>
        public List<AppConfiguration> GetAppConfigurationsByCategory(string category)
        {
            return new AppConfigurations().GetAppConfigurationsByCategory(category);
        }

        /// <summary>
        /// Returns a list of AppConfiguration class of all a particluar Category and Application Id as per specifies by Category
        /// </summary>
        /// <param name="category">Module, Eg: Fitness CRM</param>
        /// <param name="applicationId">Application Id, Eg: Universal Access</param>
        /// <returns>List of AppConfiguration class</returns>
        public List<AppConfiguration> GetAppConfigurationsByCategoryAndApplicationId(string category, string applicationId)
        {
            return new AppConfigurations().GetAppConfigurationsByCategoryAndApplicationId(category,applicationId);
        }

        /// <summary>
        /// Returns a an Application class of all details of the application as per specifies by applicationId
        /// </summary>
        /// <param name="applicationId">Applicationid, Please refer to the ApplicationId enumerator for available Values</param>
        /// <returns>Application Class</returns>
        public Application GetApplicationInfo(string applicationId)
        {
            // Always uses a default-connection Applications. GetApplicationDetails is the variant
            // that honours constructor credentials.
            var app = new Applications();
            return app.GetApplicationById(applicationId);
        }

        /// <summary>
        /// Returns a an Application class of all details of the application as per specifies by applicationId
        /// </summary>
        /// <param name="applicationId">Applicationid, Please refer to the ApplicationId enumerator for available Values</param>
        /// <returns>Application Class</returns>
        public Application GetApplicationDetails(string applicationId)
        {
            // Builds the full application tree: the application, each configuration area for it,
            // and each area's properties. It returns null when the application is not found.
            Applications app = Applications ?? new Applications();
            Application appDetails = app.GetApplicationById(applicationId);

            if (appDetails != null)
            {
                AppConfigurations appConfigs = AppConfigurations ?? new AppConfigurations();
                List<AppConfiguration> appConfig = appConfigs.GetAppConfigurationByApplicationId(appDetails.Id);

                if (appConfig != null && appConfig.Count > 0)
                {
                    foreach (AppConfiguration item in appConfig)
                    {
                        // Evaluated once per area, but it resolves to the same instance whenever
                        // the constructor populated it.
                        AppConfigurationProperties appProperties = AppConfigurationProperties ?? new AppConfigurationProperties();

                        List<AppConfigurationProperty> propertyList = appProperties.GetAppConfigurationPropertyByArea(item.AreaId);

                        // Mutates the returned AppConfiguration objects in place. A null
                        // propertyList would throw here, since AddRange rejects null.
                        item.AppConfigurationProperties.AddRange(propertyList);
                        appDetails.ApplicationConfigurations.Add(item);
                    }
                }
            }

            return appDetails;
        }

        /// <summary>
        /// Returns a List of AppConfigurationProperty of all application properties for a particular application and category
        /// </summary>
        /// <param name="applicationId">Applicationid, Please refer to the ApplicationId enumerator for available Values</param>
        /// <param name="areaName">Name of the Area</param>
        /// <param name="category">Module Eg: UA CRM</param>
        /// <returns>List of AppConfigurationProperty class</returns>
        public List<AppConfigurationProperty> GetApplicationProperties(string applicationId, string areaName,  string category)
        {
            // Returns an empty list rather than null when the application, its configurations or
            // the matching area are missing.
            Applications app = Applications ?? new Applications();
            Application appDetails = app.GetApplicationById(applicationId);
            if (appDetails != null)
            {
                AppConfigurations appConfigs = AppConfigurations ?? new AppConfigurations();
                List<AppConfiguration> appConfig = appConfigs.GetAppConfigurationByApplicationId(appDetails.Id);

                if (appConfig != null && appConfig.Count > 0)
                {
                    // Name and category are matched case-insensitively under the current culture,
                    // and the first match wins if several areas share a name and category.
                    AppConfiguration item = appConfig.FirstOrDefault(c => string.Equals(c.Name, areaName, StringComparison.CurrentCultureIgnoreCase) && string.Equals(c.Category, category, StringComparison.CurrentCultureIgnoreCase));
                    if (item != null)
                    {
                        return (AppConfigurationProperties ?? new AppConfigurationProperties()).GetAppConfigurationPropertyByArea(item.AreaId);
                    }
                }
            }
            return new List<AppConfigurationProperty>();
        }

        /// <summary>
        /// Returns a List of Application class of all available applications as per specifid by applicationType
        /// </summary>
        /// <param name="applicationType">Applicationtype, Please refer to the ApplicationType enumerator for available Values</param>
        /// <returns>List of Application class</returns>
        public List<Application> GetApplicationsByType(string applicationType)
        {
            // The type is upper-cased before lookup, so callers may pass any casing. A null value
            // throws.
            return new Applications().GetAppConfigurationsByApplicationType(applicationType.ToUpper());
        }

        /// <summary>
        /// Inserts a new configuration category
        /// Call the UpdateAppConfigurationProperties() method after this to insert the category properties
        /// </summary>
        /// <param name="applicationid">Application Id, Please refer to ApplicationId Enumerator for availble Values</param>
        /// <param name="areaId">Area Id, Please refer to AreaId Enumerator for availble Values</param>
        /// <param name="name">Description of the configuration category</param>
        /// <param name="parentArea">Parent Area, Place Parent Area, 0 if no Parent</param>
        /// <param name="category">Module Eg: UA CRM</param>
        /// <returns>Boolean</returns>
        public bool InsertAppConfiguration(string applicationid, int areaId, string name, int parentArea, string category)
        {
            // Caller supplies the AreaId. InsertNewAppConfiguration below omits it and returns the
            // id produced by the data layer.
            var appconfiguration = new AppConfiguration
            {
                ApplicationId = applicationid,
                AreaId = areaId,
                Name = name,
                ParentArea = parentArea,
                Category = category
            };
            
            return (AppConfigurations ?? new AppConfigurations()).InsertAppConfiguration(appconfiguration);
        }

        /// <summary>
        /// Inserts a new configuration category 
        /// Call the UpdateAppConfigurationProperties() method after this to insert the category properties
        /// </summary>
        /// <param name="applicationid">Application Id, Please refer to ApplicationId Enumerator for availble Values</param>
        /// <param name="name">Description of the configuration category</param>
        /// <param name="parentArea">Parent Area, Place Parent Area, 0 if no Parent</param>
        /// <param name="category">Module Eg: UA CRM</param>
        /// <returns>AreaId of the newly inserted Configuration category</returns>
        public int InsertNewAppConfiguration(string applicationid, string name, int parentArea, string category)
        {
            var appconfiguration = new AppConfiguration
            {
                ApplicationId = applicationid,
                Name = name,
                ParentArea = parentArea,
                Category = category
            };

            return (AppConfigurations ?? new AppConfigurations()).InsertNewAppConfiguration(appconfiguration);
        }

        /// <summary>
        /// Inserts a list of new configuration Properties
        /// </summary>
        /// <param name="applicationproperties">Properties to be inserted</param>
        public void InsertAppConfigurationProperties(List<AppConfigurationProperty> applicationproperties)
        {
            // Inserts one row per property with no rollback. SiteId is passed through, but
            // Description, HelpText and type name are not.
            foreach (var property in applicationproperties)
            {
                this.InsertAppConfigurationProperties(property.AreaId, property.PropertyKey, property.PropertyValue, property.PropertyGroup,property.SiteId);
            }
        }

        /// <summary>
        /// Inserts a new configuration Property
        /// </summary>
        /// <param name="areaId">Area Id, Please refer to AreaId Enumerator for availble Values</param>
        /// <param name="propertyKey">Unique name of the Property to be inserted</param>
        /// <param name="propertyValue">Value for the Property Type specifies as PropertyGroup</param>
        /// <param name="propertGroup">Propert Group, Please refer to PropertyGroup Enumerator for availble Values</param>
        /// <param name="siteId">Site Id</param>
        /// <returns>Boolean</returns>
        public bool InsertAppConfigurationProperties(int areaId,string propertyKey, string propertyValue, int propertGroup, string siteId)
        {
            var appconfigproperty = new AppConfigurationProperty
            {
                AreaId = areaId,
                PropertyGroup = propertGroup,
                PropertyKey = propertyKey,
                PropertyValue = propertyValue,
                SiteId=siteId
            };
            return new AppConfigurationProperties().InsertAppConfigurationProperties(appconfigproperty);
        }

        /// <summary>
        /// Inserts a new Application
        /// </summary>
        /// <param name="id">Id of the Application class</param>
        /// <param name="description">Description of the application</param>
        /// <param name="applicationType">Application Type, Please refer to the ApplicationType enumerator for available Values</param>
        /// <param name="version">Version Number of the applicaiton Module</param>
        /// <returns>Boolean</returns>
        public bool InsertApplication(string id, string description, string applicationType, string version)
        {
            var application = new Application
            {
                Id = id,
                Description = description,
                ApplicationType = applicationType,
                Version = version
            };
            return new Applications().InsertApplication (application);
        }

        /// <summary>
        /// Updates a configuration category
        /// Call the UpdateAppConfigurationProperties() method after this to update the category properties
        /// </summary>
        /// <param name="areaId">Area Id, Please refer to AreaId Enumerator for availble Values</param>
        /// <param name="applicationId">Application Id, Please refer to ApplicationId Enumerator for availble Values</param>
        /// <param name="name">Description of the configuration category</param>
        /// <param name="parentArea">Parent Area, Place Parent Area, 0 if no Parent</param>
        /// <param name="category">Module Eg: UA CRM</param>
        /// <returns>Boolean</returns>
        public bool UpdateAppConfiguration(int areaId, string applicationId, string name, int parentArea, string category)
        {
            return new AppConfigurations().UpdateAppConfiguration(areaId, applicationId, name, parentArea, category);
        }

        /// <summary>
        /// Updates and inserts a list of Properties for an application category
        ///  If the application category does not exist, it will need to be created first
        /// </summary>
        /// <param name="applicationproperties">Properties to be updated or inserted</param>
        public void UpdateAppConfigurationProperties(List<AppConfigurationProperty> applicationproperties)
        {
            // Upsert per property, including Description, HelpText and PropertyKeyTypeName. A
            // failing item stops the loop and leaves earlier items written.
            foreach (var property in applicationproperties)
            {
                this.UpdateAppConfigurationProperties(property.AreaId, property.SiteId, property.PropertyKey, property.PropertyValue, property.PropertyGroup,
                                                        property.Description, property.HelpText, property.PropertyKeyTypeName);
            }
        }

        /// <summary>
        /// Updates and inserts a Property for an application category
        ///  If the application category does not exist, it will need to be created first
        /// </summary>
        /// <param name="areaId">Area Id, Please refer to AreaId Enumerator for availble Values</param>
        /// <param name="siteId">Site Id</param>
        /// <param name="propertyKey">Unique name of the Property to be inserted</param>
        /// <param name="propertyValue">Value for the Property Type specifies as PropertyGroup</param>
        /// <param name="propertyGroup">Propert Group, Please refer to PropertyGroup Enumerator for availble Values</param>
        /// <returns>Boolean</returns>
        public bool UpdateAppConfigurationProperties(int areaId, string siteId, string propertyKey, string propertyValue, int propertyGroup)
        {
            // The overload without metadata leaves description, help text and type name to the
            // data layer's handling.
            return new AppConfigurationProperties().UpdateAppConfigurationProperties(areaId, siteId, propertyKey, propertyValue, propertyGroup);
        }

        /// <summary>
        /// Updates and inserts a Property for an application category
        ///  If the application category does not exist, it will need to be created first
        /// </summary>
        /// <param name="areaId">Area Id, Please refer to AreaId Enumerator for availble Values</param>
        /// <param name="siteId">Site Id</param>
        /// <param name="propertyKey">Unique name of the Property to be inserted</param>
        /// <param name="propertyValue">Value for the Property Type specifies as PropertyGroup</param>
        /// <param name="propertyGroup">Propert Group, Please refer to PropertyGroup Enumerator for availble Values</param>
        /// <param name="description">Description of the Property</param>
        /// <param name="helpText">Help text of the Property</param>
        /// <param name="propertyKeyTypeName">Type name of the Property</param>
        /// <returns>Boolean</returns>
        public bool UpdateAppConfigurationProperties(int areaId, string siteId, string propertyKey, string propertyValue, int propertyGroup, string description, string helpText, string propertyKeyTypeName)
        {
            return new AppConfigurationProperties().UpdateAppConfigurationProperties(areaId, siteId, propertyKey, propertyValue, propertyGroup, description, helpText, propertyKeyTypeName);
        }

        public List<LookupType> GetInstalledProductsName()
        {
            // Disposes the data object after the read, so the returned list must not depend on an
            // open connection.
            using (AppConfigurations productionData = new AppConfigurations())
            {
                return productionData.GetInstalledProductsName();
            }
        }

        public List<string> GetProductAppIds(string productName)
        {
            using (AppConfigurations productionData = new AppConfigurations())
            {
                return productionData.GetProductAppIds(productName);
            }
        }

        public List<string> GetAllAppIds()
        {
            using (AppConfigurations productionData = new AppConfigurations())
            {
                return productionData.GetAllAppIds();
            }            
        }

        public List<AppConfigArea> GetAreas(string appId)
        {
            using (AppConfigurations productionData = new AppConfigurations())
            {
                return productionData.GetAreas(appId);
            }
        }

        #endregion
        
        #region Lookup Values
        /// <summary>
        /// A lookup type either maps to a stored procedure name or is served from the generic
        /// lookup table. A null or empty name selects the table path.
        /// </summary>
        public List<LookupType> GetLookupValues(int lookupTypeId)
        {
            string dbProcedurename;
            // The name is fetched in its own scope so the connection is released before either
            // branch opens a new one.
            using (AppConfigurations data = new AppConfigurations())
            {
                dbProcedurename = data.GetLookupProcedureName(lookupTypeId);
            }
            
            if(string.IsNullOrEmpty(dbProcedurename))
            {
                using (AppConfigurations data = new AppConfigurations())
                {
                    return data.GetLookupValues(lookupTypeId);
                }
            }
            else
            {
                using (LookupTypes data = new LookupTypes())
                {
                    // Executes the procedure named by configuration data, so the stored name
                    // decides what runs.
                    return data.ExecuteLookupSP(dbProcedurename);
                }
            }
        }
        #endregion
        
    }
}
