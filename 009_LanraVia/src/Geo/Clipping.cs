/*
 * Clips latitude/longitude tracks and point lists to a rectangle and measures the area a segment
 * encloses, using the Clipper polygon library. Coordinates are multiplied by TOINT into Clipper's
 * integer points, with longitude as X and latitude as Y, intersected with a closed box path, and
 * divided back. Simple only filters points and does no geometric clipping.
 */
using ClipperLib;
using LanraVia;
using LanraVia.Db;
using LanraVia.Db.Style;
using LanraVia.Cyterix;
using System;
using System.Collections.Generic;

namespace LanraVia.Geo
{
    public class Clipping
    {
        /// <summary>
        /// Scales degrees to Clipper integer units at one millionth of a degree. CalcAreaKm2 reuses
        /// it to turn square metres into square kilometres.
        /// </summary>
        private const double TOINT = 1000000;

        /// <summary>
        /// Projects each point with x = longitude in radians times 6378137 and y = sine of latitude
        /// times 6378137, an equal-area projection, so Clipper.Area gives square metres and
        /// dividing by 1,000,000 gives km². Abs removes the sign that depends on the ring's winding
        /// direction.
        /// </summary>
        public static double CalcAreaKm2(Segment segment)
        {
            List<IntPoint> ips = new List<IntPoint>();
            foreach (IMarkPoint p in segment)
            {
                double x = p.Lon * (Math.PI / 180) * 6378137;
                double y = Math.Sin(p.Lat * (Math.PI / 180)) * 6378137;
                ips.Add(new IntPoint(x, y, 0));
            }
            return Math.Abs(Clipper.Area(ips)/TOINT);
        }


        /// <summary>
        /// Without an area the same Segments object is returned. Otherwise each segment is clipped
        /// as an open line, and every piece inside the box becomes its own Segment, so a track that
        /// leaves and re-enters the tile yields two segments.
        /// </summary>
        public static Segments ClipSegmentsAtTile(Segments segments, LocationArea area)
        {
            if (area == null)
                return segments;
            List<IntPoint> clipbox = new List<IntPoint>() {
                new IntPoint(area.West * TOINT, area.South * TOINT, 0),
                new IntPoint(area.East * TOINT, area.South * TOINT, 0),
                new IntPoint(area.East * TOINT, area.North * TOINT, 0),
                new IntPoint(area.West * TOINT, area.North * TOINT, 0),
                new IntPoint(area.West * TOINT, area.South * TOINT, 0)
            };
            var func = new Func<Segment, Segments>(delegate (Segment segment)
            {
                List<IntPoint> track = new List<IntPoint>();
                int pos = 0;
                foreach (IMarkPoint p in segment)
                    track.Add(new IntPoint(p.Lon * TOINT, p.Lat * TOINT, pos++));

                Clipper clipper = new Clipper();
                clipper.AddPath(clipbox, PolyType.ptClip, true);
                // Added as an open path, so the result is the part of the line inside the box
                // rather than a filled area.
                clipper.AddPath(track, PolyType.ptSubject, false);
                PolyTree solution = new PolyTree();
                if (clipper.Execute(ClipType.ctIntersection, solution, PolyFillType.pftEvenOdd))
                {
                    Segments segs = new Segments();
                    foreach (var node in solution.Childs)
                    {
                        Segment seg = new Segment();
                        foreach (var p in node.Contour)
                            seg.Add(new Trackpoint() { Lat = p.Y / TOINT, Lon = p.X / TOINT });
                        if (seg.Count > 0)
                            segs.Add(seg);
                    }
                    return segs;
                }
                // A failed Execute gives null, which the loop below skips like an empty result.
                return null;
            });
            Segments tsegs = new Segments();
            foreach (var segment in segments)
            {
                var segs = func(segment);
                if (segs?.Count > 0)
                    tsegs.AddRange(segs);
            }
            return tsegs;
        }


        public static ListLatLon Proper(ListLatLon latlonlist, double north, double south, double east, double west)
        {
            bool is_closed = latlonlist.IsClosed;

            List<IntPoint> clipbox = new List<IntPoint>();
            clipbox.Add(new IntPoint(west * TOINT, south * TOINT, 0));
            clipbox.Add(new IntPoint(east * TOINT, south * TOINT, 0));
            clipbox.Add(new IntPoint(east * TOINT, north * TOINT, 0));
            clipbox.Add(new IntPoint(west * TOINT, north * TOINT, 0));
            clipbox.Add(new IntPoint(west * TOINT, south * TOINT, 0));

            List<IntPoint> aship = new List<IntPoint>();
            foreach (LatLon l in latlonlist)
                aship.Add(new IntPoint(l.Lon * TOINT, l.Lat * TOINT, 0));

            Clipper clipper = new Clipper();
            clipper.AddPath(clipbox, PolyType.ptClip, true);
            clipper.AddPath(aship, PolyType.ptSubject, is_closed);
            PolyTree solution = new PolyTree();
            if (clipper.Execute(ClipType.ctIntersection, solution, PolyFillType.pftEvenOdd))
            {
                // When the intersection splits into several pieces, the input list is returned
                // unchanged, so callers get either one clipped contour or the original.
                if (solution.ChildCount > 1)
                {
                    return latlonlist;
                }
                ListLatLon ll = new ListLatLon();
                foreach (var node in solution.Childs)
                {
                    foreach (IntPoint p in node.Contour)
                        ll.Add(new LatLon() { Lat = (float)(p.Y / TOINT), Lon = (float)(p.X / TOINT) });
                }
                return ll;
            }
            return new ListLatLon();
        }

        /// <summary>
        /// Keeps points within the bounds, with the limits themselves counting as inside, and adds
        /// no points where the line crosses an edge.
        /// </summary>
        public static ListLatLon Simple(ListLatLon latlonlist, double north, double south, double east, double west)
        {
            ListLatLon ll = new ListLatLon();
            foreach (LatLon l in latlonlist)
            {
                if (l.Lat > north || l.Lat < south || l.Lon < west || l.Lon > east)
                    continue;
                ll.Add(l);
            }
            return ll;
        }
    }
}
