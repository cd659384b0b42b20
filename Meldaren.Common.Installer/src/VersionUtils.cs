/*
 * Parses version strings and decides whether scripts for a target version should run against a
 * database version.
 */
#region Usings

using System;

#endregion

namespace Meldaren.Common.Installer
{
    public static class VersionUtils
    {
        public static Version ParseVersion(string databaseVersionNumber)
        {
            if (string.IsNullOrEmpty(databaseVersionNumber))
            {
                return null;
            }
            // Null, empty, or strings the Version constructor rejects, such as "1" or "1.2.x",
            // yield null rather than an exception.
            try
            {
                return new Version(databaseVersionNumber);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static bool CompareVersionNumbers(Version databaseVersion, Version versionNumber,
            bool reapplyScriptsWhenVersionNumberMatches)
        {
            var returnValue = false;
            // A null database version always means run; otherwise 1.2 against 1.3 gives true, 1.3
            // against 1.3 only with the reapply flag, and 1.4 against 1.3 gives false.
            if (databaseVersion == null)
            {
                returnValue = true;
            }
            else
            {
                int versionComparison = databaseVersion.CompareTo(versionNumber);
                if (versionComparison < 0 || (versionComparison == 0 && reapplyScriptsWhenVersionNumberMatches))
                {
                    returnValue = true;
                }
            }
            return returnValue;
        }
    }
}
