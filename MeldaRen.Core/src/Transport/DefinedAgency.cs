using System;

namespace MeldaRen.Core.Transport
{
    /// <summary>
    /// An agency that a member can give data protection consent to, within a DefinedAgencyCategory.
    /// ConsentCount is filled only by the lookups that count consents.
    /// </summary>
    public class DefinedAgency
    {
        public String Id { get; set; }
        public String Name { get; set; }
        public String NameSecondLanguage { get; set; }
        public String Description { get; set; }
        public String DescriptionSecondLanguage { get; set; }
        public String CategoryId { get; set; }
        public String CategoryName { get; set; }
        public DateTime? ExpiryDate { get; set; }
        public bool isActive { get; set; }
        public bool isSystem { get; set; }
        public bool isHidden { get; set; }
        public int? ConsentCount { get; set; }
    }
}
