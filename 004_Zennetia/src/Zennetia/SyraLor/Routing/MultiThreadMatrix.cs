using System;
using System.Diagnostics.CodeAnalysis;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.InternalAPI.Routing;

namespace Zennetia.SyraLor.Routing
{
	/// <summary>
	/// Generate a distance and time matrix from a series of 
	/// known routing stops, using a select number of threads.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Once the object has been instantiated with the list of known
	/// points, the Distances[] and Times[] functions can be 
	/// (repeated) called to obtain a distance or time matrix.  
	/// </para>
	/// <para>
	/// Similarly, only one Strategy can be enacted per DistanceMatrix
	/// instance.  Common usage is to reuse the DistanceMatrix instance,
	/// updating the Strategy property as desired.  Whilst negligable,
	/// there will be a slight overhead in re-calculation (in terms of 
	/// both time and memory, should rolling back be required).
	/// </para>
	/// <para>
	/// If KeepInMemory is enabled, the DistanceMatrix will store the complete
	/// time and distance matrices in memory, so that repeated calls to access
	/// distances and times are effectively for free (this costs an amount of memory 
	/// proportional to N^2, where N is the number of points).
	/// </para>
	/// </remarks>
	[SuppressMessage("Microsoft.Performance", "CA1721:PropertyNamesShouldNotMatchGetMethods" )]
	public class MultiThreadMatrix
	{
		private FastRouteMatrix routeMatrix;

		/// <summary>
		/// Create a new MultiThread Matrix and start calculating it on the seperate processors.
		/// </summary>
		public MultiThreadMatrix( RouteStop[] InitialStops, RoutingStrategy Strategy ) : this( InitialStops, Strategy, Environment.ProcessorCount, false ) { }
		/// <summary>
		/// Create a new MultiThread Matrix and start calculating it on the seperate processors.
		/// </summary>
		public MultiThreadMatrix( RouteStop[] InitialStops ) : this( InitialStops, new RoutingStrategyFastest(), Environment.ProcessorCount, false ) { }
		/// <summary>
		/// Create a new MultiThread Matrix and start calculating it on the seperate processors.
		/// </summary>
		public MultiThreadMatrix( RouteStop[] InitialStops, LinkCost MaxCost ) : this( InitialStops, new RoutingStrategyFastest(), Environment.ProcessorCount, false, MaxCost ) { }
		/// <summary>
		/// Create a new MultiThread Matrix and start calculating it on the seperate processors.
		/// </summary>
		public MultiThreadMatrix( RouteStop[] InitialStops, RoutingStrategy Strategy, int NumThreads, bool persist ) : this( InitialStops, Strategy, NumThreads, persist, LinkCost.Infinite ) { }

		/// <summary>
		/// Starts empty so that reading CustomRoutingAccessKeys works before any keys are set.
		/// </summary>
		uint[] customRoutingAccessFlags = new uint[] { };

		/// <summary>
		/// Create a new MultiThread Matrix and start calculating it on the seperate processors.
		/// </summary>
		public MultiThreadMatrix( RouteStop[] InitialStops, RoutingStrategy Strategy, int NumThreads, bool persist, LinkCost MaxCost )
		{
			// The two-stop minimum is enforced only when persist is false; a persisted matrix
			// accepts fewer stops.
			if ( !persist )
				if ( InitialStops.Length < 2 )
					throw new NotEnoughStopsException( "Must have two or more different stops to route" );

			// The matrix always keeps both tables in memory, so reading times and distances
			// repeatedly does not recalculate them.
			routeMatrix = new FastRouteMatrix( InitialStops ) { Strategy = Strategy,
															  NumThreads = NumThreads, 
															  MaxCost = MaxCost, 
															  KeepInMemory = true,
															  Persist = persist,
															  CustomRoutingAccessKeys = CustomRoutingAccessKeys
			};
			// Calculation starts inside the constructor, so an instance is already computing when
			// it is returned.
			routeMatrix.Create();
		}

		/// <summary>
		/// Gets the slot number of a particular location.
		/// </summary>
		/// <param name="location"></param>
		/// <returns></returns>
		public int GetSlot( LatLon location )
		{
			return routeMatrix.GetSlot( location );
		}

		/// <summary>
		/// Returns the time taken to move between two circled locations, in minutes.
		/// </summary>
		/// <param name="from">Start (circled) location</param>
		/// <param name="to">End (circled) location</param>
		/// <returns></returns>
		public double GetTime( LatLon from, LatLon to )
		{
			// The inner matrix time is multiplied by 60 so that minutes are returned.
			return routeMatrix.GetTime( from, to ) * 60.0f;
		}

		/// <summary>
		/// Returns the distance between two circled locations, in radians.
		/// </summary>
		/// <param name="from">Start (circled) location</param>
		/// <param name="to">End (circled) location</param>
		/// <returns></returns>
		public double GetDistance( LatLon from, LatLon to )
		{
			return routeMatrix.GetDistance( from, to );
		}

		/// <summary>
		/// Returns an array of the times to each other circled location.
		/// </summary>
		/// <param name="slotNo">Start (circled) location, retrieved from GetSlot()</param>
		/// <returns></returns>
		public double[] Times( int slotNo )
		{
			return routeMatrix.Times( slotNo );
		}

		/// <summary>
		/// Returns an array of the distances to each other circled location.
		/// </summary>
		/// <param name="slotNo">Start (circled) location, retrieved from GetSlot()</param>
		/// <returns></returns>
		public double[] Distances( int slotNo )
		{
			return routeMatrix.Distances( slotNo );
		}

		/// <summary>
		/// CustomRoutingAccessKeys are the customRoutingAccessKey flag values used to set limits (wavoption 1008)
		/// on various routes. Often a customRoutingAccessKey flag relates to a building or other site owned by the 
		/// user of a Syralor application.
		/// </summary>
		public string[] CustomRoutingAccessKeys
		{
			// The keys are converted from flag values each time they are read.
			get { return Route.ConvertCustomRoutingAccessKeysToStrings( customRoutingAccessFlags ); }
			set { customRoutingAccessFlags = Route.ConvertCustomRoutingAccessKeysFromStrings( value ); routeMatrix.CustomRoutingAccessKeys = value; }
		}
	}
}
