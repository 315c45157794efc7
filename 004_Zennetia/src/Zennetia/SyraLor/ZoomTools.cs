/*
 * Gives the PSM equivalent for a zoom level by building a square, supertile-sized view centered at
 * 0,0 and reading the value from a ZoomCalculator.
 */
namespace Zennetia.SyraLor
{
	using System.Drawing;
	using Support;
	using Zennetia.SyraLor.Geometry;
	using Zennetia.SyraLor.Internal;
	using Zennetia.SyraLor.Util;

	/// <summary>
	/// Helpers for converting zoom levels and eq scales.
	/// </summary>
	[Unobfuscated]
	internal class ZoomTools
	{
		[Unobfuscated]
		static public double ZoomLevelToPSMEQ(int zoom, int[] zoomLevels, int tileSize, int tilesPerSupertile)
		{
			// Example: 256-pixel tiles with 4 tiles per supertile give a 1024 by 1024 view.
			MapViewState state = new MapViewState
			{
				Zoom = zoom,
				Size = new Size(tileSize * tilesPerSupertile, tileSize * tilesPerSupertile),
				Center = new LatLon(0d, 0d)
			};
			ZoomCalculator calculator = new ZoomCalculator(zoomLevels, tileSize, tilesPerSupertile, zoom, state);
			return calculator.PsmEquivalent;
		}
	}
}
