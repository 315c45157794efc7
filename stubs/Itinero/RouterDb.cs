// Stand-in for Itinero's RouterDb (Itinero is not served): the road graph (vertices, edges with
// their kept tags), the vehicles it was built for and the per-profile edge weights added by
// AddContracted, written to and read from a .qmr stream whose first byte is the format version.
using Itinero.Attributes;
using Itinero.LocalGeo;
using Itinero.Profiles;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Itinero
{
    public class RouterDb
    {
        /// <summary>
        /// Format version, written as the first byte of the file.
        /// </summary>
        public const byte Version = 9;

        internal readonly List<float> VertexLat = new List<float>();
        internal readonly List<float> VertexLon = new List<float>();
        internal readonly List<int> EdgeFrom = new List<int>();
        internal readonly List<int> EdgeTo = new List<int>();
        internal readonly List<float> EdgeDistance = new List<float>();
        internal readonly List<int> EdgeAttributes = new List<int>();
        internal readonly List<AttributeCollection> AttributeSets = new List<AttributeCollection>();
        private readonly Dictionary<string, int> _attributeIndex = new Dictionary<string, int>();
        internal readonly List<Vehicle> Vehicles = new List<Vehicle>();
        // profile name -> forward and backward weight of every edge (float.MaxValue = not usable)
        internal readonly Dictionary<string, float[][]> Contracted = new Dictionary<string, float[][]>();
        private List<int>[] _adjacency;

        /// <param name="maxEdgeDistance">longer segments are split into edges of at most this length in meters</param>
        public RouterDb(float maxEdgeDistance)
        {
            MaxEdgeDistance = maxEdgeDistance;
        }

        public float MaxEdgeDistance { get; }

        public int VertexCount => VertexLat.Count;

        public int EdgeCount => EdgeFrom.Count;

        internal int AddVertex(float lat, float lon)
        {
            VertexLat.Add(lat);
            VertexLon.Add(lon);
            _adjacency = null;
            return VertexLat.Count - 1;
        }

        internal void AddEdge(int from, int to, AttributeCollection attributes)
        {
            float distance = Coordinate.DistanceEstimateInMeter(VertexLat[from], VertexLon[from], VertexLat[to], VertexLon[to]);
            if (distance > MaxEdgeDistance)
            {
                int parts = (int)Math.Ceiling(distance / MaxEdgeDistance);
                int previous = from;
                for (int i = 1; i < parts; i++)
                {
                    float f = (float)i / parts;
                    int mid = AddVertex(VertexLat[from] + (VertexLat[to] - VertexLat[from]) * f, VertexLon[from] + (VertexLon[to] - VertexLon[from]) * f);
                    AddEdge(previous, mid, attributes);
                    previous = mid;
                }
                AddEdge(previous, to, attributes);
                return;
            }
            string key = string.Join("\u0001", attributes.Select(kv => kv.Key + "=" + kv.Value));
            if (!_attributeIndex.TryGetValue(key, out int index))
            {
                index = AttributeSets.Count;
                AttributeSets.Add(attributes);
                _attributeIndex.Add(key, index);
            }
            EdgeFrom.Add(from);
            EdgeTo.Add(to);
            EdgeDistance.Add(distance);
            EdgeAttributes.Add(index);
            _adjacency = null;
        }

        internal List<int>[] Adjacency
        {
            get
            {
                if (_adjacency == null)
                {
                    var adj = new List<int>[VertexLat.Count];
                    for (int v = 0; v < adj.Length; v++)
                        adj[v] = new List<int>();
                    for (int e = 0; e < EdgeFrom.Count; e++)
                    {
                        adj[EdgeFrom[e]].Add(e);
                        adj[EdgeTo[e]].Add(e);
                    }
                    _adjacency = adj;
                }
                return _adjacency;
            }
        }

        internal Vehicle FindVehicle(Profile profile)
        {
            return Vehicles.FirstOrDefault(v => v.Name == profile.Parent.Name) ?? profile.Parent;
        }

        /// <summary>
        /// Forward and backward weight of every edge for the profile: the stored ones when the
        /// profile was contracted, else worked out from the edge tags.
        /// </summary>
        internal float[][] GetWeights(Profile profile)
        {
            if (Contracted.TryGetValue(profile.FullName, out float[][] stored))
                return stored;
            return CalculateWeights(new Profile(FindVehicle(profile), profile.FullName, profile.Metric));
        }

        private float[][] CalculateWeights(Profile profile)
        {
            var factors = new FactorAndSpeed[AttributeSets.Count];
            for (int i = 0; i < factors.Length; i++)
                factors[i] = profile.FactorAndSpeed(AttributeSets[i]);
            float[] forward = new float[EdgeFrom.Count];
            float[] backward = new float[EdgeFrom.Count];
            for (int e = 0; e < forward.Length; e++)
            {
                var f = factors[EdgeAttributes[e]];
                float w = f.Value > 0 ? f.Value * EdgeDistance[e] : float.MaxValue;
                forward[e] = f.Direction == 2 ? float.MaxValue : w;
                backward[e] = f.Direction == 1 ? float.MaxValue : w;
            }
            return new float[][] { forward, backward };
        }

        /// <summary>
        /// Stores the profile's edge weights with the graph, so a reader routes with it without
        /// the vehicle's rules.
        /// </summary>
        public void AddContracted(Profile profile, bool allowInlets = false)
        {
            if (!Vehicles.Any(v => v.Name == profile.Parent.Name))
                throw new ArgumentException("Vehicle " + profile.Parent.Name + " is not supported by this routing database.");
            // Only the edge weights are stored here, and allowInlets is ignored, unlike Itinero's
            // AddContracted, which builds a contraction hierarchy for the profile.
            Contracted[profile.FullName] = CalculateWeights(profile);
        }

        public bool HasContractedFor(Profile profile)
        {
            return Contracted.ContainsKey(profile.FullName);
        }

        public IEnumerable<string> GetContractedProfiles()
        {
            return Contracted.Keys;
        }

        public IEnumerable<Vehicle> GetSupportedVehicles()
        {
            return Vehicles;
        }

        public IEnumerable<Profile> GetSupportedProfiles()
        {
            return Vehicles.SelectMany(v => v.GetProfiles());
        }

        public void Serialize(Stream stream)
        {
            // This stream layout is the stub's own, so files written by Itinero's
            // RouterDb.Serialize cannot be read by Deserialize here, nor the other way round.
            stream.WriteByte(Version);
            var w = new BinaryWriter(stream, System.Text.Encoding.UTF8, true);
            w.Write(MaxEdgeDistance);
            w.Write(Vehicles.Count);
            foreach (Vehicle v in Vehicles)
            {
                if (v is DynamicVehicle dv)
                {
                    w.Write(true);
                    w.Write(dv.Script);
                }
                else
                {
                    w.Write(false);
                    w.Write(v.Name);
                }
            }
            w.Write(VertexLat.Count);
            for (int i = 0; i < VertexLat.Count; i++)
            {
                w.Write(VertexLat[i]);
                w.Write(VertexLon[i]);
            }
            w.Write(AttributeSets.Count);
            foreach (var set in AttributeSets)
            {
                w.Write(set.Count);
                foreach (var kv in set)
                {
                    w.Write(kv.Key);
                    w.Write(kv.Value ?? "");
                }
            }
            w.Write(EdgeFrom.Count);
            for (int e = 0; e < EdgeFrom.Count; e++)
            {
                w.Write(EdgeFrom[e]);
                w.Write(EdgeTo[e]);
                w.Write(EdgeDistance[e]);
                w.Write(EdgeAttributes[e]);
            }
            w.Write(Contracted.Count);
            foreach (var kv in Contracted)
            {
                w.Write(kv.Key);
                for (int e = 0; e < EdgeFrom.Count; e++)
                {
                    w.Write(kv.Value[0][e]);
                    w.Write(kv.Value[1][e]);
                }
            }
            w.Flush();
        }

        public static RouterDb Deserialize(Stream stream)
        {
            int version = stream.ReadByte();
            if (version != Version)
                throw new InvalidDataException(string.Format("Routing file version {0}, expected {1}.", version, Version));
            var r = new BinaryReader(stream, System.Text.Encoding.UTF8, true);
            var db = new RouterDb(r.ReadSingle());
            int vehicles = r.ReadInt32();
            for (int i = 0; i < vehicles; i++)
            {
                bool dynamic = r.ReadBoolean();
                string text = r.ReadString();
                if (dynamic)
                {
                    db.Vehicles.Add(new DynamicVehicle(text));
                }
                else
                {
                    // Only these four names are matched here, so a file naming another Itinero
                    // built-in vehicle, such as Moped, is rejected.
                    var builtIn = new[] { Osm.Vehicles.Vehicle.Car, Osm.Vehicles.Vehicle.CarOverland, Osm.Vehicles.Vehicle.Pedestrian, Osm.Vehicles.Vehicle.Bicycle }
                        .FirstOrDefault(v => v.Name == text);
                    if (builtIn == null)
                        throw new InvalidDataException("Unknown vehicle " + text);
                    db.Vehicles.Add(builtIn);
                }
            }
            int vertices = r.ReadInt32();
            for (int i = 0; i < vertices; i++)
            {
                db.VertexLat.Add(r.ReadSingle());
                db.VertexLon.Add(r.ReadSingle());
            }
            int sets = r.ReadInt32();
            for (int i = 0; i < sets; i++)
            {
                var set = new AttributeCollection();
                int n = r.ReadInt32();
                for (int j = 0; j < n; j++)
                    set.AddOrReplace(r.ReadString(), r.ReadString());
                db.AttributeSets.Add(set);
            }
            int edges = r.ReadInt32();
            for (int e = 0; e < edges; e++)
            {
                db.EdgeFrom.Add(r.ReadInt32());
                db.EdgeTo.Add(r.ReadInt32());
                db.EdgeDistance.Add(r.ReadSingle());
                db.EdgeAttributes.Add(r.ReadInt32());
            }
            int contracted = r.ReadInt32();
            for (int i = 0; i < contracted; i++)
            {
                string name = r.ReadString();
                float[] forward = new float[edges];
                float[] backward = new float[edges];
                for (int e = 0; e < edges; e++)
                {
                    forward[e] = r.ReadSingle();
                    backward[e] = r.ReadSingle();
                }
                db.Contracted[name] = new float[][] { forward, backward };
            }
            return db;
        }
    }
}
