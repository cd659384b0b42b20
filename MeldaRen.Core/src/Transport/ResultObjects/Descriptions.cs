/*
 * Value type pairing a description with its second-language text; assignment copies it.
 */
using System.Xml.Serialization;
using System.ComponentModel;

namespace MeldaRen.Core.Transport.ResultObjects
{
	public struct Descriptions
	{
		public string Description { get; set; }

		public string SecondLanguageDescription { get; set; }

	}
}
