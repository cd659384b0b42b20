/*
 * Holds the inputs of a member search as settable properties; nothing here validates them or sets
 * defaults.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Utilities;

namespace MeldaRen.Core.Data
{
	public class MemberSearchRequest
	{
		#region Properties
		public string Criteria { get; set; }

		public int MaxRows { get; set; }

		public string ExcludedStatusGroupIds { get; set; }

		public IEnumerable<Qualifier> Qualifiers { get; set; }
		#endregion
	}
}
