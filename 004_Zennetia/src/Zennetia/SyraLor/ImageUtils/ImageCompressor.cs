using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Support;

namespace Zennetia.SyraLor.ImageUtils
{
    /// <summary>
    /// Reduces 32-bit images to 8-bit palette images through the native quantizer, e.g. for GIF
    /// and PNG tiles.
    /// </summary>
    internal static class ImageCompressor
    {
        /// <summary>An 8-bit image as the native quantizer returns it: one palette index per pixel.</summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct Bitmap8BppData
        {
            public int width;
            public int height;
            public int stride;
            public IntPtr bits;
            [NativeType("RGBA*")] public IntPtr palette;
            public int paletteCount;
        }

        /// <summary>State the native image compressor keeps between the calls on one image.</summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct CompressionContext
        {
            public IntPtr state;
            public int width;
            public int height;
        }

        internal static Image QuantizeTo8bpp(Image source)
        {
            return QuantizeTo8bpp(source, new Color[0]);
        }

        /// <summary>
        /// Quantizes source to at most 256 colours; the colours in transColors are mapped to the
        /// first palette entries, so they can be marked transparent afterwards.
        /// </summary>
        internal static Image QuantizeTo8bpp(Image source, Color[] transColors)
        {
            var argb = new Bitmap(source.Width, source.Height, PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(argb))
                g.DrawImage(source, 0, 0, source.Width, source.Height);

            int[] remap = Array.ConvertAll(transColors ?? new Color[0], c => c.ToArgb());
            var rect = new System.Drawing.Rectangle(0, 0, argb.Width, argb.Height);
            BitmapData data = argb.LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            var result = new Bitmap8BppData();
            GCHandle pinned = GCHandle.Alloc(remap, GCHandleType.Pinned);
            try
            {
                NativeBindings.QuantizeBitmap(argb.Width, argb.Height, data.Scan0, pinned.AddrOfPinnedObject(), remap.Length, ref result);
            }
            finally
            {
                pinned.Free();
                argb.UnlockBits(data);
                argb.Dispose();
            }

            try
            {
                var indexed = new Bitmap(result.width, result.height, PixelFormat.Format8bppIndexed);
                ColorPalette palette = indexed.Palette;
                for (int i = 0; i < result.paletteCount && i < palette.Entries.Length; i++)
                    palette.Entries[i] = Color.FromArgb(Marshal.ReadInt32(result.palette, i * 4));
                indexed.Palette = palette;

                BitmapData target = indexed.LockBits(new System.Drawing.Rectangle(0, 0, result.width, result.height), ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
                var row = new byte[result.width];
                for (int y = 0; y < result.height; y++)
                {
                    Marshal.Copy(result.bits + y * result.stride, row, 0, result.width);
                    Marshal.Copy(row, 0, target.Scan0 + y * target.Stride, result.width);
                }
                indexed.UnlockBits(target);
                return indexed;
            }
            finally
            {
                NativeBindings.FreeQuantizedBitmap(result);
            }
        }
    }
}
