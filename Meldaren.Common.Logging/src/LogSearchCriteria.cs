/*
 * Filters, paging and sort options passed to the GCUSP_GetEventLogs procedure by
 * LogInvoker.GetEventLogs; nullable fields are sent as null when unset.
 */
using System;
using System.ComponentModel;

namespace Meldaren.Common.Logging
{
	public class LogSearchCriteria
	{
		public string ApplicationName { get; set; }
		public int? EventTypeId { get; set; }
		public DateTime? StartEventDateTime { get; set; }
		public DateTime? EndEventDateTime { get; set; }
		public string DetailSchemaXml { get; set; }
		public string DetailSearchCriteriaXml { get; set; }
		public int PageNo { get; set; }
		public int PageSize { get; set; }
		[DefaultValue(1)]
		public string SortBy { get; set; }
		[DefaultValue(0)]
		public int SortOrder { get; set; }
	}
}
