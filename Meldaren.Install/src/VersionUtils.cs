using System;

namespace Meldaren.Install
{
    /// <summary>
    /// Turns a version string into a Version, returning null instead of throwing when the text is
    /// null, empty or not a valid version.
    /// </summary>
    public class VersionUtils
    {
        /// <summary>
        /// Parses the database version number.
        /// </summary>
        /// <param name="databaseVersionNumber">databaseVersionNumber.</param>
        /// <returns>
        /// A <see cref="Version" />
        /// </returns>
        public static Version ParseVersion(string databaseVersionNumber)
        {
            if (string.IsNullOrEmpty(databaseVersionNumber))
            {
                return null;
            }

            try
            {
                // Needs two to four dot-separated numbers, so "5" or "1.x" falls to the catch and
                // yields null.
                return new Version(databaseVersionNumber);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
