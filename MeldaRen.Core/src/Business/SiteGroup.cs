using System.Collections.Generic;
using System.Xml.Serialization;

namespace MeldaRen.Core.Business
{
	/// <summary>
	/// SiteGroup consits of SiteGroupId, Description, List of Resource Products for this SiteGroup
	/// </summary>
	public sealed class SiteGroup
	{
		/// <summary>
		/// SiteGroup Id
		/// </summary>
		public string Id { get; set; }
		/// <summary>
		/// SiteGroup Description
		/// </summary>
		public string Description { get; set; }       
		/// <summary>
		/// List of Resource Product Groups for this siteGroup
		/// </summary>
		public List<ResourceProductGroup> ResourceProductGroups;
		/// <summary>
		/// List of Resource Products for this siteGroup
		/// </summary>
		public List<ProductName> ResourceProducts;
	}
}
