/*
 * Declares one system configuration entry, with its id, site, value and data state, together with
 * site-scoped lookups. These cover next item values, direct debit references, phone and email,
 * time offsets, web booking cut-off rules, configuration lists and Verifone device records.
 */
#region Namespaces

using System.Collections.Generic;
using System.Xml.Serialization;
using MeldaRen.Core.Data;
using MeldaRen.Core.Transport;

#endregion

namespace MeldaRen.Core.Buisness
{
	/// <summary>
	/// Values 0 to 2 are pinned explicitly, so stored numbers keep their meaning if members are
	/// reordered.
	/// </summary>
	public enum WebBookingsCutoffTypes
	{
		BeforeStart = 0,
		AfterStart = 1,
		BeforeEnd = 2
	}

	public interface ISystemConfiguration
	{
		[XmlIgnore]
		ISystemConfigurations SystemConfigurationData { get; set; }

		string SystemConfigurationId { get; set; }

		string SiteId { get; set; }

		string Value { get; set; }

		string SiteEmailKey { get; }

		string SiteTelephoneKey { get; }

		DataState DataState { get; set; }

		void Reset();

		string GetNextItemValue(string nextItemID, string siteID, bool autoUpdate);

		string GetDirectDebitReference(string siteId);

		Dictionary<string, string> GetSitePhoneAndEmail(string siteId);

		///<summary>
		///returns the time diff for the east of signup time zone vs Central DB server time zone east (east positive).
		///</summary>
		///<returns></returns>
		int GetTimeDiffMinutesEastOfDB(string siteId);

		WebBookingsCutoffTypes GetWebBookingsCutOffType(string siteId);

		int GetWebBookingsCutOffPeriod(string siteId);

		List<SystemConfigurationDetails> GetSystemConfigurationList(string siteId, string configId);

		/// <summary>
		/// Batch form of GetSystemConfigurationList: takes several config ids for one site and
		/// returns an IList.
		/// </summary>
		IList<SystemConfigurationDetails> GetConfigurationValues(string siteId, IList<string> configIds);

		#region sites/verifone devices

		VerifoneDevice GetVerifoneDevice(string siteId);

		IList<VerifoneDevice> GetVerifoneDevicesWithPaging(VerifoneDeviceSearchWithPaging deviceSearchInfo);

		int GetVerifoneDeviceCount(string siteId);

		int AddVerifoneDevice(VerifoneDevice device);

		void EditVerifoneDevice(VerifoneDevice device);

		void DeleteVerifoneDevice(string siteId);

		#endregion sites/verifone devices
	}
}
