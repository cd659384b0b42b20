namespace MeldaRen.Core.Constants
{
	//  DO NOT ADD TO THE STATUS ENUM, THIS IS A HARDCODED RELATIONSHIP TO THE DATABASE!!!
	public enum EntrypointResponse
	{
		/// <summary>
		/// None (-1) sits outside the 0 to 2 outcome values.
		/// </summary>
		None = -1,
		AllowEntry = 0,
		ChargeInfringment = 1,
		DenyEntry = 2,
		/// <summary>
		/// A denied entry waits for staff to override it: the monitor shows the red screen with a question mark.
		/// </summary>
		Overwrite = DenyEntry,
		/// <summary>
		/// Names the access control service uses for the values above.
		/// </summary>
		Allow = AllowEntry,
		AllowWithInfringement = ChargeInfringment,
		Deny = DenyEntry,
		IsOverridden = Overwrite,
		OverwriteQuestionMarkRedScreen = Overwrite
	}
}
