/*
 * Records, once per process, where the running module is installed. It collects the entry
 * assembly's name and four-part version, the application base directory and the machine name, and
 * writes them through SystemData only when all three strings are non-empty. When there is no entry
 * assembly, as under ASP.NET, it uses the assembly of the web application's base type instead. The
 * single shared instance sets its flag before doing any work, so a skipped or failed first attempt
 * is never repeated. Each helper logs its own exception through AppException.LogError and returns
 * null rather than throwing.
 */
using System;
using System.Reflection;
using System.Web;
using MeldaRen.Core.Data;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Errors;

namespace MeldaRen.Core.HelperClasses
{
    internal sealed class CurrentFileLocationForModule
    {
        /// <summary>
        /// Created eagerly, and the constructor is private, so this is the only instance and every
        /// caller shares its flag.
        /// </summary>
        private static readonly CurrentFileLocationForModule instance = new CurrentFileLocationForModule();
        /// <summary>
        /// Becomes true on the first call to WriteCurrentFileLocationToDatabase, even if that call
        /// writes nothing.
        /// </summary>
        private bool _isInitialized = false;

        private CurrentFileLocationForModule()
        {
        }

        public static CurrentFileLocationForModule Instance
        {
            get { return instance; }
        }

        private string GetCurrentFileLocation()
        {
            try
            {
                var currentFileLocation = AppDomain.CurrentDomain.BaseDirectory;
                return currentFileLocation;
            }
            catch (Exception ex)
            {
                AppException.LogError("Error getting current file location", ex);
                return null;
            }
        }

        private string GetModuleName(out string versionNumber)
        {
            versionNumber = null;

            try
            {
                var assembly = Assembly.GetEntryAssembly();
                // Assembly.GetEntryAssembly returns null in a hosted web process; the generated
                // application type derives from the site's own application class, so that class's
                // assembly stands in for the entry assembly.
                if (assembly == null && HttpContext.Current != null && HttpContext.Current.Handler != null)
                {
                    var applicationType = HttpContext.Current.ApplicationInstance.GetType();
                    if (applicationType.BaseType != null)
                    {
                        assembly = applicationType.BaseType.Assembly;
                    }
                }

                if (assembly != null)
                {
                    versionNumber = assembly.GetName().Version.ToString(4);
                    return assembly.GetName().Name;
                }

                return null;
            }
            catch (Exception ex)
            {
                AppException.LogError("Error getting module name", ex);
                return null;
            }
        }

        internal void WriteCurrentFileLocationToDatabase(BaseDataObject baseDataObject, string appId)
        {
            if (!_isInitialized)
            {
                try
                {
                    // Set before the lookups, so an exception below still stops later calls from
                    // trying again.
                    _isInitialized = true;
                    string versionNumber;
                    var moduleName = GetModuleName(out versionNumber);
                    var currentFileLocation = GetCurrentFileLocation();
                    var hostName = GetHostName();
                    // All three strings are required, but the version may still be null when it is
                    // passed on.
                    if (!string.IsNullOrEmpty(moduleName) && !string.IsNullOrEmpty(currentFileLocation) && !string.IsNullOrEmpty(hostName))
                    {
                        // The SystemData object is disposed as soon as its single write finishes.
                        using (var systemData = new SystemData(baseDataObject))
                        {
                            systemData.SetModuleFileLocation(moduleName, appId, hostName, currentFileLocation, versionNumber);
                        }
                    }
                }
                catch (Exception ex)
                {
                    AppException.LogError("Error writing current file location to database", ex);
                }
            }
        }

        private string GetHostName()
        {
            try
            {
                return Environment.MachineName;
            }
            catch (Exception ex)
            {
                AppException.LogError("Error getting host name", ex);
                return null;
            }
        }
    }
}
