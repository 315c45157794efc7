using System;
using System.IO;
using System.Reflection;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Database;
using Zennetia.SyraLor.Routing;
using Zennetia.SyraLor.Addresses;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Internal.Routing.ContractionHierarchy;
using Zennetia.SyraLor.Repositories;
using Support;
using Exports = SyraLor.StandIn.Exports;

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

        /// <summary>
        /// A route on a small town registered with the engine stand-in (three streets of a map file). Route
        /// stops at SyraLorLicense.CheckCanRoute, as no licence is valid; behind that check, with each stop
        /// reverse geocoded to its street link as a route does behind the geocoding check, the route's length,
        /// time and the streets it drives come from the registered roads. Its turn instructions stop at the
        /// data query's licence check, through which the directions builder reads the links at each intersection.
        /// </summary>
        private static void PrintRouteDirections()
        {
            string map = Path.Combine(Path.GetTempPath(), "zennetia-example.gbfs");
            File.WriteAllText(map, string.Empty);
            Func<string, LatLon, LatLon, Exports.MapStreet> street = (name, from, to) =>
                new Exports.MapStreet { File = map, Name = name, City = "London", Country = Country.UK, First = 1, Last = 41, Speed = 36, Points = new[] { from, to } };
            Exports.AddStreet(street("High St", new LatLon(51.500, -0.100), new LatLon(51.502, -0.100)));
            Exports.AddStreet(street("Park Rd", new LatLon(51.502, -0.100), new LatLon(51.502, -0.097)));
            Exports.AddStreet(street("Church Ln", new LatLon(51.502, -0.100), new LatLon(51.502, -0.102)));
            using (var town = new SimpleRepository(map))
            using (new WithRepository(town))
            {
                RouteStop home = Stop(51.5005, -0.100, "Home"), work = Stop(51.502, -0.0985, "Work");
                try { new Route(home, work); }
                catch (Exception e) { Console.WriteLine("route: {0}", e.Message); }
                using (var route = new ContractionHierarchyRoute(home, work))
                {
                    double meters;
                    TimeSpan time;
                    route.GetTimeAndDistance(DistanceUnit.METERS, out meters, out time);
                    Console.WriteLine("route from Home to Work: {0:0} m, {1:0.0} s", meters, time.TotalSeconds);
                    for (DirectionLink link = route.GetQuickDirections().m_Start.Next; link != null; link = link.Next)
                        Console.WriteLine("  {0}, {1} -> {2}", link.Name, link.m_From.Inter.Location, link.m_To.Inter.Location);
                    try { route.GetDirections(); }
                    catch (Exception e) { Console.WriteLine("directions: {0}", e.Message); }
                }
            }
        }

        private static RouteStop Stop(double lat, double lon, string name)
        {
            var stop = new RouteStop(lat, lon) { Description = name };
            var found = GBMarshalHelper.ReverseGeoCodeFull(new ReverseGeoCodeArgs(stop.Location), GBMarshalHelper.ReverseGeocodeMode.Full);
            var full = new GeoCodeFull { Address = found.Address, StreetLink = LocalStreetLink.GetStreetLink(found.Feature, found.Id) };
            typeof(RouteStop).GetField("_lastReverseGeoCodeResult", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(stop, full);
            typeof(RouteStop).GetField("_lastReverseGeoCodeLocation", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(stop, stop.Location);
            return stop;
        }
    }
}
