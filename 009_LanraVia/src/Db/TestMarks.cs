/*
 * Builds small in-memory selections at fixed coordinates: two waypoints, one track with three
 * points and one route with three waypoints. Each method returns a new Selection, so samples can
 * be shown or tested without a database.
 */
using System.Collections.Generic;
using System.Linq;
namespace LanraVia.Db
{
    public class TestMarks
    {
        /// <summary>
        /// Selektion aller Wegpunkte.
        /// </summary>
        public static Selection SelectionWps()
        {
            var wplist = new List<Waypoint>() {
                new Waypoint()
                {
                    Name="wWp 1-1" , IdCat=1,Info="erster wp",
                    Lat=-22,Lon=18,
                },
                new Waypoint()
                {
                    Name="wWp 1-2",IdCat=1,Info="zweiter wp",
                    Lat=-22.1,Lon=18.2
                },
            };

            // Each waypoint is wrapped by DbHelper.NewMarkEx before it is handed to the Selection.
            var selmarklist = wplist.Select(m => DbHelper.NewMarkEx(m));

            return new Selection(selmarklist);
        }

        /// <summary>
        /// Selektion von Tracks
        /// </summary>
        public static Selection SelectionTracks()
        {
            var trackpoints = new[]
            {
                new Trackpoint() { IdParent=1, Lat=-22.1,Lon=18 },
                new Trackpoint() { IdParent=1, Lat=-22.2,Lon=18 },
                new Trackpoint() { IdParent=1, Lat=-22.3,Lon=18 },
            };

            // Id 1 matches the IdParent of the three trackpoints above, so the points belong to
            // this track.
            var track = new Track() { Name = "track1", Id=1 };

            // The segments built from the points replace the Track value of the TrackEx.
            var segments = new Geo.Segments(trackpoints);
            var trackex = new TrackEx(track) { Track = segments };
            var result = new Selection(trackex);
            return result; ;
        }

        /// <summary>
        /// Selektion dreier Wegpunkte in einer Route
        /// </summary>
        public static Selection SelectionRoutes()
        {
            var trackpoints = new List<RouteWaypoint>()
            {
                new RouteWaypoint() { IdParent=1, Name="rwp1",Lat=-22.1,Lon=18 },
                new RouteWaypoint() { IdParent=1, Name="rwp2",Lat=-22.2,Lon=18 },
                new RouteWaypoint() { IdParent=1, Name="rwp3",Lat=-22.3,Lon=18 },
            };
            // Id 1 matches the IdParent of the route waypoints; the route gets the offroad
            // navigation profile.
            var route = new Route() { Name = "route1", Id = 1, Profile=Navi.Profiles.Profile.CreateOffroadProfile };

            // The route waypoint list is assigned directly as the RWPs of the RouteEx.
            var routeex = new RouteEx(route) { RWPs = trackpoints };
            return new Selection(routeex);
        }

    }
}
