/*
 * Describes a user-defined field with its type, default and order. The extended form adds profile
 * and section placement, the stored value and display text.
 */
using System.Xml.Serialization;

using MeldaRen.Core.Constants;
using MeldaRen.Core.Business;

namespace MeldaRen.Core.Transport
{
    public class UserFieldDetails
    {
        public string Description { get; set; }
        public int UserFieldId { get; set; }
        public UserFieldTypeInd TypeInd { get; set; }
        public UserFieldTypeInd DefaultTypeInd { get; set; }
        public string DefaultValue { get; set; }
        public int SortOrder { get; set; }
        public DataState DataState { get; set; }
    }

    public class ExtendedUserFieldDetails : UserFieldDetails
    {
        public string ProfileId { get; set; }
        public int SectionId { get; set; }
        public string SectionName { get; set; }
        public string UserFieldValue { get; set; }
        /// <summary>
        /// Options are carried as a single string; this class does not split them.
        /// </summary>
        public string CSVForOption { get; set; }
        public string UserFieldDisplayText { get; set; }
    }
}
