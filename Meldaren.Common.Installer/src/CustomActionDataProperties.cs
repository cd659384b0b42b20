using System;

namespace Meldaren.Common.Installer
{
    /// <summary>
    /// These are property names that own their own DATA property in terms of
    /// their being passed to a custom action using the CustomActionData .
    /// </summary>
    public static class CustomActionDataProperties
    {
        /// <summary>
        /// These strings are the keys used to pass values to a custom action through
        /// CustomActionData. ProductVersionProperty has the same text as
        /// MsiProperties.ProductVersionProperty.
        /// </summary>
        public const String DataSourceProperty = "datasource";

        public const String DatabasePrefixProperty = "databasename";

        public const String DatabaseUserProperty = "dbUser";

        public const String DatabasePasswordProperty = "dbPassword";

        public const String ApplicationIdProperty = "AppId";

        public const String ProductVersionProperty = "ProductVersion";
    }
}
