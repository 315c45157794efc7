// Stand-in for the native syralor engine: the named points, lines and polygons a caller registers with a map
// file and a table (AddFeature), and the data queries over the map files open in the thread's (else the
// default) repository: the streets meeting a box (by their bounding rectangles) or at points (a street query
// walked by NextStreet), and the features of a table meeting a box or nearest a point (a NativeList of
// NativeFeature, freed by EndQuery). A point address is a point of the table "addresses" named by its house
// number; it stands by the nearest street link.
using System;
using System.Collections.Generic;
using System.IO;
using Support;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Internal;

namespace SyraLor.StandIn
{
    internal static unsafe partial class Exports
    {
        private class MapFeature
        {
            public string File, Table;
            public FeatureType Type;
            public IntPtr Name;
            public LatLon[] Points;
        }

        internal const string AddressTable = "addresses";
        private static readonly List<MapFeature> features = new List<MapFeature>();

        /// <summary>Registers a named point, line or polygon (its ring) of a table of a map file.</summary>
        internal static void AddFeature(string file, FeatureType type, string table, string name, params LatLon[] points)
        {
            lock (padlock)
                features.Add(new MapFeature { File = Path.GetFullPath(file), Type = type, Table = table, Name = StringUtil.ToNativeUtf8(name), Points = points });
        }

        /// <summary>The features of a type and table in the open map files.</summary>
        private static List<MapFeature> OpenFeatures(FeatureType type, string table)
        {
            var found = new List<MapFeature>();
            lock (padlock)
                foreach (Repo file in OpenFiles())
                    foreach (MapFeature feature in features)
                        if (feature.Type == type && OnFile(feature.File, file) && string.Equals(feature.Table, table, StringComparison.OrdinalIgnoreCase))
                            found.Add(feature);
            return found;
        }

        /// <summary>Whether the bounding rectangle of the points meets the box (the managed side narrows the result).</summary>
        private static bool InBox(LatLon[] points, ref Rectangle rect)
        {
            uint x1 = uint.MaxValue, y1 = uint.MaxValue, x2 = 0, y2 = 0;
            foreach (LatLon p in points)
            {
                x1 = Math.Min(x1, p._x);
                y1 = Math.Min(y1, p._y);
                x2 = Math.Max(x2, p._x);
                y2 = Math.Max(y2, p._y);
            }
            return x1 <= rect.x2 && x2 >= rect.x1 && y1 <= rect.y2 && y2 >= rect.y1;
        }

        /// <summary>The feature nearest to p (a polygon holding p is at no distance), alone in a list.</summary>
        private static List<MapFeature> Nearest(List<MapFeature> found, LatLon p)
        {
            var nearest = new List<MapFeature>();
            double best = double.MaxValue;
            foreach (MapFeature feature in found)
            {
                int segment;
                double meters;
                Snap(feature.Points, feature.Type == FeatureType.Polygon, p, out segment, out meters);
                if (feature.Type == FeatureType.Polygon && Inside(feature.Points, p))
                    meters = 0;
                if (meters < best)
                {
                    best = meters;
                    nearest.Clear();
                    nearest.Add(feature);
                }
            }
            return nearest;
        }

        /// <summary>Whether the ring holds p (crossings of a ray from p).</summary>
        private static bool Inside(LatLon[] ring, LatLon p)
        {
            bool inside = false;
            for (int i = 0, j = ring.Length - 1; i < ring.Length; j = i++)
                if ((ring[i].Lat > p.Lat) != (ring[j].Lat > p.Lat)
                    && p.Lon < (ring[j].Lon - ring[i].Lon) * (p.Lat - ring[i].Lat) / (ring[j].Lat - ring[i].Lat) + ring[i].Lon)
                    inside = !inside;
            return inside;
        }

        /// <summary>The features as a NativeList of NativeFeature in the memory of a new query handle.</summary>
        private static void Answer(List<MapFeature> found, out IntPtr handle, out IntPtr results)
        {
            handle = NewAllocator();
            var list = (GBMarshalHelper.NativeList*)Alloc(handle, sizeof(GBMarshalHelper.NativeList));
            list->count = found.Count;
            list->items = (IntPtr*)Alloc(handle, IntPtr.Size * Math.Max(1, found.Count));
            for (int i = 0; i < found.Count; i++)
                list->items[i] = NewFeature(handle, found[i].Type, found[i].Name, found[i].Points);
            results = (IntPtr)list;
        }

        /// <summary>A NativeFeature: its points as one line string, the data of a point, of a line, or the ring of a polygon.</summary>
        private static IntPtr NewFeature(IntPtr allocator, FeatureType type, IntPtr name, LatLon[] points)
        {
            var line = (GBMarshalHelper.NativeLineString*)Alloc(allocator, sizeof(GBMarshalHelper.NativeLineString));
            line->num_points = (uint)points.Length;
            line->points = (LatLon*)Alloc(allocator, sizeof(LatLon) * Math.Max(1, points.Length));
            for (int i = 0; i < points.Length; i++)
                line->points[i] = points[i];
            var lines = (IntPtr*)Alloc(allocator, IntPtr.Size);
            lines[0] = (IntPtr)line;
            var feature = (GBMarshalHelper.NativeFeature*)Alloc(allocator, sizeof(GBMarshalHelper.NativeFeature));
            feature->type = (int)type;
            feature->name = name;
            feature->data = (IntPtr)line;
            if (type == FeatureType.Line)
            {
                var data = (GBMarshalHelper.NativeLine*)Alloc(allocator, sizeof(GBMarshalHelper.NativeLine));
                data->polylines = lines;
                data->count = 1;
                feature->data = (IntPtr)data;
            }
            if (type == FeatureType.Polygon)
            {
                var data = (GBMarshalHelper.NativePolygon*)Alloc(allocator, sizeof(GBMarshalHelper.NativePolygon));
                data->rings.items = lines;
                data->rings.count = 1;
                feature->data = (IntPtr)data;
            }
            return (IntPtr)feature;
        }

        internal static void _interop_SyraLorEndQuery(IntPtr handle, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            FreeAllocator(handle);
        }

        internal static void _interop_SyraLorQueryPolygons(out IntPtr handle, out IntPtr results, byte* _table, double simpMeters, ref Rectangle rect, out GBError error, out IntPtr message)
        {
            QueryBox(FeatureType.Polygon, _table, 0, ref rect, out handle, out results, out error, out message);
        }

        internal static void _interop_SyraLorQueryLines(out IntPtr handle, out IntPtr results, byte* _table, double simpMeters, ref Rectangle rect, out GBError error, out IntPtr message)
        {
            QueryBox(FeatureType.Line, _table, 0, ref rect, out handle, out results, out error, out message);
        }

        /// <summary>The points in the box, at most maxPop of them (0: all).</summary>
        internal static void _interop_SyraLorQueryPoints(out IntPtr handle, out IntPtr results, byte* _table, uint maxPop, ref Rectangle rect, out GBError error, out IntPtr message)
        {
            QueryBox(FeatureType.Point, _table, maxPop, ref rect, out handle, out results, out error, out message);
        }

        private static void QueryBox(FeatureType type, byte* table, uint max, ref Rectangle rect, out IntPtr handle, out IntPtr results, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            List<MapFeature> found = OpenFeatures(type, Utf8(table));
            Rectangle box = rect;
            found.RemoveAll(f => !InBox(f.Points, ref box));
            if (max > 0 && found.Count > max)
                found.RemoveRange((int)max, found.Count - (int)max);
            Answer(found, out handle, out results);
        }

        internal static void _interop_SyraLorQueryPolygonsNearest(out IntPtr handle, out IntPtr results, byte* _table, double simpMeters, LatLon loc, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            Answer(Nearest(OpenFeatures(FeatureType.Polygon, Utf8(_table)), loc), out handle, out results);
        }

        internal static void _interop_SyraLorQueryLinesNearest(out IntPtr handle, out IntPtr results, byte* _table, double simpMeters, LatLon loc, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            Answer(Nearest(OpenFeatures(FeatureType.Line, Utf8(_table)), loc), out handle, out results);
        }

        internal static void _interop_SyraLorQueryPointsNearest(out IntPtr handle, out IntPtr results, byte* _table, uint maxPop, LatLon loc, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            Answer(Nearest(OpenFeatures(FeatureType.Point, Utf8(_table)), loc), out handle, out results);
        }

        /// <summary>
        /// The point addresses in the box: each named by its house number, with the link id of the nearest
        /// street link and its points: the nearest point of that link, then where it was registered.
        /// </summary>
        internal static void _interop_SyraLorQueryPointAddressesDisplay(out IntPtr handle, out IntPtr results, ref Rectangle rect, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            Rectangle box = rect;
            List<MapFeature> found = OpenFeatures(FeatureType.Point, AddressTable);
            found.RemoveAll(f => !InBox(f.Points, ref box));
            Answer(found, out handle, out results);
            var list = (GBMarshalHelper.NativeList*)results;
            for (int i = 0; i < found.Count; i++)
            {
                FeatureInfo at;
                LatLon point;
                int segment;
                double meters;
                if (!NearestStreet(found[i].Points[0], out at, out point, out segment, out meters))
                    continue;
                var feature = (GBMarshalHelper.NativeFeature*)list->items[i];
                feature->link = LinkId(at, segment);
                feature->data = ((GBMarshalHelper.NativeFeature*)NewFeature(handle, FeatureType.Point, IntPtr.Zero, new[] { point, found[i].Points[0] }))->data;
            }
        }

        /// <summary>The open streets (of the types asked for: registered streets are STREETS) that meet the box.</summary>
        internal static int _interop_SyraLorQueryStreets(out void* _road, ref Rectangle rect, int types, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            var found = new List<FeatureInfo>();
            if ((types & (int)StreetType.STREETS) != 0)
                foreach (FeatureInfo at in OpenStreets())
                    if (InBox(streets[(int)at.offset].Points, ref rect))
                        found.Add(at);
            _road = StreetQuery(found);
            return found.Count;
        }

        /// <summary>The open street nearest to each point (of the types asked for), each once.</summary>
        internal static int _interop_SyraLorQueryStreetsAtPoints(out void* _road, IntPtr points, int numPoints, int types, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            var found = new List<FeatureInfo>();
            for (int i = 0; i < numPoints && (types & (int)StreetType.STREETS) != 0; i++)
            {
                FeatureInfo at;
                LatLon point;
                int segment;
                double meters;
                if (NearestStreet(((LatLon*)points)[i], out at, out point, out segment, out meters) && !found.Contains(at))
                    found.Add(at);
            }
            _road = StreetQuery(found);
            return found.Count;
        }

        /// <summary>
        /// A street query: a block of its own allocator holding that allocator, the next street to hand
        /// out, the count and the street records (names0 and the points as 32-bit differences, flags2 8).
        /// </summary>
        private static void* StreetQuery(List<FeatureInfo> found)
        {
            IntPtr allocator = NewAllocator();
            var road = (IntPtr*)Alloc(allocator, IntPtr.Size * (3 + found.Count));
            road[0] = allocator;
            road[2] = (IntPtr)found.Count;
            for (int i = 0; i < found.Count; i++)
            {
                MapStreet street = streets[(int)found[i].offset];
                var record = (GBMarshalHelper.gb_street*)Alloc(allocator, sizeof(GBMarshalHelper.gb_street));
                record->offset = found[i];
                record->flags2 = 8;
                record->num_links = (uint)street.Points.Length - 1;
                record->num_points = (uint)street.Points.Length;
                record->names0.stringId = street.name;
                var deltas = (uint*)Alloc(allocator, 8 * street.Points.Length);
                for (int j = 0; j < street.Points.Length; j++)
                {
                    deltas[2 * j] = street.Points[j]._x - (j == 0 ? 0 : street.Points[j - 1]._x);
                    deltas[2 * j + 1] = street.Points[j]._y - (j == 0 ? 0 : street.Points[j - 1]._y);
                }
                record->points = (IntPtr)deltas;
                road[3 + i] = (IntPtr)record;
            }
            return road;
        }

        internal static GBMarshalHelper.gb_street* _interop_SyraLorNextStreet(void* _road, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            var road = (IntPtr*)_road;
            long next = (long)road[1];
            if (next >= (long)road[2])
                return null;
            road[1] = (IntPtr)(next + 1);
            return (GBMarshalHelper.gb_street*)road[3 + next];
        }

        internal static void _interop_SyraLorCleanupQueryStreets(void* _road, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            FreeAllocator(((IntPtr*)_road)[0]);
        }
    }
}
