/*
 * Holds one event-log entry: when it happened, its id and name, the table touched, and the site
 * and user involved.
 */
using System;

namespace MeldaRen.Core.Transport.ResultObjects
{
	public class EventLogItem
	{
		public DateTime EventDateTime { get; set; }
		public string EventDescription { get; set; }
		public Int32 EventId { get; set; }
		public string EventIdName { get; set; }
		public string SiteId { get; set; }
		public string SiteDescription { get; set; }
		public string TableName { get; set; }
		public string UserId { get; set; }
		public string UserName { get; set; }
		/// <summary>
		/// ZIdentity is an int kept apart from EventId.
		/// </summary>
		public Int32 ZIdentity { get; set; }
	}
}
