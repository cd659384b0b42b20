using System;
using System.Drawing;
using MeldaRen.Core.Data;

namespace ClientMugshot.BL
{
    /// <summary>
    /// Saves the picture in the database through the member picture procedure, as MeldaRen.Core
    /// does: in the Pictures database of the configured database prefix (prefix "Acme" gives
    /// "Acme_Pictures") on the configured server, with the configured login.
    /// </summary>
    public class DbManager : IImageManager
    {
        private const string PICTURES_DATABASE = "{0}_Pictures";
        private const string APPLICATION_NAME = "Client Mugshot";

        public bool SavePicture(Image image, MugshotConfig config)
        {
            try
            {
                var members = new Members(string.Format(PICTURES_DATABASE, config.DatabaseName), config.ServerName,
                    config.DbUserId, config.DbPassword, false, APPLICATION_NAME);
                members.InsertMemberPicture(config.MemberID, JpegImage.ToBytes(image), null, null, null);
                return true;
            }
            catch (Exception ex)
            {
                new ErrorHandler().LogError("Unable to save the picture to the database", ex, false);
                return false;
            }
        }
    }
}
