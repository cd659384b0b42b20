using System;
using System.Drawing;
using System.IO;

namespace ClientMugshot.BL
{
    /// <summary>
    /// Saves the picture as a JPEG file: the file the form named (folder, member ID, extension),
    /// or, when none is set, the member ID with the default extension in the configured folder.
    /// </summary>
    public class FileManager : IImageManager
    {
        public bool SavePicture(Image image, MugshotConfig config)
        {
            string fileName = config.FileName;

            if (string.IsNullOrEmpty(fileName))
            {
                fileName = Path.Combine(config.Path, config.MemberID.ToString() + ConfigManager.DEFAULT_FILE_EXTENSION);
            }

            try
            {
                File.WriteAllBytes(fileName, JpegImage.ToBytes(image));
                return true;
            }
            catch (Exception ex)
            {
                new ErrorHandler().LogError("Unable to save the picture to " + fileName, ex, false);
                return false;
            }
        }
    }
}
