/*
 * Wraps TillManager for callers that work with till layouts, their items and item types. Each
 * public method builds a fresh TillManager from GetDatabaseContext() and AppId, so no manager
 * state survives between calls. Most methods pass the manager's result straight back.
 * GetTillItemTypes also filters the list against an application setting, and Save turns a failed
 * save into an exception. The only state kept across calls is the lazily created _config, which is
 * reused after its first use.
 */
using System;
using System.Collections.Generic;
using AccessControl.Core;
using AccessControl.Helpers;
using AccessControl.Models;
using AccessControl.Requests;
using AccessControl.Managers;
using AccessControl.ResponseTypes;
using System.Linq;

namespace AccessControl.Helpers
{
    public class TillHelper : ITillHelper
    {
        /// <summary>
        /// Passed to every TillManager this helper creates.
        /// </summary>
        public string AppId { get; set; }
        public bool UseCache { get; set; }

        public TillHelper(string appId, bool useCache, int dbConnectionIndex, bool useSupportSqlProfilerApplicationName)
        {
            AppId = appId;
            UseCache = useCache;
        }

  
        /// <summary>
        /// Null until the first GetTillItemTypes call. CheckRemoveAttendance then creates it and
        /// reuses it for the life of this helper.
        /// </summary>
        private ApplicationConfigHelper _config { get; set; }
        internal DatabaseContext GetDatabaseContext()
        {
            return null;
        }
        
        /// <summary>
        /// Delegates to the manager, which copies each stored item of the till into TillItemDetail.
        /// SaveAs uses the same manager lookup with tillId -1 to find a parent till by its name.
        /// </summary>
        public TillResponse GetTillDetail(int tillId, string tillName, string siteId, string userName, int PCID, bool isConfig,string deviceType)
        {
            TillManager objTillManager = new TillManager(GetDatabaseContext(), this.AppId);
            try
            {
                return objTillManager.GetTillDetail(tillId, tillName, siteId, isConfig, deviceType);
            }
            catch (ApplicationException ex)
            {
                throw ex;
            }
}

        public Till GetTill(int tillId)
        {
            TillManager objTillManager = new TillManager(GetDatabaseContext(), this.AppId);
            return objTillManager.GetTill(tillId);
        }

        /// <summary>
        /// The arguments go to the manager in the opposite order, deviceTypeId first and siteId
        /// second, to match the TillManager.GetTills signature.
        /// </summary>
        public List<Till> GetTills(string siteId, int deviceTypeId)
        {
            TillManager objTillManager = new TillManager(GetDatabaseContext(), this.AppId);
            return objTillManager.GetTills(deviceTypeId, siteId);
        }

        public List<Till> FilterTills(string siteGroupId, string deviceTypeName, string description)
        {
            TillManager objTillManager = new TillManager(GetDatabaseContext(), this.AppId);
            return objTillManager.FilterTills(siteGroupId, deviceTypeName, description);
        }

        /// <summary>
        /// The response is returned only when the manager reports success; a false result becomes a
        /// plain exception instead. The manager itself throws before saving when isEdited is false
        /// and a till with the same name already exists.
        /// </summary>
        public TillResponse Save(Till till, List<TillDetail> tillItems, bool isEdited, string siteId, int pcId, string userId)
        {
            TillResponse response = new TillResponse();
             string errorMessage = String.Empty;
            TillManager objTillManager = new TillManager(GetDatabaseContext(), this.AppId);
            response.IsSuccess = objTillManager.Save(till, tillItems, isEdited, siteId, pcId, userId, ref errorMessage);
            response.ErrorMsg = errorMessage;
            if (response.IsSuccess)
            {
                return response;
            }
            else
            {
                throw new Exception();
            }
        }

        /// <summary>
        /// Unlike Save, a false result is handed back in IsSuccess rather than thrown. The manager
        /// copies the parent till's items, looked up by name, onto the new till and saves with
        /// isEdited false, so the duplicate-name check applies.
        /// </summary>
        public TillResponse SaveAs(Till till, string parentTillName, string siteId, int pcId, string userId)
        {
            TillResponse response = new TillResponse();
             string errorMessage = String.Empty;
            TillManager objTillManager = new TillManager(GetDatabaseContext(), this.AppId);
            response.IsSuccess = objTillManager.SaveAs(till, parentTillName, siteId, pcId, userId, ref errorMessage);
            response.ErrorMsg = errorMessage;
            return response;
        }

        /// <summary>
        /// Returns the manager's result.
        /// </summary>
        public bool Delete(int tillId, string siteId, int pcId, string userId)
        {
            TillResponse response = new TillResponse();
            TillManager objTillManager = new TillManager(GetDatabaseContext(), this.AppId);
            response.IsSuccess = objTillManager.Delete(tillId, siteId, pcId, userId);
            return response.IsSuccess;
        }

       

        /// <summary>
        /// The manager returns the configuration item types; CheckRemoveAttendance may then replace
        /// the list with a filtered copy.
        /// </summary>
        public List<TillItemType> GetTillItemTypes()
        {
            TillManager objTillManager = new TillManager(GetDatabaseContext(), this.AppId);
            var listOfUsableTillItems = objTillManager.GetTillItemTypes();
            CheckRemoveAttendance(ref listOfUsableTillItems);
            return listOfUsableTillItems;
        }

        public bool IsTillAlreadyExist(string tillName)
        {
            TillManager objTillManager = new TillManager(GetDatabaseContext(), this.AppId);            
            return objTillManager.IsTillAlreadyExist(tillName);
        }

        /// <summary>
        /// Takes the list by ref because filtering builds a new list with ToList and reassigns the
        /// caller's variable; the list passed in is left unchanged. For example, a setting of
        /// "false" drops every item named "AttendanceGlobal", while "true", a missing value or an
        /// unparseable value keeps them all.
        /// </summary>
        private void CheckRemoveAttendance(ref List<TillItemType> tillitems)
        {
            _config = _config ?? new ApplicationConfigHelper();
            var attendance = _config.GetPropertyValue("ClassAttendanceWidget","InvokeAttendance");
            bool attenanceflag = true;
            // TryParse sets the flag to false on failure, so the default is restored then and only an
            // explicit "false" turns the filter on.
            if (!bool.TryParse(attendance, out attenanceflag)) attenanceflag = true;
            if (!attenanceflag)
            {
                tillitems = tillitems.Where(a => a.TillItemTypeName != "AttendanceGlobal").ToList();
            }
        }
    }
}
