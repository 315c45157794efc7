using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using Xunit;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Clustering;
using Zennetia.SyraLor.Concurrency;
using Zennetia.SyraLor.DataSources;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.GeoStream;
using Zennetia.SyraLor.Internal;

namespace Zennetia.Tests
{
    public class ClusteringTests
    {
        private class Point : IPointFeature
        {
            public Point(double lat, double lon) { Location = new LatLon(lat, lon); }
            public LatLon Location { get; private set; }
        }

        private class Dots : ClusterVisualization
        {
            public Dots() : base(40, 40) { FeatureSize = new Size(10, 10); }
            public override string GetImageId(Cluster cluster) { return cluster.Count.ToString(); }
            public override Image GetImage(string imageId) { return null; }
        }

        [Fact]
        public void PointsAreClusteredAroundTheirCentreOfGravity()
        {
            using (var map = new Map(new LatLon(0, 0), 360, 360, 18000) { Projected = false })
            {
                var points = new List<IPointFeature> { new Point(0, 0), new Point(0, 60), new Point(30, 30) };
                var cluster = new Cluster(map, points, new Dots());

                Assert.Equal(3, cluster.Count);
                Assert.Equal(10, cluster.CenterOfGravityLatLon.Lat, 4);
                Assert.Equal(30, cluster.CenterOfGravityLatLon.Lon, 4);
                Assert.True(cluster.BoundingBox.Contains(new LatLon(15, 30)));
                // One degree per pixel: the points span 60 x 30 pixels, plus half a feature on each side.
                Assert.Equal(new System.Drawing.Rectangle(175, 145, 70, 40), cluster.Rectangle);
                Assert.Equal(new System.Drawing.Point(35, 25), cluster.CenterOfGravityOffset);
            }
        }

        private class NoClusters : IClusteringAlgorithm
        {
            public IEnumerable<Cluster> CalculateClusters(IMap map, IEnumerable<IPointFeature> features, IClusterVisualization visualization) { return new Cluster[0]; }
            public BoundingBox GetQueryBounds(IMap map, BoundingBox bbox, IClusterVisualization visualization) { return bbox; }
        }

        private class NoPoints : IPointFeatureSource
        {
            public IAsyncResult BeginQuery(BoundingBox queryBounds, AsyncCallback callback, object state) { return new AsyncResult<object>(callback, state, null); }
            public IEnumerable<IPointFeature> EndQuery(IAsyncResult asyncResult) { return new IPointFeature[0]; }
            public TimeSpan RefreshRate { get { return TimeSpan.FromMinutes(1); } }
        }

        /// <summary>The layer's fields as its constructor sets them, behind the constructor's clustering licence check.</summary>
        private static LocalClusterLayer Layer(IClusteringAlgorithm algorithm, IPointFeatureSource source, Deferred loaded)
        {
            var layer = (LocalClusterLayer)FormatterServices.GetUninitializedObject(typeof(LocalClusterLayer));
            var fields = new Dictionary<string, object> { { "_Lock", new ReaderWriterLock() }, { "_Algorithm", algorithm }, { "_Datasource", source },
                { "_Visualization", new Dots() }, { "_Features", new IPointFeature[0] }, { "_Caches", new Dictionary<int, LocalClusterLayer.ClusterIndex>() },
                { "_FirstQueryCompleted", loaded }, { "_Timer", new Timer(_ => { }) } };
            foreach (var field in fields) typeof(LocalClusterLayer).GetField(field.Key, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(layer, field.Value);
            return layer;
        }

        private static readonly BoundingBox Bbox = new BoundingBox(new LatLon(50, 0), new LatLon(51, 1));

        [Fact]
        public void LocalLayerCanBeRefreshedFromTheCallbackOfItsClusters()
        {
            // First load done.
            var loaded = new Deferred();
            loaded.Set();
            var layer = Layer(new NoClusters(), new NoPoints(), loaded);

            IAsyncResult refresh = null;
            var thread = new Thread(() => layer.BeginGetClusters(256, Bbox, r => refresh = layer.BeginRefresh(null, null), null)) { IsBackground = true };
            thread.Start();
            Assert.True(thread.Join(TimeSpan.FromSeconds(10)));
            Assert.NotNull(refresh);
        }

        /// <summary>A source whose query fails; the failure comes back through the callback, and the source goes on.</summary>
        private class FailingSource : IPointFeatureSource
        {
            public int Queries;
            public IAsyncResult BeginQuery(BoundingBox queryBounds, AsyncCallback callback, object state)
            {
                Queries++;
                var result = new SyncResult<object>(null, state, null);
                try { callback(result); } catch (InvalidOperationException) { }
                return result;
            }
            public IEnumerable<IPointFeature> EndQuery(IAsyncResult asyncResult) { throw new InvalidOperationException("The database is unreachable."); }
            public TimeSpan RefreshRate { get { return TimeSpan.FromMinutes(1); } }
        }

        /// <summary>Clustering that fails on its first run.</summary>
        private class FailsOnce : IClusteringAlgorithm
        {
            private int runs;
            public IEnumerable<Cluster> CalculateClusters(IMap map, IEnumerable<IPointFeature> features, IClusterVisualization visualization)
            {
                if (runs++ == 0) throw new InvalidOperationException("Clustering failed.");
                return new Cluster[0];
            }
            public BoundingBox GetQueryBounds(IMap map, BoundingBox bbox, IClusterVisualization visualization) { return bbox; }
        }

        [Fact]
        public void LocalLayerGoesOnAfterAFailedQueryOrClustering()
        {
            // A failed first load answers the request waiting on it, and the next timer tick queries again.
            var source = new FailingSource();
            var layer = Layer(new FailsOnce(), source, new Deferred());
            var waiting = layer.BeginGetClusters(256, Bbox, null, null);
            var tick = typeof(LocalClusterLayer).GetMethod("StartQueryIfNotInProgress", BindingFlags.NonPublic | BindingFlags.Instance);
            tick.Invoke(layer, null);
            Assert.True(waiting.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(5)));
            tick.Invoke(layer, null);
            Assert.Equal(2, source.Queries);

            // The request whose clustering failed gets the failure; the next one at that width clusters again.
            Assert.Throws<AsyncException>(() => layer.EndGetClusters(waiting));
            var next = layer.BeginGetClusters(256, Bbox, null, null);
            Assert.True(next.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(5)));
            Assert.Empty(layer.EndGetClusters(next).Clusters);
        }

        [Fact]
        public void RemoteLayerAnswersWithTheClustersItFetchedFromTheClusterPage()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var server = new HttpListener();
            server.Prefixes.Add(string.Format("http://127.0.0.1:{0}/clusters/", port));
            server.Start();
            // The cluster page's answer, written as ClusterPage writes it.
            server.BeginGetContext(delegate(IAsyncResult ar)
            {
                var context = server.EndGetContext(ar);
                var answer = new JSONResponse(new ClusterSet { Clusters = new Cluster[0], ExpiresAfter = TimeSpan.FromSeconds(30) }, 0);
                new InternalJSONFormatter().Serialize(context.Response.OutputStream, answer, InternalJSONFormatter.JSONFormat.Nii);
                context.Response.Close();
            }, null);
            using (var layer = new RemoteClusterLayer(new Uri(string.Format("http://127.0.0.1:{0}/clusters/", port))))
            {
                var request = layer.BeginGetClusters(1024, new BoundingBox(new LatLon(50, 0), new LatLon(51, 1)), null, null);
                Assert.True(request.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(30)));
                Assert.Empty(layer.EndGetClusters(request).Clusters);
            }
            server.Close();
        }
    }
}
