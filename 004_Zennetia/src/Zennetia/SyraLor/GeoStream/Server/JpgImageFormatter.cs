using System;
using System.Drawing;

namespace Zennetia.SyraLor.GeoStream.Server
{
    /// <summary>
    /// Formats an Image in jpeg format.
    /// </summary>
    public class JpgImageFormatter : IImageFormatter
    {
        /// <summary>
        /// Creates a Jpeg writer with 70% quality
        /// </summary>
        public JpgImageFormatter() : this (70)
        { }

        /// <summary>
        /// Creates a Jpeg writer with the specified quality
        /// </summary>
        /// <param name="quality">Quality between 0 and 100</param>
        public JpgImageFormatter(long quality)
        {
            m_qualityValue = quality;
        }

        /// <summary>
        /// Saves the Bitmap into the specified stream as a jpeg.
        /// </summary>
        /// <param name="image">(Copy of) the image that should be saved</param>
        /// <param name="outStream">Stream to output the image in.</param>
        public void SaveIntoStream(Image image, System.IO.Stream outStream)
        {
            // Locks on the image, so two saves of the same instance cannot run concurrently. Other
            // code that locks the same image also waits.
            lock (image)
            {
                image.Save(outStream, GetJpegCodecInfo(), EncoderParameters);
            }
        }

        /// <summary>
        /// Saves the Bitmap into the specified file as a jpeg.
        /// </summary>
        /// <param name="image">Image that should be saved</param>
        /// <param name="filename">Filename to save in.</param>
        public void SaveIntoFile(Image image, string filename)
        {
            lock (image)
            {
                image.Save(filename, GetJpegCodecInfo(), EncoderParameters);
            }
        }
        
        private long m_qualityValue;
        /// <summary>
        /// A new parameter set is built for every save. The quality is passed as a long, which is
        /// the type the JPEG Quality encoder expects.
        /// </summary>
        private System.Drawing.Imaging.EncoderParameters EncoderParameters
        {
            get
            {
                System.Drawing.Imaging.Encoder encoder = System.Drawing.Imaging.Encoder.Quality;
                System.Drawing.Imaging.EncoderParameters encoderParams = new System.Drawing.Imaging.EncoderParameters(1);
                encoderParams.Param[0] =
                    new System.Drawing.Imaging.EncoderParameter(encoder, m_qualityValue);

                return encoderParams;
            }
        }
        /// <summary>
        /// Searches the decoder list by the JPEG format Guid and returns that entry as the codec
        /// for Save. If there is no match, it returns null.
        /// </summary>
        private static System.Drawing.Imaging.ImageCodecInfo GetJpegCodecInfo()
        {
            System.Drawing.Imaging.ImageCodecInfo jgpCodecInfo = null;
            System.Drawing.Imaging.ImageCodecInfo[] codecInfo = System.Drawing.Imaging.ImageCodecInfo.GetImageDecoders();
            
            foreach (System.Drawing.Imaging.ImageCodecInfo info in codecInfo)
            {
                if (info.FormatID == System.Drawing.Imaging.ImageFormat.Jpeg.Guid)
                {
                    jgpCodecInfo = info;
                    break;
                }
            }
            return jgpCodecInfo;
        }
    }
}
