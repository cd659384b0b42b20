namespace ClientMugshot.BL {
	/// <summary>
	/// This class is used to configure the Mugshot image filter and capturer.
	/// </summary>
	public class MugshotConfig {
		/// <summary>
		/// Sets or gets the device to use to capture picture.
		/// </summary>
		public string Device {get;set;}

		/// <summary>
		/// Sets or gets the file path to save the picture.
		/// </summary>
		public string Path {get;set;}

		/// <summary>
		/// Sets or gets the video format of DV camera.
		/// </summary>
		public string VideoFormat {get;set;}

		/// <summary>
		/// Sets or gets the video input of Webcam.
		/// </summary>
		public string VideoInput {get;set;}

		/// <summary>
		/// Sets or gets the Member ID. This value is used to name the picture file or to identify the picture in database.
		/// </summary>
		public int MemberID {get;set;}

		/// <summary>
		/// Sets or gets how to save the picture.
		/// </summary>
		public SaveLocation SaveLocation {get;set;}

		/// <summary>
		/// Sets or gets the file name. If the file name is not configured, the operator will use MemberID to name the file.
		/// </summary>
		public string FileName {get;set;}

		/// <summary>
		/// Sets or gets the database server name.
		/// </summary>
		public string ServerName {get;set;}

		/// <summary>
		/// Sets or gets the database name.
		/// </summary>
		public string DatabaseName {get;set;}

		/// <summary>
		/// Sets or gets the user id of database.
		/// </summary>
		public string DbUserId {get;set;}

		/// <summary>
		/// Sets or gets the database password.
		/// </summary>
		public string DbPassword {get;set;}

		/// <summary>
		/// Sets or gets the URL of MWS.
		/// </summary>
		public string MwsUrl {get;set;}

		/// <summary>
		/// Sets or gets the user id of MWS.
		/// </summary>
		public string MwsUserId {get;set;}

		/// <summary>
		/// Sets or gets the MWS password.
		/// </summary>
		public string MwsPassword {get;set;}

		/// <summary>
		/// Sets or gets the MWS application name.
		/// </summary>
		public string MwsAppName {get;set;}

		/// <summary>
		/// Sets or gets the URL of Iws.
		/// </summary>
		public string IwsUrl {get;set;}

		/// <summary>
		/// Sets or gets the user id of Iws.
		/// </summary>
		public string IwsUserId {get;set;}

		/// <summary>
		/// Sets or gets the Iws password.
		/// </summary>
		public string IwsPassword {get;set;}

		/// <summary>
		/// Sets or gets the Iws application name.
		/// </summary>
		public string IwsAppName {get;set;}
	}
}
