/*
 * Orders product arrays by their sorted, concatenated product IDs, so element order never matters.
 */
using System.Collections.Generic;
using System.Linq;
using MeldaRen.Core.Transport.ResultObjects;

namespace MeldaRen.Core.Business
{
	class ResourceProductArrayCompararer : IComparer<Product[]>
	{
		public int Compare(Product[] x, Product[] y)
		{
			// Example: IDs b,a become "ab"; with no separator, {ab,c} equals {a,bc}.
			string xString = string.Join(string.Empty, x.Select(p => p.ID).OrderBy(i => i).ToArray());
			string yString = string.Join(string.Empty, y.Select(p => p.ID).OrderBy(i => i).ToArray());
			return xString.CompareTo(yString);
		}
	}
}
