/*
 * Describes one configuration area of an application and its list of key/value properties, as a
 * data contract whose members are serialized through their DataMember attributes. Each property is
 * backed by a private field. The string fields start as empty strings rather than null, and the
 * constructor creates an empty property list, so a new instance can be read without null checks.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MeldaRen.Core.Transport
{
    [DataContract]
    public class AppConfiguration
    {
        private int _areaId;
        private string _applicationId = string.Empty;
        private string _name = string.Empty;
        private int _parentArea;
        private string _category = string.Empty;
        private List<AppConfigurationProperty> _appConfigurationProperties;

        public AppConfiguration()
        {
            // The list starts empty so callers can add to it at once; the setter can still replace
            // it, including with null.
            _appConfigurationProperties = new List<AppConfigurationProperty>();
        }

        [DataMember]
        public List<AppConfigurationProperty> AppConfigurationProperties
        {
            get { return _appConfigurationProperties; }
            set { _appConfigurationProperties = value; }
        }

        [DataMember]
        public int AreaId
        {
            get { return _areaId; }
            set { _areaId = value; }
        }

        [DataMember]
        public string ApplicationId
        {
            get { return _applicationId; }
            set { _applicationId = value; }
        }

        [DataMember]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        [DataMember]
        public int ParentArea
        {
            get { return _parentArea; }
            set { _parentArea = value; }
        }

        [DataMember]
        public string Category
        {
            get { return _category; }
            set { _category = value; }
        }
    }
}
