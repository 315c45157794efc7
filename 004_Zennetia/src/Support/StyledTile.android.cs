/*
 * Renders a super tile's image tiles under a given map style with polygons hidden, reporting
 * through render statistics.
 */
using System.Drawing;

using Zennetia.SyraLor;
using Zennetia.SyraLor.GeoStream.Server;
using Zennetia.SyraLor.Util;

namespace Support
{
	class StyledTile : SuperTile
	{
		public StyledTile()
        { }


        public StyledTile(SuperTileParams tileParams, MapType mapType, IMapRenderer renderer, TileCacheSettings cacheSettings)
            : base(tileParams, mapType, renderer, cacheSettings)
        { }


		protected override void DoRender(MapStyle style)
		{
            JobTimeoutRunner.Run(() =>
            {
                Map.Style = style;
                // Set after assigning the style, so it applies to the new style.
                Map.Style.SetParameter("Hide_Polygons", true);
                PrepareForTileMapping(_renderer);
                // Copies each tile image into a new Bitmap, keeping its blank flag.
                images = ArrayUtils.ConvertAll<ImageTile, ImageTile>((Map.MapObject as ArrowDrawer).GetMapTiles(), (tile) => new ImageTile(new Bitmap(tile.Image), tile.IsBlank));
            }, ts => GeoStreamStatistics.RecordLocalSuperTileRender(ts));
        }
	}
}
