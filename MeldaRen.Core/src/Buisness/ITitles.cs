/*
 * Declares a single lookup returning the list of member titles.
 */
#region Namespaces

using System.Collections.Generic;
using MeldaRen.Core.Transport.ResultObjects;

#endregion Namespaces

namespace MeldaRen.Core.Buisness
{
	public interface ITitles
	{
		List<MemberTitles> GetMemberTitles();
	}
}
