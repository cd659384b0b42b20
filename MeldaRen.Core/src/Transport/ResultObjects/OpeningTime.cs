/*
 * An opening period between a start time and an end time.
 */
using System;

namespace MeldaRen.Core.Transport.ResultObjects
{
	public class OpeningTime
	{
		public DateTime StartTime { get; set; }
		public DateTime EndTime { get; set; }

		public override string ToString()
		{
			// Both times use the dd/MMM/yyyy HH:mm:ss pattern on a 24-hour clock; the abbreviated
			// month name follows the current culture.
			return string.Format("StartTime: {0} EndTime: {1}", StartTime.ToString("dd/MMM/yyyy HH:mm:ss"), EndTime.ToString("dd/MMM/yyyy HH:mm:ss"));
		}
	}
}
