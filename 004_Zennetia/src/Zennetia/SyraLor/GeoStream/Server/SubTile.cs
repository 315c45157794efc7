using System;

namespace Zennetia.SyraLor.GeoStream.Server
{
	/// <summary>
	/// Defers building the image until first access and disposes it only if it was built.
	/// </summary>
	public class SubTile : IDisposable
	{
		public delegate System.Drawing.Image GetImageDelegate(int x, int y, BasemapLayer basemapLayer);

		public int X;
		public int Y;
		public BasemapLayer BasemapLayer;
		Support.CachedValue<System.Drawing.Image> image;
		bool imageMade;
		public bool HasPersistentCacheEntry;

		public SubTile(int x, int y, BasemapLayer basemapLayer, GetImageDelegate del)
		{
			X = x;
			Y = y;
			BasemapLayer = basemapLayer;
			// The delegate reads X, Y and BasemapLayer when it runs, so changes to these fields
			// before first access affect the image produced.
			image = new Support.CachedValue<System.Drawing.Image>(delegate {return del(X, Y, BasemapLayer);});
		}

		/// <summary>
		/// Gets the image.
		/// </summary>
		public System.Drawing.Image Image
		{
			get {
				var img = image.Eval();
				// Set after Eval so that a throwing producer leaves HasImage false and Dispose
				// skips it.
				imageMade = true;
				return img;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance has an image.
		/// </summary>
		/// <value><c>true</c> if this instance has an image; otherwise, <c>false</c>.</value>
		public bool HasImage { get { return imageMade; } }

		#region IDisposable Members

		/// <summary>
		/// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
		/// </summary>
		public void Dispose()
		{
			// Checked first so that disposing never forces an unbuilt image to be produced.
			if (HasImage)
				Image.Dispose();
		}

		#endregion
	}
}
