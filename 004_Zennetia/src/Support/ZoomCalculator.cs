using System;

namespace Support
{
	/// <summary>
	/// The scale of a tile zoom level: zoomLevels[zoom] super tiles, each tilesPerSupertile tiles
	/// of tileSize pixels, span the world's width at the equator. PsmEquivalent is the size of a
	/// pixel in metres at that scale (the %PSMEQ style parameter).
	/// </summary>
	internal class ZoomCalculator
	{
		const double EquatorMetres = 40075016.686;

		private readonly int[] zoomLevels;
		private readonly int tileSize;
		private readonly int tilesPerSupertile;
		private readonly int zoom;
		private readonly MapViewState state;

		internal ZoomCalculator(int[] zoomLevels, int tileSize, int tilesPerSupertile, int zoom, MapViewState state)
		{
			this.zoomLevels = zoomLevels;
			this.tileSize = tileSize;
			this.tilesPerSupertile = tilesPerSupertile;
			this.zoom = zoom;
			this.state = state;
		}

		internal double PsmEquivalent
		{
			get
			{
				int level = Math.Max(0, Math.Min(zoom, zoomLevels.Length - 1));
				double pixelsAcross = (double)zoomLevels[level] * tilesPerSupertile * tileSize * Math.Max(1, state.DisplayScale);
				return EquatorMetres / pixelsAcross;
			}
		}
	}

	/// <summary>Qualifies the key of an application setting with the name of its section.</summary>
	internal static class Config
	{
		internal static string MakeFullKey(string key, string sectionName)
		{
			return string.IsNullOrEmpty(sectionName) ? key : sectionName + "." + key;
		}
	}
}
