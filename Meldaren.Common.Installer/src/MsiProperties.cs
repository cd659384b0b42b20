using System;

namespace Meldaren.Common.Installer
{
    /// <summary>
    /// Properties that are set by the usermanager when either
    /// when logging in or creating the DB.
    /// </summary>
    public static class MsiProperties
    {
        /// <summary>
        /// The all-uppercase names are public Windows Installer properties, which can be set on the
        /// command line and carried from the UI sequence. The mixed-case names below are private
        /// properties.
        /// </summary>
        public const String SqlServerProperty = "SQLSERVER";

        public const String DbIsSingleDatabaseProperty = "DBISSINGLEDATABASE";

        public const String DBPrefixProperty = "DBPREFIX";

        public const String DBUserProperty = "DBUSER";

        public const String DBPasswordProperty = "DBPASSWORD";

        /// <summary>
        /// Product version for the current MSI
        /// </summary>
        public const String ProductVersionProperty = "ProductVersion";

        /// <summary>
        /// User input property
        /// </summary>
        public const String OriginalDatabaseProperty = "OriginalDatabase";

        /// <summary>
        /// MDF Attached DB
        /// </summary>
        public const String MdfPathProperty = "MDFPATH";

        /// <summary>
        /// LDF Attached DB
        /// </summary>
        public const String LdfPathProperty = "LDFPATH";
    }

    /// <summary>
    /// The member names are spelled as SQL Server's recovery model keywords. Renaming one changes
    /// its ToString() text.
    /// </summary>
    public enum RecoveryModel
    {
        FULL = 0,
        BULK_LOGGED = 1,
        SIMPLE = 2
    }
}
