/*
 * Declares the lower-level till operations and the card swipe kinds. Writes here take site, PC and
 * user identifiers explicitly and return a TillResponse, except Delete, which returns only a bool.
 */
using AccessControl.Models;
using AccessControl.ResponseTypes;
using System.Collections.Generic;
using System.Net.Http;
using System.Web;
using Newtonsoft.Json;
using System.Web.SessionState;

namespace AccessControl.Helpers
{
    public interface ITillHelper
    {
        TillResponse SaveAs(Till till, string parentTillName, string siteId, int pcId, string userId);
        bool Delete(int tillId, string siteId, int pcId, string userId);
        TillResponse Save(Till till, List<TillDetail> tillItems, bool isEdited, string siteId, int pcId, string userId);
        /// <summary>
        /// Unlike ITillManager.GetTillDetail, this takes the user name and PC id, and has no
        /// defaults for isConfig or deviceType.
        /// </summary>
        TillResponse GetTillDetail(int tillId, string tillName, string siteId, string userName, int PCID, bool isConfig, string deviceType);
        List<Till> GetTills(string siteId, int deviceTypeId);
        List<Till> FilterTills(string siteGroupId, string deviceTypeName, string description);

        List<TillItemType> GetTillItemTypes();
        Till GetTill(int tillId);
        bool IsTillAlreadyExist(string tillName);
    }
	
	/// <summary>
	/// IntegratedAccess has the same value 0 as Member, so the two compare equal and a stored 0
	/// cannot tell them apart.
	/// </summary>
	public enum SwipeTypes
    {
        /// <summary>
        /// -1 keeps Unknown outside the 0 to 4 range used by the recognised kinds.
        /// </summary>
        Unknown = -1,
        Member = 0,
        Booking = 1,
        Subscription = 2,
        Product = 3,
        Barcode = 4,
        // A plain member card: it names no subscription, so the one the entry point check finds is used
        IntegratedAccess = Member
    }
}
