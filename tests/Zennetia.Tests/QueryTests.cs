using System.IO;
using Support;
using Xunit;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Repositories;
using Exports = SyraLor.StandIn.Exports;

namespace Zennetia.Tests
{
    [Collection("map data")]
    public class QueryTests
    {
        [Fact]
        public void BoxGivesTheStreetsAndFeaturesInsideItAndNearestGivesTheClosest()
        {
            using (var map = GeocodingTests.MainStreetMap())
            using (new WithRepository(map))
            {
                string file = map.FileName;
                Exports.AddFeature(file, FeatureType.Polygon, "parks", "Lincoln Park", new LatLon(39.801, -89.649), new LatLon(39.801, -89.647), new LatLon(39.803, -89.647), new LatLon(39.803, -89.649));
                Exports.AddFeature(file, FeatureType.Polygon, "parks", "Far Park", new LatLon(39.90, -89.50), new LatLon(39.90, -89.49), new LatLon(39.91, -89.49));
                Exports.AddFeature(file, FeatureType.Point, "schools", "North School", new LatLon(39.810, -89.640));
                Exports.AddFeature(file, FeatureType.Point, "schools", "South School", new LatLon(39.790, -89.645));
                Exports.AddFeature(file, FeatureType.Line, "rail", "Main Line", new LatLon(39.79, -89.66), new LatLon(39.79, -89.63));
                Exports.AddFeature(file, FeatureType.Point, Exports.AddressTable, "42", new LatLon(39.8003, -89.6450));
                var box = new BoundingBox(new LatLon(39.785, -89.655), new LatLon(39.805, -89.640));

                // Behind the query licence checks.
                Assert.Equal("Main St", Assert.Single(GBMarshalHelper.QueryStreets(box.Rectangle, StreetType.ALL)).Names[0]);
                Assert.Empty(GBMarshalHelper.QueryStreets(box.Rectangle, StreetType.SUPER_HWY));
                Assert.Equal("Main St", Assert.Single(GBMarshalHelper.QueryStreets(new[] { new LatLon(39.801, -89.645) }, StreetType.ALL)).Names[0]);
                Assert.Equal("Main Line", Assert.Single(GBMarshalHelper.FindNearestLines(new LatLon(39.785, -89.64), "rail", 0)).Name);
                Assert.Equal("Lincoln Park", Assert.Single(GBMarshalHelper.QueryPolygons(box, "parks", 0)).Name);
                Assert.Equal("Lincoln Park", Assert.Single(GBMarshalHelper.FindNearestPolygons(new LatLon(39.802, -89.648), "parks", 0)).Name);
                Assert.Equal("North School", Assert.Single(GBMarshalHelper.FindNearestPoints(new LatLon(39.806, -89.641), "schools", 0)).Name);
                Assert.Equal("South School", Assert.Single(GBMarshalHelper.QueryPoints(box, "schools", 0)).Name);

                // A box across Main St's middle holds none of its points; a point in the park finds the park as
                // FindPolygonsContainingPointByName does behind its check: a box of the point, then the polygons holding it.
                var middle = new BoundingBox(new LatLon(39.799, -89.646), new LatLon(39.801, -89.642));
                Assert.Equal("Main St", Assert.Single(GBMarshalHelper.QueryStreets(middle.Rectangle, StreetType.ALL)).Names[0]);
                var inPark = new LatLon(39.802, -89.648);
                Assert.Equal("Lincoln Park", Assert.Single(GBMarshalHelper.QueryPolygons(new BoundingBox(new[] { inPark, inPark }), "parks", 0), p => p.Contains(inPark)).Name);

                var house = Assert.Single(GBMarshalHelper.QueryPointAddressesDisplay(box));
                Assert.Equal("42", house.AddressNumber);
                Assert.True(house.StreetLocation.DistanceTo(new LatLon(39.80, -89.6450), DistanceUnit.METERS) < 1);
            }
        }
    }
}
