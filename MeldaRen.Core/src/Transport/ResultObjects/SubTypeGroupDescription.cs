using System;
using System.Linq;

namespace MeldaRen.Core.Transport.ResultObjects
{
	/// <summary>
	/// A class holding the various description values that can be returned from the Subscription Type table
	/// </summary>
	public class SubTypeGroupDescription
	{
		/// <summary>
		/// Plain, non-contract holder for the description and web comment text of a subscription
		/// type, each in both languages.
		/// </summary>
		public string Description { get; set; }
		public string SecondLanguageDescription { get; set; }
		public string WebComments { get; set; }
		public string WebCommentsSecondLanguage { get; set; }
	}
}
