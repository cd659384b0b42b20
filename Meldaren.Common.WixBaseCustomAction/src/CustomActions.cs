/*
 * Exposes SetDatabaseCredentials as a WiX custom action. It sets up helper state through the base
 * class for the Members database, delegates the work to BaseCustomActionHelper, and turns any
 * exception into a logged Failure result.
 */
using System;
using Meldaren.Common.Installer;
using Meldaren.Install;
using MeldaRen.Cryptography.LoyaltyLink.Cryptography;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Web.Administration;

namespace Meldaren.Common.WixBaseCustomAction
{
    public class CustomActions : BaseCustomAction
    {
        #region Field Members

        /// <summary>
        /// Database name passed to CreateHelperInstances.
        /// </summary>
        private const string DB_NAME = "Members";

        #endregion

        [CustomAction]
        public static ActionResult SetDatabaseCredentials(Session session)
        {
            try
            {
                CreateHelperInstances(session, DB_NAME);
                var helper = new BaseCustomActionHelper();
                return helper.SetDatabaseCredentials(InstallerSession);
            }
            catch (Exception ex)
            {
                session.Log("Custom Action: Error in SetDatabaseCredentials:");
                session.Log("Custom Action: " + ex.Message);
                return ActionResult.Failure;
            }
        }
    }
}
