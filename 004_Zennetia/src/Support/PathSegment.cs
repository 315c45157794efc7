using Zennetia.SyraLor;

namespace Support
{
	/// <summary>
	/// The stretch between two neighbouring path points.
	/// </summary>
	internal class PathSegment
	{
		public PathPoint2 Start;
		public PathPoint2 End;
		private double _length;

		public PathSegment(PathPoint2 start, PathPoint2 end)
		{
			Start = start;
			End = end;
			// A negative length marks that the distance has not been worked out yet.
			_length = -1d;
		}

		/// <summary> Length of the segment in metres, worked out on first use. </summary>
		public double Length
		{
			get
			{
				if (_length < 0d)
				{
					_length = Start.Position.DistanceTo(End.Position, DistanceUnit.METERS);
				}
				return _length;
			}
		}
	}
}
