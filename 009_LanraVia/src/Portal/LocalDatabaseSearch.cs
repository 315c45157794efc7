/*
 * Searches the currently open database of the job's Viewmodel instead of a network service,
 * choosing the query by the job's Datatype. Phrase is passed to the Viewmodel getters as the
 * filter. For routes and tracks, an area is turned into parent ids that HelperSql.CombineWhere
 * merges into that filter; drawings are instead filtered against the area after loading. Each
 * record is wrapped in its matching IMarkEx type, marks from deleted tables are dropped, and any
 * exception becomes the result's ErrorMessage.
 */
using LanraVia.Localization;
using LanraVia.Geo;
using LanraVia.Cyterix;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LanraVia.Db;
using LanraVia.Portal;

namespace LanraVia.Portal
{
    class LocalDatabaseSearch : IOnlinePortal
    {
        public string Description { get; } = "Search in my qmvs";
        /// <summary>
        /// Null rather than an empty list, so callers must handle a portal with no categories.
        /// </summary>
        public List<Category> Categories => null;

        /// <summary>
        /// Awaits nothing, so it runs to completion before its task is returned.
        /// </summary>
        async Task<SearchResults> IOnlinePortal.Search(SearchJob thissearch)
        {
            var marks = new SearchResults();
            try
            {
                if (thissearch.Datatype == EnumsConsts.eDatatypes.Waypoint)
                {
                    var waypoints = thissearch.Viewmodel.GetWaypoints(0, null, thissearch.Phrase);
                    foreach (var db in waypoints)
                    {
                        marks.Marks.Add(new WaypointEx(db, thissearch.Viewmodel));
                    }
                }
                else if (thissearch.Datatype == EnumsConsts.eDatatypes.Route)
                {
                    if (thissearch.PointsInArea != null)
                    {
                        // Asks the Viewmodel for parent ids matching the area. If none come back,
                        // the empty result is returned at once, before RemoveFromDeletedTables
                        // runs and before Tag is copied.
                        var ids = thissearch.Viewmodel.GetParentsIdInArea<RouteWaypoint>(thissearch.PointsInArea);
                        if (!string.IsNullOrEmpty(ids))
                            thissearch.Phrase = HelperSql.CombineWhere(thissearch.Phrase, ids);
                        else
                            return marks;
                    }

                    var routes = thissearch.Viewmodel.GetRoutes(0, null, thissearch.Phrase);
                    foreach (var db in routes)
                    {
                        marks.Marks.Add(new RouteEx(db, thissearch.Viewmodel));
                    }
                }
                else if (thissearch.Datatype == EnumsConsts.eDatatypes.Track)
                {
                    if (thissearch.PointsInArea != null)
                    {
                        var ids = thissearch.Viewmodel.GetParentsIdInArea<Trackpoint>(thissearch.PointsInArea);
                        if (!string.IsNullOrEmpty(ids))
                            thissearch.Phrase = HelperSql.CombineWhere(thissearch.Phrase, ids);
                        else
                            return marks;
                    }

                    var tracks = thissearch.Viewmodel.GetTracks(0, null, thissearch.Phrase);
                    foreach (var db in tracks)
                    {
                        marks.Marks.Add(new TrackEx(db, thissearch.Viewmodel));
                    }
                }
                else if (thissearch.Datatype == EnumsConsts.eDatatypes.Drawing)
                {
                    // The entities keep their points in a blob, not in Lat/Lon, so the area is
                    // tested against each drawing's bounding box.
                    var drawings = thissearch.Viewmodel.GetMarks<Drawing>(0, null, thissearch.Phrase);
                    foreach (var db in drawings)
                    {
                        var drawingex = new DrawingEx(db, thissearch.Viewmodel);
                        // A null area keeps every drawing; otherwise only drawings whose bounding
                        // box intersects the area are added.
                        if (thissearch.PointsInArea == null || thissearch.PointsInArea.IsIntersecting(drawingex.BoundingBox))
                            marks.Marks.Add(drawingex);
                    }
                }
                else if (thissearch.Datatype == EnumsConsts.eDatatypes.Map)
                {
                    var maps = thissearch.Viewmodel.GetMaps(0, null, thissearch.Phrase);
                    foreach (var db in maps)
                    {
                        marks.Marks.Add(new MapEx(db, thissearch.Viewmodel));
                    }
                }
                else if (thissearch.Datatype == EnumsConsts.eDatatypes.Photo)
                {
                    var photos = thissearch.Viewmodel.GetMarks<Photo>(0, null, thissearch.Phrase);
                    foreach (var db in photos)
                    {
                        marks.Marks.Add(new PhotoEx(db, thissearch.Viewmodel));
                    }
                }
                else if (thissearch.Datatype == EnumsConsts.eDatatypes.Categorie)
                {
                    var categories = thissearch.Viewmodel.GetCategories(0, null, thissearch.Phrase);
                    foreach (var db in categories)
                    {
                        marks.Marks.Add(new CatEx(db, thissearch.Viewmodel));
                    }
                }
                else if (thissearch.Datatype == EnumsConsts.eDatatypes.Database)
                {
                    // Matches when the open database's name contains the phrase, ignoring case,
                    // and adds one FileItem pointing to that database's path.
                    if (thissearch.Viewmodel.Name.ContainsCaseInvariant( thissearch.Phrase))
                    {
                        var cyterix = new FileItem
                        {
                            Source = thissearch.Viewmodel.Path,
                            Name = thissearch.Viewmodel.Name
                        };
                        marks.Marks.Add(DbHelper.NewMarkEx(cyterix, thissearch.Viewmodel));
                    }
                }

                // Runs once after any branch has filled the list, so the removal applies to every
                // data type alike.
                marks.RemoveFromDeletedTables();
            }
            catch (Exception ex)
            {
                // Keeps only the exception's message; Tag is still copied below.
                marks.ErrorMessage = ex.Message;
            }

            marks.Tag = thissearch.Tag;
            return marks;
        }
    }
}
