using System;
using System.Collections.Generic;
using MeldaRen.Core.Buisness;
using MeldaRen.Core.Transport;
using System.Xml.Serialization;

namespace MeldaRen.Core.Business
{
	/// <summary>
	/// Resource Product (or) Resource Name
	/// </summary>
	public class ProductName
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
		/// Product Groups
		/// </summary>
		public List<ResourceProductGroup> productGroups;
		/// <summary>
		/// Site Group
		/// </summary>
		public SiteGroup SiteGroup { get; set; }
		/// <summary>
		/// Booking Resource Type Indicator
		/// </summary>
		public BookingResourceType? BookingResourceType { get; set; }
		/// <summary>
		/// Resource Indicator
		/// </summary>
		public ResourceTypeIndicator ResourceIndicator { get; set; }
	}
}
