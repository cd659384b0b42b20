/*
 * Lists a recently booked activity: its id, both language descriptions and booking time.
 */
using System;

namespace MeldaRen.Core.Transport.ResultObjects
{
	public class RecentBookings
	{
		public string ActivityId { get; set; }
		public string Description { get; set; }
		public DateTime BookedDateTime { get; set; }
		public string SecondLanguageDescription { get; set; }
	}
}
