/*
 * Forwards the route-matrix operations as JSON calls to a GeoStream server, and names the
 * server-side matrix by a Guid made in the constructor. The constructor checks the client licence,
 * then sends that Guid with the stops, strategy and access keys. Every request goes through
 * theMethodString, which tracks the call in flight under a lock and turns an aborted request into
 * RouteCanceledException. Only the vehicle spec is also kept locally for reading back. The server
 * host name and port are only stored here.
 */
namespace Support
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Runtime.InteropServices;
	using Zennetia.SyraLor;
	using Zennetia.SyraLor.Exceptions;
	using Zennetia.SyraLor.Geometry;
	using Zennetia.SyraLor.GeoStream;
	using Zennetia.SyraLor.Internal;
	using Zennetia.SyraLor.Repositories;
	using Zennetia.SyraLor.Routing;
	using Zennetia.SyraLor.Util;

	/// <summary>
	/// This class provides calculation of the shortest path drive time or driving distance
	/// between a pair of locations. In other words, a route. With the <seealso cref="RouteMatrix"/>
	/// class you specify locations within the network being considered, which are called
	/// stops. Stops are created using the <see cref="RouteStop"/> class.
	/// </summary>
	/// <seealso cref="Route">Route</seealso>
	/// <seealso cref="RouteMatrix">RouteMatrix</seealso>
	internal class RemoteRouteMatrix : RouteMatrixBase, Zennetia.SyraLor.Routing.IRouteMatrix, System.IDisposable, IHierarchyServerConfig
	{
		/// <summary>
		/// Sent as the first argument of every server call so that the server can find this matrix.
		/// </summary>
		private Guid theGuid;
		private GeoStreamRepository theRepository;
		private VehicleSpec theVehicleSpec;
		private string serverHostName;
		private int serverPort;
		private object callLock = new object();
		/// <summary>
		/// Holds the call in flight, or null between calls; it is read and written only under
		/// callLock.
		/// </summary>
		private JSONCall theCall;

		public RemoteRouteMatrix(GeoStreamRepository repository, RouteStop[] stops, RoutingStrategy strategy, string[] customRoutingAccessKeys)
		{
            SyraLorLicense.CheckCanUseGeoStreamClient();
			this.theGuid = Guid.NewGuid();
			this.theRepository = repository;
			// The local copy starts as Auto; only the VehicleSpec setter sends a spec to the
			// server.
			this.theVehicleSpec.VehicleType = VehicleType.Auto;

			this.theMethodString("RouteMatrix.ashx", "RouteMatrix", this.theGuid, stops, strategy, customRoutingAccessKeys);
		}

		private object theMethodString(string addr, string theMethod, params object[] theArgs)
		{
			return this.theMethodString(addr, theMethod, GeoStreamMode.NotSpecified, theArgs);
		}

		private object theMethodString(string addr, string theMethod, GeoStreamMode mode, params object[] theArgs)
		{
			object theResult;
			JSONCall call;
			// A new JSONCall is made for each request; the local copy lets the request run outside
			// the lock.
			lock (this.callLock)
			{
				this.theCall = new JSONCall(addr);
				call = this.theCall;
			}

			try
			{
				theResult = call.Invoke(this.theRepository, theMethod, mode, theArgs);
			}
			catch (GeoStreamRequestAbortedException)
			{
				// An aborted request surfaces to callers as RouteCanceledException.
				throw new RouteCanceledException();
			}
			finally
			{
				// Cleared in finally, so theCall is null again whether the request succeeds or
				// throws.
				lock (this.callLock)
				{
					this.theCall = null;
				}
			}

			return theResult;
		}

		public int AddStop(RouteStop newStop)
		{
			object _returnObj = this.theMethodString("RouteMatrix.ashx", "AddStop", this.theGuid, newStop);

			// A null reply means the server did not add the stop; any other reply is unboxed as
			// the stop's index.
			if (_returnObj == null)
				throw new CouldNotAddStopException("GeoStream Server failed to add stop");

			return (int)_returnObj;
		}

		public int[] AddStops(RouteStop[] newStops)
		{
			object _returnObj = this.theMethodString("RouteMatrix.ashx", "AddStops", this.theGuid, newStops);

			// The reply must be an object array; each element is unboxed to int, and an element of
			// any other type makes the cast throw.
			if (!(_returnObj is object[]))
				throw new CouldNotAddStopException("GeoStream Server failed to add stops");

			object[] _returnStops = (object[])_returnObj;
			int[] _returnInts = new int[_returnStops.Length];
			for (int i = 0; i < _returnStops.Length; i++)
				_returnInts[i] = (int)_returnStops[i];

			return _returnInts;
		}

		public double[] Distances(int stopNumber, int maxStops, LinkCost maxCost)
		{
			object[] _distances;
			try
			{
				_distances = (object[])this.theMethodString("RouteMatrix.ashx", "Distances", this.theGuid, stopNumber, maxStops, maxCost);
			}
			catch
			{
				throw;
			}
			double[] _returnDoubles;
			_returnDoubles = new double[_distances.Length];
			for (int i = 0; i < _distances.Length; i++)
				_returnDoubles[i] = (double)Convert.ChangeType(_distances[i], typeof(double), CultureInfo.InvariantCulture.NumberFormat);

			return _returnDoubles;
		}

		public void RecalculateFull()
		{
			this.theMethodString("RouteMatrix.ashx", "RecalculateFull", this.theGuid);
		}

		public RouteStop[] Stops
		{
			get
			{
				// Each returned object must be a RouteStop, or CopyTo throws.
				object[] _returnObj = (object[])this.theMethodString("RouteMatrix.ashx", "GetStops", this.theGuid);
				RouteStop[] _returnStops = new RouteStop[_returnObj.Length];
				_returnObj.CopyTo(_returnStops, 0);
				return _returnStops;
			}
		}

		public double[] Times(int stopNumber, int maxStops, LinkCost maxCost)
		{
			object[] _times;
			try
			{
				_times = (object[])this.theMethodString("RouteMatrix.ashx", "Times", this.theGuid, stopNumber, maxStops, maxCost);
			}
			catch
			{
				throw;
			}
			double[] _returnDoubles;
			_returnDoubles = new double[_times.Length];
			for (int i = 0; i < _times.Length; i++)
				_returnDoubles[i] = (double)Convert.ChangeType(_times[i], typeof(double), CultureInfo.InvariantCulture.NumberFormat);

			return _returnDoubles;
		}

		public RoutingStrategy Strategy
		{
			set
			{
				this.theMethodString("RouteMatrix.ashx", "SetStrategy", this.theGuid, value);
			}
		}

		public VehicleSpec VehicleSpec
		{
			get
			{
				return this.theVehicleSpec;
			}

			set
			{
				if ((value.VehicleType & VehicleType.Truck) != 0)
				{
					SyraLorLicense.CheckCanUseTruckAttributes();
				}

				// Default is replaced by Auto before sending. The local copy is updated only after
				// the server call returns, so a failed call leaves it unchanged.
				if (value.VehicleType == VehicleType.Default)
				{
					value.VehicleType = VehicleType.Auto;
				}
				this.theMethodString("RouteMatrix.ashx", "SetVehicleSpec", this.theGuid, value);
				this.theVehicleSpec = value;
			}
		}

		public bool ObeyConstraints
		{
			set
			{
				this.theMethodString("RouteMatrix.ashx", "SetObeyConstraints", this.theGuid, value);
			}
		}

		public DateTime CurrentTime
		{
			set
			{
				this.theMethodString("RouteMatrix.ashx", "SetCurrentTime", this.theGuid, value);
			}
		}

		public void Dispose()
		{
			this.ReleaseResources(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// No resources are held locally to release.
		/// </summary>
		protected virtual void ReleaseResources(bool disposing)
		{
		}

		public string ContractionHierarchyServerHostName
		{
			get
			{
				return this.serverHostName;
			}

			set
			{
				this.serverHostName = value;
			}
		}

		public int ContractionHierarchyServerPort
		{
			get
			{
				return this.serverPort;
			}

			set
			{
				this.serverPort = value;
			}
		}
	}
}
