namespace AccessControlWixCustomAction
{
    using System;

    using Microsoft.Deployment.WindowsInstaller;

    using Meldaren.Common.Installer;
    using Meldaren.Common.WixBaseCustomAction;

    /// <summary>
    /// Each entry point catches every exception, writes two log lines to the installer log and
    /// returns Failure, so no exception escapes to the installer.
    /// </summary>
    public class CustomActions : BaseCustomAction
    {
        /// <summary>
        /// Database name passed to CreateHelperInstances by every action that prepares the shared
        /// helper state.
        /// </summary>
        private const string DB_NAME = "Members";

        [CustomAction]
        public static ActionResult RunInstallDatabase(Session session)
        {
            try
            {
                var helper = new CustomActionHelper();

                // The first argument is passed as null; the helper gets the deferred
                // CustomActionData and the live session.
                ActionResult results = helper.RunInstallDatabase(null,session.CustomActionData, session);
                return results;

            }
            catch (Exception ex)
            {
                session.Log("Custom Action: Error in RunInstallDatabase:");
                session.Log("Custom Action: " + ex.Message);
                // Only the message is logged, not the stack trace or inner exceptions.
                return ActionResult.Failure;
            }
        }



        /// <summary>
        /// Runs the security installer
        /// </summary>
        /// <param name="session"></param>
        /// <returns></returns>
        [CustomAction]
        public static ActionResult RunSecurityInstaller(Session session)
        {
            try
            {
                var helper = new CustomActionHelper();
                // The shared SecurityInstaller is created once and reused by later actions in the
                // same process; it logs through InstallerSession, which a deferred action (a process
                // of its own) has not set up yet.
                InstallerSession = new InstallerSession(session);
                SecurityInstaller = SecurityInstaller ?? new SecurityInstaller(InstallerSession);
                ActionResult result = helper.RunSecurityInstaller(SecurityInstaller, null, session.CustomActionData, session);
                return result;
            }
            catch (Exception ex)
            {              
                session.Log("Custom Action: Error in RunSecurityInstaller:");
                session.Log("Custom Action: " + ex.Message);
                return ActionResult.Failure;
            }
        }

        /// <summary>
        /// Called by the Wix Setup project to set applicaiton values in the ini file
        /// </summary>
        /// <param name="session"></param>
        /// <returns></returns>
        [CustomAction]
        public static ActionResult RunSetIniValues(Session session)
        {
            try
            {
                // Prepares the shared InstallerSession for the "Members" database before the
                // helper reads it; the helper then works from InstallerSession rather than the raw
                // session.
                CreateHelperInstances(session, DB_NAME, true, false); 
                var helper = new CustomActionHelper();

                var data = session.CustomActionData;

                helper.RunSetIniValues(InstallerSession, data);
                
                // Always reports success once the helper returns; any failure must surface as an
                // exception to reach the catch and return Failure.
                return ActionResult.Success;
            }
            catch (Exception ex)
            {
                session.Log("Custom Action: Error in RunSetIniValues:");
                session.Log("Custom Action: " + ex.Message);
                return ActionResult.Failure;
            }
        }

        /// <summary>
        /// Called by the Wix Setup project to set applicaiton values in the Config Table
        /// </summary>
        /// <param name="session"></param>
        /// <returns></returns>
        [CustomAction]
        public static ActionResult RunSetConfigValues(Session session)
        {
            try
            {
                var helper = new CustomActionHelper();
                // The helper's own ActionResult is returned unchanged, so it decides success or
                // failure.
                return helper.RunSetConfigValues(null, session.CustomActionData, session);
            }
            catch (Exception ex)
            {
                session.Log("Custom Action: Error in RunSetConfigValues:");
                session.Log("Custom Action: " + ex.Message);
                return ActionResult.Failure;
            }
        }

        [CustomAction]
        public static ActionResult RunPostInstallTasks(Session session)
        {
            try
            {
                // The helper gets only InstallerSession and no CustomActionData, so this setup
                // call must run first.
                CreateHelperInstances(session, DB_NAME, true, false); 
                var helper = new CustomActionHelper();
                return helper.RunPostInstallTasks(InstallerSession);
            }
            catch (Exception ex)
            {
                session.Log("Custom Action: Error in RunPostInstallTasks:");
                session.Log("Custom Action: " + ex.Message);
                return ActionResult.Failure;
            }
        }


        /// <summary>
        /// Called by the Wix Setup project to set applicaiton values in the ini file for
        /// service installer
        /// </summary>
        /// <param name="session"></param>
        /// <returns></returns>
        [CustomAction]
        public static ActionResult RunSetIniValuesForServiceInstaller(Session session)
        {
            try
            {

                CreateHelperInstances(session, DB_NAME, true, false);                 
                // Despite its name, this flag is true when the "Installed" condition is false,
                // that is, when the product is not yet installed; the helper receives that value
                // as is.
                bool uninstalling = !session.EvaluateCondition("Installed", false);

                var helper = new CustomActionHelper();
                return helper.RunSetIniValuesForServiceInstaller(InstallerSession, session.CustomActionData, uninstalling);
            }
            catch (Exception ex)
            {
                session.Log("Custom Action: Error in RunSetIniValuesForServiceInstaller:");
                session.Log("Custom Action: " + ex.Message);
                return ActionResult.Failure;
            }
        }

        /// <summary>
        /// Called by the Wix Setup project to set applicaiton values in the
        /// Config Table for service installer
        /// </summary>
        /// <param name="session"></param>
        /// <returns></returns>
        [CustomAction]
        public static ActionResult RunSetConfigValuesForServiceInstaller(Session session)
        {
            try
            {
                //Need to add this here, as this dll will be loaded prior to the base dll being loaded
                AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);

                var helper = new CustomActionHelper();
                return helper.RunSetConfigValuesForServiceInstaller(null, session.CustomActionData, session);
            }
            catch (Exception ex)
            {
                session.Log("Custom Action: Error in RunSetConfigValuesForServiceInstaller:");
                session.Log("Custom Action: " + ex.Message);
                return ActionResult.Failure;
            }
        }

    }
}
