using System.Collections.Generic;

namespace MeldaRen.Core.Business
{
	/// <summary>
	/// Site consists of SiteId, Description, and Site Groups
	/// </summary>
	public sealed class Site
	{
		/// <summary>
		/// To create Site Object
		/// </summary>
		public Site()
		{
			// Starts with an empty list so callers can add site groups without a null check.
			SiteGroups = new List<SiteGroup>();
		}
		/// <summary>
		/// Site Id
		/// </summary>
		public string Id { get; set; }
		/// <summary>
		/// Site Description
		/// </summary>
		public string Description { get; set; }
		/// <summary>
        /// List of Site Groups for the Site
        /// </summary>
        public List<SiteGroup> SiteGroups { get; set; }

	}
	
}
