namespace MeldaRen.Core.Constants
{
	//  DO NOT ADD TO THE STATUS ENUM, THIS IS A HARDCODED RELATIONSHIP TO THE DATABASE!!!

	public enum EntrypointAccessedByType
	{
		/// <summary>
		/// Values are fixed against the database, with Unknown as 0.
		/// </summary>
		Unknown = 0,
		Product = 1,
		Subscription = 2,
		Booking = 3,
		ExternalData = 4
	}
}
