using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Support;
using Xunit;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Internal.Routing.ContractionHierarchy;
using Zennetia.SyraLor.Repositories;
using Zennetia.SyraLor.Navigation;
using Zennetia.SyraLor.Routing;
using Zennetia.SyraLor.Routing.ReachableArea;

namespace Zennetia.Tests
{
    [Collection("map data")]
    public class RoutingTests
    {
        /// <summary>High St north 1 to 41; from its north end Park Rd east 2 to 40 and Church Ln west; Far Rd, joined to none.</summary>
        static SimpleRepository Town()
        {
            Func<string, int, int, LatLon[], global::SyraLor.StandIn.Exports.MapStreet> street = (name, first, last, points) => new global::SyraLor.StandIn.Exports.MapStreet
                { Name = name, City = "London", Postcode = "EC1", Country = Country.UK, First = first, Last = last, Speed = 36, Points = points };
            return GeocodingTests.Map(street("High St", 1, 41, new[] { new LatLon(51.500, -0.100), new LatLon(51.501, -0.100), new LatLon(51.502, -0.100) }),
                street("Park Rd", 2, 40, new[] { new LatLon(51.502, -0.100), new LatLon(51.502, -0.097) }),
                street("Church Ln", 1, 9, new[] { new LatLon(51.502, -0.100), new LatLon(51.502, -0.102) }),
                street("Far Rd", 1, 9, new[] { new LatLon(51.510, -0.100), new LatLon(51.510, -0.095) }));
        }

        /// <summary>A stop as a route takes it behind the geocoding licence check: reverse geocoded to its street link.</summary>
        static RouteStop Stop(double lat, double lon, string name)
        {
            var stop = new RouteStop(lat, lon) { Description = name };
            var found = GBMarshalHelper.ReverseGeoCodeFull(new ReverseGeoCodeArgs(stop.Location), GBMarshalHelper.ReverseGeocodeMode.Full);
            var full = new GeoCodeFull { Address = found.Address, StreetLink = LocalStreetLink.GetStreetLink(found.Feature, found.SlotId) };
            typeof(RouteStop).GetField("_lastReverseGeoCodeResult", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(stop, full);
            typeof(RouteStop).GetField("_lastReverseGeoCodeLocation", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(stop, stop.Location);
            return stop;
        }

        [Fact]
        public void RouteOnRegisteredRoadsGivesItsLengthTimeAndStreets()
        {
            using (var town = Town())
            using (new WithRepository(town))
            {
                RouteStop home = Stop(51.5005, -0.100, "Home"), work = Stop(51.502, -0.0985, "Work");
                // Behind the routing licence check: 167 m north on High St, right, 104 m east on Park Rd, at 36 km/h.
                using (var route = new ContractionHierarchyRoute(home, work))
                {
                    double meters;
                    TimeSpan time;
                    route.GetTimeAndDistance(DistanceUnit.METERS, out meters, out time);
                    Assert.Equal(271, meters, 0);
                    Assert.Equal(27.1, time.TotalSeconds, 1);
                    var streets = new List<string>();
                    for (DirectionLink link = route.GetQuickDirections().m_Start; link != null; link = link.Next) streets.Add(link.Name);
                    Assert.Equal(new[] { "High St", "High St", "High St", "Park Rd" }, streets);
                    // The directions builder asks for the links at each intersection through the data query, which checks its own licence.
                    Assert.Throws<InvalidLicenseException>(() => route.GetDirections());
                }
            }
        }

        [Fact]
        public void MatrixGivesTimesAndDistancesBetweenItsStopsAndARouteNeedsARoadJoiningThem()
        {
            using (var town = Town())
            using (new WithRepository(town))
            {
                RouteStop home = Stop(51.5005, -0.100, "Home"), work = Stop(51.502, -0.0985, "Work"), church = Stop(51.502, -0.101, "Church"), far = Stop(51.510, -0.097, "Far");
                using (var matrix = new RouteMatrix(new[] { home, work, church }, new RoutingStrategyShortest()))
                {
                    var times = matrix.Times(1, 3, LinkCost.Infinite);
                    var meters = matrix.Distances(1, 3, LinkCost.Infinite);
                    Assert.Equal(new[] { 271.0, 0, 173 }, meters.Select(m => Math.Round(m)).ToArray());
                    Assert.Equal(new[] { 27.1, 0, 17.3 }, times.Select(t => Math.Round(t, 1)).ToArray());
                }
                using (var route = new ContractionHierarchyRoute(home, far))
                {
                    double meters;
                    TimeSpan time;
                    Assert.Throws<RouteNotFoundException>(() => route.GetTimeAndDistance(DistanceUnit.METERS, out meters, out time));
                }
            }
        }

        static IntersectionAppearance Appearance(double lat, double lon, RouteStop stop, IntersectionAppearance from)
        {
            var inter = new StopIntersection { EndPoint = stop };
            inter.Location = new LatLon(lat, lon);
            return new IntersectionAppearance { intersection = inter, route = from };
        }

        static DirectionLink Link(IntersectionAppearance from, IntersectionAppearance to, string street)
        {
            var link = new Intersection.Link { flags = new RouteFlag() };
            link.flags.cflags = new char[12];
            var address = new AddressEx(-1, new[] { street }, "London", "", "", default(Country));
            return new DirectionLink(new[] { from.Inter.Location, to.Inter.Location }, address, from, to, link);
        }

        [Fact]
        public void DirectionsStateMachineTurnsLinksIntoInstructions()
        {
            // Home -> along High St -> right into Park Rd -> Work.
            var a0 = Appearance(51.5000, -0.1000, new RouteStop(51.5000, -0.1000) { Description = "Home" }, null);
            var a1 = Appearance(51.5010, -0.1000, null, a0);
            var a2 = Appearance(51.5020, -0.1000, null, a1);
            var a3 = Appearance(51.5020, -0.0980, new RouteStop(51.5020, -0.0980) { Description = "Work" }, a2);
            var a4 = Appearance(51.5020, -0.0970, null, a3);
            DirectionLink l01 = Link(a0, a1, "High St"), l12 = Link(a1, a2, "High St"), l23 = Link(a2, a3, "Park Rd"), l34 = Link(a3, a4, "Park Rd");

            var d0 = new IntersectionDescription(null, a0) { Type = IntersectionType.int_Departure, outbound = l01, ExitStreetName = "High St" };
            var d1 = new IntersectionDescription(d0, a1) { Type = IntersectionType.int_Continue, inbound = l01, outbound = l12, EnterStreetName = "High St", ExitStreetName = "High St" };
            var d2 = new IntersectionDescription(d1, a2) { Type = IntersectionType.int_T, inbound = l12, outbound = l23, EnterStreetName = "High St", ExitStreetName = "Park Rd", ExitHeading = 90, TurnRight = true };
            var d3 = new IntersectionDescription(d2, a3) { Type = IntersectionType.int_EndPoint, inbound = l23, outbound = l34, EnterStreetName = "Park Rd", ExitStreetName = "Park Rd", EntryHeading = 90, ExitHeading = 90 };

            var directions = new Directions();
            DrivingEvent current = new DepartEvent(d0, directions), first = current;
            DirectionState state = new DepartureState(null);
            foreach (var description in new[] { d0, d1, d2, d3 })
            {
                state = state.Process(description, ref current, directions);
            }

            var movements = new List<Movement>();
            for (DrivingEvent e = first; e != null; e = e.next)
            {
                if (e is MovementEvent) movements.Add(((MovementEvent)e).CreateMovement());
            }
            Assert.Equal(new[] { "gb_departure_instruction", "gb_turn_instruction", "gb_arrival_instruction" },
                movements.ConvertAll(m => m.XmlDirectionId).ToArray());
            Assert.IsType<ArriveEvent>(current);
            Assert.IsType<DepartureState>(state);

            var turn = (TurnMovement)movements[1];
            Assert.Equal(TurnDirection.Right, turn.Direction);
            Assert.Equal("Park Rd", turn.Street);
            var announced = new NavigationEvent(turn, null);
            Assert.Equal(DirectionType.Turn, announced.DirectionType);
            Assert.Equal(TurnDirection.Right, announced.TurnDirection);
            Assert.Equal("Work", ((ArrivalMovement)movements[2]).Destination);
        }

        [Fact]
        public void DirectionsOfARouteWithStopsArriveAndDepartAgainAtEachStopButPassWaypoints()
        {
            // Home -> High St -> Shop (a stop) -> High St past a waypoint -> right into Park Rd -> Work: the
            // links of the route's two legs as IntersectionBuilder describes them. (IntersectionBuilder itself
            // stops at the data query's licence check.)
            var stops = new RouteStop[] { new RouteStop(51.500, -0.100) { Description = "Home" }, null, new RouteStop(51.502, -0.100) { Description = "Shop" },
                null, new Waypoint(51.504, -0.100), null, new RouteStop(51.505, -0.098) { Description = "Work" }, null };
            var a = new IntersectionAppearance[stops.Length];
            for (int i = 0; i < a.Length; i++) a[i] = Appearance(51.500 + 0.001 * Math.Min(i, 5), i < 6 ? -0.100 : -0.104 + 0.001 * i, stops[i], i == 0 ? null : a[i - 1]);
            var l = new DirectionLink[a.Length - 1];
            for (int i = 0; i < l.Length; i++) l[i] = Link(a[i], a[i + 1], i < 5 ? "High St" : "Park Rd");
            var d = new IntersectionDescription[l.Length];
            d[0] = new IntersectionDescription(null, a[0]) { Type = IntersectionType.int_Departure, outbound = l[0], ExitStreetName = "High St" };
            IntersectionType[] types = { IntersectionType.int_Continue, IntersectionType.int_EndPoint, IntersectionType.int_Continue, IntersectionType.int_EndPoint, IntersectionType.int_T, IntersectionType.int_EndPoint };
            for (int i = 1; i < d.Length; i++)
                d[i] = new IntersectionDescription(d[i - 1], a[i]) { Type = types[i - 1], inbound = l[i - 1], outbound = l[i], EnterStreetName = l[i - 1].Name, ExitStreetName = l[i].Name, ExitHeading = i == 5 ? 90 : 0, TurnRight = i == 5 };

            var directions = new Directions();
            DrivingEvent current = new DepartEvent(d[0], directions), first = current;
            DirectionState state = new DepartureState(null);
            foreach (var description in d) state = state.Process(description, ref current, directions);

            var movements = new List<string>();
            for (DrivingEvent e = first; e != null; e = e.next)
                if (e is MovementEvent) { var m = ((MovementEvent)e).CreateMovement(); movements.Add(m.XmlDirectionId + " " + (m is ArrivalMovement ? ((ArrivalMovement)m).Destination : m.Street)); }
            Assert.Equal(new[] { "gb_departure_instruction High St", "gb_arrival_instruction Shop", "gb_departure_instruction High St", "gb_turn_instruction Park Rd", "gb_arrival_instruction Work" }, movements.ToArray());
            Assert.IsType<WayPointEvent>(Assert.Single(d[4].GetNotes()));
        }

        [Fact]
        public void RouteMatrixRowsAreReadFromTheServersXmlAnswer()
        {
            // The matrix server's XML answer: every row of n cells (distance m, time s, abstract cost)
            // base64 in one Costs element, as the routing server writes it. 40 rows run past the
            // XML reader's own buffer, so rows are split across its chunks.
            const int n = 40;
            var raw = new MemoryStream();
            var writer = new BinaryWriter(raw);
            for (int i = 0; i < n; i++)
                for (int j = 0; j < n; j++) { writer.Write((uint)(1000 * i + j)); writer.Write((float)(60 * i + j)); writer.Write((uint)j); }
            string xml = "<CostMatrixRsp><Costs>" + Convert.ToBase64String(raw.ToArray(), Base64FormattingOptions.InsertLineBreaks) + "</Costs></CostMatrixRsp>";

            var rows = new CostProfile[n][];
            var locations = new LatLon[n];
            var request = new CostMatrixRequest(locations, null, default(VehicleSpec), (i, row) => rows[i] = row, null);
            request.ReadResponse(new ResultReader(new MemoryStream(Encoding.UTF8.GetBytes(xml)), null, PlaybackState.Paused, SwitchState.Off, null));

            for (int i = 0; i < n; i++)
            {
                Assert.Equal(n, rows[i].Length);
                Assert.Equal((ulong)(1000 * i + n - 1), rows[i][n - 1].DistanceMeters);
                Assert.Equal(TimeSpan.FromSeconds(60 * i + 7), rows[i][7].TravelTime);
            }
        }

        [Fact]
        public unsafe void ReachableAreaPolygonIsBuiltFromTheNodesReachedInTime()
        {
            GbInit.Initialize();
            // A grid of 3 x 3 nodes, about 1 km apart at 36 km/h (100 s a side), and a spur 5 km long.
            global::SyraLor.StandIn.Exports.ClearRoadLinks();
            Func<int, int, LatLon> at = (row, col) => new LatLon(51.5 + 0.009 * row, -0.1 + 0.0144 * col);
            for (int r = 0; r < 3; r++)
                for (int c = 0; c < 3; c++)
                {
                    if (c < 2) global::SyraLor.StandIn.Exports.AddRoadLink(at(r, c), at(r, c + 1), 36);
                    if (r < 2) global::SyraLor.StandIn.Exports.AddRoadLink(at(r, c), at(r + 1, c), 36);
                }
            global::SyraLor.StandIn.Exports.AddRoadLink(at(2, 2), at(7, 2), 36);

            // Behind its licence check: the constructor's work, then the hull ComputeConvexPolygon copies
            // into a PolygonFence (whose own geofence licence check stops the public call).
            var calculator = new TimeConverter { Strategy = new RoutingStrategyFastest(), FullStops = new[] { new FullStop(new RouteStop(at(0, 0))) } };
            var cost = new LinkCost(uint.MaxValue, uint.MaxValue, 350 * 100);
            RouteStopFullUnmanaged stop = calculator.FullStops[0].NativeStop;
            ReachableAreaNative.ComputeNetwork(calculator.Handle, &stop, cost, calculator.Strategy.UnmanagedStrategy);
            LatLon* hull = null;
            uint size;
            ReachableAreaNative.ComputeConvexPolygon(calculator.Handle, cost, null, ref hull, out size);
            var corners = new List<LatLon>();
            for (uint i = 0; i < size; i++) corners.Add(hull[i]);
            ReachableAreaNative.DeletePolygon(hull);
            calculator.Dispose();

            // Within 350 s every node up to three sides away (300 s) is reached, the far corner (400 s) and
            // the spur are not; the hull keeps the five outer corners.
            Assert.Equal(new[] { at(0, 0), at(2, 0), at(2, 1), at(0, 2), at(1, 2) }, corners.OrderBy(p => p.Lon).ThenBy(p => p.Lat).ToArray());
            global::SyraLor.StandIn.Exports.ClearRoadLinks();
        }
    }
}
