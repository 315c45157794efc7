using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using LanraVia.Db;
using LanraVia.Geo;

namespace LanraVia.Xml
{
    /// <summary>
    /// Reads a GPX 1.0/1.1 document into marks: one WaypointEx per wpt, one RouteEx per rte (its
    /// rtept as route waypoints) and one TrackEx per trk (one segment per trkseg).
    /// </summary>
    public class GpxManager
    {
        public List<IMarkEx> Marks { get; } = new List<IMarkEx>();

        public GpxManager(string gpx)
        {
            // Malformed XML throws out of the constructor; nothing is caught here.
            var root = XDocument.Parse(gpx).Root;
            // The namespace is taken from the root, so GPX 1.0 and 1.1 documents both match.
            var ns = root.Name.Namespace;
            foreach (var w in root.Elements(ns + "wpt"))
            {
                var wp = new Waypoint { Name = Text(w, ns, "name"), Info = Text(w, ns, "desc") };
                SetPoint(wp, w, ns);
                Marks.Add(new WaypointEx(wp));
            }
            foreach (var r in root.Elements(ns + "rte"))
            {
                var rtex = new RouteEx(new Route { Name = Text(r, ns, "name"), Info = Text(r, ns, "desc") });
                rtex.RWPs = new List<RouteWaypoint>();
                // Route point positions start at 1 for each route.
                int pos = 1;
                foreach (var p in r.Elements(ns + "rtept"))
                {
                    var rwp = new RouteWaypoint { Name = Text(p, ns, "name"), Pos = pos++ };
                    SetPoint(rwp, p, ns);
                    rtex.RWPs.Add(rwp);
                }
                Marks.Add(rtex);
            }
            foreach (var t in root.Elements(ns + "trk"))
            {
                var segments = new Segments();
                // Track point positions run on across all segments of a track; they do not restart
                // per segment.
                int pos = 1;
                foreach (var s in t.Elements(ns + "trkseg"))
                {
                    var seg = new Segment();
                    foreach (var p in s.Elements(ns + "trkpt"))
                    {
                        // Fp marks the first point of each segment.
                        var tp = new Trackpoint { Pos = pos++, Fp = seg.Count == 0 };
                        SetPoint(tp, p, ns);
                        seg.Add(tp);
                    }
                    // Segments without points are dropped.
                    if (seg.Count > 0)
                        segments.Add(seg);
                }
                Marks.Add(new TrackEx(new Track { Name = Text(t, ns, "name"), Info = Text(t, ns, "desc") }) { Track = segments });
            }
        }

        static string Text(XElement e, XNamespace ns, string name) => (string)e.Element(ns + name);

        static void SetPoint(IMarkPoint point, XElement e, XNamespace ns)
        {
            // GPX numbers use a dot, hence the invariant culture. A missing lat or lon throws.
            point.Lat = double.Parse((string)e.Attribute("lat"), CultureInfo.InvariantCulture);
            point.Lon = double.Parse((string)e.Attribute("lon"), CultureInfo.InvariantCulture);
            var ele = (string)e.Element(ns + "ele");
            if (ele != null)
                point.Alt = double.Parse(ele, CultureInfo.InvariantCulture);
            var time = (string)e.Element(ns + "time");
            if (time != null)
                point.Datetime = DateTime.Parse(time, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
        }
    }
}
