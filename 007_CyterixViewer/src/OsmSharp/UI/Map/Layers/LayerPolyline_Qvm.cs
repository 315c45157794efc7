using OsmSharp.Math.Geo;
using OsmSharp.Math.Geo.Projections;
using OsmSharp.UI.Renderer;
using OsmSharp.UI.Renderer.Primitives;
using OsmSharp.UI.Renderer.Scene;
using System;
using System.Collections.Generic;
using System.Linq;
using OsmSharp.UI.Map;
using System.IO;
using OsmSharp.Collections.Tags;
using LanraVia.Geo;

namespace OsmSharp.UI.Map.Layers
{
    // layer to draw polylines.
    public class LayerPolyline_Qvm : Layer
    {
        // define the projection used to project lat/lon coordinates to pixels.
        private IProjection _projection;
        // define the scene.
        private Scene2D _scene;

        /// <summary>
        /// Public list created empty; nothing in this class reads or writes it.
        /// </summary>
        public List<object> RwpMarker;

        /// <summary>
        /// Web Mercator projection and a scene with 16 zoom levels; the bounding box starts empty
        /// and grows with every point added.
        /// </summary>
        public LayerPolyline_Qvm()
        {
            _projection = new WebMercator();
            _scene = new Scene2D(_projection, 16);
            _allPointsId = new List<uint>();
            RwpMarker = new List<object>();
            _boundingbox = new LocationArea();
        }

        // coordinates as latlon
        double last_lat;
        double last_lon;

        // color values
        float sizePixels_inside;
        float sizePixels_outside;
        int color_inside;
        int color_outline;

        private LocationArea _boundingbox; // as array LeftTop RightBottom (N-W-S-E)

        // get
        public bool IsOk
        {
            // True once at least one polyline was added; AddPointToPolyline relies on this.
            get { return _allPointsId.Count > 0; }
        }

        /// <summary>
        /// Only ids returned by the scene for polylines with two or more points are stored, in the
        /// order they were added.
        /// </summary>
        List<uint> _allPointsId; // the id of the lines. The last id is the new one where the polyline is addet. All others are different lines

        // get last line id or 0
        private uint _lastId
        {
            get
            {
                // With no polyline yet this returns 0, so AddPointToPolyline asks the scene for
                // points under id 0.
                if (!IsOk)
                    return 0;
                return _allPointsId[_allPointsId.Count - 1]; 
            }
        }

        // the actual polyline
        public void ___RubberLine(double lat1, double lon1, double lat2, double lon2)
        {
        }

        private DateTime lastrefresh = DateTime.Now;
        // add another point - the polyline must exist
        public void AddPointToPolyline(double lat, double lon)
        {
            // The envelope grows even before the point reaches the scene.
            _boundingbox.Join(lat, lon);
            var pnts = _scene.GetPoints(_lastId);
            var p = _projection.ToPixel(lat, lon);
            // The point arrays are copied and replaced whole, so each added point costs time
            // linear in the polyline length.
            List<double> X = new List<double>(pnts.X);
            X.Add(p[0]);
            List<double> Y = new List<double>(pnts.Y);
            Y.Add(p[1]);
            pnts.X = X.ToArray();
            pnts.Y = Y.ToArray();


            // Layer-changed events are throttled to at most one per 5 seconds, so a recorded track
            // shows up late by up to that much; the last points appear only after the next event.
            if ((DateTime.Now - lastrefresh).TotalSeconds > 5)
            {
                RaiseLayerChanged();
                lastrefresh = DateTime.Now;
            }
        }




        // add a new polyline to the scene, methods as  http://wiki.openstreetmap.org/wiki/Rendering_features
        public void AddPolyline(double[] lat, double[] lon, 
            float sizePixels_inside, int color_inside, 
            float sizePixels_outside, int color_outline)
        {
            // The style values are stored in fields even when the polyline is skipped for having
            // fewer than two points.
            this.sizePixels_inside = sizePixels_inside;
            this.color_inside = color_inside;
            this.sizePixels_outside = sizePixels_outside;
            this.color_outline = color_outline;

            uint? pointsId = null;
            int count = lon.Length;
            // A single point or empty input adds nothing and raises no event. lat must be at least
            // as long as lon, since only lon.Length is read.
            if (count > 1)
            {
                last_lat = lat[count - 1];
                last_lon = lon[count - 1];

                double[] points_x = new double[count];
                double[] points_y = new double[count];
                for (int n = 0; n < count; n++)
                {
                    var p = _projection.ToPixel(lat[n], lon[n]);
                    points_x[n] = p[0];
                    points_y[n] = p[1];
                    _boundingbox.Join(lat[n],lon[n]);
                }

                // add points to scene.
                pointsId = _scene.AddPoints(points_x, points_y);
                if(pointsId != null)
                {
                    // The styles apply at every zoom level.
                    float zoomMin = float.MinValue;
                    float zoomMax = float.MaxValue;

                    // The inner line uses layer 1 and the outline layer 0, so the outline is drawn
                    // beneath. A size of 0 or a color value of 0 turns that line off.
                    if (sizePixels_inside > 0 && color_inside!=0)
                        _scene.AddStyleLine(pointsId.Value, 1, zoomMin, zoomMax, color_inside, sizePixels_inside, OsmSharp.UI.Renderer.Primitives.LineJoin.Round, null, null, null);
                    if (sizePixels_outside > 0 && color_outline!=0)
                        _scene.AddStyleLine(pointsId.Value, 0, zoomMin, zoomMax, color_outline, sizePixels_outside, OsmSharp.UI.Renderer.Primitives.LineJoin.Round, null, null, null);
                    _allPointsId.Add(pointsId.Value);

                    base.RaiseLayerChanged();
                }
            }
        }

        // clear everything
        public void Clear()
        {
            // The scene, the id list and the bounding box are all emptied.
            _scene.Clear();
            _allPointsId.Clear();
            _boundingbox = new LocationArea();
        }

        // Returns a geo-coordinate box inside of which the layer contains data.
        public override GeoCoordinateBox Envelope
        {
            // The box runs from north-west to south-east.
            get { return new GeoCoordinateBox(new GeoCoordinate(_boundingbox.North, _boundingbox.West), new GeoCoordinate(_boundingbox.South, _boundingbox.East)); }
        }

        // store the pure scene
        public bool Save(Stream stream)
        {
            try
            {
                TagsCollectionBase meta = new TagsCollection();
                // The bounding box is stored as metadata beside the scene, in N-W-S-E order.
                meta.Add(new Tag("boundingbox", _boundingbox.ToStringNWSE));
                _scene.Serialize(stream, true, meta);
                return true;
            }
            catch (Exception)
            {
                // Exceptions are rethrown, so this method either returns true or throws; it never
                // returns false.
                throw;
            }
        }

    
        // the view has changed.
        protected override void ViewChanged(Map map, float zoomFactor, GeoCoordinate center, View2D view, View2D extraView)
        {
            // ignore
        }

        // get points collection.
        protected override IEnumerable<OsmSharp.UI.Renderer.Primitives.Primitive2D> Get(float zoomFactor, OsmSharp.UI.Renderer.View2D view)
        {
            // The scene is fixed and is not rebuilt when the view changes.
            return _scene.Get(view, zoomFactor);
        }


    }

}
