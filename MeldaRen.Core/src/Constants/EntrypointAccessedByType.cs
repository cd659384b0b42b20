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
		ExternalData = 4,
		/// <summary>
		/// Names the access control service uses for the values above: a plain card swipe (member
		/// swipe, library) is Unknown, a membership swipe is Subscription, a single entry (product)
		/// swipe is Product, an external or other system's barcode is ExternalData.
		/// </summary>
		MemberSwipe = Unknown,
		Library = Unknown,
		Membership = Subscription,
		SingleEntry = Product,
		External = ExternalData,
		OtherBarcode = ExternalData
	}
}
