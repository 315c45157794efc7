using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Web;
using System.Text.RegularExpressions;
using Support;

namespace Zennetia.SyraLor.ImageUtils
{
    [ComVisible(false)]
	public class ASPGraphicsUtils
	{
		///  <summary>
		/// Checks user agent string to see if the browser supports transparent PNG's.
		/// </summary>
        protected static Regex regexMSIE = new Regex(@"MSIE (?<version>[0-9]+)\.[0-9];", RegexOptions.Compiled);
		/// <summary>
		/// Only an MSIE token with a major version under 7 reports no support. A missing or
		/// unmatched user agent counts as supporting transparency.
		/// </summary>
		public static bool ClientSupportsTransparency(HttpRequest request)
		{
            Match match = regexMSIE.Match(request["HTTP_USER_AGENT"] ?? "");
            int ver;
            if (match.Success && int.TryParse(match.Groups["version"].Value, out ver))
            {
                if (ver < 7)
                {
                    return false;
                }
            }

            return true;
		}

		///  <summary>
		/// Writes an image out to the response using the correct encoder for the browser.
		/// </summary>
		public static void RespondWithImage(HttpRequest request, HttpResponse response, Image image)
		{
			if (ClientSupportsTransparency(request)) {
				ASPGraphicsUtils.WriteToOutputAsPNG(image, response);
			} else {
				// Magenta is the colour made transparent in the GIF fallback, so see-through areas
				// of images sent this way need to be magenta.
				ASPGraphicsUtils.WriteToOutputAsGIF(image, System.Drawing.Color.Magenta, response);
			}
		}

		///  <summary> 
		///  Convert a Bitmap to a PNG and write it to the response's output stream.
		///  </summary>
		///  <param name="bm">A System.Drawing.Image containing the bitmap to write to the response.</param>
		///  <param name="response">A System.Web.HttpResponse to write the bitmap to.</param>
		public static void WriteToOutputAsPNG(Image bm, HttpResponse response)
		{
			int imageSizeBytes;
			WriteToOutputAsPNG(bm, response, out imageSizeBytes);
		}

		///  <summary> 
		///  As for WriteToOutputAsPNG, but gives the size of the image created.
		///  </summary>
		///  <param name="bm">A System.Drawing.Image containing the bitmap to write to the response.</param>
		///  <param name="response">A System.Web.HttpResponse to write the bitmap to.</param>
		///  <param name="imageSizeBytes">A System.Int32 into which to write the image size as 
		///   encoded in the output (e.g. in PNG format).</param> 
		public static void WriteToOutputAsPNG(Image bm, HttpResponse response, out int imageSizeBytes)
		{
			// Encoding into memory first gives the byte count for imageSizeBytes and means nothing
			// reaches the response if Save throws.
			MemoryStream imgStream = new MemoryStream();
			bm.Save(imgStream, ImageFormat.Png);
			response.ContentType = "image/png";
			byte[] pngBytes = imgStream.ToArray();
			imageSizeBytes = pngBytes.Length;
			response.OutputStream.Write(pngBytes, 0, imageSizeBytes);
		}

		///  <summary> 
		///  Converts a Bitmap to a GIF then writes it to response.
		///  </summary>
		///  <param name="source">An Image containing a bitmap.</param>
		///  <param name="transColor">A Color representing which color is transparent.</param>
		///  <param name="response">A HttpResponse object to write the bitmap to.</param>
		public static void WriteToOutputAsGIF(Image source, Color transColor, HttpResponse response)
		{
			Color[] transColors = {transColor};
			Image img = ImageCompressor.QuantizeTo8bpp(source, transColors);

			// Image.Palette returns a copy, so edits take effect only once it is assigned back
			// below.
			ColorPalette pallette = img.Palette;
			int i = 0;

			foreach (Color c in pallette.Entries) {
				//Alpha Blending doesnt work with GIF, so we'll have to make do with simple (0 or 255) Alpha
				if (c.ToArgb() == transColors[0].ToArgb()) {
					// Entries equal to the transparent colour keep their RGB but get alpha 0.
					pallette.Entries[i] = Color.FromArgb(0, c);
				}
				i++;
			}

			img.Palette = pallette;

			response.ContentType = "image/gif";
			img.Save(response.OutputStream, ImageFormat.Gif);
		}

		public static System.Drawing.Bitmap LoadImageFromFile(string fileName)
		{
			// Reading the bytes first leaves the file unlocked. The MemoryStream stays open
			// because GDI+ reads from it for the bitmap's lifetime.
			return new System.Drawing.Bitmap(new MemoryStream(File.ReadAllBytes(fileName)));
		}

		public static System.Drawing.Image MergeImages(System.Drawing.Image[] images)
		{
			// A single image comes back as the same instance, not a copy, so disposing the result
			// disposes the input.
			if (images.Length == 1) {
				return images[0];
			}
			// This throws ArgumentException unless every image has the same size.
			System.Drawing.Size size = getMaxImageDimensions(images);

			System.Drawing.Bitmap img = BitmapFactory.CreateBitmap(size.Width, size.Height);

			using (Graphics g = System.Drawing.Graphics.FromImage(img)) {
				// Images are drawn in array order, so later ones cover earlier ones wherever they
				// are opaque.
				foreach (System.Drawing.Image img_loopVariable in images) {
					System.Drawing.Image image = img_loopVariable;
					// A GDI+ image cannot be used from two threads at once. The lock serializes
					// this with other code that locks the same image.
					lock (image) {
						g.DrawImage(image, 0, 0);
					}
				}
			}

			return img;
		}

		/*-------------------*/
		///  <summary> 
		///  For an array of images, determine the maximum height and width from all
		///  the images, ensuring that the images are all the same size.
		///  </summary>
		/// <param name="imageCells">An array of images.</param>
		/*-------------------*/
		private static System.Drawing.Size getMaxImageDimensions(System.Drawing.Image[] imageCells)
		{
			System.Drawing.Size dimensions = System.Drawing.Size.Empty;
			foreach (System.Drawing.Image imageCell in imageCells) {
				System.Drawing.Size imageCellSize;
				lock (imageCell) {
					imageCellSize = imageCell.Size;
				}

				// The first image sets the size, and each later one must equal it.
				if (dimensions == System.Drawing.Size.Empty) {
					dimensions = imageCellSize;
					continue;
				} else if (dimensions != imageCellSize) {
					throw new ArgumentException("All images must be the same size.");
				}
			}
			return dimensions;
		}
	}
}
