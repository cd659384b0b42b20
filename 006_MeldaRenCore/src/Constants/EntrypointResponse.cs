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
		DenyEntry = 2
	}
}
