namespace ClientMugshot.BL {
	/// <summary>
	/// Where to store the picture.
	/// </summary>
	public enum SaveLocation {
		/// <summary>
		/// Save the picture in database.
		/// </summary>
		Database,

		/// <summary>
		/// Save the picture in file system.
		/// </summary>
		File,

		/// <summary>
		/// Save the picture through MWS.
		/// </summary>
		MWS,

		/// <summary>
		/// Save the picture through IWS.
		/// </summary>
		WCF
	}
}
