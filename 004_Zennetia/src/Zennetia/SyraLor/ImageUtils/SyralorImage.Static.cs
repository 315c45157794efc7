/*
 * Loads images through native bindings and wraps the returned 32-bit ARGB pixel data as Bitmaps.
 * EnsureSameThread records the first caller's managed thread id with double-checked locking and
 * throws InvalidOperationException for calls from any other thread. Each native call gets the
 * filename as a newly allocated ANSI string, which is freed in finally. pngcache_create_bitmap
 * runs the plain load first, then the call that also returns a pixel pointer.
 */
using System;
using System.Threading;
using System.Runtime.InteropServices;
using Support;
using System.Drawing;
using System.Drawing.Imaging;
namespace Zennetia.SyraLor.ImageUtils
{
	public static class PngCache
	{
		private static int? s_loadingThread;
		private static object s_LoadingThreadLock = new object();

		public static void Load(string filename)
		{
			EnsureSameThread();
			pngcache_load(filename);
		}

		public static Bitmap CreateBitmap(string filename)
		{
			EnsureSameThread();
			int width, height;
			IntPtr pixelData;
			pngcache_create_bitmap(filename, out width, out height, out pixelData);
			// Stride width*4 is four bytes per Format32bppArgb pixel with no row padding, e.g.
			// width 100 gives 400.
			return BitmapFactory.CreateBitmap(width, height, width*4, PixelFormat.Format32bppArgb, pixelData);
		}

		public static Image ToSystemImage(string filename)
		{
			EnsureSameThread();
			int width, height;
			IntPtr bitmap;
			pngcache_create_bitmap(filename, out width, out height, out bitmap);
			return CreateBitmap(width, height, bitmap);
		}

		internal static void EnsureSameThread()
		{
			if(s_loadingThread==null)
				lock(s_LoadingThreadLock)
					if(s_loadingThread==null)
					s_loadingThread = Thread.CurrentThread.ManagedThreadId;
			int currentThread = Thread.CurrentThread.ManagedThreadId;
			if(currentThread != s_loadingThread || s_loadingThread == null)
				throw new InvalidOperationException("All PngCache operations must be performed on the same thread");
		}

		private static Bitmap CreateBitmap(int width, int height, IntPtr bitmap)
		{
			// The factory bitmap is only wrapped temporarily; new Bitmap copies it, and the
			// wrapper is disposed on return.
			using (Bitmap nativeBitmap = BitmapFactory.CreateBitmap(width, height, width*4, PixelFormat.Format32bppArgb, bitmap))
			{
				return new Bitmap(nativeBitmap);
			}
		}

		private static void pngcache_load(string filename)
		{
			IntPtr hOpen = IntPtr.Zero;
			try
			{
				hOpen = NativeMemory.AllocAnsiString(filename);
				int width, height;
				NativeBindings.GetRange(hOpen, out width, out height);
			}
			finally
			{
				NativeMemory.FreeGlobal(hOpen);
			}
		}

		private static void pngcache_create_bitmap(string filename, out int width, out int height, out IntPtr bitmap)
		{
			pngcache_load(filename);
			IntPtr hOpen = IntPtr.Zero;
			try
			{
				hOpen = NativeMemory.AllocAnsiString(filename);
				NativeBindings.GetRangeWithData(hOpen, out width, out height, out bitmap);
			}
			finally
			{
				NativeMemory.FreeGlobal(hOpen);
			}
		}
	}
}
