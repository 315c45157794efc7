/*
 * Base for a chain of image caches in which each layer points to the Next one, which a derived
 * layer such as BoundedImageCache consults on misses and writes through to. Dispose releases this
 * layer and then the rest of the chain.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using Zennetia.SyraLor.GeoStream.Server;
using Zennetia.SyraLor.Internal;
using System.Drawing.Drawing2D;

namespace Support {
	internal abstract class CacheLayer : IDisposable
	{
		#region Fields

		private CacheLayer next;
		private bool disposed;

		#endregion

		#region Method

		public abstract void Put( string key, Image image );
		public abstract void Put( string key, Image image, int levels, TimeSpan expiry );
		public abstract Image Get ( string key );
		public abstract void Clear ( );

        protected CacheLayer() { }

		#endregion

        #region Properties

        public CacheLayer Next
		{
			get { return next; }
			set { next = value; }
		}

        #endregion

		#region Dispose Code

		public void Dispose()
		{
			ReleaseResources( true );
			GC.SuppressFinalize( this );
		}

		protected virtual void ReleaseResources( bool disposing )
		{
			// Repeated disposal does nothing; the chain is walked only when disposing is true.
			if (disposed) return;

			if (disposing && next != null)
			{
				next.ReleaseResources( disposing );
			}
			disposed = true;
		}

		#endregion
	}
}
