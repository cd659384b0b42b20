/*
 * A named time window, with the resource products it affects, as listed in a BookingSheet's
 * Exceptions array.
 */
using System;

namespace MeldaRen.Core.Transport.ResultObjects
{
	public class BookingException
	{
		public string ID { get; set; }
		public string Description { get; set; }
		public DateTime StartTime { get; set; }
		public DateTime EndTime { get; set; }
		public Product[] ResourceProducts { get; set; }
	}
}
