/*
 * Declares per-site system configuration reads, as a single string value, one details object or
 * lists, plus a next-value lookup with an autoUpdate flag. It also declares add, edit, delete,
 * count and paged search of Verifone devices keyed by site.
 */
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Transport;
using System.Collections.Generic;

namespace MeldaRen.Core.Data
{
    public interface ISystemConfigurations : IBaseDataObject
    {
        string GetConfigurationValue(string configName, string siteID);

        List<SystemConfigurationDetails> GetSiteConfigurationValues(string SiteId);

        /// <summary>
        /// Because of params, callers may pass ids inline or as an array, yet the method still
        /// returns a single details object.
        /// </summary>
        SystemConfigurationDetails Retrieve(string siteID, params string[] SystemConfigurationIds);

        IList<SystemConfigurationDetails> Retrieve(string siteID, IList<string> systemConfigurationIds);

        SystemConfigurationDetails Retrieve(string SystemConfigurationId, string SiteId);

        SystemConfigurationDetails RetrieveNextValue(string nextItemID, string siteID, bool autoUpdate);

        List<SystemConfigurationDetails> GetConfigurationList(string siteId, string configId);

        VerifoneDevice GetVerifoneDevice(string siteId);

        IList<VerifoneDevice> GetVerifoneDevicesWithPaging(VerifoneDeviceSearchWithPaging deviceSearchInfo);

        int GetVerifoneDeviceCount(string siteId);

        int AddVerifoneDevice(VerifoneDevice device);

        void EditVerifoneDevice(VerifoneDevice device);

        void DeleteVerifoneDevice(string siteId);
    }
}
