/*
 * Pairs an activity type with a raw ADO.NET DataRow of booking data.
 */
using System.Data;
using MeldaRen.Core.Constants.Activity;

namespace MeldaRen.Core.Transport.ResultObjects
{
	public class BookingPrerequisite
	{
		public ActivityType BookingType { get; set; }
		public DataRow DataBookings { get; set; }
	}
}
