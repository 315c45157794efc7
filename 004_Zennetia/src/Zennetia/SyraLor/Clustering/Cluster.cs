using System;
using System.Collections.Generic;
using System.Drawing;
using Zennetia.SyraLor.DataSources;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Serialization;

namespace Zennetia.SyraLor.Clustering
{
    /// <summary>
    /// A group of point features drawn as one symbol: where it lies (bounding box and centre of
    /// gravity), how many features it holds and the pixel rectangle its image covers on the map
    /// it was computed for.
    /// </summary>
    [JSONSerializable]
    public class Cluster
    {
        public Cluster()
        {
        }

        /// <summary>
        /// Makes the cluster of the given features on a map: the rectangle covers every feature's
        /// image (FeatureSize, centred on the feature), grown around the centre of gravity to at
        /// least MinimumClusterSize.
        /// </summary>
        public Cluster(IMap map, IList<IPointFeature> features, IClusterVisualization visualization)
        {
            if (features == null || features.Count == 0)
            {
                throw new ArgumentException("A cluster needs at least one feature", "features");
            }

            Features = features;
            Count = features.Count;

            var locations = new List<LatLon>(features.Count);
            double lat = 0, lon = 0;
            foreach (IPointFeature feature in features)
            {
                locations.Add(feature.Location);
                lat += feature.Location.Lat;
                lon += feature.Location.Lon;
            }
            BoundingBox = BoundingBox.FromPoints(locations);
            CenterOfGravityLatLon = new LatLon(lat / Count, lon / Count);

            int centerX, centerY;
            map.LatLontoXY(out centerX, out centerY, CenterOfGravityLatLon);

            Size featureSize = visualization.FeatureSize;
            int left = centerX, top = centerY, right = centerX, bottom = centerY;
            foreach (LatLon location in locations)
            {
                int x, y;
                map.LatLontoXY(out x, out y, location);
                left = Math.Min(left, x - featureSize.Width / 2);
                top = Math.Min(top, y - featureSize.Height / 2);
                right = Math.Max(right, x + (featureSize.Width + 1) / 2);
                bottom = Math.Max(bottom, y + (featureSize.Height + 1) / 2);
            }

            Size minimum = visualization.MinimumClusterSize;
            if (right - left < minimum.Width)
            {
                left = Math.Min(left, centerX - minimum.Width / 2);
                right = left + minimum.Width;
            }
            if (bottom - top < minimum.Height)
            {
                top = Math.Min(top, centerY - minimum.Height / 2);
                bottom = top + minimum.Height;
            }

            Rectangle = System.Drawing.Rectangle.FromLTRB(left, top, right, bottom);
            CenterOfGravityOffset = new Point(centerX - left, centerY - top);
        }

        /// <summary>The box around the cluster's features.</summary>
        [Serialize]
        public BoundingBox BoundingBox { get; set; }

        /// <summary>The mean location of the cluster's features.</summary>
        [Serialize]
        public LatLon CenterOfGravityLatLon { get; set; }

        /// <summary>The centre of gravity relative to the top left corner of Rectangle, in pixels.</summary>
        [Serialize]
        public Point CenterOfGravityOffset { get; set; }

        /// <summary>The pixels the cluster's image covers on the map it was computed for.</summary>
        [Serialize]
        public System.Drawing.Rectangle Rectangle { get; set; }

        /// <summary>The number of features in the cluster.</summary>
        [Serialize]
        public int Count { get; set; }

        /// <summary>The visualization's id of the cluster's image.</summary>
        [Serialize]
        public string ImageId { get; set; }

        /// <summary>What the layer's summary delegate made of the features.</summary>
        [Serialize]
        public JSONObject Summary { get; set; }

        /// <summary>The features themselves; they stay on the server side.</summary>
        public IList<IPointFeature> Features { get; set; }
    }

    /// <summary>
    /// Base of the cluster visualizations: the size of a cluster's image and the picture used for
    /// a cluster of one feature.
    /// </summary>
    public abstract class ClusterVisualization : IClusterVisualization
    {
        protected ClusterVisualization(int minimumWidth, int minimumHeight)
        {
            MinimumClusterSize = new Size(minimumWidth, minimumHeight);
            FeatureSize = new Size(1, 1);
        }

        /// <summary>The image drawn for a cluster of a single feature, if any.</summary>
        public Image FeatureImage { get; set; }

        /// <summary>The pixel of FeatureImage that is placed on the feature.</summary>
        public Point FeatureImageAnchor { get; set; }

        public Size MinimumClusterSize { get; set; }

        public Size FeatureSize { get; set; }

        public abstract string GetImageId(Cluster cluster);

        public abstract Image GetImage(string imageId);
    }

    /// <summary>
    /// Drawing helpers shared by the cluster visualizations.
    /// </summary>
    public static class ClusterVisualizationPieChart
    {
        /// <summary>Draws the label centred on the point, with a white halo so it reads on any fill.</summary>
        public static void DrawLabel(string label, Font font, Point center, Graphics graphics)
        {
            SizeF size = graphics.MeasureString(label, font);
            float x = center.X - size.Width / 2;
            float y = center.Y - size.Height / 2;
            using (var halo = new SolidBrush(Color.White))
            {
                for (int dx = -1; dx <= 1; dx++)
                    for (int dy = -1; dy <= 1; dy++)
                        if (dx != 0 || dy != 0)
                            graphics.DrawString(label, font, halo, x + dx, y + dy);
            }
            graphics.DrawString(label, font, Brushes.Black, x, y);
        }
    }

    /// <summary>
    /// A cluster layer made for one request: ClusterPage disposes it when the request is done.
    /// </summary>
    public interface TransientClusterLayer : IClusterLayer
    {
    }
}
