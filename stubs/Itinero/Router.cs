// Stand-in for Itinero's router (Itinero is not served): snaps points to the nearest usable edge
// and finds the cheapest path between them (Dijkstra over the RouterDb's graph).
using Itinero.Attributes;
using Itinero.Exceptions;
using Itinero.LocalGeo;
using Itinero.Profiles;
using Itinero.Routes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Itinero
{
    /// <summary>
    /// A value or the reason there is none.
    /// </summary>
    public class Result<T>
    {
        public Result(T value) { Value = value; }

        public Result(string errorMessage) { ErrorMessage = errorMessage; IsError = true; }

        /// <summary>
        /// An error result gives default(T) from Value in this stub, unlike Itinero, whose Result
        /// throws when Value is read on an error.
        /// </summary>
        public T Value { get; }
        public bool IsError { get; }
        public string ErrorMessage { get; }
    }

    /// <summary>
    /// A location snapped onto an edge: Offset is the fraction of the edge from its start vertex.
    /// </summary>
    public class RouterPoint
    {
        public RouterPoint(float latitude, float longitude, int edgeId, float offset)
        {
            Latitude = latitude;
            Longitude = longitude;
            EdgeId = edgeId;
            Offset = offset;
        }

        public float Latitude { get; }
        public float Longitude { get; }
        /// <summary>
        /// EdgeId is an int here, unlike the uint edge id of Itinero's RouterPoint.
        /// </summary>
        public int EdgeId { get; }
        /// <summary>
        /// Offset is a float fraction from 0 to 1 here, unlike Itinero's RouterPoint, whose offset
        /// is a ushort scaled to ushort.MaxValue.
        /// </summary>
        public float Offset { get; }
    }

    public class Router
    {
        private readonly RouterDb _db;

        public Router(RouterDb db)
        {
            _db = db;
        }

        public RouterDb Db => _db;

        /// <summary>
        /// The nearest point on an edge the profile can use, within the search distance.
        /// </summary>
        public Result<RouterPoint> TryResolve(Profile profile, float latitude, float longitude, float searchDistanceInMeter)
        {
            float[][] weights = _db.GetWeights(profile);
            double cos = Math.Cos(latitude * Math.PI / 180.0);
            int best = -1;
            double bestDist = double.MaxValue;
            double bestT = 0;
            // Every edge is tried in turn here, unlike Itinero, which searches a spatial index of
            // the graph.
            for (int e = 0; e < _db.EdgeCount; e++)
            {
                if (weights[0][e] == float.MaxValue && weights[1][e] == float.MaxValue)
                    continue;
                int a = _db.EdgeFrom[e], b = _db.EdgeTo[e];
                double ax = _db.VertexLon[a] * cos, ay = _db.VertexLat[a];
                double bx = _db.VertexLon[b] * cos, by = _db.VertexLat[b];
                double px = longitude * cos, py = latitude;
                double dx = bx - ax, dy = by - ay;
                double len = dx * dx + dy * dy;
                double t = len == 0 ? 0 : Math.Max(0, Math.Min(1, ((px - ax) * dx + (py - ay) * dy) / len));
                double qx = ax + t * dx - px, qy = ay + t * dy - py;
                double d = qx * qx + qy * qy;
                if (d < bestDist)
                {
                    bestDist = d;
                    best = e;
                    bestT = t;
                }
            }
            if (best < 0)
                return new Result<RouterPoint>("No edge usable by " + profile.FullName + " in the routing database.");
            int from = _db.EdgeFrom[best], to = _db.EdgeTo[best];
            float lat = (float)(_db.VertexLat[from] + bestT * (_db.VertexLat[to] - _db.VertexLat[from]));
            float lon = (float)(_db.VertexLon[from] + bestT * (_db.VertexLon[to] - _db.VertexLon[from]));
            if (Coordinate.DistanceEstimateInMeter(latitude, longitude, lat, lon) > searchDistanceInMeter)
                return new Result<RouterPoint>(string.Format("No edge within {0} m of {1},{2}.", searchDistanceInMeter, latitude, longitude));
            return new Result<RouterPoint>(new RouterPoint(lat, lon, best, (float)bestT));
        }

        /// <summary>
        /// The cheapest route through all points in order; throws RouteNotFoundException when two
        /// of them are not joined.
        /// </summary>
        public Route Calculate(Profile profile, RouterPoint[] points)
        {
            if (points == null || points.Length < 2)
                throw new ArgumentException("At least two points are needed.");
            // Plain Dijkstra runs over these weights even for a contracted profile, unlike
            // Itinero, which routes a contracted profile over its contraction hierarchy.
            float[][] weights = _db.GetWeights(profile);
            Vehicle vehicle = _db.FindVehicle(profile);
            var shape = new List<Coordinate>();
            var meta = new List<RouteMeta>();
            var stops = new List<int>();
            float distance = 0, time = 0;
            shape.Add(new Coordinate(points[0].Latitude, points[0].Longitude));
            stops.Add(0);
            for (int i = 1; i < points.Length; i++)
            {
                foreach (var step in FindPath(points[i - 1], points[i], weights))
                {
                    var attributes = _db.AttributeSets[_db.EdgeAttributes[step.Edge]];
                    float d = step.Fraction * _db.EdgeDistance[step.Edge];
                    distance += d;
                    time += d * Math.Max(0f, vehicle.FactorAndSpeed(attributes, new Whitelist()).SpeedFactor);
                    shape.Add(step.To);
                    meta.Add(new RouteMeta { Shape = shape.Count - 1, Distance = distance, Time = time, Attributes = attributes });
                }
                stops.Add(shape.Count - 1);
            }
            return new Route
            {
                Profile = profile.FullName,
                Shape = shape.ToArray(),
                ShapeMeta = meta.ToArray(),
                Stops = stops.ToArray(),
                TotalDistance = distance,
                TotalTime = time
            };
        }

        private struct Step
        {
            public int Edge;
            public float Fraction;
            public Coordinate To;
        }

        private Coordinate VertexAt(int v) => new Coordinate(_db.VertexLat[v], _db.VertexLon[v]);

        private List<Step> FindPath(RouterPoint source, RouterPoint target, float[][] weights)
        {
            float[] fw = weights[0], bw = weights[1];
            int se = source.EdgeId, te = target.EdgeId;
            var target0 = new Coordinate(target.Latitude, target.Longitude);
            // both points on one edge, travelled along it
            if (se == te)
            {
                bool forward = target.Offset >= source.Offset;
                float w = forward ? fw[se] : bw[se];
                if (w != float.MaxValue)
                    return new List<Step> { new Step { Edge = se, Fraction = Math.Abs(target.Offset - source.Offset), To = target0 } };
            }
            var cost = new Dictionary<int, float>();
            var previous = new Dictionary<int, int>(); // vertex -> edge it was reached by
            var queue = new SortedSet<Tuple<float, int>>();
            void Seed(int vertex, float w)
            {
                if (w == float.MaxValue)
                    return;
                if (!cost.TryGetValue(vertex, out float c) || w < c)
                {
                    cost[vertex] = w;
                    previous[vertex] = -1;
                    queue.Add(Tuple.Create(w, vertex));
                }
            }
            Seed(_db.EdgeTo[se], fw[se] == float.MaxValue ? float.MaxValue : fw[se] * (1 - source.Offset));
            Seed(_db.EdgeFrom[se], bw[se] == float.MaxValue ? float.MaxValue : bw[se] * source.Offset);
            int tFrom = _db.EdgeFrom[te], tTo = _db.EdgeTo[te];
            float bestTotal = float.MaxValue;
            int bestVertex = -1;
            var settled = new HashSet<int>();
            while (queue.Count > 0)
            {
                var first = queue.Min;
                queue.Remove(first);
                float c = first.Item1;
                int v = first.Item2;
                if (c >= bestTotal)
                    break;
                if (!settled.Add(v))
                    continue;
                // leaving the graph onto the target edge
                if (v == tFrom && fw[te] != float.MaxValue && c + fw[te] * target.Offset < bestTotal)
                {
                    bestTotal = c + fw[te] * target.Offset;
                    bestVertex = v;
                }
                if (v == tTo && bw[te] != float.MaxValue && c + bw[te] * (1 - target.Offset) < bestTotal)
                {
                    bestTotal = c + bw[te] * (1 - target.Offset);
                    bestVertex = v;
                }
                foreach (int e in _db.Adjacency[v])
                {
                    bool outward = _db.EdgeFrom[e] == v;
                    float w = outward ? fw[e] : bw[e];
                    if (w == float.MaxValue)
                        continue;
                    int n = outward ? _db.EdgeTo[e] : _db.EdgeFrom[e];
                    float nc = c + w;
                    if (!cost.TryGetValue(n, out float old) || nc < old)
                    {
                        if (cost.ContainsKey(n))
                            queue.Remove(Tuple.Create(old, n));
                        cost[n] = nc;
                        previous[n] = e;
                        queue.Add(Tuple.Create(nc, n));
                    }
                }
            }
            if (bestVertex < 0)
                throw new RouteNotFoundException(string.Format("No route from {0},{1} to {2},{3}.", source.Latitude, source.Longitude, target.Latitude, target.Longitude));

            var steps = new List<Step>();
            steps.Add(new Step { Edge = te, Fraction = bestVertex == tFrom ? target.Offset : 1 - target.Offset, To = target0 });
            int at = bestVertex;
            while (previous[at] >= 0)
            {
                int e = previous[at];
                steps.Add(new Step { Edge = e, Fraction = 1, To = VertexAt(at) });
                at = _db.EdgeFrom[e] == at ? _db.EdgeTo[e] : _db.EdgeFrom[e];
            }
            // the first part, from the source point to the first vertex
            steps.Add(new Step { Edge = se, Fraction = at == _db.EdgeTo[se] ? 1 - source.Offset : source.Offset, To = VertexAt(at) });
            steps.Reverse();
            return steps;
        }
    }
}

namespace Itinero.Routes
{
    // Kept out of the Itinero namespace so it does not meet LanraVia.Db.Route where callers import both.
    /// <summary>
    /// Running totals at a shape point, and the tags of the edge that ends there.
    /// </summary>
    public class RouteMeta
    {
        public int Shape { get; set; }
        public float Distance { get; set; }
        public float Time { get; set; }
        public IAttributeCollection Attributes { get; set; }
    }

    /// <summary>
    /// Stops are bare shape indexes in this stub, unlike Itinero's Route, whose stops are Stop
    /// objects with a coordinate and attributes.
    /// </summary>
    public class Route
    {
        public string Profile { get; set; }
        public Coordinate[] Shape { get; set; }
        public RouteMeta[] ShapeMeta { get; set; }
        /// <summary>
        /// Indexes into Shape of the requested points (start, via points, end).
        /// </summary>
        public int[] Stops { get; set; }
        public float TotalDistance { get; set; }
        public float TotalTime { get; set; }
    }
}
