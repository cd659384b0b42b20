/*
 * Reads the four-part version of the AccessControl assembly as text and converts between Guid
 * values and strings.
 */
using System;
using System.Reflection;
using AccessControl.Core;
using AccessControl.Helpers;

namespace AccessControl.Helpers
{
    public class UtilityHelper
    {
        public String GetInstallingVersion()
        {
            Version installingVersion = null;

            // A failed load is swallowed here and reported below as one exception with a fixed
            // message.
            try
            {
                var assembly = Assembly.Load("AccessControl");
                installingVersion = assembly.GetName().Version;
            }
            catch (Exception)
            {
            }

            if (installingVersion == null)
                throw new Exception("Web Api dll version could not be read.");

            string installingVersionString = installingVersion.Major + "." + installingVersion.Minor + "." + installingVersion.Build + "." + installingVersion.Revision;
            return installingVersionString;
        }
        
        public Guid ConvertStringToGuid(String aString)
        {
            // The Guid constructor throws ArgumentNullException on null and FormatException on
            // text that is not a recognised Guid format.
            return new Guid(aString);
        }

        public String ConvertGuidToString(Guid aGuid)
        {
            // Uses the default "D" format: 32 lower-case hex digits in hyphenated groups.
            return aGuid.ToString();
        }
    }
}
