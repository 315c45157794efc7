// Stand-in for Itinero's built-in OSM vehicles (Itinero is not served): car, car overland,
// pedestrian and bicycle, each a table of usable highway types and their speeds in km/h.
using Itinero.Attributes;
using Itinero.Profiles;
using System.Collections.Generic;

namespace Itinero.Osm.Vehicles
{
    public abstract class Vehicle : Itinero.Profiles.Vehicle
    {
        /// <summary>
        /// This stub gives each OSM vehicle a fixed speed table, unlike Itinero, whose built-in OSM
        /// vehicles are loaded from embedded Lua profiles.
        /// </summary>
        public static readonly Vehicle Car = new OsmVehicle("car", true, new Dictionary<string, float>
        {
            { "motorway", 120 }, { "motorway_link", 80 }, { "trunk", 90 }, { "trunk_link", 60 },
            { "primary", 80 }, { "primary_link", 60 }, { "secondary", 70 }, { "secondary_link", 50 },
            { "tertiary", 60 }, { "tertiary_link", 40 }, { "unclassified", 50 }, { "residential", 30 },
            { "living_street", 10 }, { "service", 20 }, { "road", 30 }
        });

        public static readonly Vehicle CarOverland = new OsmVehicle("car_overland", true, new Dictionary<string, float>
        {
            { "motorway", 120 }, { "motorway_link", 80 }, { "trunk", 90 }, { "trunk_link", 60 },
            { "primary", 80 }, { "primary_link", 60 }, { "secondary", 70 }, { "secondary_link", 50 },
            { "tertiary", 60 }, { "tertiary_link", 40 }, { "unclassified", 50 }, { "residential", 30 },
            { "living_street", 10 }, { "service", 20 }, { "road", 30 }, { "track", 20 }
        });

        public static readonly Vehicle Pedestrian = new OsmVehicle("pedestrian", false, new Dictionary<string, float>
        {
            { "primary", 5 }, { "primary_link", 5 }, { "secondary", 5 }, { "secondary_link", 5 },
            { "tertiary", 5 }, { "tertiary_link", 5 }, { "unclassified", 5 }, { "residential", 5 },
            { "living_street", 5 }, { "service", 5 }, { "road", 5 }, { "track", 5 }, { "path", 5 },
            { "footway", 5 }, { "pedestrian", 5 }, { "steps", 3 }, { "cycleway", 5 }, { "bridleway", 5 }
        });

        public static readonly Vehicle Bicycle = new Bicycle();

        private class OsmVehicle : Vehicle
        {
            private readonly string _name;
            private readonly bool _oneway;
            private readonly Dictionary<string, float> _speeds;

            public OsmVehicle(string name, bool oneway, Dictionary<string, float> speeds)
            {
                _name = name;
                _oneway = oneway;
                _speeds = speeds;
            }

            public override string Name => _name;

            public override FactorAndSpeed FactorAndSpeed(IAttributeCollection attributes, Whitelist whitelist)
            {
                return Judge(attributes, whitelist, _speeds, _oneway);
            }
        }

        /// <summary>
        /// Table-driven rules: a way is usable when its highway value is in the table, unless
        /// access=no/private; oneway=yes/-1 (and roundabouts) restrict the direction when the
        /// vehicle keeps to one-way streets.
        /// </summary>
        internal static FactorAndSpeed Judge(IAttributeCollection attributes, Whitelist whitelist, Dictionary<string, float> speeds, bool oneway)
        {
            if (!attributes.TryGetValue("highway", out string highway) || !speeds.TryGetValue(highway, out float speed))
                return Itinero.Profiles.FactorAndSpeed.NoFactor;
            whitelist.Add("highway");
            if (attributes.TryGetValue("access", out string access))
            {
                whitelist.Add("access");
                if (access == "no" || access == "private")
                    return Itinero.Profiles.FactorAndSpeed.NoFactor;
            }
            short direction = 0;
            if (oneway)
            {
                if (attributes.TryGetValue("oneway", out string onewayTag))
                {
                    whitelist.Add("oneway");
                    if (onewayTag == "yes" || onewayTag == "true" || onewayTag == "1")
                        direction = 1;
                    else if (onewayTag == "-1")
                        direction = 2;
                }
                if (attributes.TryGetValue("junction", out string junction) && junction == "roundabout")
                {
                    whitelist.Add("junction");
                    direction = 1;
                }
            }
            float speedFactor = 1f / (speed / 3.6f);
            return new FactorAndSpeed { SpeedFactor = speedFactor, Value = speedFactor, Direction = direction };
        }
    }

    /// <summary>
    /// The bicycle: roads, tracks and cycleways; its balanced profile weighs time but counts the
    /// busy roads (trunk, primary, secondary) half as long again.
    /// </summary>
    public class Bicycle : Vehicle
    {
        private static readonly Dictionary<string, float> Speeds = new Dictionary<string, float>
        {
            { "trunk", 15 }, { "trunk_link", 15 }, { "primary", 15 }, { "primary_link", 15 },
            { "secondary", 15 }, { "secondary_link", 15 }, { "tertiary", 15 }, { "tertiary_link", 15 },
            { "unclassified", 15 }, { "residential", 15 }, { "living_street", 10 }, { "service", 15 },
            { "road", 15 }, { "track", 12 }, { "path", 10 }, { "cycleway", 18 }, { "footway", 8 }, { "pedestrian", 8 }
        };

        public override string Name => "bicycle";

        public override FactorAndSpeed FactorAndSpeed(IAttributeCollection attributes, Whitelist whitelist)
        {
            return Vehicle.Judge(attributes, whitelist, Speeds, true);
        }

        public Profile Balanced()
        {
            return new Profile(this, Name + ".balanced", ProfileMetric.Custom, (attributes, fs) =>
            {
                attributes.TryGetValue("highway", out string highway);
                bool busy = highway != null && (highway.StartsWith("trunk") || highway.StartsWith("primary") || highway.StartsWith("secondary"));
                return busy ? fs.SpeedFactor * 1.5f : fs.SpeedFactor;
            });
        }

        public override Profile[] GetProfiles() => new Profile[] { Fastest(), Shortest(), Balanced() };
    }
}
