using System;
using System.Data.SqlClient;

namespace Meldaren.Common.Installer
{
    /// <summary>
    /// Provides an interface to any components that need to query/change
    /// SQL information and/or do so in a MSI environment.
    /// </summary>
    public interface ISqlInstaller
    {
        /// <summary>
        /// Creates a given database
        /// </summary>
        /// <param name="databaseName">Name of the database</param>
        /// <param name="scriptContent">The script content used to (re)build the database, if needed</param>
        /// <param name="replacingPrefix">
        /// Value of prefix in the SQL CONF to replace. This is needed because the SQL
        /// may have scripts with the prefix values embedded in the scripts such as
        /// a value to help create the database or to say certain statements apply
        /// to a certain db prefix. The content parameter will have values such
        /// as DORDALIOPrefix_db, DORDALIOPrefix_data, or same for DORDALIOPrefix_log...this parameter
        /// passes in the PREFIX value such as "TTP_"
        /// </param>
        /// <param name="credentialsEncrypted">If true, then the Sql credentials in the SQL should be already
        /// encrypted...if false, then the Sql credentials will be decrypted from their encryption first...this is for
        /// whether we're reading a file off disk (i.e. it's already encrypted) or Winforms (not encrypted) or if the
        /// install service is running (encrypted).</param>
        /// <returns>True to if the database already exists</returns>
        bool CreateDatabase(String databaseName, String scriptContent, String replacingPrefix, Boolean credentialsEncrypted = false);

        /// <summary>
        /// Determines if the DB already exists. (EPM.DB creation has special code to update
        /// values if this method is used)
        /// </summary>
        Boolean CreateDatabase(String databaseName, out Boolean alreadyExists, Boolean credentialsEncrypted = false);

        /// <summary>
        /// This overload has no shared-database flag. Use the two-argument form to choose where the
        /// version is read from.
        /// </summary>
        String GetDatabaseVersion(String appName);

        /// <summary>
        /// Gets the version of the database given the name of the Security
        /// application.
        /// </summary>
        /// <param name="appName">Name of the application in the Security db.</param>
        /// <param name="useSharedDatabaseForVersioning">
        /// This is needed since EPM has a *_Data db to hold
        /// the db version. Other apps don't have this luxury and so we'll use their tordaro_Security
        /// db's to store this info.
        /// </param>
        String GetDatabaseVersion(String appName, bool useSharedDatabaseForVersioning);

        /// <summary>
        /// This overload has no shared-database flag. Pass the same appName that GetDatabaseVersion
        /// is given, so the version read back later is the one written here.
        /// </summary>
        void UpdateDatabaseVersion(String version, bool updateConfiguration, String appName);

        /// <summary>
        /// Keep appName and useSharedDatabaseForVersioning the same as in the matching
        /// GetDatabaseVersion call. If they differ, the read and the write can address different
        /// stores, and a fresh update may look as if it never happened. The version is passed as a
        /// string, so give it the same format GetDatabaseVersion returns.
        /// </summary>
        void UpdateDatabaseVersion(string version, bool updateConfiguration, string appName, bool useSharedDatabaseForVersioning);

        /// <summary>
        /// dbAlreadyExists normally comes from CreateDatabase, either as its return value or its
        /// out parameter. That value is true when the database was already there, not when creation
        /// succeeded, so don't treat it as a success flag. replacingPrefix means the same as in
        /// CreateDatabase, for example "TTP_" for the DORDALIOPrefix_ placeholders in the script.
        /// </summary>
        void InstallScripts(string scriptContent, string replacingPrefix, bool dbAlreadyExists);

        /// <summary>
        /// Returns the connection info that can be used for this MSI
        /// </summary>
        /// <param name="credentialsEncrypted">
        /// If true, then the Sql user/password are already encrypted and can
        /// be read in directly; if false, then the Sql user/password encrypted
        /// value will be decrypted before using them.
        /// </param>
        SqlConnectionStringBuilder GetConnectionString(string dbName, Boolean credentialsEncrypted = false);

        /// <summary>
        /// Returns the connection info that can be used for this MSI
        /// </summary>
        /// <param name="credentialsEncrypted">
        /// If true, then the Sql user/password are already encrypted and can
        /// be read in directly; if false, then the Sql user/password encrypted
        /// value will be decrypted before using them.
        /// </param>
        /// <param name="useDBPrefix">
        /// use the prefix?  
        /// </param>
        SqlConnectionStringBuilder GetConnectionString(string dbName, Boolean useDBPrefix, Boolean credentialsEncrypted = false);

        /// <summary>
        /// Tests if a given db exists.
        /// </summary>
        /// <param name="db">Name/prefix of the Security db</param>
        /// <returns>True if a db with that name exists; false if it doesn't.</returns>
        Boolean DatabaseExists(String db);

        /// <summary>
        ///  Creates a DB, including setting the Recovery mode
        /// </summary>
        /// <returns>True to if the database already exists</returns>
        bool CreateDatabase(String databaseName, String scriptContent, String replacingPrefix, RecoveryModel recoveryModel, Boolean credentialsEncrypted = false);

        /// <summary>
        /// Returns the collation name to use for the given database
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "DataBase")]
        String GetDataBaseCollationName(string databaseName);

        /// <summary>
        /// Inserts an event source into the SQL security DB's 
        /// EventsSources table.
        /// </summary>
        void InsertEventSource(String eventSourceName, String eventId);
    }
}
