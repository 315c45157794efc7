using System;
using System.IO;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Database;
using Zennetia.SyraLor.Routing;
using Zennetia.SyraLor.Addresses;
using Zennetia.SyraLor.Internal;
using Support;

namespace Zennetia.Example
{
    /// <summary>
    /// Starts the library (GbInit.Initialize: native binding, version check, fail handler, stack
    /// extractor, postcode splitter) and drives the engine's database through DBConnection and
    /// PreparedStatement: mono examples/Zennetia/bin/Debug/net48/Zennetia.Example.exe [db path]
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            GbInit.Initialize();
            Console.WriteLine("engine: " + GbInit.nativePath);
            uint version = GbInit.GetManagedVersion();
            Console.WriteLine("version {0}.{1}.{2}.{3}, load error: {4}", version >> 24, (version >> 16) & 0xFF,
                (version >> 8) & 0xFF, version & 0xFF, Settings.LoadError == null ? "none" : Settings.LoadError.Message);

            string path = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "zennetia-example.db");
            File.Delete(path);
            using (var db = new DBConnection(path, DBOpenFlags.OPEN_READWRITE | DBOpenFlags.OPEN_CREATE))
            {
                db.Execute("CREATE TABLE streets (id INTEGER PRIMARY KEY, name TEXT, speed INTEGER, length REAL)");
                using (var insert = db.Prepare("INSERT INTO streets (name, speed, length) VALUES (@name, @speed, @length)"))
                {
                    foreach (var street in new[] { Tuple.Create("Main Street", 50, 1.2), Tuple.Create("Harbour Road", 30, 0.4) })
                    {
                        insert.Bind("name", street.Item1);
                        insert.Bind("speed", street.Item2);
                        insert.Bind("length", street.Item3);
                        insert.Run();
                        insert.Reset();
                    }
                }
                long id = 0;
                db.GetLastInsertRowId(ref id);
                Console.WriteLine("inserted, last id {0}, changes {1}", id, db.GetTotalChanges());
                using (var select = db.Prepare("SELECT id, name, speed, length FROM streets WHERE speed >= @min ORDER BY id"))
                {
                    select.Bind("min", 20);
                    while (select.Read())
                        Console.WriteLine("{0}: {1}, {2} km/h, {3} km", select.ReadInt(0), select.ReadText(1), select.ReadInt(2), select.ReadDouble(3));
                }
            }
            PrintRouteDirections();
            PrintAddress();
            return 0;
        }

        /// <summary>
        /// A route with its directions. Route stops at SyraLorLicense.CheckCanRoute, as no licence is valid;
        /// behind that check the route Home - High St - right into Park Rd - Work is turned from its links
        /// into instructions by the directions state machine, as LocalRoute does with the links the engine's
        /// router returns (the path search itself needs the native engine and its street data).
        /// </summary>
        /// <summary>
        /// Formats an address for its country and reads the one-line form back into the fields the
        /// geocoder searches by (the geocoder's own parsing, behind its licence check).
        /// </summary>
        private static void PrintAddress()
        {
            var address = new StructuredAddressData
            {
                StreetNumber = "12", StreetNames = new[] { "Main St" }, City = "Springfield", State = "IL", PostCode = "62701", Country = Country.USA
            };
            string line = AddressFormatter.Default.GetLongLineFormWithCountry(address, null);
            Console.WriteLine("address: " + line);
            StreetAddressMatch[] matches;
            GeoCoderIntDesktop.Instance.Prepare(AddressFormatter.Default.GetLongLineForm(address, null), out matches, Country.USA, false, null);
            foreach (var match in matches)
                Console.WriteLine("parsed: number {0}, street {1}, city {2}, region {3} ({4}), postcode {5}", match.number, match.name,
                    match.city, match.region, GeoCoderInt.LengthenState(match.region, Country.USA), match.postcode);
        }

        private static void PrintRouteDirections()
        {
            try { new Route(new RouteStop(51.5000, -0.1000), new RouteStop(51.5020, -0.0980)); }
            catch (Exception e) { Console.WriteLine("route: {0}", e.Message); }

            Func<double, double, RouteStop, IntersectionAppearance, IntersectionAppearance> appearance = (lat, lon, stop, from) =>
                new IntersectionAppearance { intersection = new StopIntersection { EndPoint = stop, Location = new LatLon(lat, lon) }, route = from };
            Func<IntersectionAppearance, IntersectionAppearance, string, DirectionLink> link = (from, to, street) =>
                new DirectionLink(new[] { from.Inter.Location, to.Inter.Location }, new AddressEx(-1, new[] { street }, "London", "", "", default(Country)),
                    from, to, new Intersection.Link { flags = new RouteFlag { cflags = new char[12] } });
            var a0 = appearance(51.5000, -0.1000, new RouteStop(51.5000, -0.1000) { Description = "Home" }, null);
            var a1 = appearance(51.5010, -0.1000, null, a0);
            var a2 = appearance(51.5020, -0.1000, null, a1);
            var a3 = appearance(51.5020, -0.0980, new RouteStop(51.5020, -0.0980) { Description = "Work" }, a2);
            var a4 = appearance(51.5020, -0.0970, null, a3);
            DirectionLink l01 = link(a0, a1, "High St"), l12 = link(a1, a2, "High St"), l23 = link(a2, a3, "Park Rd"), l34 = link(a3, a4, "Park Rd");
            var d0 = new IntersectionDescription(null, a0) { Type = IntersectionType.int_Departure, outbound = l01, ExitStreetName = "High St" };
            var d1 = new IntersectionDescription(d0, a1) { Type = IntersectionType.int_Continue, inbound = l01, outbound = l12, EnterStreetName = "High St", ExitStreetName = "High St" };
            var d2 = new IntersectionDescription(d1, a2) { Type = IntersectionType.int_T, inbound = l12, outbound = l23, EnterStreetName = "High St", ExitStreetName = "Park Rd", ExitHeading = 90, TurnRight = true };
            var d3 = new IntersectionDescription(d2, a3) { Type = IntersectionType.int_EndPoint, inbound = l23, outbound = l34, EnterStreetName = "Park Rd", ExitStreetName = "Park Rd", EntryHeading = 90, ExitHeading = 90 };

            var directions = new Directions();
            DrivingEvent current = new DepartEvent(d0, directions), first = current;
            DirectionState state = new DepartureState(null);
            foreach (var description in new[] { d0, d1, d2, d3 })
                state = state.Process(description, ref current, directions);
            for (DrivingEvent e = first; e != null; e = e.next)
            {
                var movement = e is MovementEvent ? ((MovementEvent)e).CreateMovement() : null;
                if (movement != null)
                    Console.WriteLine("direction: {0} ({1}, {2})", movement.XmlDirectionId, movement.Street, movement.Location);
            }
        }
    }
}
