/*
 * Turns an image into JPEG bytes and then base64 text, and hands it with the member id to an
 * IMWSHelper. The parameterless constructor wires in MWSHelper, and the other constructor takes
 * any helper.
 */
using System;
using System.Drawing;

namespace ClientMugshot.BL
{
    /// <summary>
    /// Sends the picture, as base64 JPEG text, to the member web service (MWS) for the member.
    /// </summary>
    public class MwsManager : IImageManager
    {
        private readonly IMWSHelper _mwsHelper;

        public MwsManager()
            : this(new MWSHelper())
        {
        }

        public MwsManager(IMWSHelper mwsHelper)
        {
            _mwsHelper = mwsHelper;
        }

        public bool SavePicture(Image image, MugshotConfig config)
        {
            // Failures in JPEG encoding and in the service call both land in the catch below, so
            // the caller gets false instead of an exception.
            try
            {
                _mwsHelper.AddMemberPicture(config.MemberID.ToString(), Convert.ToBase64String(JpegImage.ToBytes(image)), config);
                return true;
            }
            catch (Exception ex)
            {
                new ErrorHandler().LogError("Unable to send the picture to the member web service at " + config.MwsUrl, ex, false);
                return false;
            }
        }
    }
}
