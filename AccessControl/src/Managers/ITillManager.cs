/*
 * Declares the manager-level till API. GetTillDetail defaults isConfig to true and deviceType to
 * "desktop". Save and SaveAs report success as a bool and pass failure text back through the ref
 * errorMessage.
 */
using System.Collections.Generic;
using System.Net.Http;
using AccessControl.ResponseTypes;
using AccessControl.Models;

namespace AccessControl.Managers
{
    public interface ITillManager
    {
       
        TillResponse GetTillDetail(int tillId, string tillName, string siteId, bool isConfig = true, string deviceType = "desktop");

        /// <summary>
        /// The arguments are device type first, then site, the reverse of ITillHelper.GetTills.
        /// </summary>
        List<Till> GetTills(int deviceTypeId,string siteId);

        List<Till> FilterTills(string siteGroupId, string deviceTypeName, string description);

        List<SiteGroup> GetSiteGroups();

        Till GetTill(int tillId);

        List<TillItemType> GetTillItemTypes();

        bool Save(Till till, List<TillDetail> tillItems, bool isEdited, string siteId, int pcID, string userId, ref string errorMessage);

        bool SaveAs(Till till, string parentTillName, string siteId, int pcID, string userId, ref string errorMessage);

        bool IsTillAlreadyExist(string tillName);
    }

    
}
