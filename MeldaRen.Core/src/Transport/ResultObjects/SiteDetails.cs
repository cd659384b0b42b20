/*
 * Describes a site with its coordinates, descriptions in two languages and the IPhoneBookable
 * flag.
 */
using System.Xml.Serialization;

namespace MeldaRen.Core.Transport.ResultObjects
{
	public class SiteDetails
	{
		public string SiteID { get; set; }
		public string Description { get; set; }
		public decimal Latitude { get; set; }
		public decimal Longitude { get; set; }
        public string SecondLanguageDescription { get; set; }
        public bool IPhoneBookable { get; set; }

        /// <summary>
        /// XmlIgnore leaves the manager email, telephone number and address out of XML
        /// serialization; other serializers ignore this attribute.
        /// </summary>
        [XmlIgnore]
        public string ManagersEmail { get; set; }

        [XmlIgnore]
        public string TelephoneNumber { get; set; }

        [XmlIgnore]
        public string Address { get; set; }
	}
}
