/*
 * Serializable site group that carries its member sites both as a list and as a CSV string, plus a
 * loader that delegates to the data-layer SiteGroup.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Runtime.Serialization;
using MeldaRen.Core.Data;

namespace MeldaRen.Core.HelperClasses
{
    [DataContract]
    public class SiteGroup
    {
        string _id;
        /// <summary>
        /// Only Description starts as an empty string; Id, Sites and SitesCSV stay null until set,
        /// and nothing here keeps Sites and SitesCSV in step.
        /// </summary>
        string _description = string.Empty;
        List<Sites> _sites;
        string _sitesCSV;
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
        public List<Sites> Sites
        {
            get { return _sites; }
            set { _sites = value; }
        }
        [DataMember]
        public string SitesCSV
        {
            get { return _sitesCSV; }
            set { _sitesCSV = value; }
        }

        /// <summary>
        /// Instance state is ignored; a data-layer SiteGroup is created and its GetAllSiteGroups
        /// result is returned as is.
        /// </summary>
        public List<SiteGroup> GetAllSiteGroups()
        {
            var o = new MeldaRen.Core.Data.SiteGroup();
            return o.GetAllSiteGroups();
        }
    }
}
