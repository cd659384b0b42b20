using System;

namespace MeldaRen.Core.Constants
{
	public enum BarrierDevice
	{
		/// <summary>
		/// Explicit values 0 to 2.
		/// </summary>
		Doorman = 0,
		Kwik440 = 1,
		Pelnorex = 2,
		/// <summary>
		/// The entry points the access control service drives through the Pelnorex (GAT) service.
		/// </summary>
		AccessControl = Pelnorex
	}

	/// <summary>
	/// Serializable, with implicit values Open 0, Reject 1 and Firmware 2.
	/// </summary>
	[Serializable]
	public enum BarrierCommand
	{
		Open,
		Reject,
		Firmware
	}
}
