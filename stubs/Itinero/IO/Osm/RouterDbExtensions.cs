// Stand-in for Itinero.IO.Osm (Itinero is not served): builds the road graph of a RouterDb from
// OSM data read through OsmSharp.
using Itinero.Attributes;
using Itinero.Logging;
using Itinero.Profiles;
using OsmSharp;
using OsmSharp.Streams;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Itinero.IO.Osm
{
    public static class RouterDbExtensions
    {
        /// <summary>
        /// Reads the sources in turn (nodes before ways, as OSM files order them). A way becomes
        /// edges between its consecutive nodes when at least one vehicle can use it; the tags the
        /// vehicles read and their meta tags are kept on the edges. Nodes with the same id in
        /// several sources become one vertex, so extracts join at their borders. Every node of a
        /// usable way is a vertex; nodesPreserved and allowInlets are taken for the callers'
        /// signature and change nothing here.
        /// </summary>
        public static void LoadOsmData(this RouterDb db, OsmStreamSource[] sources, bool nodesPreserved, bool allowInlets, params Vehicle[] vehicles)
        {
            if (vehicles == null || vehicles.Length == 0)
                throw new ArgumentException("At least one vehicle is needed to build a routing database.");
            foreach (Vehicle v in vehicles)
            {
                if (!db.Vehicles.Any(x => x.Name == v.Name))
                    db.Vehicles.Add(v);
            }
            HashSet<string> meta = new HashSet<string>(vehicles.SelectMany(v => v.MetaWhiteList));
            var nodes = new Dictionary<long, float[]>();
            var vertices = new Dictionary<long, int>();
            long ways = 0;

            foreach (OsmStreamSource source in sources)
            {
                foreach (OsmGeo geo in source)
                {
                    if (geo is Node node && node.Id.HasValue && node.Latitude.HasValue && node.Longitude.HasValue)
                    {
                        nodes[node.Id.Value] = new float[] { (float)node.Latitude.Value, (float)node.Longitude.Value };
                    }
                    else if (geo is Way way && way.Nodes != null && way.Nodes.Length > 1 && way.Tags != null)
                    {
                        var tags = new AttributeCollection(way.Tags.Select(t => new KeyValuePair<string, string>(t.Key, t.Value)));
                        var whitelist = new Whitelist();
                        bool usable = false;
                        foreach (Vehicle v in vehicles)
                        {
                            if (v.AddToWhiteList(tags, whitelist))
                                usable = true;
                        }
                        if (!usable)
                            continue;
                        var kept = new AttributeCollection(tags.Where(t => whitelist.Contains(t.Key) || meta.Contains(t.Key)));
                        int previous = -1;
                        foreach (long id in way.Nodes)
                        {
                            if (!vertices.TryGetValue(id, out int vertex))
                            {
                                if (!nodes.TryGetValue(id, out float[] c))
                                {
                                    previous = -1;
                                    continue;
                                }
                                vertex = db.AddVertex(c[0], c[1]);
                                vertices.Add(id, vertex);
                            }
                            if (previous >= 0 && previous != vertex)
                                db.AddEdge(previous, vertex, kept);
                            previous = vertex;
                        }
                        ways++;
                    }
                }
            }
            Logger.Log("RouterDbExtensions", "information", string.Format("{0} ways, {1} vertices, {2} edges", ways, db.VertexCount, db.EdgeCount));
        }

        /// <summary>
        /// Loads one OSM PBF stream.
        /// </summary>
        public static void LoadOsmData(this RouterDb db, System.IO.Stream data, params Vehicle[] vehicles)
        {
            db.LoadOsmData(new OsmStreamSource[] { new PBFOsmStreamSource(data) }, true, false, vehicles);
        }
    }
}
