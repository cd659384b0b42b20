using System.Drawing;

namespace ClientMugshot.BL
{
    /// <summary>
    /// Sends the picture to the other web service (IWS): the same picture call as the member web
    /// service, at the IWS address with the IWS user, password and application name.
    /// </summary>
    public class IwsManager : IImageManager
    {
        public bool SavePicture(Image image, MugshotConfig config)
        {
            var iwsConfig = new MugshotConfig
            {
                MemberID = config.MemberID,
                MwsUrl = config.IwsUrl,
                MwsUserId = config.IwsUserId,
                MwsPassword = config.IwsPassword,
                MwsAppName = config.IwsAppName
            };

            return new MwsManager().SavePicture(image, iwsConfig);
        }
    }
}
