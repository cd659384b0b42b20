/*
 * Describes one configuration setting (its key, value, group, site and area) together with
 * metadata on how the setting may be edited, plus a small LookupType record. The key and value
 * fields are data contract members. The metadata properties carry XmlIgnore, so XmlSerializer
 * leaves them out. DataContractSerializer also skips them because they have no DataMember
 * attribute.
 */
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace MeldaRen.Core.Transport
{
    [DataContract]
    public class AppConfigurationProperty
    {
        private int _areaId;
        private string _siteId = string.Empty;
        private string _propertyKey = string.Empty;
        private string _propertyValue = string.Empty;
        private int _propertyGroup;
        private string _helpText = string.Empty;

        [DataMember]
        public int AreaId
        {
            get { return _areaId; }
            set { _areaId = value; }
        }

        [DataMember]
        public string SiteId
        {
            get { return _siteId; }
            set { _siteId = value; }
        }

        [DataMember]
        public string PropertyKey
        {
            get { return _propertyKey; }
            set { _propertyKey = value; }
        }

        [DataMember]
        public string PropertyValue
        {
            get { return _propertyValue; }
            set { _propertyValue = value; }
        }

        [DataMember]
        public int PropertyGroup
        {
            get { return _propertyGroup; }
            set { _propertyGroup = value; }
        }

        /// <summary>
        /// XmlIgnore only affects XmlSerializer; with no DataMember attribute this value is also
        /// outside the data contract, so it is sent in neither form.
        /// </summary>
        [XmlIgnore]
        public string HelpText
        {
            get { return _helpText; }
            set { _helpText = value; }
        }

        [XmlIgnore]
        public string DisplayTypeName { get; set; }
        [XmlIgnore]
        public int? LookupTypeId { get; set; }
        [XmlIgnore]
        public string Description { get; set; }
        [XmlIgnore]
        public string PropertyKeyTypeName { get; set; }
        [XmlIgnore]
        public string PropertyKeyTypeDescription { get; set; }
        [XmlIgnore]
        public string Regex { get; set; }
        [XmlIgnore]
        public bool CanVaryBySite { get; set; }
        [XmlIgnore]
        public bool AllowDuplicate { get; set; }
        /// <summary>
        /// Unlike its neighbours this property has no XmlIgnore, so XmlSerializer writes it; it is
        /// still not a data contract member.
        /// </summary>
        public int PropertyKeyTypeId { get; set; }
        [XmlIgnore]
        public bool IsBlankPermitted { get; set; }
        [XmlIgnore]
        public bool AdminOnly { get; set; }
        [XmlIgnore]
        public bool IsPrivate { get; set; }
    }

    /// <summary>
    /// Plain public fields with no serialization attributes.
    /// </summary>
    public class LookupType
    {
        public string Value;
        public string Name;
        public bool IsReadFromLookupTypeDataTable;
    }
}
