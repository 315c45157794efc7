using System.Collections.Generic;
using OsmSharp.Math.Geo;
using OsmSharp.UI.Renderer;
using OsmSharp.UI.Renderer.Primitives;

namespace OsmSharp.UI.Map.Layers
{
    /// <summary>
    /// Place holder in the map's layer list for a map drawn by a LayerMultiCyterix. It draws nothing
    /// itself, and the overlay check of LayerMultiCyterix skips it.
    /// </summary>
    public class LayerMultiCyterixChild : Layer
    {
        public override GeoCoordinateBox Envelope => null;

        protected override void ViewChanged(Map map, float zoomFactor, GeoCoordinate center, View2D view, View2D extraView)
        {
        }

        protected override IEnumerable<Primitive2D> Get(float zoomFactor, View2D view)
        {
            return new List<Primitive2D>();
        }
    }
}
