/*
 * Serializable site record that carries its modules both as a list and as a CSV string. Three
 * loaders each create a MeldaRen.Core.Data.Sites object and return its result directly.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using MeldaRen.Core.Data;
using MeldaRen.Core.Transport.ResultObjects;

namespace MeldaRen.Core.HelperClasses
{
    [DataContract]
    public class Sites
    {
        string _id;
        string _description = string.Empty;
        List<SitesModules> _sitesModules;
        /// <summary>
        /// Description and SiteModulesCSV start as empty strings, while Id and SiteModules start
        /// null.
        /// </summary>
        string _sitesModulesCSV = string.Empty;

        [DataMember]
        public string Id
        {
            get { return _id; }
            set { _id = value; }
        }
        [DataMember]
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        [DataMember]
        public List<SitesModules> SiteModules
        {
            get { return _sitesModules; }
            set { _sitesModules = value; }
        }
        [DataMember]
        public string SiteModulesCSV
        {
            get { return _sitesModulesCSV; }
            set { _sitesModulesCSV = value; }
        }
        /// <summary>
        /// Names cross between the layers: this GetAllSites calls the data layer's
        /// GetAllSitesWithModules, while GetAllSitesWithoutModules below calls the data layer's
        /// GetAllSites.
        /// </summary>
        public List<Sites> GetAllSites()
        {
            MeldaRen.Core.Data.Sites s = new MeldaRen.Core.Data.Sites();
            return s.GetAllSitesWithModules();

        }
        public List<Sites> GetAllSitesWithoutModules()
        {
            MeldaRen.Core.Data.Sites s = new MeldaRen.Core.Data.Sites();
            return s.GetAllSites();
        }
        /// <summary>
        /// siteIds goes straight to the data layer with no null or empty check here.
        /// </summary>
        public List<MeldaRen.Core.Transport.ResultObjects.SiteDetails> GetSiteDetails(IList<string> siteIds) 
        { 
            var s=new  MeldaRen.Core.Data.Sites(); 
            return s.GetSiteDetails(siteIds); 
        }
    }
}
