/*
 * Identifies one activity occurrence by booking id, activity id, description and start time.
 */
using System;

namespace MeldaRen.Core.Transport.ResultObjects
{
	public class DetailActivity
	{
		public int BookingId { get; set; }
		public string ActivityId { get; set; }
		public string Description { get; set; }
		public DateTime StartTime { get; set; }
	}
}
