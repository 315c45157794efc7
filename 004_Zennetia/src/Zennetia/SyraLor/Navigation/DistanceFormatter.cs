/*
 * Turns a distance given in radians into a short display string for a unit system. Format picks a
 * path by UnitSystem. The metric path shows kilometres or rounded metres. Both imperial paths
 * first ask CheckMileString for a mile or fraction-of-a-mile text, and fall back to feet or yards
 * rounded by SignificantFigures only when it returns null.
 */
using System;

using Zennetia.SyraLor;

namespace Zennetia.SyraLor.Navigation
{
	public class DistanceFormatter
	{
		#region Construction

		public DistanceFormatter()
		{
		}

		#endregion Construction

		#region Methods

		public static string Format(double radians, UnitSystem system)
		{
			switch( system )
			{
			case UnitSystem.ImperialFeet :
				return FormatImperialFeet(radians);

			case UnitSystem.ImperialYards :
				return FormatImperialYards(radians);

			case UnitSystem.Metric :
				return FormatMetric(radians);
			}

			// Any UnitSystem value other than the three handled above gives an empty string.
			return string.Empty;
		}

		/// <summary>
		/// Values of 10 or more are floored and then rounded at a digit position chosen from their
		/// length. For 1234.7 the length is 4, so it becomes 123.4, then 123, then 1230. For 47.6
		/// it becomes 4.7, then 5, then 50. For 345 it becomes 34.5, which Math.Round takes to the
		/// even 34, giving 340.
		/// </summary>
		private static string SignificantFigures(double feet)
		{
			if (feet < 10 && feet > -10)
			{
				return Math.Round(feet).ToString();
			}

			feet = Math.Floor(feet);
			string strFeet = feet.ToString();

			if (strFeet.Length > 3)
				feet /= Math.Pow(10d, strFeet.Length - 3);
			else
				feet /= Math.Pow(10d, Math.Max(strFeet.Length - 2, 1));

			feet = Math.Round(feet);

			if (strFeet.Length > 3)
				feet *= Math.Pow(10d, strFeet.Length - 3);
			else
				feet *= Math.Pow(10d, Math.Max(strFeet.Length - 2, 1));


			return feet.ToString();
		}

		private static string FormatMetric(double radians)
		{
			double distInMeters = MathUtil.ConvertUnits(radians, DistanceUnit.RADIANS, DistanceUnit.METERS);

			if (distInMeters > 1000)
			{
				return String.Format("{0:0.0}km", distInMeters / 1000);
			}

			// Truncates to whole tens, so 347 m shows as "340m". Above 1000 m the output switches
			// to one decimal, so 1500 m shows as "1.5km".
			return String.Format("{0:0}m", (int)(distInMeters / 10) * 10);
		}

		private static string CheckMileString(double radians)
		{
			double distInMiles = MathUtil.ConvertUnits(radians, DistanceUnit.RADIANS, DistanceUnit.MILES);

			// Fractions snap to quarter, half or three-quarter mile bands, so 0.8 mi reads "3/4
			// mi".
			if (distInMiles >= 0.95)
			{
				return String.Format("{0:0} mi", RoundToNearest(distInMiles));
			}
			if (distInMiles >= 0.7)
			{
				return "3/4 mi";
			}
			if (distInMiles >= 0.45)
			{
				return "1/2 mi";
			}
			if (distInMiles >= 0.2)
			{
				return "1/4 mi";
			}

			// A null return means the distance is under 0.2 mi, and the callers then format it in
			// feet or yards instead.
			return null;
		}

		private static string FormatImperialFeet(double radians)
		{
			string tmpVal = CheckMileString(radians);

			if (tmpVal != null)
				return tmpVal;

			double feet = MathUtil.ConvertUnits(radians, DistanceUnit.RADIANS, DistanceUnit.FEET);

			return SignificantFigures(feet) + " ft";
		}

		private static string FormatImperialYards(double radians)
		{
			string tmpVal = CheckMileString(radians);

			if (tmpVal != null)
				return tmpVal;

			double yards = MathUtil.ConvertUnits(radians, DistanceUnit.RADIANS, DistanceUnit.YARDS);

			return SignificantFigures(yards) + " yd";
		}

		/// <summary>
		/// Coarser rounding applies as the distance grows: two significant figures from 100 mi,
		/// increments of 10 from 50 mi, and increments of 5 from 20 mi.
		/// </summary>
		private static double RoundToNearest(double miles)
		{
			if (miles >= 100)
			{
				return MathUtil.RoundToSignificantFigures(miles, 2);
			}
			if (miles >= 50)
			{
				return MathUtil.RoundToIncrement(miles, 10);
			}
			if (miles >= 20)
			{
				return MathUtil.RoundToIncrement(miles, 5);
			}

			return Math.Round(miles);
		}
		#endregion Methods
	}
}
