// Stand-in for the old OsmSharp.Routing router that 007 CyterixViewer (NaviOsmSharp) calls: the routing file,
// router, profiles, resolved points, the route with its segments and the car instruction generator.
// Reading the .qmr, resolving and routing are handed on to the Itinero stand-in (stubs/Itinero).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OsmSharp.Geo.Features;
using OsmSharp.Geo.Geometries;
using OsmSharp.Math.Geo;
using OsmSharp.Routing.Profiles;

namespace OsmSharp.Routing
{
    /// <summary>
    /// How much of a routing file is kept in memory; the stand-in always reads it whole.
    /// </summary>
    public class RouterDbProfile
    {
        public static RouterDbProfile NoCache { get; } = new RouterDbProfile();
    }

    public class RouterDb
    {
        internal RouterDb(Itinero.RouterDb db) { Db = db; }

        internal Itinero.RouterDb Db { get; }

        public static RouterDb Deserialize(Stream stream, RouterDbProfile profile)
        {
            return new RouterDb(Itinero.RouterDb.Deserialize(stream));
        }

        public bool HasContractedFor(Profile profile) => Db.HasContractedFor(profile.Itinero);
    }

    public class Result<T>
    {
        public Result(T value) { Value = value; }
        public Result(string errorMessage) { ErrorMessage = errorMessage; IsError = true; }
        public T Value { get; }
        public bool IsError { get; }
        public string ErrorMessage { get; }
    }

    public class RouterPoint
    {
        internal RouterPoint(Itinero.RouterPoint point) { Point = point; }
        internal Itinero.RouterPoint Point { get; }
        public float Latitude => Point.Latitude;
        public float Longitude => Point.Longitude;
    }

    public class Router
    {
        readonly Itinero.Router _router;

        public Router(RouterDb db)
        {
            _router = new Itinero.Router(db.Db);
        }

        public Result<RouterPoint> TryResolve(Profile profile, float latitude, float longitude, float searchDistanceInMeter)
        {
            var r = _router.TryResolve(profile.Itinero, latitude, longitude, searchDistanceInMeter);
            return r.IsError ? new Result<RouterPoint>(r.ErrorMessage) : new Result<RouterPoint>(new RouterPoint(r.Value));
        }

        /// <summary>
        /// The route through all points in order.
        /// </summary>
        public Route Calculate(Profile profile, RouterPoint[] points)
        {
            Itinero.Routes.Route route;
            try
            {
                route = _router.Calculate(profile.Itinero, points.Select(p => p.Point).ToArray());
            }
            catch (Itinero.Exceptions.RouteNotFoundException ex)
            {
                throw new Exceptions.RouteNotFoundException(ex.Message);
            }
            return new Route(route);
        }
    }

    /// <summary>
    /// One shape point of a route with the distance (m) and time (s) from the start, and the street it ends.
    /// </summary>
    public class RouteSegment
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Distance { get; set; }
        public double Time { get; set; }
        public string Name { get; set; }
        public bool Roundabout { get; set; }
    }

    public class Route
    {
        public Route(Itinero.Routes.Route route)
        {
            Segments = new List<RouteSegment>();
            var meta = (route.ShapeMeta ?? new Itinero.Routes.RouteMeta[0]).ToDictionary(m => m.Shape);
            for (int i = 0; i < route.Shape.Length; i++)
            {
                var s = new RouteSegment { Latitude = route.Shape[i].Latitude, Longitude = route.Shape[i].Longitude };
                Itinero.Routes.RouteMeta m;
                if (meta.TryGetValue(i, out m))
                {
                    s.Distance = m.Distance;
                    s.Time = m.Time;
                    string v;
                    if (m.Attributes != null && m.Attributes.TryGetValue("name", out v))
                        s.Name = v;
                    if (m.Attributes != null && m.Attributes.TryGetValue("junction", out v))
                        s.Roundabout = v == "roundabout";
                }
                else if (i > 0)
                {
                    s.Distance = Segments[i - 1].Distance;
                    s.Time = Segments[i - 1].Time;
                }
                Segments.Add(s);
            }
            TotalDistance = route.TotalDistance;
            TotalTime = route.TotalTime;
        }

        public List<RouteSegment> Segments { get; }
        public double TotalDistance { get; set; }
        public double TotalTime { get; set; }

        /// <summary>
        /// The route as one line feature.
        /// </summary>
        public FeatureCollection ToFeatureCollection()
        {
            var fc = new FeatureCollection();
            if (Segments.Count > 1)
            {
                fc.Add(new Feature(new LineString(Segments.Select(s => new GeoCoordinate(s.Latitude, s.Longitude))),
                    new Dictionary<string, object> { { "distance", TotalDistance }, { "time", TotalTime } }));
            }
            return fc;
        }
    }
}

namespace OsmSharp.Routing.Exceptions
{
    public class RouteNotFoundException : Exception
    {
        public RouteNotFoundException(string message) : base(message) { }
    }
}

namespace OsmSharp.Routing.Profiles
{
    public class Profile
    {
        internal Profile(Itinero.Profiles.Profile profile) { Itinero = profile; }
        internal Itinero.Profiles.Profile Itinero { get; }
        public string Name => Itinero.FullName;
        public override string ToString() => Name;
    }
}

namespace OsmSharp.Routing.Osm.Vehicles
{
    using OsmSharp.Routing.Profiles;

    public class Vehicle
    {
        readonly Itinero.Profiles.Vehicle _vehicle;

        protected Vehicle(Itinero.Profiles.Vehicle vehicle) { _vehicle = vehicle; }

        public static Vehicle Car { get; } = new Vehicle(Itinero.Osm.Vehicles.Vehicle.Car);
        public static Vehicle CarOverland { get; } = new Vehicle(Itinero.Osm.Vehicles.Vehicle.CarOverland);
        public static Vehicle Pedestrian { get; } = new Vehicle(Itinero.Osm.Vehicles.Vehicle.Pedestrian);

        public string Name => _vehicle.Name;

        public Profile Fastest() => new Profile(_vehicle.Fastest());

        public Profile Shortest() => new Profile(_vehicle.Shortest());
    }

    public class Bicycle : Vehicle
    {
        public Bicycle() : base(Itinero.Osm.Vehicles.Vehicle.Bicycle) { }

        /// <summary>
        /// The bicycle's time-weighted profile, the one routing files are built with.
        /// </summary>
        public Profile Balanced() => Fastest();
    }
}

namespace OsmSharp.Routing.Navigation
{
    public class Instruction
    {
        /// <summary>Index of the route segment the instruction belongs to.</summary>
        public int Segment { get; set; }
        public string Text { get; set; }
        /// <summary>start, turn, straight, roundabout or stop.</summary>
        public string Type { get; set; }
        public override string ToString() => Text;
    }
}

namespace OsmSharp.Routing.Navigation.Osm
{
    using Itinero.Navigation.Language;

    /// <summary>
    /// Car instructions from a route: a start, a turn where the route bends by 25 degrees or more at
    /// a junction or where the street name changes, roundabout exits, and a stop.
    /// </summary>
    public class InstructionCarGenerator
    {
        readonly Route _route;
        readonly ILanguageReference _language;

        public InstructionCarGenerator(Route route, ILanguageReference language)
        {
            _route = route;
            _language = language;
        }

        public List<Instruction> Instructions { get; private set; }

        public void Run()
        {
            var list = new List<Instruction>();
            var s = _route.Segments;
            if (s.Count == 0)
            {
                Instructions = list;
                return;
            }
            int next = 1;
            while (next < s.Count - 1 && SameSpot(s[0], s[next]))
                next++;
            string direction = next < s.Count ? Compass(Bearing(s[0], s[next])) : "north";
            list.Add(new Instruction { Segment = 0, Type = "start", Text = string.Format(_language["Start {0}."], _language[direction]) });

            int exits = 0;
            for (int i = 1; i < s.Count - 1; i++)
            {
                if (SameSpot(s[i - 1], s[i]) || SameSpot(s[i], s[i + 1]))
                    continue;
                if (s[i + 1].Roundabout)
                {
                    if (s[i].Roundabout)
                        exits++;
                    continue;
                }
                if (s[i].Roundabout)
                {
                    exits++;
                    list.Add(new Instruction { Segment = i, Type = "roundabout", Text = Roundabout(exits) });
                    exits = 0;
                    continue;
                }
                double turn = Normalize(Bearing(s[i], s[i + 1]) - Bearing(s[i - 1], s[i]));
                string street = s[i + 1].Name;
                bool newStreet = !string.IsNullOrEmpty(street) && street != s[i].Name;
                if (System.Math.Abs(turn) >= 25)
                {
                    string word = _language[TurnWord(turn)];
                    string text = string.IsNullOrEmpty(street)
                        ? string.Format(_language["Turn {0}."], word)
                        : string.Format(_language["Turn {0} on {1}."], word, street);
                    list.Add(new Instruction { Segment = i, Type = "turn", Text = text });
                }
                else if (newStreet)
                {
                    list.Add(new Instruction { Segment = i, Type = "straight", Text = string.Format(_language["Go {0} on {1}."], _language["StraightOn"], street) });
                }
            }
            list.Add(new Instruction { Segment = s.Count - 1, Type = "stop", Text = _language["Arrived at destination."] });
            Instructions = list;
        }

        string Roundabout(int exit)
        {
            switch (exit)
            {
                case 1: return _language["Take the first exit at the next roundabout."];
                case 2: return _language["Take the second exit at the next roundabout."];
                case 3: return _language["Take the third exit at the next roundabout."];
                case 4: return _language["Take the forth exit at the next roundabout."];
                default: return string.Format(_language["Take the {0}th exit at the next roundabout."], exit);
            }
        }

        static bool SameSpot(RouteSegment a, RouteSegment b) => a.Latitude == b.Latitude && a.Longitude == b.Longitude;

        /// <summary>Degrees clockwise from north.</summary>
        static double Bearing(RouteSegment a, RouteSegment b)
        {
            double la1 = a.Latitude * System.Math.PI / 180, la2 = b.Latitude * System.Math.PI / 180;
            double dlon = (b.Longitude - a.Longitude) * System.Math.PI / 180;
            double y = System.Math.Sin(dlon) * System.Math.Cos(la2);
            double x = System.Math.Cos(la1) * System.Math.Sin(la2) - System.Math.Sin(la1) * System.Math.Cos(la2) * System.Math.Cos(dlon);
            return (System.Math.Atan2(y, x) * 180 / System.Math.PI + 360) % 360;
        }

        static double Normalize(double angle)
        {
            while (angle > 180) angle -= 360;
            while (angle <= -180) angle += 360;
            return angle;
        }

        static string TurnWord(double turn)
        {
            double a = System.Math.Abs(turn);
            string side = turn > 0 ? "Right" : "Left";
            if (a < 45) return "Slightly" + side;
            if (a > 135) return "Sharp" + side;
            return side;
        }

        static string Compass(double bearing)
        {
            string[] names = { "North", "NorthEast", "East", "SouthEast", "South", "SouthWest", "West", "NorthWest" };
            return names[(int)System.Math.Round(bearing / 45) % 8];
        }
    }
}
