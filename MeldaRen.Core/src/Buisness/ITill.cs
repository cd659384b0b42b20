/*
 * Declares till management: saving and deleting tills with their details, name checks, lookups and
 * filters by site group, device type and TillType. It also reads recent colour combinations and
 * till item types, extends IBaseDataObject and exposes a settable ITillData.
 */
#region Namespaces

using System.Collections.Generic;
using MeldaRen.Core.Data;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Transport;

#endregion Namespaces

namespace MeldaRen.Core.Buisness
{
	/// <summary>
	/// The Interface for Till
	/// </summary>
	public interface ITill : IBaseDataObject
	{
		

		List<TillColorCombo> GetRecentColorCombo();

		bool IsTillAlreadyExist(string tillName);

		/// <summary>
		/// Save and Delete both take site, user and pc ids beside the till data and return a bool.
		/// </summary>
		bool Save(Transport.Till till, List<TillDetail> tillDetails, string siteId, string userId, int pcId);

		bool Delete(int tillId, string siteId, string userId, int pcId);

		List<TillDetail> GetTillDetail(int tillId, string tillName);

		List<Transport.Till> GetTills(string siteId, int deviceTypeId);

		Transport.Till GetTill(int tillId);

		List<Transport.Till> FilterTills(string siteGroupId, string deviceTypeName, string description);

		/// <summary>
		/// Same filter as above with an extra TillType argument.
		/// </summary>
		List<Transport.Till> FilterTills(string siteGroupId, string deviceTypeName, string description, TillType tillType);

		ITillData TillData { get; set; }

		List<TillItemType> GetTillItemTypes();

		List<TillItemType> GetTillItemTypes(TillType tillType);

		bool IsTillFromCurrentSiteGroupID(int tillId, string siteId, string deviceType);
	}
}
