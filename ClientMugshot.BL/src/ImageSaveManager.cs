using System;
using System.Drawing;

namespace ClientMugshot.BL {
	/// <summary>
	/// Picks the storage backend for each picture from MugshotConfig.SaveLocation, creating a fresh
	/// manager on every call.
	/// </summary>
	public class ImageSaveManager {

		/// <summary>
		/// This method is used to save picture according to configuration.
		/// </summary>
		/// <param name="image">instance of Image</param>
		/// <param name="config">instance of MugshotConfig</param>
		public bool SavePicture(Image image, MugshotConfig config) {
			switch (config.SaveLocation) {
				case SaveLocation.Database:
					DbManager dbm = new DbManager();
					return dbm.SavePicture(image, config);
				case SaveLocation.File:
					FileManager fm = new FileManager();
					return fm.SavePicture(image, config);
				case SaveLocation.MWS:
					MwsManager mwsm = new MwsManager();
					return mwsm.SavePicture(image, config);
				case SaveLocation.WCF:
					IwsManager iwsm = new IwsManager();
					return iwsm.SavePicture(image, config);
				default:
					// A SaveLocation value outside the four named members, such as an unchecked
					// cast from an integer, throws here rather than returning false.
					throw new ArgumentOutOfRangeException("SaveLocation", "Invalid value for parameter SaveLocation");
			}
		}
	}
}
