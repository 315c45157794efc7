using System.Drawing;
using System.IO;

namespace Zennetia.SyraLor.GeoStream.Server
{
    /// <summary>
    /// Sets output image formats
    /// </summary>
    public interface IImageFormatter
    {
        /// <summary>
        /// Saves the given image into a stream
        /// </summary>
        void SaveIntoStream(Image image, Stream outStream);

        /// <summary>
        /// Saves the given image into a particular file
        /// </summary>
        void SaveIntoFile(Image image, string filename);
    }
}
