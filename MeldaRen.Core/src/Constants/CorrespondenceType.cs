/*
 * Correspondence kinds with fixed values from None (-1) to System (12); Email alone is marked
 * XmlIgnore.
 */
using System.Xml.Serialization;

namespace MeldaRen.Core.Constants
{
	public enum CorrespondenceType
	{
		None = -1,
		ReceptionMessage = 0,
		Note = 1,
		OfficeMessage = 2,
		Document = 3,
		MailMerge = 4,
		Call = 5,
		Task = 6,
		Appointment = 7,
		[XmlIgnore]
		Email = 8,
		Issue = 9,
		Documentation = 10,
		Reminder = 11,
		System = 12
	}
}
