/*
 * Serializable data contract describing one criterion of an archive job: the run it belongs to, a
 * type, an "older than" threshold kept as text, a status and a site. Type, Status and SiteID start
 * as empty strings, while Olderthen starts as null and RunId as 0.
 */
using System;
using System.Runtime.Serialization;

namespace MeldaRen.Core.HelperClasses
{
    [DataContract(Name = "ArchiveJobCrieteria")]
    public class ArchiveJobCrieteria
    {
        private int _runid;
        private string _type = string.Empty;
        private string _olderthen;
        private string _status = string.Empty;
        private string _siteid = string.Empty;           


        [DataMember(Name = "RunId")]
        public int RunId
        {
            get { return _runid; }
            set { _runid = value; }
        }

        [DataMember(Name = "Type")]
        public string Type
        {
            get { return _type; }
            set { _type = value; }
        }

        [DataMember(Name = "Olderthen")]
        public string Olderthen
        {
            get { return _olderthen; }
            set { _olderthen = value; }
        }

        [DataMember(Name = "Status")]
        public string Status
        {
            get { return _status; }
            set { _status = value; }
        }

        [DataMember(Name = "SiteID")]
        public string SiteID
        {
            get { return _siteid; }
            set { _siteid = value; }
        }
    }
}
