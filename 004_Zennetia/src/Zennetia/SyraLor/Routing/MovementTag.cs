using System;
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.Routing {
	/// <summary>
	/// A user defined object that tags a segment of a route, from which you get a distance value.
	/// </summary>
	[JSONSerializable]
	public class MovementTag {
		object _customObject;
		double _distanceInRadians;

		/// <summary>
		/// The distance is kept in radians. Conversion to a unit is deferred to DistanceValue on
		/// each call.
		/// </summary>
		internal MovementTag(object tag, Double distanceInRadians) {
			_customObject = tag;
			_distanceInRadians = distanceInRadians;
		}
		
		internal double DistanceInRadians {
			get {
				return _distanceInRadians;
			}
		}
		
		/// <summary>
		/// Get a distance for this tag in the given unit system.
		/// </summary>
		/// <param name="units">The unit system of the distance.</param>
		/// <returns>An instance of the Distance class which has a distance and unit system associated.</returns>
		public DistanceValue Distance(Navigation.UnitSystem units){
			// A new value is created on every call. The stored radians are not changed by the
			// requested unit.
			return new DistanceValue(_distanceInRadians,units);
		}
		
		/// <summary>
		/// The user specified object.
		/// </summary>
		public object Tag{
			get {
				return _customObject;
			}
		}
	}
}
