using System;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Navigation;

namespace Zennetia.SyraLor.Routing
{
	/// <summary>
	/// A distance rounded for display in a given unit system.
	/// </summary>
	[JSONSerializable()]
	public class DistanceValue
	{
		internal DistanceValue()
		{
		}

		/// <summary>
		/// Creates a new DistanceValue
		/// </summary>
		/// <param name="radians">The number of radians between two points, retrieved from Syralor.GetDistance</param>
		/// <param name="units">The preferred unit system new distance instruction.</param>
		public DistanceValue(double radians, UnitSystem units)
		{
			// Any unit system without an explicit case falls back to yards.
			DistanceUnit unit = FindPrimaryDistanceUnit(units);

			double displayDistance = MathUtil.ConvertUnits(radians, DistanceUnit.RADIANS, unit);

			// From here on we're biasing it towards smaller units, starting at meters

			if (unit == DistanceUnit.METERS)
			{
				// round to the nearest 10m
				Value = (int)Math.Round(displayDistance / 10.0) * 10;
			}
			else
			{
				// Below ten units the value is not scaled down but snapped to a signed 10, so 3.2
				// yd gives 10, -4 ft gives -10 and exactly 0 gives 0.
				if (Math.Abs(displayDistance) >= 10f)
				{
					// round to no more than three significant figures
					int l = 0;
					displayDistance = Math.Floor(displayDistance);
					// Get order of magnitude.
					l = (int)Math.Floor(Math.Log10(Math.Abs(displayDistance)) + 1);
					// Values of four or more digits keep three significant figures: 12345 becomes
					// 12.345, rounds to 12, and scales back to 12000.
					if (l > 3)
					{
						displayDistance /= Math.Pow(10, l - 3);
					}
					else
					{
						// Values of two or three digits are rounded to the nearest ten because the
						// exponent is never below 1: 47 gives 50 and 345 gives 350.
						displayDistance /= Math.Pow(10, Math.Max(l - 2, 1));
					}
					displayDistance = Math.Round(displayDistance);
					if (l > 3)
					{
						displayDistance *= Math.Pow(10, l - 3);
					}
					else
					{
						displayDistance *= Math.Pow(10, Math.Max(l - 2, 1));
					}
				}
				else
				{
					displayDistance = Math.Sign(displayDistance) * 10;
				}
				Value = (int)Math.Round(displayDistance);
			}
			Units = units;
		}

		/// <summary>
		/// The rounded distance, expressed in the primary distance unit of <see cref="Units"/>.
		/// </summary>
		[Serialize()]
		public int Value { get; internal set; }

		/// <summary>
		/// The unit of distance in the region (as a <see cref="UnitSystem"/>). This determines whether
		/// the distance is given in meters, feet or yards.
		/// </summary>
		[Serialize()]
		public UnitSystem Units { get; internal set; }
		
		internal static DistanceUnit FindPrimaryDistanceUnit(UnitSystem units)
		{
			switch (units)
			{
				case UnitSystem.Metric:
					return DistanceUnit.METERS;
				case UnitSystem.ImperialFeet:
					return DistanceUnit.FEET;
				case UnitSystem.ImperialYards:
					return DistanceUnit.YARDS;
			}

			return DistanceUnit.YARDS;
		}
	}
}
