using System;

namespace Support
{
	/// <summary>
	/// Wrapper for a natively created geocoder allocator, which is released on dispose.
	/// </summary>
	internal class NativeHandle : IDisposable
	{
		private readonly IntPtr data;
		private bool disposed;

		/// <summary>
		/// Creates the native geocoder allocator.
		/// </summary>
		public NativeHandle()
		{
			data = SyraLorNativeMethods.CreateGeocoderAllocator();
		}

		/// <summary>
		/// The finalizer only runs if Dispose was not called, because Dispose suppresses
		/// finalization.
		/// </summary>
		~NativeHandle()
		{
			// Finalizer calls Dispose(false).
			// This must be a destructor, because we are cleaning up unmanaged resources.
			Dispose(false);
		}

		#region Disposable...
		/// <summary>
		/// Implementing the Disposable pattern Dispose.
		/// This call will release the allocator.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			// Suppressing finalization after an explicit dispose keeps the allocator from being
			// released a second time from the finalizer thread.
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Returns the handle of the native allocator.
		/// </summary>
		public IntPtr Handle { get { return data; } }

		/// <summary>
		/// Disposable pattern.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			// Check that we havent yet released the allocator.
			if (!disposed)
			{
				// The disposed flag makes deletion happen once, however many times Dispose is
				// called or whether the finalizer runs later.
				SyraLorNativeMethods.DeleteGeocoderAllocator(data);
				disposed = true;
			}
		}
		#endregion
	}
}
