using System.Collections.Generic;
using System.Xml.Serialization;

namespace MeldaRen.Core.Business
{
	/// <summary>
	/// Resource Product (or) Resource Group
	/// </summary>
	[XmlRoot("ProductGroup")]
	[XmlType("ProductGroup")]
    public class ResourceProductGroup
    {
        /// <summary>
        /// Product Id (or) Resource Id
        /// </summary>
        public string ID { get; set; }
        /// <summary>
        /// Product Description (or) Resource Description
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// Product Second Language Description (or) Resource Second Language Description
        /// </summary>
        public string SecondLanguageDesciption { get; set; }
        /// <summary>
        /// Products (or) Resources
        /// </summary>
        public List<ProductName> Products { get; set; }
        /// <summary>
        /// Site Group
        /// </summary>
        public SiteGroup SiteGroup { get; set; }
    }
}
