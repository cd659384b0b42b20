/*
 * Holds an application's name, role and four name prefixes, and checks whether an object name
 * begins with any of those prefixes.
 */
namespace Meldaren.Install
{
    public class AppComponent
    {
        public string AppName { get; set; }
        public string RoleName { get; set; }
        public string UdfPrefix { get; set; }
        public string StoredProcedurePrefix { get; set; }
        public string CoreUdfPrefix { get; set; }
        public string CoreStoredProcedurePrefix { get; set; }

        /// <summary>
        /// Values are stored as given; null or empty prefixes are allowed and simply never match in
        /// IsValidObjectName.
        /// </summary>
        public AppComponent(string appName, string roleName, string udfPrefix, string storedProcedurePrefix, string coreUdfPrefix, string coreStoredProcedurePrefix)
        {
            AppName = appName;
            RoleName = roleName;
            UdfPrefix = udfPrefix;
            StoredProcedurePrefix = storedProcedurePrefix;
            CoreUdfPrefix = coreUdfPrefix;
            CoreStoredProcedurePrefix = coreStoredProcedurePrefix;
        }

        public bool IsValidObjectName(string objectName)
        {
            // Empty prefixes are skipped because StartsWith with an empty string matches every
            // name; for example, UdfPrefix "ab_" accepts "ab_calc". A null objectName throws once
            // a non-empty prefix is checked.
            if (!string.IsNullOrEmpty(UdfPrefix) && objectName.StartsWith(UdfPrefix))
            {
                return true;
            }
            if (!string.IsNullOrEmpty(StoredProcedurePrefix) && objectName.StartsWith(StoredProcedurePrefix))
            {
                return true;
            }
            if (!string.IsNullOrEmpty(CoreUdfPrefix) && objectName.StartsWith(CoreUdfPrefix))
            {
                return true;
            }
            if (!string.IsNullOrEmpty(CoreStoredProcedurePrefix) && objectName.StartsWith(CoreStoredProcedurePrefix))
            {
                return true;
            }
            // Reached when no prefix matches, so a component whose prefixes are all empty accepts
            // no name.
            return false;
        }
    }
}
