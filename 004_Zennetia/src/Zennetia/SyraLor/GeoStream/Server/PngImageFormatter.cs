/*
 * Saves System.Drawing images as PNG to a stream or a file, locking on the image object so that
 * threads saving the same Image instance take turns.
 */
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

namespace Zennetia.SyraLor.GeoStream.Server
{
    public class PngImageFormatter : IImageFormatter
    {
        public PngImageFormatter()
        {
        }

        public void SaveIntoStream(System.Drawing.Image image, System.IO.Stream outStream)
        {
            // The lock only orders calls that lock on this same image instance.
            lock (image)
            {
                image.Save(outStream, ImageFormat.Png);
            }
        }

        public void SaveIntoFile(System.Drawing.Image image, string filename)
        {
            lock (image)
            {
                image.Save(filename, ImageFormat.Png);
            }
        }
    }
}
