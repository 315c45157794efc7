using System;

namespace Zennetia.SyraLor.InternalAPI.Routing
{
	/// <summary>
	/// Event data for a calculated row of a distance and time matrix.
	/// </summary>
	public class RowCalculatedEventArgs : EventArgs
	{
		/// <summary>
		/// The order in which the location was added to the DistanceMatrix
		/// </summary>
		public readonly int SlotNo;
 
		/// <summary>
		/// The location that was just calculated
		/// </summary>
		public readonly LatLon Location;
 
		/// <summary>
		/// The distances to each other known location (in radians)
		/// </summary>
		public readonly double[] Distances;
 
		/// <summary>
		/// The times to each other known location (in minutes)
		/// </summary>
		public readonly double[] Times;
 
		/// <summary>
		/// Create a new instance of a RowCalculatedEventArgs object.
		/// </summary>
		/// <param name="slotNo">The order in which the location was added to the DistanceMatrix</param>
		/// <param name="location">The location that was just calculated</param>
		/// <param name="distances">The distances to each other known location</param>
		/// <param name="times">The times to each other known location</param>
		public RowCalculatedEventArgs(int slotNo, LatLon location, double[] distances, double[] times)
		{
			// The row arrays are stored by reference, so the handler sees the arrays passed in,
			// not copies.
			SlotNo = slotNo;
			Location = location;
			Distances = distances;
			Times = times;
		}
	}
}
