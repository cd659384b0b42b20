/*
 * Describes screen profiles in two shapes. ScreenProfileDetails is flat, with each instance naming
 * one field and repeating its section and profile columns, while ScreenProfileOrdered nests
 * Sections, each holding Fields. The XmlType attributes make XML output use the names
 * ScreenProfile, Section and Field instead of the class names.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using MeldaRen.Core.Constants;

namespace MeldaRen.Core.Transport
{
    public class ScreenProfileDetails
    {
        public string ProfileDescription { get; set; }
        public int FieldID { get; set; }
        public FieldStatus FieldStatus { get; set; }
        public string ProfileId { get; set; }
        public int SectionID { get; set; }
        public int SortOrder { get; set; }
        public string ProfileSectionDescription { get; set; }
        public int SectionType { get; set; }
        public DataState DataState { get; set; }
        public int TypeInd { get; set; }
        public bool IsUserField { get; set; }
        /// <summary>
        /// A plain int here, while ScreenProfileField.UserFieldId is nullable, so 0 and null must
        /// be mapped when converting between the shapes.
        /// </summary>
        public int UserFieldId { get; set; }
        public Business.UserField UserField { get; set; }
    }

    [XmlType("ScreenProfile")]
    public class ScreenProfileOrdered
    {
        public string ID { get; set; }
        public string Description { get; set; }
        public String SiteGroupId { get; set; }
        /// <summary>
        /// Null until assigned, as is Fields in ScreenProfileSection; check before iterating.
        /// </summary>
        public List<ScreenProfileSection> Sections { get; set; }
    }

    [XmlType("Field")]
    public class ScreenProfileField
    {
        public int ID { get; set; }
        public ScreenProfileFieldModel Name { get; set; }
        public string Description { get; set; }
        public FieldStatus Status { get; set; }
        public int? UserFieldId { get; set; }
        public string DataType { get; set; }
        public int SortOrder { get; set; }
        /// <summary>
        /// Nullable, so a field may carry no maximum length.
        /// </summary>
        public int? MaxLength { get; set; }
    }

    [XmlType("Section")]
    public class ScreenProfileSection
    {
        public int ID { get; set; }
        public string Description { get; set; }
        public ScreenProfileSectionTypes Type { get; set; }
        public List<ScreenProfileField> Fields { get; set; }
    }

    public class ProfileInfo
    {
        public string Id { get; set; }
        public string SiteGroupId { get; set; }
    }

    /// <summary>
    /// Pairs a field name with its data type, both as text.
    /// </summary>
    public class DataInfo
    {
        public string FieldName { get; set; }
        public string DataType { get; set; }
    }
}
