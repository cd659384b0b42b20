namespace MeldaRen.Core.Constants
{
	//  DO NOT ADD TO THE STATUS ENUM, THIS IS A HARDCODED RELATIONSHIP TO THE DATABASE!!!
	public enum EntrypointInfringementType
	{
		/// <summary>
		/// Values 1 to 8 are tied to the database.
		/// </summary>
		UnpaidSales = 1,
		PrimaryLinkUnpaidSales = 2,
		ReceptionMessages = 3,
		OfficeMessages = 4,
		NoCurrentEntryPointSubscription = 5,
		InvalidEntryTime = 6,
		NoEntryPointSubscription = 7,
		StatusRestriction = 8
	}
}
