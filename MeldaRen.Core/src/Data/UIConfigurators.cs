/*
 * Reads screen-profile data from the database through stored procedures run by the inherited
 * BaseDataObject helpers. Each query method follows the same order on this instance:
 * ResetParameters, then one SetInputParameter per argument, then a single Execute call whose
 * result rows are turned into transport objects. The string constants are the column names read
 * from those result rows.
 */
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Data.DataEntities;
using MeldaRen.Core.Data.Map;
using MeldaRen.Core.Errors;
using MeldaRen.Core.Transport;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace MeldaRen.Core.Data
{
    public class UIConfigurators : BaseDataObject, IUIConfiguratorData
    {
        #region Data Members

        /// <summary>
        /// Column names of the result rows; if a stored procedure renames an output column, the
        /// matching constant here must change with it.
        /// </summary>
        public const string Id = "ScreenProfileId";
        public const string Name = "Screen Profile";
        public const string TemplateName = "Configuration Name";
        public const string PlaceHolderId = "PlaceHolderId";
        public const string DisplayOrder = "DisplayOrder";
        public const string WidgetName = "Widget Name";
        public const string WidgetDescription = "Widget Description";
        public const string PresentationType = "Presentation Type";

        #endregion Data Members

        #region Constructor

        /// <summary>
        /// Public constructor
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="serverName"></param>
        /// <param name="userId"></param>
        /// <param name="password"></param>
        /// <param name="useTrustedSecurity"></param>
        public UIConfigurators(string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
            : base(dbName, serverName, userId, password, useTrustedSecurity, applicationName)
        {
        }

        /// <summary>
        /// Uses the System database prefix instead of explicit server, database and credential
        /// arguments.
        /// </summary>
        public UIConfigurators() :
            base(DatabasePrefix.System)
        {
        }

        #endregion Constructor

        #region method

        /// <summary>
        /// Method to get the screen profile details
        /// </summary>
        /// <param name="screenProfileId"></param>
        /// <returns></returns>
        public UIScreenProfile GetScreenProfileDetails(Int32 screenProfileId)
        {
            // Returned even when nothing is found, so a missing profile yields an object with
            // default field values rather than null.
            UIScreenProfile screenProfile = new UIScreenProfile();

            ResetParameters();
            SetInputParameter("@screenProfileId", SqlDbType.Int, screenProfileId);            

            DataSet dsScreenProfile = this.ExecuteDataSet("GCUSP_GetScreenProfileDetails");
            List<ScreenProfileDetail> screenProfileDetails = new List<ScreenProfileDetail>();

            if (dsScreenProfile != null && dsScreenProfile.Tables.Count > 0 && dsScreenProfile.Tables[0].Rows.Count > 0)
            {
                // Header fields come from the first row only, because every row repeats them next
                // to one widget; for three rows returned for a profile, the header is read once
                // and three details are built.
                screenProfile.Id = Convert.ToInt32(dsScreenProfile.Tables[0].Rows[0][UIConfigurators.Id]);
                screenProfile.Name = dsScreenProfile.Tables[0].Rows[0][UIConfigurators.Name].ToString();
                screenProfile.TemplateName = dsScreenProfile.Tables[0].Rows[0][UIConfigurators.TemplateName].ToString();

                screenProfileDetails.AddRange(from DataRow dr in dsScreenProfile.Tables[0].Rows
                                              select new ScreenProfileDetail
                                              {
                                                  // Convert.ToInt32 throws on DBNull, and nothing in
                                                  // this method catches it, so the exception reaches
                                                  // the caller.
                                                  PlaceHolder = Convert.ToInt32(dr[UIConfigurators.PlaceHolderId]),
                                                  Name = dr[UIConfigurators.WidgetName].ToString(),
                                                  PresentationType = dr[UIConfigurators.PresentationType].ToString(),
                                                  DisplayOrder = Convert.ToInt32(dr[UIConfigurators.DisplayOrder])
                                              });

                screenProfile.Details = screenProfileDetails;
            }

            return screenProfile;
        }

        /// <summary>
        /// Method to get the screen profile.
        /// </summary>
        /// <param name="screenProfileId"></param>
        /// <param name="deviceTypeName"></param>
        /// <returns></returns>
        public List<ScreenProfile> GetScreenProfiles(int? screenProfileId = null, string deviceTypeName = null)
        {
            // Stays null when the procedure returns no rows, so callers receive null rather than
            // an empty list.
            List<ScreenProfile> screenProfiles = null;
            this.ResetParameters();

            // Both arguments default to null and are always set, so the procedure receives both
            // parameters on every call, null ones included.
            this.SetInputParameter("@ScreenProfileId", SqlDbType.Int, screenProfileId);
            this.SetInputParameter("@DeviceTypeName", SqlDbType.NVarChar, deviceTypeName);
            DataTable dt = this.ExecuteDataTable("GCUSP_GetScreenProfiles", CommandType.StoredProcedure);

            if (dt != null && dt.Rows.Count > 0)
                screenProfiles = ScreenProfileMap.Map(dt);

            return screenProfiles;
        }

        #endregion method
    }
}
