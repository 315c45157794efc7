/*
 * Converts between stored marks and GPX documents through OsmSharp's GPX types. Export sorts marks
 * into waypoints, routes and tracks by exact runtime type and converts each with a ToGpx overload;
 * route and track points are fetched through the view model. It saves one GPX document to the
 * given stream and returns how many marks were written. Import opens a GPX stream and dispatches
 * on its version to ReadGpxv1_0 or ReadGpxv1_1. Each reader saves only the kind of item selected
 * by the requested data type, into the given category, through the view model. The instance fields
 * carry category, data type, view model and a running count from Import into the readers, and
 * Import resets them on each call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using OsmSharp.IO.Xml.Gpx;
using TorneLio.Db;
using OsmSharp.IO.Xml.Sources;
using TorneLio.Localization;
using OsmSharp.IO.Xml.Gpx.v1_1;
using OsmSharp.IO.Xml.Gpx.v1_0;

namespace TorneLio.Xml
{
    /// <summary>
    /// The fields below are shared between the public entry points and the private converters and
    /// readers.
    /// </summary>
    public class Gpx
    {
        /// <summary>
        /// Number of top-level items (waypoints, routes or tracks) saved by the current import;
        /// route and track points are not counted.
        /// </summary>
        int count;
        /// <summary>
        /// Set by both Export and Import before any conversion, because the route and track
        /// converters and both readers call it.
        /// </summary>
        ViewModel viewmodel;
        EnumsConsts.eDatatypes datatype;
        /// <summary>
        /// Category id stamped on every imported waypoint, route and track.
        /// </summary>
        int catid;

        /// <summary>
        /// Returns the number of marks converted. A mark of any type other than the three matched
        /// below is skipped and not counted.
        /// </summary>
        public int Export(Stream resultstream, List<IMark> marks, ViewModel _viewmodel)
        {
            int result = 0;
            try
            {
                viewmodel = _viewmodel;
                gpxType GPXresult = new gpxType();
                GPXresult.creator = "DrasaZa Mobile, www.navigation.example";

                List<wptType> GPXwaypoints = new List<wptType>();
                List<trkType> GPXtracks = new List<trkType>();
                List<rteType> GPXroutes = new List<rteType>();
                Type typeOfMark;
                foreach (IMark mark in marks)
                {
                    // The comparison is on the exact runtime type, so a subclass of Waypoint,
                    // Route or Track matches no branch.
                    typeOfMark = mark.GetType();
                    if (typeOfMark == typeof(Waypoint))
                    {
                        GPXwaypoints.Add(ToGpx((Waypoint)mark));
                    } // waypoints
                    if (typeOfMark == typeof(Route))
                    {
                        GPXroutes.Add(ToGpx((Route)mark));
                    } // routes
                    if (typeOfMark == typeof(Track))
                    {
                        GPXtracks.Add(ToGpx((Track)mark));
                    } // tracks              
                }

                // The arrays are assigned only when non-empty; otherwise the corresponding member
                // of the GPX object stays unset.
                if (GPXwaypoints.Count > 0)
                {
                    GPXresult.wpt = GPXwaypoints.ToArray();
                }

                if (GPXtracks.Count > 0)
                {
                    GPXresult.trk = GPXtracks.ToArray();
                }
                if (GPXroutes.Count > 0)
                {
                    GPXresult.rte = GPXroutes.ToArray();
                }

                // save xml doc
                XmlStreamSource xmlStreamSource = new XmlStreamSource(resultstream);
                // The document is saved into the caller's stream before the document and its
                // stream source are closed.
                GpxDocument doc = new GpxDocument(xmlStreamSource);
                doc.Gpx = GPXresult;
                doc.Save();
                doc.Close();
                xmlStreamSource.Close();
                // For example, 3 waypoints, 1 route and 2 tracks give 6; points inside routes and
                // tracks are not included.
                result = GPXwaypoints.Count + GPXtracks.Count + GPXroutes.Count;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// The route's name and info become the GPX name and comment. Its points come from the view
        /// model in the order it returns them, each converted by the RouteWaypoint overload.
        /// </summary>
        rteType ToGpx(Route rt)
        {
            rteType rte = new rteType()
            {
                name = rt.Name,
                cmt = rt.Info
            };

            IEnumerable<RouteWaypoint> rtepts = viewmodel.GetRouteWaypoints(rt, null, null);
            List<wptType> rteptsg = new List<wptType>();
            foreach (RouteWaypoint r in rtepts)
            {
                rteptsg.Add(ToGpx(r));
            }
            rte.rtept = rteptsg.ToArray();

            return rte;
        }

        trkType ToGpx(Track tr)
        {
            trkType trk = new trkType()
            {
                name = tr.Name,
                cmt = tr.Info
            };
            // Produces one trkseg per stored segment, with arrays sized to the counts. Every point
            // is cast to Trackpoint, so the segments must hold Trackpoint objects.
            Segments segs = viewmodel.GetSegments(tr, true);
            trk.trkseg = new trksegType[segs.Count];
            for (int s = 0; s < segs.Count; s++)
            {
                Segment seg = segs[s];
                trk.trkseg[s] = new trksegType();
                trk.trkseg[s].trkpt = new wptType[seg.Count];
                for (int p = 0; p < seg.Count; p++)
                {
                    trk.trkseg[s].trkpt[p] = ToGpx((Trackpoint)seg[p]);
                }
            }
            return trk;
        }

        /// <summary>
        /// A track point gets no name, only comment, coordinates, elevation and time; the double
        /// coordinates are cast to decimal.
        /// </summary>
        wptType ToGpx(Trackpoint trp)
        {
            wptType wpt = new wptType()
            {
                cmt = trp.Info,
                lat = (decimal)trp.Lat,
                lon = (decimal)trp.Lon
            };
            // An altitude of exactly 0 counts as unknown, so a point at 0 m is exported without
            // elevation.
            wpt.eleSpecified = trp.Alt != 0;
            if (wpt.eleSpecified)
                wpt.ele = (decimal)trp.Alt;
            // Time is written only for years after 2000. A default DateTime (year 1) and any date
            // up to the end of 2000 are exported without time.
            wpt.timeSpecified = trp.Datetime.Year > 2000;
            if (wpt.timeSpecified)
                wpt.time = trp.Datetime;
            return wpt;
        }

        /// <summary>
        /// Uses the same elevation and time rules as the track point overload, and also writes the
        /// name.
        /// </summary>
        wptType ToGpx(Waypoint wp)
        {
            wptType wpt = new wptType()
            {
                name = wp.Name,
                cmt = wp.Info,
                lat = (decimal)wp.Lat,
                lon = (decimal)wp.Lon
            };
            wpt.eleSpecified = wp.Alt != 0;
            if (wpt.eleSpecified)
                wpt.ele = (decimal)wp.Alt;
            wpt.timeSpecified = wp.Datetime.Year > 2000;
            if (wpt.timeSpecified)
                wpt.time = wp.Datetime;
            return wpt;
        }

        /// <summary>
        /// Uses the same rules as the Waypoint overload, applied to a point of a route.
        /// </summary>
        wptType ToGpx(RouteWaypoint wp)
        {
            wptType wpt = new wptType()
            {
                name = wp.Name,
                cmt = wp.Info,
                lat = (decimal)wp.Lat,
                lon = (decimal)wp.Lon
            };
            wpt.eleSpecified = wp.Alt != 0;
            if (wpt.eleSpecified)
                wpt.ele = (decimal)wp.Alt;
            wpt.timeSpecified = wp.Datetime.Year > 2000;
            if (wpt.timeSpecified)
                wpt.time = wp.Datetime;
            return wpt;
        }

        /// <summary>
        /// Returns the number of saved top-level items of the chosen data type. GPX versions other
        /// than 1.0 and 1.1 fall through to the default case, so nothing is read and 0 is returned.
        /// </summary>
        public int Import(Stream filestream, int _catid, EnumsConsts.eDatatypes _datatype, ViewModel _viewmodel)
        {

            catid = _catid;
            viewmodel = _viewmodel;
            datatype = _datatype;
            // The count is reset so the return value reflects only this call.
            count = 0;

            XmlStreamSource xmlStreamSource = new XmlStreamSource(filestream);
            GpxDocument doc = new GpxDocument(xmlStreamSource);
            // The parsed object's type depends on the version; each case casts it to the schema
            // type its reader expects.
            object gpx = doc.Gpx;
            switch (doc.Version)
            {
                case GpxVersion.Gpxv1_0:
                    ReadGpxv1_0(gpx as OsmSharp.IO.Xml.Gpx.v1_0.gpx);
                    break;

                case GpxVersion.Gpxv1_1:
                    ReadGpxv1_1(gpx as OsmSharp.IO.Xml.Gpx.v1_1.gpxType);
                    break;

                default:
                    break;
            }
            doc.Close();
            xmlStreamSource.Close();
            return count;
        }

        private void ReadGpxv1_0(OsmSharp.IO.Xml.Gpx.v1_0.gpx gpx)
        {
            // Only the collection matching the requested data type is imported; waypoints, routes
            // or tracks of other kinds in the same file are ignored in this run.
            if (gpx.wpt != null && datatype == EnumsConsts.eDatatypes.Waypoint)
            {
                foreach (gpxWpt wp in gpx.wpt)
                {
                    // Info starts as "" so the append pattern below can tell whether a line break
                    // separator is needed.
                    Waypoint wpp = new Waypoint()
                    {
                        Lat = (double)wp.lat,
                        Lon = (double)wp.lon,
                        IdCat = catid,
                        Info = "",
                    };
                    if (wp.eleSpecified)
                        wpp.Alt = (double)wp.ele;
                    if (wp.timeSpecified)
                        wpp.Datetime = wp.time;

                    if (wp.name != null)
                        wpp.Name = wp.name;
                    // Each present text field is appended on its own line, with a separator only
                    // when Info is already non-empty. For example, cmt "A", desc "B" and sym "C"
                    // give "A\nB\nC".
                    if (wp.cmt != null)
                        wpp.Info += (wpp.Info == "" ? "" : "\n") + wp.cmt;
                    if (wp.desc != null)
                        wpp.Info += (wpp.Info == "" ? "" : "\n") + wp.desc;
                    if (wp.src != null)
                        wpp.Info += (wpp.Info == "" ? "" : "\n") + wp.src;
                    if (wp.sym != null)
                        wpp.Info += (wpp.Info == "" ? "" : "\n") + wp.sym;
                    if (wp.type != null)
                        wpp.Info += (wpp.Info == "" ? "" : "\n") + wp.type;
                    if (wp.urlname != null)
                        wpp.Info += (wpp.Info == "" ? "" : "\n") + wp.urlname;
                    if (wp.url != null)
                        wpp.Info += (wpp.Info == "" ? "" : "\n") + wp.url;

                    // A waypoint is counted only when SaveWaypoint returns a positive id;
                    // otherwise it is passed over without error.
                    if (viewmodel.SaveWaypoint(wpp) > 0)
                        count++;
                }
            }
            if (gpx.rte != null && datatype == EnumsConsts.eDatatypes.Route)
            {
                foreach (OsmSharp.IO.Xml.Gpx.v1_0.gpxRte rt in gpx.rte)
                {
                    Route route = new Route()
                    {
                        IdCat = catid,
                        Info = "",
                    };
                    if (rt.name != null)
                        route.Name = rt.name;
                    // Route text fields are collected into Info in the same order-preserving way
                    // as for waypoints.
                    if (rt.cmt != null)
                        route.Info += (route.Info == "" ? "" : "\n") + rt.cmt;
                    if (rt.desc != null)
                        route.Info += (route.Info == "" ? "" : "\n") + rt.desc;
                    if (rt.src != null)
                        route.Info += (route.Info == "" ? "" : "\n") + rt.src;
                    if (rt.number != null)
                        route.Info += (route.Info == "" ? "" : "\n") + rt.number;
                    if (rt.urlname != null)
                        route.Info += (route.Info == "" ? "" : "\n") + rt.urlname;
                    if (rt.url != null)
                        route.Info += (route.Info == "" ? "" : "\n") + rt.url;

                    int rid = viewmodel.SaveRoute(route);
                    // Route points are added only after the route has been saved with a positive
                    // id.
                    if (rid > 0)
                    {
                        count++;
                        // A route without points is read as an empty array. Points are added in
                        // file order and attached to the saved route object, not to its id.
                        foreach (OsmSharp.IO.Xml.Gpx.v1_0.gpxRteRtept rp in rt.rtept ?? new OsmSharp.IO.Xml.Gpx.v1_0.gpxRteRtept[0])
                        {
                            RouteWaypoint rtep = new RouteWaypoint()
                            {
                                Lat = (double)rp.lat,
                                Lon = (double)rp.lon
                            };
                            // Time and elevation are copied only when the file marks them as
                            // specified; otherwise the point keeps its defaults.
                            if (rp.timeSpecified)
                                rtep.Datetime = rp.time;
                            if (rp.eleSpecified)
                                rtep.Alt = (double)rp.ele;

                            if (rp.cmt != null)
                                rtep.Info += (rtep.Info == "" ? "" : "\n") + rp.cmt;
                            if (rp.desc != null)
                                rtep.Info += (rtep.Info == "" ? "" : "\n") + rp.desc;
                            if (rp.name != null)
                                rtep.Name = rp.name;
                            if (rp.src != null)
                                rtep.Info += (rtep.Info == "" ? "" : "\n") + rp.src;
                            if (rp.sym != null)
                                rtep.Info += (rtep.Info == "" ? "" : "\n") + rp.sym;
                            if (rp.type != null)
                                rtep.Info += (rtep.Info == "" ? "" : "\n") + rp.type;
                            if (rp.urlname != null)
                                rtep.Info += (rtep.Info == "" ? "" : "\n") + rp.urlname;
                            if (rp.url != null)
                                rtep.Info += (rtep.Info == "" ? "" : "\n") + rp.url;

                            // Each point is added separately, right after it is built.
                            viewmodel.AddRouteWp(route, rtep);
                        }
                    }
                }
            }
            if (gpx.trk != null && datatype == EnumsConsts.eDatatypes.Track)
            {
                foreach (OsmSharp.IO.Xml.Gpx.v1_0.gpxTrk trk in gpx.trk)
                {
                    Track track = new Track()
                    {
                        IdCat = catid,
                        Info = "",
                    };
                    // Track name and text fields follow the same rules as routes.
                    if (trk.name != null)
                        track.Name = trk.name;
                    if (trk.cmt != null)
                        track.Info += (track.Info == "" ? "" : "\n") + trk.cmt;
                    if (trk.desc != null)
                        track.Info += (track.Info == "" ? "" : "\n") + trk.desc;
                    if (trk.src != null)
                        track.Info += (track.Info == "" ? "" : "\n") + trk.src;
                    if (trk.number != null)
                        track.Info += (track.Info == "" ? "" : "\n") + trk.number;
                    if (trk.urlname != null)
                        track.Info += (track.Info == "" ? "" : "\n") + trk.urlname;
                    if (trk.url != null)
                        track.Info += (track.Info == "" ? "" : "\n") + trk.url;

                    // The id returned by SaveTrack becomes IdParent of every point of this track.
                    int tid = viewmodel.SaveTrack(track);
                    if (tid > 0)
                    {
                        count++;
                        List<Trackpoint> trkp = new List<Trackpoint>();
                        // In the 1.0 types the trkseg sequence yields points directly, so a
                        // track's points form one flat list and no segment starts are marked. An
                        // absent trkseg is read as an empty array.
                        foreach (gpxTrkTrksegTrkpt tp in trk.trkseg ?? new gpxTrkTrksegTrkpt[0])
                        {
                            Trackpoint p = new Trackpoint()
                            {
                                IdParent = tid,
                                Info = "",
                                Lat = (double)tp.lat,
                                Lon = (double)tp.lon
                            };
                            if (tp.eleSpecified)
                                p.Alt = (double)tp.ele;
                            if (tp.timeSpecified)
                                p.Datetime = tp.time;
                            trkp.Add(p);
                        }
                        // All points of the track are passed to the view model in one call after
                        // the loop.
                        viewmodel.AddTrackPoints(track, trkp);
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as the 1.0 reader, with two differences: the 1.1 types read here have no
        /// urlname or url fields, so those are not imported, and tracks keep their segment
        /// boundaries through the Fp flag.
        /// </summary>
        private void ReadGpxv1_1(OsmSharp.IO.Xml.Gpx.v1_1.gpxType gpx)
        {
            if (gpx.wpt != null && datatype == EnumsConsts.eDatatypes.Waypoint)
            {
                foreach (wptType wp in gpx.wpt)
                {
                    Waypoint wpp = new Waypoint()
                    {
                        Lat = (double)wp.lat,
                        Lon = (double)wp.lon,
                        IdCat = catid,
                        Info = "",
                    };
                    if (wp.timeSpecified)
                        wpp.Datetime = wp.time;
                    if (wp.eleSpecified)
                        wpp.Alt = (double)wp.ele;

                    // Info collects cmt, desc, src, sym and type in this order, while the name is
                    // set separately.
                    if (wp.cmt != null)
                        wpp.Info += (wpp.Info == "" ? "" : "\n") + wp.cmt;
                    if (wp.desc != null)
                        wpp.Info += (wpp.Info == "" ? "" : "\n") + wp.desc;
                    if (wp.name != null)
                        wpp.Name = wp.name;
                    if (wp.src != null)
                        wpp.Info += (wpp.Info == "" ? "" : "\n") + wp.src;
                    if (wp.sym != null)
                        wpp.Info += (wpp.Info == "" ? "" : "\n") + wp.sym;
                    if (wp.type != null)
                        wpp.Info += (wpp.Info == "" ? "" : "\n") + wp.type;

                    // As in the 1.0 reader, only waypoints with a positive saved id are counted.
                    if (viewmodel.SaveWaypoint(wpp) > 0)
                        count++;
                }
            }
            if (gpx.rte != null && datatype == EnumsConsts.eDatatypes.Route)
            {
                foreach (rteType rt in gpx.rte)
                {
                    Route route = new Route()
                    {
                        IdCat = catid,
                        Info = "",
                    };
                    if (rt.name != null)
                        route.Name = rt.name;
                    if (rt.cmt != null)
                        route.Info += (route.Info == "" ? "" : "\n") + rt.cmt;
                    if (rt.desc != null)
                        route.Info += (route.Info == "" ? "" : "\n") + rt.desc;
                    if (rt.src != null)
                        route.Info += (route.Info == "" ? "" : "\n") + rt.src;
                    // The route number is appended to Info as text, not stored in a field of its
                    // own.
                    if (rt.number != null)
                        route.Info += (route.Info == "" ? "" : "\n") + rt.number;

                    int rid = viewmodel.SaveRoute(route);
                    if (rid > 0)
                    {
                        count++;
                        // A route without points is read as an empty array; each point is attached
                        // to the saved route object.
                        foreach (wptType rp in rt.rtept ?? new wptType[0])
                        {
                            RouteWaypoint rtep = new RouteWaypoint()
                            {
                                Lat = (double)rp.lat,
                                Lon = (double)rp.lon
                            };
                            if (rp.timeSpecified)
                                rtep.Datetime = rp.time;
                            if (rp.eleSpecified)
                                rtep.Alt = (double)rp.ele;

                            if (rp.cmt != null)
                                rtep.Info += (rtep.Info == "" ? "" : "\n") + rp.cmt;
                            if (rp.desc != null)
                                rtep.Info += (rtep.Info == "" ? "" : "\n") + rp.desc;
                            // The name goes to the point's Name, not into Info.
                            if (rp.name != null)
                                rtep.Name = rp.name;
                            if (rp.src != null)
                                rtep.Info += (rtep.Info == "" ? "" : "\n") + rp.src;
                            if (rp.sym != null)
                                rtep.Info += (rtep.Info == "" ? "" : "\n") + rp.sym;
                            if (rp.type != null)
                                rtep.Info += (rtep.Info == "" ? "" : "\n") + rp.type;

                            viewmodel.AddRouteWp(route, rtep);
                        }
                    }
                }
            }
            if (gpx.trk != null && datatype == EnumsConsts.eDatatypes.Track)
            {
                foreach (trkType trk in gpx.trk)
                {
                    Track track = new Track()
                    {
                        IdCat = catid,
                        Info = "",
                    };
                    if (trk.name != null)
                        track.Name = trk.name;
                    if (trk.cmt != null)
                        track.Info += (track.Info == "" ? "" : "\n") + trk.cmt;
                    if (trk.desc != null)
                        track.Info += (track.Info == "" ? "" : "\n") + trk.desc;
                    if (trk.src != null)
                        track.Info += (track.Info == "" ? "" : "\n") + trk.src;
                    // The track number is appended to Info as text, like the route number.
                    if (trk.number != null)
                        track.Info += (track.Info == "" ? "" : "\n") + trk.number;

                    int tid = viewmodel.SaveTrack(track);
                    if (tid > 0)
                    {
                        count++;
                        List<Trackpoint> trkp = new List<Trackpoint>();
                        // Segments are walked in file order, and all their points end up in one
                        // list for the track.
                        foreach (trksegType ts in trk.trkseg ?? new trksegType[0])
                        {
                            // fp is true only for the first point of each segment. For example,
                            // segments of 3 and 2 points give Fp values true, false, false, true,
                            // false.
                            bool fp = true;
                            foreach (wptType tp in ts.trkpt)
                            {
                                Trackpoint p = new Trackpoint()
                                {
                                    IdParent = tid,
                                    Info = "",
                                    Lat = (double)tp.lat,
                                    Lon = (double)tp.lon,
                                    Fp = fp,
                                };
                                if (tp.eleSpecified)
                                    p.Alt = (double)tp.ele;
                                if (tp.timeSpecified)
                                    p.Datetime = tp.time;
                                // Cleared after the first point, so the remaining points of the
                                // same segment are not marked as segment starts.
                                fp = false;
                                trkp.Add(p);
                            }
                        }
                        // Points from every segment are handed over in a single call, and the
                        // segment starts are carried only by Fp.
                        viewmodel.AddTrackPoints(track, trkp);
                    }
                }
            }
        }
    }
}
