/*
 * Encodes a picture into JPEG bytes at the default quality from ConfigManager.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace ClientMugshot.BL
{
    /// <summary>
    /// The picture as the JPEG bytes every save method stores.
    /// </summary>
    internal static class JpegImage
    {
        public static byte[] ToBytes(Image image)
        {
            // First throws if no installed encoder handles the JPEG format.
            ImageCodecInfo jpegCodec = ImageCodecInfo.GetImageEncoders().First(codec => codec.FormatID == ImageFormat.Jpeg.Guid);

            using (var parameters = new EncoderParameters(1))
            using (var stream = new MemoryStream())
            {
                parameters.Param[0] = new EncoderParameter(Encoder.Quality, (long)ConfigManager.DEFAULT_JPEG_QUALITY);
                image.Save(stream, jpegCodec, parameters);
                // The bytes are copied out before the stream is disposed.
                return stream.ToArray();
            }
        }
    }
}
