/*
 * Declares workstation lookups: mapping a computer name to an int PC id and back, recording logins
 * per site, and reading or saving settings per PC and section. Several calls return untyped
 * DataTables.
 */
using System.Collections.Generic;
using MeldaRen.Core.Data.BaseObjects;
using System.Data;
using MeldaRen.Core.Transport.ResultObjects;

namespace MeldaRen.Core.Data
{
    public interface IPcDetails
        : IBaseDataObject
    {
        /// <summary>
        /// Return the unique Pc Id
        /// </summary>
        /// <param name="computerName">the PC name</param>
        /// <returns>a unique int representing this computer</returns>
        int GetPcId(string computerName);            
        string GetPcName(int pcId);
        void RecordPcLogin(int pcId, string siteId);
        DataTable GetEPosCheckInSitesAndPCs(string siteId);
        DataTable GetPCDetails(int pcId, string sectionName);
        /// <summary>
        /// Settings are passed as name-value string pairs for one section of one PC.
        /// </summary>
        void SaveGeneralSettings(int pcId, string sectionName, Dictionary<string, string> pcSettings);
        DataTable GetGeneralPcSettings(int pcId, string siteId, string sectionName);
        DataTable GetApplicationLists();
        DataTable GetCommPortDetails(int pcId, string applicationName);
        List<ApplicationVersion> GetApplicationVersions();
    }
}
