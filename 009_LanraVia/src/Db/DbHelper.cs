/*
 * Static helpers for the mark database layer. They map mark objects to their datatype enum, to CLR
 * types and to their Ex wrappers, and they build localized labels, names and keys for display.
 * Datatype() is the central type switch: GetParent and SetDefaultStyle both route through it, and
 * IsNewMark feeds the "(new)" suffix in GetDatabaseName. Other helpers classify files by extension
 * and handle XML round trips. The only shared state is three read-only-in-practice static colour
 * values used by the obsolete style defaulting.
 */
#region using Directives

using System;
using System.Linq;
using LanraVia.Declares;
using LanraVia.Geo;

using System.IO;

#endregion

#region NameSpaces

namespace LanraVia.Db
{
    #region public classes

    public class DbHelper
    {
        #region Properties

        /// <summary>
        /// ARGB components (alpha 255, near-black). SetDefaultStyle treats a Color1 equal to this
        /// as not yet styled, and also assigns it.
        /// </summary>
        private static int black0 = HelperX.Argb2Color(255, 10, 10, 10);
        /// <summary>
        /// Near-white. SetDefaultStyle treats a Color2 equal to this value as a placeholder and
        /// replaces it.
        /// </summary>
        private static int white0 = HelperX.Argb2Color(255, 250, 250, 250);
        /// <summary>
        /// Yellow. It serves as the Color2 counterpart of black0 in SetDefaultStyle and is also
        /// recognised there as a placeholder Color2.
        /// </summary>
        private static int yellow0 = HelperX.Argb2Color(255, 250, 210, 0);

        #endregion Properties

        #region Methods

        /// <summary>
        /// Fills instance only when the caller's reference is still null, so an already loaded
        /// object is never replaced. Deserialisation errors are discarded through the ignored out
        /// parameter. Any failure, or a null or empty xml, falls back to a fresh T from
        /// Activator.CreateInstance, which needs a public parameterless constructor.
        /// </summary>
        public static void GetFromDbXml<T>(string xml, ref T instance)
        {
            if (instance != null)
                return;

            if (!string.IsNullOrEmpty(xml))
            {
                Exception ex;
                // The exception is captured but not inspected; a failed parse simply leaves
                // instance null for the fallback below.
                instance = HelperX.DeserialiseXmlString<T>(xml, out ex);
            }
            if (instance == null)
                instance = Activator.CreateInstance<T>();
        }

        /// <summary>
        /// Counterpart of GetFromDbXml; any serialisation exception is captured in ex and not
        /// reported, so callers only see the returned string.
        /// </summary>
        public static string WriteToDbXml<T>(T instance)
        {
            Exception ex;
            return HelperX.SerialiseXmlString<T>(instance, out ex);
        }

        /// <summary>
        /// CHECK FOR BITFLAG BIT#31 (0x80000000), any gpsdevice, gpsemulation, gpsphone not illegal, cursor
        /// The GPX 'SRTM Altitdue Data and copyright' is also Internal Layer because it is loaded at Startup
        /// </summary>
        /// <param name="mark"></param>
        /// <returns></returns>
        public static bool IsInternalLayer(IMark mark)
        {
            // Routes are excluded even when they carry the Internal flag bit. A null mark yields
            // false rather than throwing.
            return mark != null
                && !(mark is Route)
                && (HelperX.IsFlagSet(mark.Flags, (int)EnumsConsts.InternalLayer.Internal));
        }
        /// <summary>
        /// is krznaal, begincursor ....
        /// </summary>
        /// <param name="mark"></param>
        /// <returns></returns>
        public static bool IsInternalCursor(IMark mark)
        {
            // Unlike IsInternalLayer this reads mark.Flags without a null check, so callers must
            // pass a non-null mark.
            return HelperX.IsFlagSet(mark.Flags, (int)EnumsConsts.InternalLayer.Cursor);
        }
        public static bool IsInternalMyLocation(IMark mark)
        {
            // Same flag test as IsInternalCursor, against the MyLocation bit; mark must be
            // non-null here too.
            return HelperX.IsFlagSet(mark.Flags, (int)EnumsConsts.InternalLayer.MyLocation);
        }
        /// <summary>
        /// Named [Identifier]_cache.qvmdb can never become imported.Map item, it has always the same name as the original map
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static bool IsMapCacheFile(string file)
        {
            // Suffix match on the whole name, case-insensitive. "Peaks_cache.qvmdb" is true here
            // and also true for IsDbFile, so callers that must tell the two apart should test this
            // one first.
            return file.EndsWith("_cache.qvmdb", StringComparison.CurrentCultureIgnoreCase);
        }
        public static bool IsDbFile(string file)
        {
            // Path.GetExtension includes the leading dot and returns an empty string for a name
            // without an extension, which then compares false.
            return Path.GetExtension(file).Equals(".qvmdb", StringComparison.CurrentCultureIgnoreCase);
        }
        public static bool IsGpxFile(string file)
        {
            return Path.GetExtension(file).Equals(".gpx", StringComparison.CurrentCultureIgnoreCase);
        }
        public static bool IsKmlFile(string file)
        {
            return Path.GetExtension(file).Equals(".kml", StringComparison.CurrentCultureIgnoreCase);
        }
        public static bool IsPackageFile(string file)
        {
            return Path.GetExtension(file).Equals(".qmp", StringComparison.CurrentCultureIgnoreCase);
        }

        public static bool IsRoutingFile(string file)
        {
            return Path.GetExtension(file).Equals(".qmr", StringComparison.CurrentCultureIgnoreCase);
        }


        /// <summary>
        /// Same extension-based test as the other Is*File helpers, so only the final extension
        /// counts: "a.zip.gpx" is a GPX file, not a zip.
        /// </summary>
        public static bool IsZipfile(string file)
        {
            return Path.GetExtension(file).Equals(".zip", StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// append or change the name with ([Time] Duplicate ([1..99])
        /// </summary>
        /// <param name="markex"></param>
        /// <returns></returns>
        public static void AssignDuplicateName(IMarkEx markex)
        {
            // Holds the last candidate tried. If every candidate up to the limit is taken, the
            // loop ends with the final candidate still assigned.
            string newname = string.Empty;

            // Keeps only the text before the first occurrence of the localized duplicate marker.
            // Renaming an existing copy such as "Peaks Duplicate (3)" therefore starts again from
            // "Peaks" instead of stacking markers.
            string baseName = markex.Mark.Name.Split(new string[] { Localization.AppResources.TextDuplicate }, StringSplitOptions.None).FirstOrDefault();

            // An empty original name, or one that begins with the marker, gives an empty base, so
            // a fixed base is used instead.
            if (string.IsNullOrEmpty(baseName))
                baseName = "Name";
            else
                baseName = baseName.Trim();

            baseName += " " + Localization.AppResources.TextDuplicate;

            const int maxloopcount = 99;

            // Tries up to 99 candidates. The first is "<base> <marker>" with no number, then
            // "<base> <marker> (2)", "(3)" and so on, until FindFirstMark finds no mark with that
            // name in the same datatype and category.
            for (int loopcount = 1; loopcount <= maxloopcount; loopcount++)
            {
                newname = baseName + (loopcount == 1 || loopcount == maxloopcount ? "" : " (" + loopcount.ToString() + ")");

                //check if the new name exist, if not then use this name
                if (markex.Viewmodel.FindFirstMark(newname, markex.Datatype, markex.Mark.IdCat) == null)
                    break;
                //else continue with the next number
            }

            //Assign the new name, for the database/monitor
            try
            {
                // The setter is wrapped so that any exception it raises is swallowed; the name may
                // then stay unchanged without the caller knowing.
                markex.Mark.Name = newname;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// kan wms kan map kan ook tiff of ecw or rmap
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static bool IsMapFile(string file)
        {
            // The extension is lowercased and keeps its dot, e.g. "Map.TIF" becomes ".tif", before
            // the lookup in Constants.MAP_DOT_EXTENSIONS.
            string ext = Path.GetExtension(file).ToLower();
            return Constants.MAP_DOT_EXTENSIONS.Contains(ext);
        }
        /// <summary>
        /// Remove the install root directory from the filepath ..\Camera\xyz->Camera\xyz
        /// for presentation purpose
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static string StripRoot(string file, IAllDatatabases allmydata)
        {
            // The prefix test is case-insensitive. When it matches, one extra character, the
            // separator after the root, is also skipped.
            string strip1 = allmydata.RootFolder;
            if (file.StartsWith(strip1, StringComparison.CurrentCultureIgnoreCase))
            {
                // Example: root "C:\App" and file "C:\App\Camera\x.jpg" give "Camera\x.jpg". A
                // file equal to the root itself would make the start index exceed the length.
                return file.Substring(strip1.Length + 1);
            }
            return file;
        }

        /// <summary>
        /// Reloads the mark by Id and datatype and replaces markex.Mark with the result, so the
        /// wrapper holds the stored copy afterwards. Without a viewmodel it returns null and leaves
        /// Mark untouched.
        /// </summary>
        public static IMark ReadMarkFromDb(IMarkEx markex)
        {
            if (markex.Viewmodel != null)
            {
                markex.Mark = markex.Viewmodel.GetMark(markex.Mark.Id, markex.Datatype);
                return markex.Mark;
            }
            return null;
        }

        /// <summary>
        /// Null-safe entry point. A null markex, or any exception raised while building the name,
        /// yields an empty string instead of propagating.
        /// </summary>
        public static string GetDatabaseName(IMarkEx markex, bool addnewifnew = true)
        {
            try
            {
                if (markex != null)
                    return GetDatabaseName(markex.Mark, markex.Viewmodel, addnewifnew);
            }
            catch (Exception)
            {
            }

            return string.Empty;
        }

        /// <summary>
        /// Builds "&lt;database&gt;[sep&lt;category&gt;][ (new)]". Example: viewmodel "Hiking", a
        /// mark in category "Peaks" with Id 0 gives "Hiking" + separator + "Peaks (" +
        /// AppBarNewText + ")". With no viewmodel only the mark's own name is returned.
        /// </summary>
        private static string GetDatabaseName(IMark mark, ViewModel viewmodel, bool addnewifnew)
        {
            string name;
            if (viewmodel != null)
                name = viewmodel.Name;
            else
                return mark.Name;

            // A mark inside a category shows that category's name. A category itself (IdCat 0)
            // shows its own name. If the category lookup returns null, only the separator is
            // appended.
            if (mark.IdCat != 0)
            {
                name += Path.DirectorySeparatorChar + viewmodel.GetCategorie(mark.IdCat)?.Name;
            }
            else if (mark is Categorie)
            {
                name += Path.DirectorySeparatorChar + mark.Name;
            }

            // addnewifnew lets callers suppress the suffix; it only applies to the types IsNewMark
            // recognises.
            if (IsNewMark(mark) && addnewifnew)
                name += " (" + Localization.AppResources.AppBarNewText + ")";

            return name;
        }

        /// <summary>
        /// Example: viewmodel "Hiking", category 3, mark 17 give "Hiking#3#17". Both ids are needed
        /// because the same Id can occur in different categories. Returns null without a viewmodel.
        /// </summary>
        public static string GetUniqueKey(IMarkEx markex)
        {
            if (markex != null && markex.Viewmodel != null)
                return markex.Viewmodel.Name + "#" + markex.Mark.IdCat.ToString() + "#" + markex.Mark.Id.ToString();
            return null;
        }
        /// <summary>
        /// Only the listed record types count as new, and only while Id is still 0. Other marks,
        /// such as GPS devices, folders or files, are never reported as new.
        /// </summary>
        public static bool IsNewMark(IMark mark)
        {
            if (mark != null)
            {
                if (mark is Waypoint || mark is PoiMark || mark is Route || mark is Track || mark is Drawing
                    || mark is Photo || mark is DrawingEntity || mark is Project || mark is Trackpoint 
                    || mark is RouteWaypoint || mark is MapItem || mark is Categorie)
                    return (mark.Id == 0);
            }
            return false;
        }

        /// <summary>
        /// The first matching type test decides. A mark that is an instance of more than one listed
        /// type gets the result of the earliest check, so reordering these tests changes the
        /// result. Unlisted or null marks give None.
        /// </summary>
        public static EnumsConsts.eDatatypes Datatype(IMark mark)
        {
            if (mark != null)
            {
                if (mark is PoiMark)
                    return EnumsConsts.eDatatypes.Poi;
                if (mark is RouteWaypoint)
                    return EnumsConsts.eDatatypes.RouteWP;
                if (mark is Waypoint)
                    return EnumsConsts.eDatatypes.Waypoint;
                if (mark is Route)
                    return EnumsConsts.eDatatypes.Route;
                if (mark is Track)
                    return EnumsConsts.eDatatypes.Track;
                if (mark is MapItem)
                    return EnumsConsts.eDatatypes.Map;
                if (mark is Trackpoint)
                    return EnumsConsts.eDatatypes.Trackpoint;
                if (mark is Categorie)
                    return EnumsConsts.eDatatypes.Categorie;
                if (mark is GpsDeviceListItem)
                    return EnumsConsts.eDatatypes.GpsDevice;
                if (mark is GpsDevice)
                    return EnumsConsts.eDatatypes.GpsDevice;
                if (mark is FolderItem)
                    return EnumsConsts.eDatatypes.Folder;
                if (mark is FileItem)
                    return EnumsConsts.eDatatypes.Database;
                if (mark is Project)
                    return EnumsConsts.eDatatypes.Project;
                if (mark is ProjectItem)
                    return EnumsConsts.eDatatypes.ProjectItem;
                if (mark is Connection)
                    return EnumsConsts.eDatatypes.Connection;
                if (mark is ProjParams)
                    return EnumsConsts.eDatatypes.ProjParams;
                if (mark is Drawing)
                    return EnumsConsts.eDatatypes.Drawing;
                if (mark is DrawingEntity)
                    return EnumsConsts.eDatatypes.DrawingEntity;
                if (mark is Photo)
                    return EnumsConsts.eDatatypes.Photo;

            }
            return EnumsConsts.eDatatypes.None;
        }
        /// <summary>
        /// Creates an empty mark for a category's datatype and links it through IdCat. Only
        /// Waypoint, Track, Route, Map and Project categories produce a mark; any other datatype
        /// returns null.
        /// </summary>
        public static IMark NewMark(Categorie cat, string name, Coordinate coordinate = null)
        {
            IMark newmark = null;
            switch (cat.Datatype)
            {
                case EnumsConsts.eDatatypes.Waypoint:
                    newmark = new Waypoint(); break;
                case EnumsConsts.eDatatypes.Track:
                    newmark = new Track(); break;
                case EnumsConsts.eDatatypes.Route:
                    newmark = new Route(); break;
                case EnumsConsts.eDatatypes.Map:
                    newmark = new MapItem(); break;
                case EnumsConsts.eDatatypes.Project:
                    newmark = new Project(); break;
            }
            if (newmark != null)
            {
                newmark.Name = name;
                newmark.IdCat = cat.Id;
            }
            return newmark;
        }
        /// <summary>
        /// the Mark class has no reference to it's parent category
        /// </summary>
        /// <param name="wp"></param>
        /// <returns></returns>
        public static IMarkEx GetParent(IMarkEx markex)
        {
            // If markex is not the wrapper type a branch expects, the "as" cast yields null and
            // the member access throws; the catch turns this, like any other failure, into a null
            // parent.
            try
            {
                ViewModel viewmodel = markex?.Viewmodel;
                IMark mark = markex?.Mark;
                if (mark != null)
                {
                    switch (Datatype(mark))
                    {
                        case EnumsConsts.eDatatypes.Waypoint:
                        case EnumsConsts.eDatatypes.Route:
                        case EnumsConsts.eDatatypes.Track:
                        case EnumsConsts.eDatatypes.Map:
                        case EnumsConsts.eDatatypes.Poi:
                        case EnumsConsts.eDatatypes.Drawing:
                        case EnumsConsts.eDatatypes.Project:
                        case EnumsConsts.eDatatypes.Photo:
                            return new CatEx(viewmodel.GetCategorie(mark.IdCat), viewmodel);
                        case EnumsConsts.eDatatypes.RouteWP:
                        case EnumsConsts.eDatatypes.Trackpoint:
                        case EnumsConsts.eDatatypes.DrawingEntity:
                            return (markex as IMarkPointEx).Parent;
                        case EnumsConsts.eDatatypes.Database:
                            return (markex as FileEx).ParentFolder;
                        case EnumsConsts.eDatatypes.Categorie:
                            // A new FileItem is built from the viewmodel's path each time, so
                            // callers get a fresh wrapper rather than a shared instance.
                            return new FileEx(new FileItem { Source = viewmodel.Path }, viewmodel, null);
                        case EnumsConsts.eDatatypes.Folder:
                            return (markex as FolderEx).ParentFolder;
                        case EnumsConsts.eDatatypes.GpsDevice:
                        case EnumsConsts.eDatatypes.Connection:
                            return null;
                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }
        /// <summary>
        /// Picks the Ex wrapper matching the mark's runtime type, first match wins. Point types
        /// (route waypoints, trackpoints) attach to the given parent when one is passed and
        /// otherwise fall back to the viewmodel. Folder, file, project and project item wrappers
        /// also receive dboperations. Unmatched or null marks return null.
        /// </summary>
        public static IMarkEx NewMarkEx(IMark mark, ViewModel viewmodel = null, IDbOperations dboperations = null, IMarkEx parent = null)
        {
            if (mark != null)
            {
                if (mark is Waypoint)
                    return new WaypointEx(mark as Waypoint, viewmodel);
                if (mark is Route)
                    return new RouteEx(mark as Route, viewmodel);
                if (mark is RouteWaypoint)
                {
                    if (parent != null)
                        return new RouteWaypointEx(mark as RouteWaypoint, parent as RouteEx);
                    return new RouteWaypointEx(mark as RouteWaypoint, viewmodel);
                }
                if (mark is Track)
                    return new TrackEx(mark as Track, viewmodel);
                if (mark is Trackpoint)
                {
                    if (parent != null)
                        return new TrackpointEx(mark as Trackpoint, parent as TrackEx);
                    return new TrackpointEx(mark as Trackpoint, viewmodel);
                }
                if (mark is MapItem)
                    return new MapEx(mark as MapItem, viewmodel);
                if (mark is GpsDevice)
                    return new Gps.GpsDeviceEx(mark as GpsDevice);
                if (mark is FolderItem)
                    return new FolderEx(mark as FolderItem, dboperations);
                if (mark is FileItem)
                    return new FileEx(mark as FileItem, viewmodel, dboperations);
                if (mark is Categorie)
                    return new CatEx(mark as Categorie, viewmodel);
                if (mark is Project)
                    return new ProjectEx(mark as Project, viewmodel, dboperations);
                if (mark is ProjectItem)
                    return new ProjectItemEx(mark as ProjectItem, viewmodel, dboperations);
                if (mark is ProjParams)
                    return new ProjParamsEx(mark as ProjParams, viewmodel);
                if (mark is Drawing)
                    return new DrawingEx(mark as Drawing, viewmodel);
                // Drawing entities always take the parent path; if parent is null or not a
                // DrawingEx, the cast passes null.
                if (mark is DrawingEntity)
                    return new DrawingEntityEx(mark as DrawingEntity, parent as DrawingEx);
                if (mark is Photo)
                    return new PhotoEx(mark as Photo, viewmodel);
            }
            return null;
        }

        /// <summary>
        /// Reverse mapping for the record datatypes only. Poi, devices, folders, files and other
        /// values return null, so callers must check before using the Type.
        /// </summary>
        public static Type DatatypesToType(EnumsConsts.eDatatypes datatype)
        {
            switch (datatype)
            {
                case EnumsConsts.eDatatypes.Waypoint:
                    return typeof(Waypoint);
                case EnumsConsts.eDatatypes.Track:
                    return typeof(Track);
                case EnumsConsts.eDatatypes.Trackpoint:
                    return typeof(Trackpoint);
                case EnumsConsts.eDatatypes.Route:
                    return typeof(Route);
                case EnumsConsts.eDatatypes.RouteWP:
                    return typeof(RouteWaypoint);
                case EnumsConsts.eDatatypes.Map:
                    return typeof(MapItem);
                case EnumsConsts.eDatatypes.Project:
                    return typeof(Project);
                case EnumsConsts.eDatatypes.Categorie:
                    return typeof(Categorie);
                case EnumsConsts.eDatatypes.Drawing:
                    return typeof(Drawing);
                case EnumsConsts.eDatatypes.DrawingEntity:
                    return typeof(DrawingEntity);
                case EnumsConsts.eDatatypes.Photo:
                    return typeof(Photo);
            }
            return null;
        }

        public static string CategorieDefaultName(EnumsConsts.eDatatypes datatype)
        {
            // On LanraVia the format is the bare placeholder "{0}", so the type name is returned
            // unchanged. Elsewhere the localized format wraps it, so that format must contain
            // "{0}".
            string format = PlatformDependant.IsLanraVia ? "{0}" :Localization.AppResources.TextDbMy;
            // Poi returns a fixed literal and ignores the format. MapTile and unmatched values
            // format the enum name itself, e.g. Track still goes through TextDbTracks but Record
            // would give the text "Record" inside the format.
            switch (datatype)
            {
                case EnumsConsts.eDatatypes.Waypoint:
                    return string.Format(format, Localization.AppResources.TextDbWps);
                case EnumsConsts.eDatatypes.Poi:
                    return "Pois";
                case EnumsConsts.eDatatypes.Track:
                    return string.Format(format, Localization.AppResources.TextDbTracks);
                case EnumsConsts.eDatatypes.Route:
                    return string.Format(format, Localization.AppResources.TextDbRoutes);
                case EnumsConsts.eDatatypes.Map:
                    return string.Format(format, Localization.AppResources.TextDbMaps);
                case EnumsConsts.eDatatypes.MapTile:
                    return string.Format(format, datatype.ToString()); //actually not used for categoriedefaultname
                case EnumsConsts.eDatatypes.Project:
                    return string.Format(format, Localization.AppResources.TextDbProjects);
                case EnumsConsts.eDatatypes.Drawing:
                    return string.Format(format, Localization.AppResources.TextDbDrawings);
                case EnumsConsts.eDatatypes.Photo:
                    return string.Format(format, Localization.AppResources.TextDbPhotos);
                default:
                    return string.Format(format, datatype.ToString()); //actually not used for categoriedefaultname
            }
        }
        /// <summary>
        /// return '14 waypoints'
        /// </summary>
        /// <param name="count"></param>
        /// <returns></returns>
        public static string CountRecords(EnumsConsts.eDatatypes datatype, int count)
        {
            string countstring = count > 0 ? count.ToString("#,#") : Localization.AppResources.TextNone;
            string datatypestring = DatatypeToString(datatype, count);
            return countstring + " " + datatypestring;
        }

        public static string SaveAsNewString(Selection selection)
        {
            // Uses selection.Count for the singular/plural choice, so one selected track reads
            // "<SaveAs> <track>".
            return Localization.AppResources.TextSaveAs + " " + DatatypeToString(selection.Datatype, selection.Count);
        }

        /// <summary>
        /// return '14 waypoints'
        /// </summary>
        /// <param name="count"></param>
        /// <returns></returns>
        public static string DatatypeToString(EnumsConsts.eDatatypes datatype, int count)
        {
            // Exactly 1 picks the singular resource and every other count, including 0, the
            // plural. Poi uses fixed English literals. Values with no case fall back to the raw
            // enum name.
            switch (datatype)
            {
                case EnumsConsts.eDatatypes.Waypoint:
                    return count == 1 ? Localization.AppResources.TextDbWp : Localization.AppResources.TextDbWps;
                case EnumsConsts.eDatatypes.Photo:
                    return count == 1 ? Localization.AppResources.TextDbPhoto : Localization.AppResources.TextDbPhotos;
                case EnumsConsts.eDatatypes.Track:
                    return count == 1 ? Localization.AppResources.TextDbTrack : Localization.AppResources.TextDbTracks;
                case EnumsConsts.eDatatypes.Route:
                    return count == 1 ? Localization.AppResources.TextDbRoute : Localization.AppResources.TextDbRoutes;
                case EnumsConsts.eDatatypes.Map:
                    return count == 1 ? Localization.AppResources.TextDbMap : Localization.AppResources.TextDbMaps;
                case EnumsConsts.eDatatypes.Record:
                    return count == 1 ? Localization.AppResources.TextDbRecord : Localization.AppResources.TextDbRecords;
                case EnumsConsts.eDatatypes.Categorie:
                    return count == 1 ? Localization.AppResources.TextDbCat : Localization.AppResources.TextDbCats;
                case EnumsConsts.eDatatypes.Folder:
                    return count == 1 ? Localization.AppResources.TextDbFolder : Localization.AppResources.TextDbFolders;
                case EnumsConsts.eDatatypes.Database:
                    return count == 1 ? Localization.AppResources.TextDbDb : Localization.AppResources.TextDbDbs;
                case EnumsConsts.eDatatypes.Package:
                    return count == 1 ? Localization.AppResources.TextPackage : Localization.AppResources.TextPackages;
                case EnumsConsts.eDatatypes.Poi:
                    return count == 1 ? "Poi" : "Pois";
                case EnumsConsts.eDatatypes.Trackpoint:
                    return count == 1 ? Localization.AppResources.TextDbTrackpoint : Localization.AppResources.TextDbTrackpoints;
                case EnumsConsts.eDatatypes.RouteWP:
                    return count == 1 ? Localization.AppResources.TextDbRouteWP : Localization.AppResources.TextDbRouteWPs;
                case EnumsConsts.eDatatypes.Drawing:
                    return count == 1 ? Localization.AppResources.TextDbDrawing : Localization.AppResources.TextDbDrawings;
                case EnumsConsts.eDatatypes.Project:
                    return count == 1 ? Localization.AppResources.TextDbProject : Localization.AppResources.TextDbProjects;
                case EnumsConsts.eDatatypes.ProjectItem:
                    return count == 1 ? Localization.AppResources.TextDbRecord : Localization.AppResources.TextDbRecords;
                case EnumsConsts.eDatatypes.GpsDevice:
                    return count == 1 ? Localization.AppResources.TextDevice : Localization.AppResources.TextDevices;
                case EnumsConsts.eDatatypes.Files:
                    return count == 1 ? Localization.AppResources.TextFile : Localization.AppResources.TextFiles;
                // None and ProjParams share the generic record wording.
                case EnumsConsts.eDatatypes.None:
                case EnumsConsts.eDatatypes.ProjParams:
                    return count == 1 ? Localization.AppResources.TextDbRecord : Localization.AppResources.TextDbRecords;
                default:
                    return datatype.ToString();
            }
        }

        /// <summary>
        /// config/setup menu SaveAs...
        /// </summary>
        /// <param name="datatype"></param>
        /// <returns></returns>
        public static string NewRecord(EnumsConsts.eDatatypes datatype)
        {
            // Label for the "new record" action per datatype. ProjParams and Photo deliberately
            // show "--". Any unlisted datatype gets the generic "new" text.
            switch (datatype)
            {
                case EnumsConsts.eDatatypes.Waypoint:
                    return Localization.AppResources.TextNewWp;
                case EnumsConsts.eDatatypes.Track:
                    return Localization.AppResources.TextNewTrack;
                case EnumsConsts.eDatatypes.Route:
                    return Localization.AppResources.TextNewRoute;
                case EnumsConsts.eDatatypes.RouteWP:
                    return Localization.AppResources.TextNewRouteWP;
                case EnumsConsts.eDatatypes.Map:
                    return Localization.AppResources.TextNewMap;
                case EnumsConsts.eDatatypes.Database:
                    return Localization.AppResources.TextNewTable;
                case EnumsConsts.eDatatypes.Folder:
                    return Localization.AppResources.TextNewFolder + " " + Localization.AppResources.MessageNewDatabase;
                case EnumsConsts.eDatatypes.Project:
                    return Localization.AppResources.TextNewProject;
                case EnumsConsts.eDatatypes.Drawing:
                    return Localization.AppResources.TextNewDrawing;
                case EnumsConsts.eDatatypes.ProjParams:
                    return "--";
                case EnumsConsts.eDatatypes.Photo:
                    return "--";
                default:
                    return Localization.AppResources.AppBarNewText;
            }
        }

        /// <summary>
        /// store a default name ('temp') in database
        /// </summary>
        /// <param name="datatype"></param>
        /// <returns></returns>
        public static string NewTableName(EnumsConsts.eDatatypes datatype)
        {
            // Default name stored for a newly created table of that datatype; unlisted datatypes
            // get the generic "new" text.
            switch (datatype)
            {
                case EnumsConsts.eDatatypes.Waypoint:
                    return Localization.AppResources.TextNewTableWp;
                case EnumsConsts.eDatatypes.Track:
                    return Localization.AppResources.TextNewTableTrack;
                case EnumsConsts.eDatatypes.Route:
                    return Localization.AppResources.TextNewTableRoute;
                case EnumsConsts.eDatatypes.Map:
                    return Localization.AppResources.TextNewTableMap;
                case EnumsConsts.eDatatypes.Project:
                    return Localization.AppResources.TextNewTableProject;
                case EnumsConsts.eDatatypes.Drawing:
                    return Localization.AppResources.TextNewTableDrawing;
                case EnumsConsts.eDatatypes.Photo:
                    return Localization.AppResources.TextNewTablePhoto;
                default:
                    return Localization.AppResources.AppBarNewText;
            }
        }

        /// <summary>
        /// Plural collection label per datatype, unlike DatatypeToString(datatype) below, which
        /// gives the singular. Categorie maps to the table label and All or unlisted values to
        /// "records".
        /// </summary>
        public static string DatatypesToString(EnumsConsts.eDatatypes datatype)
        {
            switch (datatype)
            {
                case EnumsConsts.eDatatypes.Waypoint:
                    return Localization.AppResources.TextDbWps;
                case EnumsConsts.eDatatypes.Track:
                    return Localization.AppResources.TextDbTracks;
                case EnumsConsts.eDatatypes.Route:
                    return Localization.AppResources.TextDbRoutes;
                case EnumsConsts.eDatatypes.RouteWP:
                    return Localization.AppResources.TextDbRouteWPs;
                case EnumsConsts.eDatatypes.Map:
                    return Localization.AppResources.TextDbMaps;
                case EnumsConsts.eDatatypes.Project:
                    return Localization.AppResources.TextDbProjects;
                case EnumsConsts.eDatatypes.Drawing:
                    return Localization.AppResources.TextDbDrawings;
                case EnumsConsts.eDatatypes.Poi:
                    return "Pois";

                case EnumsConsts.eDatatypes.ProjParams:
                    return "ProjParams";
                case EnumsConsts.eDatatypes.SharedLocation:
                    return Localization.AppResources.TextShared;
                case EnumsConsts.eDatatypes.Database:
                    return Localization.AppResources.TextDbDb;
                case EnumsConsts.eDatatypes.Photo:
                    return Localization.AppResources.TextDbPhotos;
                case EnumsConsts.eDatatypes.All:
                    return Localization.AppResources.TextDbRecords;
                case EnumsConsts.eDatatypes.Categorie:
                    return Localization.AppResources.TextDbTable;
                default:
                    return Localization.AppResources.TextDbRecords;
            }
        }

        /// <summary>
        /// Singular label. ProjectItem reuses the project text, DrawingEntity reuses the drawing
        /// text, and unlisted values fall back to "record".
        /// </summary>
        public static string DatatypeToString(EnumsConsts.eDatatypes datatype)
        {
            switch (datatype)
            {
                case EnumsConsts.eDatatypes.Database:
                    return Localization.AppResources.TextDbDb;
                case EnumsConsts.eDatatypes.Categorie:
                    return Localization.AppResources.TextDbTable;

                case EnumsConsts.eDatatypes.Waypoint:
                    return Localization.AppResources.TextDbWp;
                case EnumsConsts.eDatatypes.Track:
                    return Localization.AppResources.TextDbTrack;
                case EnumsConsts.eDatatypes.Trackpoint:
                    return Localization.AppResources.TextDbTrackpoint;
                case EnumsConsts.eDatatypes.Route:
                    return Localization.AppResources.TextDbRoute;
                case EnumsConsts.eDatatypes.RouteWP:
                    return Localization.AppResources.TextDbRouteWP;
                case EnumsConsts.eDatatypes.Map:
                    return Localization.AppResources.TextDbMap;
                case EnumsConsts.eDatatypes.Project:
                    return Localization.AppResources.TextDbProject;
                case EnumsConsts.eDatatypes.ProjectItem:
                    return Localization.AppResources.TextDbProject;
                case EnumsConsts.eDatatypes.Drawing:
                    return Localization.AppResources.TextDbDrawing;
                case EnumsConsts.eDatatypes.Poi:
                    return "Poi";
                case EnumsConsts.eDatatypes.GpsDevice:
                    return "GPS";
                case EnumsConsts.eDatatypes.Connection:
                    return "Connection";
                case EnumsConsts.eDatatypes.Folder:
                    return Localization.AppResources.TextDbFolder;
                case EnumsConsts.eDatatypes.DrawingEntity:
                    return Localization.AppResources.TextDbDrawing;
                case EnumsConsts.eDatatypes.Photo:
                    return Localization.AppResources.TextDbPhoto;
                default:
                    return Localization.AppResources.TextDbRecord;
            }
        }
        /// <summary>
        /// Turns a route waypoint into an intermediate point with a fixed appearance: style flag,
        /// symbol name, Size1 100 and Color2 cleared to 0.
        /// </summary>
        public static void SetIntermediatePoint(RouteWaypoint rwp)
        {
            rwp.IsIntermediatePoint = true;
            rwp.Flagstyle = 2;
            rwp.Symbol = "g22_Dot, White";
            rwp.Size1 = 100;
            rwp.Color2 = 0;
        }

        /// <summary>
        /// for new records, check if name exist, if exist assign Id perform an overwrite
        /// </summary>
        /// <param name="newmarkex"></param>
        public static void NewMarkOverwriteIfExist(IMarkEx newmarkex)
        {
            //for new marks, check if there is an existing GetMark
            IMark oldmark = newmarkex.Viewmodel.FindFirstMark(newmarkex.Mark.Name, newmarkex.Datatype, newmarkex.Mark.IdCat);
            if (oldmark != null)
            {
                newmarkex.Mark.Id = oldmark.Id; //assign found Id, perform an overwrite
            }
        }
        /// <summary>
        /// returns '[Symbol]_[Color1]_[Color2]_[Size1]_[Size2]'
        /// </summary>
        /// <param name="mark"></param>
        /// <returns></returns>
        [System.Obsolete("use MarkStyleFactory.GetStyleToString from now on")]
        public static string GetStyleToString(IMarkStyle mark)
        {
            string str = "";
            if (!string.IsNullOrEmpty(mark.Symbol))
                HelperX.AddToString(ref str, "_", mark.Symbol);
            // "X4" is a minimum width, so a full ARGB int prints all 8 hex digits; negative ints
            // (alpha at or above 0x80) print as their two's-complement hex.
            if (mark.Color1 != 0)
                HelperX.AddToString(ref str, "_", mark.Color1.ToString("X4"));
            if (mark.Color2 != 0)
                HelperX.AddToString(ref str, "_", mark.Color2.ToString("X4"));
            if (mark.Size1 != 0)
                HelperX.AddToString(ref str, "_", mark.Size1.ToString("X2"));
            if (mark.Size2 != 0)
                HelperX.AddToString(ref str, "_", mark.Size2.ToString("X2"));
            return str;
        }
        /// <summary>
        /// indicates whether a Mark is distributed for manual or automated entry with the default values
        /// </summary>
        /// <param name="mark"></param>
        /// <param name="black_if_new"></param>
        [System.Obsolete("use MarkStyleFactory.SetDefaultStyle from now on")]
        public static void SetDefaultStyle(IMarkStyle mark, bool black_if_new)
        {
            if (mark == null)
                return;

            if (HelperX.IsFlagSet(mark.Flagstyle, 1))
                return;

            // The IMark cast is needed because the datatype switch works on marks; a style object
            // that is not an IMark gives None, so no colours or symbols are assigned for it.
            EnumsConsts.eDatatypes datatype = DbHelper.Datatype(mark as IMark);
            black_if_new = false;

            if (black_if_new && (mark as IMark).Id == 0) //for new manual entries
            {
                mark.Color1 = black0;
                mark.Color2 = yellow0;
            }
            else if (mark.Color1 == 0 || mark.Color1 == black0 || HelperX.Color2Alpha(mark.Color1) == 0) //set default style when not correct
            {
                switch (datatype)
                {
                    case EnumsConsts.eDatatypes.Poi:
                        mark.Color1 = HelperX.Argb2Color(255, 100, 100, 255); break;
                    case EnumsConsts.eDatatypes.Waypoint:
                    case EnumsConsts.eDatatypes.RouteWP:
                        mark.Color1 = HelperX.Argb2Color(255, 255, 0, 0); break;
                    case EnumsConsts.eDatatypes.Route:
                        mark.Color1 = HelperX.Argb2Color(255, 0, 255, 0); break;
                    case EnumsConsts.eDatatypes.Track:
                        mark.Color1 = HelperX.Argb2Color(255, 0, 0, 255); break;
                }
                // Color2 is only revisited inside this branch, i.e. when Color1 was also unset.
                // Route waypoints and Pois get fully transparent black; all other types get opaque
                // white.
                if (mark.Color2 == 0 || mark.Color2 == white0 || mark.Color2 == yellow0 || HelperX.Color2Alpha(mark.Color2) == 0)
                {
                    if (datatype == EnumsConsts.eDatatypes.RouteWP || datatype == EnumsConsts.eDatatypes.Poi)
                        mark.Color2 = HelperX.Argb2Color(0, 0, 0, 0);
                    else
                        mark.Color2 = HelperX.Argb2Color(255, 255, 255, 255);
                }
            }
            if (mark.Size1 == 0)
                mark.Size1 = 100;

            // A symbol that starts with "http" is cleared so that the default-symbol step below
            // assigns a built-in symbol instead.
            if (mark.Symbol != null && mark.Symbol.StartsWith("http", StringComparison.CurrentCultureIgnoreCase))
                mark.Symbol = string.Empty;

            // Only Waypoint, RouteWP and Poi receive a default symbol; other datatypes may keep an
            // empty symbol.
            if (string.IsNullOrEmpty(mark.Symbol))
                switch (datatype)
                {
                    case EnumsConsts.eDatatypes.Waypoint:
                        mark.Symbol = "g16a_square"; break;
                    case EnumsConsts.eDatatypes.RouteWP:
                        mark.Symbol = "g16a_circle"; break;
                    case EnumsConsts.eDatatypes.Poi:
                        mark.Symbol = "g16a_flag"; break;
                }
        }
        #endregion Methods
    }

    #endregion public classes
}

#endregion NameSpaces
