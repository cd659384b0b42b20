/*
 * A data-contract record carrying a site id, a module id and an integer value for that pair. Each
 * property passes straight through to its backing field and is serialized as a DataMember.
 */
using System.Runtime.Serialization;

namespace MeldaRen.Core.HelperClasses
{
    [DataContract]
    public class SitesModules
    {
        private string _siteid;
        private string _moduleid;
        private int _val;

        [DataMember]
        public string SiteID
        {
            get { return _siteid; }
            set { _siteid = value;}
        }

        [DataMember]
        public string ModuleID
        {
            get { return _moduleid; }
            set { _moduleid = value; } 
        }

        [DataMember]
        public int ModuleValue
        {
            get { return _val; }
            set { _val = value; }
         }
    }
}
