using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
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

        /// <summary>A stop (a waypoint when name is null) as a route takes it behind the geocoding licence check: reverse geocoded to its street link.</summary>
        static RouteStop Stop(double lat, double lon, string name)
        {
            var stop = name == null ? new Waypoint(lat, lon) : new RouteStop(lat, lon) { Description = name };
            var found = GBMarshalHelper.ReverseGeoCodeFull(new ReverseGeoCodeArgs(stop.Location), GBMarshalHelper.ReverseGeocodeMode.Full);
            var full = new GeoCodeFull { Address = found.Address, Intersection = found.Intersection, StreetLink = LocalStreetLink.GetStreetLink(found.Feature, found.Id) };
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

        [Fact]
        public void RouteTimeAddsTheWaitAtTheStopThatEndsALegButNoneAtItsWaypoints()
        {
            using (var town = Town())
            using (new WithRepository(town))
            {
                // Home, a waypoint, the shop (10 minutes there), all on High St, then Work on Park Rd: 27.1 s of driving.
                RouteStop home = Stop(51.5005, -0.100, "Home"), waypoint = Stop(51.501, -0.100, null), shop = Stop(51.5015, -0.100, "Shop"), work = Stop(51.502, -0.0985, "Work");
                shop.AverageTime = TimeSpan.FromMinutes(10);
                using (var route = new ContractionHierarchyRoute(home, work))
                {
                    route.AddStop(waypoint, 0);
                    route.AddStop(shop, 1);
                    double meters;
                    TimeSpan time;
                    route.GetTimeAndDistance(DistanceUnit.METERS, out meters, out time);
                    Assert.Equal(271, meters, 0);
                    Assert.Equal(627.1, time.TotalSeconds, 1);
                }
            }
        }

        internal static IntersectionAppearance Appearance(double lat, double lon, RouteStop stop, IntersectionAppearance from)
        {
            var inter = new StopIntersection { EndPoint = stop };
            inter.Location = new LatLon(lat, lon);
            return new IntersectionAppearance { intersection = inter, route = from };
        }

        internal static DirectionLink Link(IntersectionAppearance from, IntersectionAppearance to, string street)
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

        /// <summary>A reachable area's outline as ReachableArea.ComputePolygon copies it, behind the geofence licence check of its PolygonFence.</summary>
        static unsafe LatLon[] Outline(IntPtr router, LinkCost cost, bool convex)
        {
            LatLon* corners = null;
            uint size;
            if (convex) ReachableAreaNative.ComputeConvexPolygon(router, cost, null, ref corners, out size);
            else ReachableAreaNative.ComputeConcavePolygon(router, cost, null, ref corners, out size);
            var outline = new LatLon[size];
            for (uint i = 0; i < size; i++) outline[i] = corners[i];
            ReachableAreaNative.DeletePolygon(corners);
            return outline;
        }

        [Fact]
        public unsafe void ReachableAreaGivesItsConvexAndConcaveOutlinesAndTheStreetLinksReached()
        {
            // A star of eight streets from one node, one each 45 degrees clockwise from north: North St (arm 0) at
            // 18 km/h with a node each 250 m, the seven others at 36 km/h with a node each 500 m.
            var centre = new LatLon(45.1, -93.45);
            Func<int, double, LatLon> along = (arm, meters) => new LatLon(centre.Lat + meters * Math.Cos(arm * Math.PI / 4) / 111195,
                centre.Lon + meters * Math.Sin(arm * Math.PI / 4) / (111195 * Math.Cos(centre.Lat * Math.PI / 180)));
            var arms = Enumerable.Range(0, 8).Select(arm => new global::SyraLor.StandIn.Exports.MapStreet
            {
                Name = arm == 0 ? "North St" : "Arm " + arm, City = "Maple Grove", State = "MN", Postcode = "55369", Country = Country.USA, First = 1, Last = 99,
                Speed = arm == 0 ? 18 : 36, Points = new[] { centre }.Concat(new[] { 1, 2, 3 }.Select(n => along(arm, n * (arm == 0 ? 250 : 500)))).ToArray(),
            }).ToArray();
            using (var map = GeocodingTests.Map(arms))
            using (new WithRepository(map))
            {
                // Behind the licence check of ReachableArea's constructor: its fields and its work, for 120 s from the centre.
                var area = (ReachableArea)FormatterServices.GetUninitializedObject(typeof(ReachableArea));
                var calculator = new TimeConverter { Strategy = new RoutingStrategyFastest(), FullStops = new[] { new FullStop(new RouteStop(centre)) } };
                var cost = new LinkCost(uint.MaxValue, uint.MaxValue, 120 * 100);
                typeof(ReachableArea).GetField("calculator", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(area, calculator);
                typeof(ReachableArea).GetField("linkCost", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(area, cost);
                RouteStopFullUnmanaged stop = calculator.FullStops[0].NativeStop;
                ReachableAreaNative.ComputeNetwork(calculator.Handle, &stop, cost, calculator.Strategy.UnmanagedStrategy);

                // Reached: 1000 m along each fast arm (100 s), 500 m along North St (100 s). The convex outline keeps
                // the seven fast ends; its edge from north-west to north-east passes 707 m north, over North St's 500 m.
                var fastEnds = Enumerable.Range(1, 7).Select(arm => along(arm, 1000)).ToArray();
                Assert.Equal(fastEnds.OrderBy(p => p.Lon).ThenBy(p => p.Lat), Outline(calculator.Handle, cost, true).OrderBy(p => p.Lon).ThenBy(p => p.Lat));
                // The concave outline, clockwise from north, follows North St in: its notch.
                Assert.Equal(new[] { along(0, 500) }.Concat(fastEnds), Outline(calculator.Handle, cost, false));

                // Three links of each street have a reached end; the times (hundredths of a second) at the ends are the
                // distances at the street's speed, and the last link of North St is reached at its first point only.
                var links = area.ComputeStreetLinks().Cast<StreetLinkFence>().ToList();
                Assert.Equal(24, links.Count);
                Func<int, double, double> centiseconds = (arm, meters) => centre.DistanceTo(along(arm, meters), DistanceUnit.METERS) / (arms[arm].Speed / 3.6) * 100;
                var north = links.Single(l => l.Link.Names[0] == "North St" && l.Link.linkno == 2);
                var east = links.Single(l => l.Link.Names[0] == "Arm 2" && l.Link.linkno == 1);
                Assert.Equal(new[] { centiseconds(0, 500), centiseconds(0, 750), 0, centiseconds(2, 500), centiseconds(2, 1000), 1 }.Select(c => Math.Round(c)),
                    new double[] { north.StartCost, north.EndCost, north.SegmentCount, east.StartCost, east.EndCost, east.SegmentCount });

                // With no road at all: no corners and no links.
                global::SyraLor.StandIn.Exports.ClearRoadLinks();
                ReachableAreaNative.ComputeNetwork(calculator.Handle, &stop, cost, calculator.Strategy.UnmanagedStrategy);
                Assert.Empty(Outline(calculator.Handle, cost, true));
                Assert.Empty(Outline(calculator.Handle, cost, false));
                Assert.Empty(area.ComputeStreetLinks());
                area.Dispose();
            }
        }
    }
}
