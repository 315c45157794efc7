/*
 * Creates GDI+ bitmaps by routing each constructor call through one wrapper, which rethrows any
 * ArgumentException from construction as an OutOfMemoryException that keeps the original as its
 * inner exception; the sized overloads reject non-positive dimensions first.
 */
namespace Support
{
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using Zennetia.SyraLor.Util;

    internal class BitmapFactory
    {
        internal static Bitmap CreateBitmap(Image image)
        {
            // This overload skips CheckInput, so the source image's size is never checked here.
            return CreateWithOutOfMemoryProtection(() => new Bitmap(image));
        }

        internal static Bitmap CreateBitmap(int width, int height)
        {
            // Runs outside the wrapper, so a width or height of zero or less surfaces as
            // ArgumentException rather than being converted.
            CheckInput(width, height);
            return CreateWithOutOfMemoryProtection(() => new Bitmap(width, height));
        }

        internal static Bitmap CreateBitmap(int width, int height, PixelFormat format)
        {
            CheckInput(width, height);
            return CreateWithOutOfMemoryProtection(() => new Bitmap(width, height, format));
        }

        internal static Bitmap CreateBitmap(int width, int height, int stride, PixelFormat format, IntPtr scan0)
        {
            CheckInput(width, height);
            return CreateWithOutOfMemoryProtection(() => new Bitmap(width, height, stride, format, scan0));
        }

        private static T CreateWithOutOfMemoryProtection<T>(Function<T> function)
        {
            try
            {
                return function();
            }
            catch (ArgumentException e)
            {
                // Any ArgumentException thrown inside the delegate is reported as out of memory
                // here.
                throw new OutOfMemoryException("Failed to allocate enough memory to create Bitmap.", e);
            }
        }

        private static void CheckInput(int width, int height)
        {
            if (width <= 0 || height <= 0)
            {
                throw new ArgumentException("Invalid width or height determined.");
            }
        }
    }
}
