using System;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Xml.Serialization;
using Microsoft.Deployment.WindowsInstaller;
using Meldaren.Common;
using Meldaren.Common.Installer;

namespace Meldaren.Common.WixBaseCustomAction
{
    /// <summary>
    /// Base class for installer custom actions
    /// </summary>
    public class BaseCustomAction
    {
        /// <summary>
        /// Static, so every custom action in the same AppDomain shares these helpers; the SQL and
        /// security helpers, once set, are reused by later calls instead of being rebuilt.
        /// </summary>
        public static IInstallerSession InstallerSession { get; set; }
        public static ISqlInstaller SqlInstaller { get; set; }
        public static ISecurityInstaller SecurityInstaller { get; set; }

        /// <summary>
        /// Sets up the installer helper instances
        /// </summary>
        /// <param name="session">The installer session</param>
        /// <param name="dbName">The database name</param>
        protected static void CreateHelperInstances(Session session, string dbName)
        {
            CreateHelperInstances(session, dbName, true, true);
        }

        /// <summary>
        /// Sets up the installer helper instances
        /// </summary>
        /// <param name="session">The installer session</param>
        /// <param name="dbName">The database name</param>
        /// <param name="checkPrerequisites">True if we should fail the install if required pre-reqs aren't installed</param>
        /// <param name="createSqlAndSecurityHelpers">True if we should create helpers for SQL and security</param>
        protected static void CreateHelperInstances(Session session, string dbName, bool checkPrerequisites, bool createSqlAndSecurityHelpers)
        {
            // Wraps the Session passed to this call, so each custom action logs through its own
            // session.
            InstallerSession = new InstallerSession(session);
            InstallerSession.Log("About to resolve assembly");
            // Subscribes again on every call, so repeated calls add the same handler more than
            // once and a single failed lookup can run it several times.
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;

            if (createSqlAndSecurityHelpers)
            {
                InstallerSession.Log("Initialize SqlInstaller");
                // Built only when none exists, so a later call with another dbName keeps the first
                // database name.
                SqlInstaller = SqlInstaller ?? new SqlInstaller(InstallerSession, true, dbName);

                InstallerSession.Log("Initialize SecurityInstaller");
                SecurityInstaller = SecurityInstaller ?? new SecurityInstaller(InstallerSession);
            }

            // Runs after the helpers are set up, so a failing prerequisite check can still log
            // through InstallerSession.
            if (checkPrerequisites)
            {
                var helper = new BaseCustomActionHelper();
                InstallerSession.Log("Going to check pre-req");
                helper.CheckPrerequisites(InstallerSession);
            }
        }

        /// <summary>
        /// Event handler for resolving assemblies
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="args">The arguments</param>
        /// <returns>The resolved assembly</returns>
        protected static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            // The handler can fire before or without CreateHelperInstances, so every log call
            // checks InstallerSession for null first.
            if (InstallerSession != null) InstallerSession.Log("About to resolve assembly");
            var name = new AssemblyName(args.Name);
            if (InstallerSession != null) InstallerSession.Log(string.Format("About to resolve assembly with name {0}", name));
            if (name.Name == "Newtonsoft.Json")
            {
                // Looks beside this custom action's own assembly, since the runtime's normal
                // probing did not find Newtonsoft.Json there.
                var fqfn = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Newtonsoft.Json.DLL");
                if (InstallerSession != null) InstallerSession.Log(string.Format("Attempting to resolve to path {0}", fqfn));
                if (!File.Exists(fqfn))
                {
                    if (InstallerSession != null) InstallerSession.Log(string.Format("File {0} does not exist", fqfn));
                }
                else
                {
                    if (InstallerSession != null) InstallerSession.Log(string.Format("File {0} exists", fqfn));
                }

                // The load is attempted even when the file is missing; the exception is logged and
                // swallowed so the runtime reports its own load failure.
                try
                {
                    if (InstallerSession != null) InstallerSession.Log(string.Format("About to load {0}", fqfn));
                    var assembly = Assembly.LoadFrom(fqfn);
                    if (InstallerSession != null) InstallerSession.Log(string.Format("{0} loaded", fqfn));
                    return assembly;
                }
                catch (Exception exc)
                {
                    if (InstallerSession != null) InstallerSession.Log(string.Format("Exception {0} loading file {1}", exc.Message, fqfn));
                }
                
                // Returning null tells the runtime this handler could not supply the assembly.
                return null;
            }

            return null;
        }
    }
}
