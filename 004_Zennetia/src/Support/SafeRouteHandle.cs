/*
 * Owns a native routing behavior pointer, created on first read of Handle and deleted once on
 * disposal or finalization.
 */
using System;

namespace Support
{
	internal class SafeRouteHandle :
	  NativeResource
	{
		private IntPtr behaviorHandle =
		  IntPtr.Zero;

		internal SafeRouteHandle()
		{
		}

		internal override IntPtr Handle
		{
			get
			{
				if (behaviorHandle ==
				  IntPtr.Zero)
				{
					behaviorHandle =
					  RoutingNativeMethods.UnmanagedBehaviorDijkstra();
				}
				return behaviorHandle;
			}
		}

		private void
		  Dispose(bool
			disposing)
		{
			if (behaviorHandle !=
			  IntPtr.Zero)
			{
				RoutingNativeMethods.DeleteBehavior(behaviorHandle);
				// Zeroing prevents a second delete; a later Handle read would create a new
				// behavior.
				behaviorHandle = IntPtr.Zero;
			}
			GC.SuppressFinalize(this);
		}

		public override void Dispose()
		{
			Dispose(true);
		}

		~SafeRouteHandle()
		{
			Dispose(false);
		}
	}
}
