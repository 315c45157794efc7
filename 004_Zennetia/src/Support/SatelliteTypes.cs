using System;

namespace Support
{
	/// <summary>
	/// What a tile request's "satellite" value asks for: nothing, the server's WMS satellite
	/// layer ("1" or "true"), or an imagery cache layer named by the value.
	/// </summary>
	internal static class SatelliteTypes
	{
		internal enum SatelliteKind
		{
			None,
			WMSSatellite,
			ImageryCache
		}

		internal static SatelliteKind SatelliteType(string value)
		{
			if (string.IsNullOrEmpty(value) || value == "0" || value.Equals("false", StringComparison.OrdinalIgnoreCase))
			{
				return SatelliteKind.None;
			}
			if (value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase))
			{
				return SatelliteKind.WMSSatellite;
			}
			return SatelliteKind.ImageryCache;
		}
	}
}
