/*
 * Draws cluster images on a map and finds the cluster under a point. Render records the MapCtrl it
 * paints on and asks the layer for clusters sized for the current zoom and visible area. It then
 * draws each cluster image the layer can supply synchronously; anything that would complete
 * asynchronously is skipped for that paint. The layer's change event runs OnUpdate, which queues
 * an Invalidate on the recorded map through BeginInvoke, so the next paint fetches clusters again.
 * BoundMap is read and written under lock(this) between Render and OnUpdate. Disposing sets Layer
 * to null, which unhooks the event.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zennetia.SyraLor.Clustering
{
    using Rectangle = System.Drawing.Rectangle;
    public class ClusterRenderer : IMapRenderer, IDisposable
    {
        protected IClusterLayer m_layer;

        private bool m_disposed;

        private MapCtrl m_boundMap;

        private ClustersUpdatedDelegate m_onUpdateDelegate;

        public ClusterRenderer(IClusterLayer layer)
        {
            // The delegate must be set before Layer, because the Layer setter subscribes this
            // stored instance and later unsubscribes the same one.
            OnUpdateDelegate = OnUpdate;
            Layer = layer;
        }

        public IClusterLayer Layer
        {
            get { return m_layer; }
            protected set
            {
                // Unsubscribing from the old layer before subscribing to the new one keeps at most
                // one subscription, and assigning null just detaches.
                if (null != m_layer)
                    m_layer.OnClustersChanged -= OnUpdateDelegate;
                m_layer = value;
                if (null != m_layer)
                    m_layer.OnClustersChanged += OnUpdateDelegate;
            }
        }

        protected MapCtrl BoundMap
        {
            get { return m_boundMap; }
            set { m_boundMap = value; }
        }

        protected ClustersUpdatedDelegate OnUpdateDelegate
        {
            get { return m_onUpdateDelegate; }
            set { m_onUpdateDelegate = value; }
        }

        #region IDisposable Members

        ~ClusterRenderer()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                if (disposing)
                {
                    // Only an explicit Dispose detaches from the layer; the finalizer path leaves
                    // other managed objects alone.
                    Layer = null;
                }
                m_disposed = true;
            }
        }
        #endregion

        protected void OnUpdate()
        {
            MapCtrl boundMap;
            lock (this)
                boundMap = BoundMap;
            // Disposal is checked here and again inside the queued delegate, because the control
            // can be disposed between queueing and running.
            if (null != boundMap && !boundMap.IsDisposed)
            {
                boundMap.BeginInvoke((MethodInvoker)delegate
                    {
                        if (!boundMap.IsDisposed)
                            boundMap.Invalidate();
                    });
            }
        }



        public void Render(Graphics graphics, RenderContext rc)
        {
            // Only MapCtrl targets are recorded, so renders onto another IMap get no invalidation
            // when clusters change.
            if (rc.Map is MapCtrl)
            {
                lock (this)
                    BoundMap = (MapCtrl)rc.Map;
            }
            ClusterSet clusters = GetClusterSet(rc.Map);
            if (null != clusters)
                foreach (Cluster cluster in clusters.Clusters)
                    RenderCluster(graphics, rc, cluster);
        }

        protected virtual void RenderCluster(Graphics graphics,
            RenderContext rc, Cluster cluster)
        {
            IAsyncResult imageAsync = Layer.BeginGetImage(cluster.ImageId, null, null);
            // When the image is not ready synchronously, this cluster is not drawn on this paint
            // and EndGetImage is not called for it.
            if (imageAsync.CompletedSynchronously)
            {
                #region Draws images synchronously
                Image bitmap = Layer.EndGetImage(imageAsync);

                Rectangle imageRectangle = GetClusterOnMapRectangle(rc.Map, cluster);
                graphics.DrawImage(bitmap, imageRectangle);
                #endregion
            }
        }

        public virtual RenderMode RequiredRendermodes
        {
            get { return RenderMode.PostLabelling; }
        }

        public ClusterSet GetClusterSet(IMap map)
        {
            int maxClusterDimension = GetMaxClusterDimension(map);
            BoundingBox visibleBounds = GetVisibleBounds(map);
            IAsyncResult clustersAsync = Layer.BeginGetClusters(maxClusterDimension, visibleBounds, null, null);
            // A null result means the clusters were not ready synchronously; Render then draws
            // nothing, and GetClusterAt returns null.
            if (clustersAsync.CompletedSynchronously)
                return Layer.EndGetClusters(clustersAsync);
            return null;
        }

        public Cluster GetClusterAt(IMap map, Point point)
        {
            ClusterSet clusters = GetClusterSet(map);
            if (null == clusters)
                return null;
            // Clusters are tested in set order and the first one whose rectangle contains the
            // point wins.
            foreach (Cluster cluster in clusters.Clusters)
            {
                Rectangle imageRectangle = GetClusterOnMapRectangle(map, cluster);
                if (imageRectangle.Contains(point))
                    return cluster;
            }
            return null;
        }

        private static Rectangle GetClusterOnMapRectangle(IMap map, Cluster cluster)
        {
            int centerX;
            int centerY;
            // The top-left corner is the projected centre of gravity minus the offset, e.g. centre
            // (100,80) with offset (16,16) and size 32x32 gives rectangle (84,64,32,32).
            map.LatLontoXY(out centerX, out centerY, cluster.CenterOfGravityLatLon);
            centerX = centerX - cluster.CenterOfGravityOffset.X;
            centerY = centerY - cluster.CenterOfGravityOffset.Y;
            return new Rectangle(centerX, centerY, cluster.Rectangle.Width, cluster.Rectangle.Height);
        }

        private BoundingBox GetVisibleBounds(IMap map)
        {
            double maxDistance = 0;

            // Samples 11 points along each of the four edges (i = 0..10, e.g. x = 0, 80, …, 800
            // for width 800) and keeps the largest degree distance from the map centre.
            for (int i = 0; i <= 10; i++)
            {
                maxDistance = Math.Max(maxDistance, map.Center.DistanceTo(map.XYtoLatLon(i * map.Size.Width / 10, 0), DistanceUnit.DEGREES));
                maxDistance = Math.Max(maxDistance, map.Center.DistanceTo(map.XYtoLatLon((i * map.Size.Width / 10), map.Size.Height - 1), DistanceUnit.DEGREES));

                maxDistance = Math.Max(maxDistance, map.Center.DistanceTo(map.XYtoLatLon(0, i * map.Size.Height / 10), DistanceUnit.DEGREES));
                maxDistance = Math.Max(maxDistance, map.Center.DistanceTo(map.XYtoLatLon(map.Size.Width - 1, i * map.Size.Height / 10), DistanceUnit.DEGREES));
            }

            // The box is centred on the map centre, grown by that distance on both axes, then
            // enlarged again by InflateBy(1.1).
            BoundingBox visibleBounds = new BoundingBox(map.Center);
            visibleBounds.Inflate(maxDistance, maxDistance);

            visibleBounds.InflateBy(1.1);
            return visibleBounds;
        }

        private static int GetMaxClusterDimension(IMap map)
        {
            const int baseClusterDimension = 1200;

            // Worked example: width 1000 and zoom 100 give 500 and 180000; log2(180000/1200) ≈
            // 7.229, times 50 rounds up to step 362, so the result is 1200·2^7.24 ≈ 181,400, i.e.
            // rounded up to a step of 2^(1/50).
            double pixelsPerMeter = (map.Size.Width / (map.Zoom * 0.02));
            int pixelsInGlobe = (int)(pixelsPerMeter * 360);

            double numPowers = 50;
            int pictureStep = (int)Math.Ceiling(numPowers *
                                                Math.Log(pixelsInGlobe / (double)baseClusterDimension) / Math.Log(2));
            int maxClusterDimension = (int)(baseClusterDimension * Math.Pow(2, pictureStep / numPowers));
            return maxClusterDimension;
        }
    }
}
