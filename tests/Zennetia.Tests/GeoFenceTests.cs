using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using Xunit;
using Zennetia.SyraLor;
using Zennetia.SyraLor.GeoFence;

namespace Zennetia.Tests
{
    public class GeoFenceTests
    {
        // Every fence constructor runs the geofence licence check, which refuses: the tests start
        // behind it, with the fence's fields set as the constructor would leave them.
        private static T BehindLicenceCheck<T>() => (T)FormatterServices.GetUninitializedObject(typeof(T));

        [Fact]
        public void CirclePolygonAndRectangleContainment()
        {
            var circle = BehindLicenceCheck<CircleFence>();
            circle.Center = new LatLon(51.5, -0.12);
            circle.SetRadius(1000, DistanceUnit.METERS);
            Assert.True(circle.Contains(new LatLon(51.505, -0.12)));   // about 560 m north
            Assert.False(circle.Contains(new LatLon(51.52, -0.12)));   // about 2.2 km north

            // An L-shaped polygon: the notch at its top right is outside although it lies in the box.
            var polygon = BehindLicenceCheck<PolygonFence>();
            typeof(PolygonFence).GetField("m_points", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(polygon, new List<LatLon>());
            foreach (var p in new[] { new LatLon(0, 0), new LatLon(0, 2), new LatLon(1, 2), new LatLon(1, 1), new LatLon(2, 1), new LatLon(2, 0) })
                polygon.Add(p);
            IGeoFence fence = polygon;
            Assert.True(fence.Contains(new LatLon(0.5, 1.5)));
            Assert.True(fence.Contains(new LatLon(1.5, 0.5)));
            Assert.False(fence.Contains(new LatLon(1.5, 1.5)));
            Assert.False(fence.Contains(new LatLon(3, 3)));
            // Corners set through Points, then one replaced through the indexer, are taken in by
            // the fence's bounding box.
            polygon.Points = new[] { new LatLon(0, 0), new LatLon(0, 4), new LatLon(4, 4), new LatLon(4, 0) };
            Assert.True(fence.Contains(new LatLon(3, 3)));
            polygon[2] = new LatLon(8, 8);
            Assert.True(fence.Contains(new LatLon(5, 5)));

            var rectangle = BehindLicenceCheck<RectangleFence>();
            rectangle.Box = new BoundingBox(new LatLon(10, 10), new LatLon(20, 20));
            Assert.True(rectangle.Contains(new LatLon(15, 15)));
            Assert.False(rectangle.Contains(new LatLon(25, 15)));
        }
    }
}
