/*
 * Reports an entry point's status, with a nullable last contact time that can hold no date.
 */
using System;

namespace AccessControl.Models
{
	public class HeartbeatModel
	{
		public string EntryPointID { get; set; }
		public string Description { get; set; }
		public DateTime? LastContactDate { get; set; }
		public bool Status { get; set; }
	}
}
