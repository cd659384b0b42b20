/*
 * Named configuration settings with fixed values 0 to 18; the explicit numbers keep each member's
 * value stable if the list is reordered.
 */
namespace MeldaRen.Core.Constants
{
	public enum DatabaseConfigValue
	{
		WebUserID = 0,
		WebValidationType = 1,
		WebIdentificationType = 2,
		WebBookingsCutOffPeriod = 3,
		WebBookingsCutOffType = 4,
		WebPaymentMethod = 5,
		WebUnverifiedDeletionTime = 6,
		BookingSheetOpeningPeriod = 7,
		WebOnLineAuthInterface = 8,
		DatabaseName = 9,
		ConnectOnlineRegModule = 10,
		WebReturnEmailAddress = 11,
		WebScreenProfile = 12,
		WebCVSRequired = 13,
		WebAVSRequired = 14,
		WebOnlineAuthHost = 15,
		ApplicationId = 16,
		WebDefaultPriceLevel = 17,
		WebDefaultStatus = 18
	}
}
