/*
 * Declares till data access. It lists and filters tills by site, device type and optionally
 * TillType, and reads one till, its detail rows and item types. It also saves or deletes a till,
 * passing site, user and PC ids with each call.
 */
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Transport;
using System.Collections.Generic;

namespace MeldaRen.Core.Data
{
    public interface ITillData : IBaseDataObject
    {
        List<TillColorCombo> GetRecentColorCombo();

        List<TillDetail> GetTillDetail(int tillId, string tillName);

        List<TillItemType> GetTillItemTypes();

        List<TillItemType> GetTillItemTypes(TillType tillType);

        List<Transport.Till> GetTills(string siteId, int deviceTypeId);

        List<Transport.Till> GetTills(string siteId, int deviceTypeId, TillType tillType);

        List<Transport.Till> FilterTills(string siteGroupId, string deviceTypeName, string description);

        List<Transport.Till> FilterTills(string siteGroupId, string deviceTypeName, string description, TillType tillType);

        Transport.Till GetTill(int tillId);

        /// <summary>
        /// Save receives the till and its detail list together, so both go through one call rather
        /// than separate writes.
        /// </summary>
        bool Save(Transport.Till till, List<TillDetail> tillDetails, string siteId, string userId, int pcId);

        bool Delete(int tillId, string siteId, string userId, int pcId);

        bool IsTillAlreadyExist(string tillName);

        bool IsTillFromCurrentSiteGroupID(int tillId, string siteId, string deviceType);
    }
}
