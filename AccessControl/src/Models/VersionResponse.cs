/*
 * VersionNumberString always prints four parts of VersionNumber; its empty setter discards any
 * assigned value.
 */
using System;

namespace AccessControl.Models
{
	public class VersionResponse
	{
		public Version VersionNumber { get; set; }

		public string VersionNumberString { get { return VersionNumber.ToString(4); } set { } }
	}
}
