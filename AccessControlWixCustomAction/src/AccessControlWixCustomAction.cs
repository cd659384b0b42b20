using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;
using System.Text;
using Microsoft.Deployment.WindowsInstaller;
using Newtonsoft.Json;
using Meldaren.WebProtocol;
using System.Security.Principal;
using Meldaren.Install;

namespace AccessControlWixCustomAction
{
    public class CustomActionInstaller : BaseCustomActionInstaller
    {
        public CustomActionInstaller(string datasource, bool isSingleDb, string dbName, string dbUser, string dbPassword, string appId)
        {
            _logger = new CustomActionLogger(dbName);
            _targetDirectory = appId;
            _datasource = datasource;
            _dbname = dbName;
            _dbUser = dbUser;
            _dbPassword = dbPassword;
            _dbIsSingleDatabase = isSingleDb;
        }

        // ----------------------- public wrapper methods -------------------------------

        public Dictionary<string, string> CreateCoreFileList(string rootPath)
        {
            return base.CreateCoreFileList(rootPath);
        }

        public bool InstallAppScripts(string appName, Dictionary<string, string> fileList, Version appVersion, bool ignoreErrors, bool reapplyScriptsWhenVersionNumberMatches)
        {
            return base.InstallAppScripts(appName, fileList, appVersion, ignoreErrors, reapplyScriptsWhenVersionNumberMatches);
        }
        
        public void ExecuteConfigSql(string configSQL, string datasource, string dbname, string dbUser, string dbPassword)
        {
            base.ExecuteConfigSql(configSQL, datasource, dbname, dbUser, dbPassword);
        }

        internal bool UpdateSharedDatabaseVersion(string installingVersionString, string appName, out string errorMessage)
        {
            errorMessage = null;
            try
            {
                string databaseName = _dbIsSingleDatabase ? "Shared" : "dbo";
                string safeVersion = (installingVersionString ?? string.Empty).Replace("'", "''");
                string safeAppName = (appName ?? string.Empty).Replace("'", "''");
                string query = string.Format("Update {2}.Versions Set VersionNumber = '{0}', DateLastUpdatedUTC = GETUTCDATE() Where AppName = '{1}' \r\n                \r\n                IF NOT EXISTS (SELECT * FROM {2}.Versions WHERE appName = '{1}') \r\n                BEGIN \r\n                    INSERT INTO {2}.Versions(AppName,VersionNumber,DateFirstInstalledUTC,DateLastUpdatedUTC) Values('{1}', '{0}',GETUTCDATE(), GETUTCDATE())\r\n                END", safeVersion, safeAppName, databaseName); 
                using(SqlManager sqlMngr = new SqlManager(_datasource, _dbIsSingleDatabase, _dbname, "Shared", _dbUser, _dbPassword, false))
                {
                    sqlMngr.Open();
                    sqlMngr.ExecuteNonQuery(query);
                }
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
                return false;
            }
            return true;
        }
    }

    [DebuggerNonUserCode()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    internal class Resource
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resource()
        {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("AccessControlWixCustomAction.Resource", typeof(Resource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string Core_Members_SchemaDescription {
            get {
                return ResourceManager.GetString("Core_Members_SchemaDescription", resourceCulture);
            }
        }

        internal static string Core_Members_SP {
            get {
                return ResourceManager.GetString("Core_Members_SP", resourceCulture);
            }
        }
        
        internal static string Core_Members_Tables {
            get {
                return ResourceManager.GetString("Core_Members_Tables", resourceCulture);
            }
        }
        
        internal static string Core_Members_UDF {
            get {
                return ResourceManager.GetString("Core_Members_UDF", resourceCulture);
            }
        }
        
        internal static string Core_Pictures_SchemaDescription {
            get {
                return ResourceManager.GetString("Core_Pictures_SchemaDescription", resourceCulture);
            }
        }
        
        internal static string Core_Pictures_SP {
            get {
                return ResourceManager.GetString("Core_Pictures_SP", resourceCulture);
            }
        }

        internal static string Core_Shared_Database {
            get {
                return ResourceManager.GetString("Core_Shared_Database", resourceCulture);
            }
        }
                
        internal static string Core_Shared_DefaultData {
            get {
                return ResourceManager.GetString("Core_Shared_DefaultData", resourceCulture);
            }
        }
        
        internal static string Core_Shared_SchemaDescription {
            get {
                return ResourceManager.GetString("Core_Shared_SchemaDescription", resourceCulture);
            }
        }
        
        internal static string Core_Shared_SP {
            get {
                return ResourceManager.GetString("Core_Shared_SP", resourceCulture);
            }
        }
        
        internal static string Core_Shared_Tables {
            get {
                return ResourceManager.GetString("Core_Shared_Tables", resourceCulture);
            }
        }
        
        internal static string Core_System_DefaultData {
            get {
                return ResourceManager.GetString("Core_System_DefaultData", resourceCulture);
            }
        }

        internal static string Core_System_SchemaDescription {
            get {
                return ResourceManager.GetString("Core_System_SchemaDescription", resourceCulture);
            }
        }
        
        internal static string Core_System_SP {
            get {
                return ResourceManager.GetString("Core_System_SP", resourceCulture);
            }
        }
        
        internal static string Core_System_Tables {
            get {
                return ResourceManager.GetString("Core_System_Tables", resourceCulture);
            }
        }
        
        internal static string SecurityData {
            get {
                return ResourceManager.GetString("SecurityData", resourceCulture);
            }
        }
    }
}
