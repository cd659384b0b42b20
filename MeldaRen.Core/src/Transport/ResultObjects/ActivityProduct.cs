/*
 * Flat record pairing an activity, identified by ActivityId and typed by ActivityType, with a
 * resource group, a quantity, a product and the time window from StartTime to EndTime.
 */
using MeldaRen.Core.Constants.Activity;
using System;

namespace MeldaRen.Core.Transport.ResultObjects
{
	public class ActivityProduct
	{
		public string ActivityId { get; set; }
		public ActivityType ActivityType { get; set; }
		public string ResourceGroupId { get; set; }
		public string ResourceGroupDescription { get; set; }
		public int ResourceQuantity { get; set; }
		public int ResourceInd { get; set; }
		public DateTime StartTime { get; set; }
		public DateTime EndTime { get; set; }
		public int ProductRecipeType { get; set; }
		public string ProductId { get; set; }
		public string ProductDescription { get; set; }
	}
}
