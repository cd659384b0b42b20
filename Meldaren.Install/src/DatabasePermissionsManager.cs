/*
 * Brings SQL Server role permissions in line with a list of installed applications.
 * SetDatabasePermissions maps each requested name to an AppComponent carrying its role and
 * object-name prefixes, makes sure the role exists, then walks every scalar function, table-valued
 * function and stored procedure in the database. It grants EXECUTE or SELECT where the object
 * belongs to that application and revokes existing grants that no application sharing the role
 * claims. Each statement opens its own SqlManager connection from the constructor's server,
 * prefix, suffix and credentials, and names are placed into SQL text after escaping.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Meldaren.Install
{
    public class DatabasePermissionsManager
    {
        #region Constants
        /// <summary>
        /// Only GMC, MWS, UBM and AWS are used as switch labels in Initialise; they must stay upper
        /// case to match appName.ToUpper() there.
        /// </summary>
        public const string AWS_APP_NAME = "AWS";
        public const string EPOS_APP_NAME = "ePOS";
        public const string BIOMETRIC_APP_NAME = "Biometrics";
        public const string CONNECT_APP_NAME = "Connect";
        public const string GMC_APP_NAME = "GMC";
        public const string KIOSK_APP_NAME = "Kiosk";
        public const string MWS_APP_NAME = "MWS";
        public const string OR_APP_NAME = "OnlineRegistration";
        public const string PLUS2_APP_NAME = "Plus2";
        public const string UBM_APP_NAME = "UBM";
        #endregion

        #region Members
        /// <summary>
        /// Rebuilt by Initialise on each SetDatabasePermissions call and read by
        /// IsValidObjectNameForRole; several components can share one role, as Connect,
        /// OnlineRegistration, Plus2 and UBM all use RConnect.
        /// </summary>
        private List<AppComponent> _appComponents;
        private string _serverName;
        private string _databasePrefix;
        private string _databaseSuffix;
        private string _userId;
        private string _password;
        #endregion

        #region Constructors
        public DatabasePermissionsManager(string serverName, string databasePrefix, string databaseSuffix, string userId, string password)
        {
            _serverName = serverName;
            _databasePrefix = databasePrefix;
            _databaseSuffix = databaseSuffix;
            _userId = userId;
            _password = password;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Components are processed in list order, and revocation checks every component with the
        /// same role, so a shared role keeps objects another listed application claims. An empty
        /// list does nothing; unrecognised names are skipped.
        /// </summary>
        public void SetDatabasePermissions(List<string> appNames)
        {
            Initialise(appNames);
            foreach (AppComponent appComponent in _appComponents)
            {
                EnsureRoleExists(appComponent.RoleName);
                GrantObjectPermissionsForApp(appComponent);
            }
        }

        /// <summary>
        /// Checks again after creation and throws if the role is still missing, so a CreateRole
        /// that did not take effect is reported here.
        /// </summary>
        public void EnsureRoleExists(string roleName)
        {
            if (!RoleExists(roleName))
            {
                CreateRole(roleName);
            }
            if (!RoleExists(roleName))
            {
                throw new ApplicationException(string.Format("Unable to create role {0}", roleName));
            }
        }

        public bool RoleExists(string roleName)
        {
            string sql = string.Format("SELECT COUNT(*) FROM sysusers WHERE issqlrole = 1 AND name = '{0}'", EscapeSqlLiteral(roleName));
            // COUNT(*) comes back as an int; the role counts as existing only for exactly one
            // match.
            int roleCount = (int)ExecuteSqlScalar(sql);
            return (roleCount == 1);
        }

        public void CreateRole(string roleName)
        {
            // sp_addrole is run through ExecuteScalar and its result is discarded.
            string sql = string.Format("sp_addrole '{0}'", EscapeSqlLiteral(roleName));
            ExecuteSqlScalar(sql);
        }
        #endregion

        #region Private Methods
        private DataTable ExecuteSqlDataTable(string sql)
        {
            // A new connection is opened and disposed for every statement.
            using (SqlManager sqlManager = new SqlManager(_serverName, _databasePrefix, _databaseSuffix, _userId, _password))
            {
                sqlManager.Open();
                return sqlManager.ExecuteDataTable(sql);
            }            
        }

        private object ExecuteSqlScalar(string sql)
        {
            using (SqlManager sqlManager = new SqlManager(_serverName, _databasePrefix, _databaseSuffix, _userId, _password))
            {
                sqlManager.Open();
                return sqlManager.ExecuteScalar(sql);
            }
        }

        private void GrantObjectPermissionsForApp(AppComponent appComponent)
        {
            // For each function or procedure the query returns its name, whether this role is
            // joined to a sysprotects row of protecttype 205 whose action fits the object type,
            // and the action to use: SELECT for table-valued functions, EXECUTE otherwise.
            string sql = string.Format(@"
select so.name, 
CASE WHEN su.uid IS NULL THEN 0 ELSE 1 END AS hasPermission, 
CASE sp.action 
    WHEN 193 THEN 'SELECT'
    WHEN 224 THEN 'EXECUTE'
    ELSE CASE so.xtype WHEN 'TF' THEN 'SELECT' ELSE 'EXECUTE' END
END AS action
from sysobjects so
left outer join sysprotects sp
on so.id = sp.id
and sp.protecttype = 205
and (
	(so.xtype = 'FN' AND sp.action = 224)		--Scalar-valued functions
	or (so.xtype = 'TF' AND sp.action = 193)	--Table-valued functions
	or (so.xtype = 'P' AND sp.action = 224)	--Stored procs
	)
left outer join sysusers su
on su.uid = sp.uid
and su.name = '{0}'
where so.xtype in ('FN', 'TF', 'P')
order by 1
", EscapeSqlLiteral(appComponent.RoleName));

            DataTable table = ExecuteSqlDataTable(sql);
            foreach (DataRow row in table.Rows)
            {
                string objectName = (string)row["name"];
                // hasPermission is 1 only when the sysusers join found this role on the matching
                // row.
                bool hasPermission = (int)row["hasPermission"] == 1;
                string action = (string)row["action"];
                // A grant is revoked when the object belongs to no application sharing the role. A
                // missing grant is added only when the object does belong to it.
                if (hasPermission)
                {
                    // An existing grant stays when any component with the same role claims the
                    // object, not just this one.
                    if (!IsValidObjectNameForRole(appComponent.RoleName, objectName))
                    {
                        RevokePermission(objectName, appComponent.RoleName, action);
                    }
                }
                else
                {
                    // Only this component's own prefixes decide whether a missing grant is added.
                    if (appComponent.IsValidObjectName(objectName))
                    {
                        GrantPermission(objectName, appComponent.RoleName, action);
                    }
                }
            }
        }

        private void GrantPermission(string objectName, string roleName, string action)
        {
            // The action comes from the query as SELECT or EXECUTE; both names are bracketed with
            // any ] doubled.
            string sql = string.Format("GRANT {0} ON [{1}] TO [{2}]", action, EscapeSqlIdentifier(objectName), EscapeSqlIdentifier(roleName));
            ExecuteSqlScalar(sql);
        }

        private void RevokePermission(string objectName, string roleName, string action)
        {
            string sql = string.Format("REVOKE {0} ON [{1}] TO [{2}]", action, EscapeSqlIdentifier(objectName), EscapeSqlIdentifier(roleName));
            ExecuteSqlScalar(sql);
        }

        private bool IsValidObjectNameForRole(string roleName, string objectName)
        {
            foreach (AppComponent component in _appComponents)
            {
                if (component.RoleName == roleName && component.IsValidObjectName(objectName))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Doubles single quotes for use inside a '...' literal: O'Neil becomes O''Neil; null stays
        /// null.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Doubles each closing bracket so the name stays inside [ ]: a]b is written as [a]]b].
        /// </summary>
        private static string EscapeSqlIdentifier(string value)
        {
            return value == null ? null : value.Replace("]", "]]");
        }

        /// <summary>
        /// Matching is case-insensitive through ToUpper, and the caller's spelling is kept as the
        /// component name. "OR" and "OnlineRegistration" give the same component; Plus2 passes null
        /// where the others pass GCUDF_ and GCUSP_. A name listed twice adds two components.
        /// </summary>
        private void Initialise(List<string> appNames)
        {
            _appComponents = new List<AppComponent>();
            foreach (string appName in appNames)
            {
                switch (appName.ToUpper())
                {
                    case "CONNECT":
                        _appComponents.Add(new AppComponent(appName, "RConnect", "CUDF_", "CUSP_", "GCUDF_", "GCUSP_"));
                        break;
                    case GMC_APP_NAME:
                        _appComponents.Add(new AppComponent(appName, "RGMC", "MC_", "MC_", "GCUDF_", "GCUSP_"));
                        break;
                    case "KIOSK":
                        _appComponents.Add(new AppComponent(appName, "RKiosk", "ZUDF_", "ZUSP_", "GCUDF_", "GCUSP_"));
                        break;
                    case MWS_APP_NAME:
                        _appComponents.Add(new AppComponent(appName, "RMWS", "MWSUDF_", "MWSUSP_", "GCUDF_", "GCUSP_"));
                        break;
                    case "OR":
                    case "ONLINEREGISTRATION":
                        _appComponents.Add(new AppComponent(appName, "RConnect", "ORUDF_", "ORUSP_", "GCUDF_", "GCUSP_"));
                        break;
                    case "PLUS2":
                        _appComponents.Add(new AppComponent(appName, "RConnect", "UDF_", "USP_", null, null));
                        break;
                    case UBM_APP_NAME:
                        _appComponents.Add(new AppComponent(appName, "RConnect", "UBMUDF_", "UBMUSP_", "GCUDF_", "GCUSP_"));
                        break;
                    case "BIOMETRICS":
                        _appComponents.Add(new AppComponent(appName, "RBiometric", "BMUDF_", "BMUSP_", "GCUDF_", "GCUSP_"));
                        break;
                    case AWS_APP_NAME:
                        _appComponents.Add(new AppComponent(appName, "RAWS", "AWUDF_", "AWUSP_", "GCUDF_", "GCUSP_"));
                        break;
                    case "EPOS":
                        _appComponents.Add(new AppComponent(appName, "RePOS", "EPUDF_", "EPUSP_", "GCUDF_", "GCUSP_"));
                        break;
                    default:
                        break;
                }
            }
        }
        #endregion
    }
}
