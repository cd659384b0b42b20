namespace MeldaRen.Core.Constants
{
	//  DO NOT ADD TO THE STATUS ENUM, THIS IS A HARDCODED RELATIONSHIP TO THE DATABASE!!!
	public enum EntrypointInfringementResponseType
	{
		/// <summary>
		/// Shares names with EntrypointInfringementType, but StatusRestriction is 12 here and 8
		/// there, so do not cast between the two.
		/// </summary>
		UnpaidSales = 1,
		PrimaryLinkUnpaidSales = 2,
		ReceptionMessages = 3,
		OfficeMessages = 4,
		NoCurrentEntryPointSubscription = 5,
		InvalidEntryTime = 6,
		NoEntryPointSubscription = 7,
		NoPermittedSubscription = 8,
		NoPermittedSite = 9,
		NoPermittedProduct = 10,
		NoPermittedResource = 11,
		StatusRestriction = 12,
		/// <summary>
		/// Responses of the access control service's own checks, after the entry point checks above.
		/// </summary>
		MembershipGracePeriodExpired = 13,
		MembershipInvalid = 14,
		MembershipUsageGracePeriodExpired = 15,
		MembershipUsagesExceeded = 16,
		MachineNotAllowedForClassificationTypeAndScope = 17,
		NoStaffAttendanceAndMachineNotAllowedForClassificationTypeAndScopeForMinimumOf = 18,
		NoSuchTrainingSessionExistForMemberNowTheyAreTryingToAccessAreaRestrictedToTrainers = 19,
		MemberIsNotAllowedEntry = 20
	}
}
