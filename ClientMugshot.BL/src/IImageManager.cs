/*
 * Saves an image using a MugshotConfig's settings and returns a bool result.
 */
using System.Drawing;

namespace ClientMugshot.BL
{
    public interface IImageManager
    {
        bool SavePicture(Image image, MugshotConfig config);
    }
}
