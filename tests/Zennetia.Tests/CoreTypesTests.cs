using System.Collections.Generic;
using Xunit;
using Zennetia.SyraLor;

namespace Zennetia.Tests
{
    public class CoreTypesTests
    {
        [Fact]
        public void LatLonKeepsTheEnginesFixedPointForm()
        {
            // 0 is -180 and 2147483520 is 0 degrees on both axes; x is the longitude.
            Assert.Equal(2147483520u, LatLon.from_real(0d));
            var p = new LatLon(51.5, -0.1275);
            Assert.Equal(p, LatLon.FromXY(LatLon.from_real(-0.1275), LatLon.from_real(51.5)));
            Assert.Equal(LatLon.from_real(51.5), new BoundingBox(p).Rectangle.y1);
            Assert.Equal(51.5, p.Lat, 6);
            Assert.Equal(-0.1275, p.x, 6);
            Assert.Equal(p, new LatLon(p.ToString()));
            Assert.False(LatLon.Empty.IsValid);
            Assert.False(LatLon.Awful.IsValid);
            Assert.True(p.IsValid);
        }

        [Fact]
        public void BoundingBoxGrowsAndTestsContainment()
        {
            var box = new BoundingBox();
            Assert.False(box.IsValid);
            box.Add(new LatLon(10, 20));
            box.Add(new LatLon(-10, 40));
            Assert.True(box.IsValid);
            Assert.Equal(new LatLon(-10, 20), box.P1);
            Assert.Equal(new LatLon(10, 40), box.P2);
            Assert.Equal(20d, box.Width, 6);
            Assert.Equal(20d, box.Height, 6);
            Assert.Equal(new LatLon(0, 30), box.Center);
            Assert.True(box.Contains(new LatLon(0, 30)));
            Assert.False(box.Contains(new LatLon(0, 41)));

            var other = new BoundingBox(new LatLon(5, 35), new LatLon(20, 50));
            Assert.True(box.Intersects(other));
            Assert.False(box.Intersects(new BoundingBox(new LatLon(11, 20), new LatLon(12, 40))));
            Assert.Equal(30d * 30d, box.AreaOfUnion(other), 4);

            box.Inflate(1d);
            Assert.True(box.Contains(new LatLon(10.5, 40.5)));
        }

        [Fact]
        public void BoundingBoxMayWrapAcrossTheAntimeridian()
        {
            var box = new BoundingBox { AllowCrossAntimeridian = true };
            box.Add(new LatLon(0, 170));
            box.Add(new LatLon(1, -170));
            Assert.True(box.LeftLongitude > box.RightLongitude);
            Assert.Equal(20d, box.Width, 4);
            Assert.True(box.Contains(new LatLon(0.5, 179.5)));
            Assert.True(box.Contains(new LatLon(0.5, -175)));
            Assert.False(box.Contains(new LatLon(0.5, 0)));

            var flat = new BoundingBox(new LatLon(0, 170), new LatLon(1, -170));
            Assert.Equal(340d, flat.Width, 4);
        }

        [Fact]
        public void SetHoldsEachItemOnce()
        {
            var set = new Set<string>(new[] { "b", "a", "b" });
            Assert.False(set.Add("a"));
            Assert.True(set.Add("c"));
            Assert.Equal(new[] { "b", "a", "c" }, set.ToArray());
            Assert.True(set.Remove("a"));
            Assert.DoesNotContain("a", set);
            ICollection<string> collection = set;
            collection.Add("b");
            Assert.Equal(2, collection.Count);
        }
    }
}
