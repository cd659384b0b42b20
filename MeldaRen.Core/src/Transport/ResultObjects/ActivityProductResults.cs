/*
 * Extends ActivityResults with lists of resource product groups and product names; both lists
 * start null.
 */
using System.Collections.Generic;
using MeldaRen.Core.Business;

namespace MeldaRen.Core.Transport.ResultObjects
{
	public class ActivityProductResults : ActivityResults
	{
		public List<ResourceProductGroup> ResourceProductGroups { get; set; }
		public List<ProductName> ResourceProducts { get; set; }
	}
}
