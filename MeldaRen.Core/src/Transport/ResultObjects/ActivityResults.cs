/*
 * Carries one activity's details as settable properties for transport. ActivityResults nests a
 * ProductIds holder that splits its product ids into two arrays, and only ToString adds behaviour.
 */
using System;
using System.Xml.Serialization;
using MeldaRen.Core.Constants.Activity;

namespace MeldaRen.Core.Transport.ResultObjects
{
	public class ActivityResults
	{
		public string ActivityId { get; set; }
		public string Description { get; set; }
		public string SecondLanguageDescription { get; set; }
		public ActivityType ActivityType { get; set; }
		public DateTime OriginalStartTime { get; set; }
		public DateTime OriginalStartDate { get; set; }
		public DateTime OriginalEndDate { get; set; }
		public bool ChargeProductsOnceInd { get; set; }
		public string ActivityGroupId { get; set; }
		public string SiteId { get; set; }
		public string[] GroupProductIds { get; set; }
		public string WebComments { get; set; }
		public bool BooksToWaitingList { get; set; }

		/// <summary>
		/// XmlSerializer skips IsFull, so it is neither written nor read back, and it stays false
		/// after XML deserialization.
		/// </summary>
		[XmlIgnore]
		public bool IsFull { get; set; }

		/// <summary>
		/// ActivityId A1 gives Activity 'A1'; a null id gives Activity '' because concatenation
		/// treats null as empty.
		/// </summary>
		public override string ToString()
		{
			return "Activity '" + ActivityId + "'";
		}

		public bool PartyInd { get; set; }

		public ProductIds ProductIds { get; set; }
	}

	public class ProductIds
	{
		public string[] Products { get; set; }
		public string[] ResourceProducts { get; set; }
	}
}
