/*
 * Carries a welcome message and a door open time.
 */
using System;

namespace AccessControl.ResponseTypes
{
	public class ConfigurationResponse
	{
		public String WelcomeMessage { get; set; }
		public Decimal DoorOpenTime { get; set; }
	}
}
