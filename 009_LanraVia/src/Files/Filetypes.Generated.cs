/*
 * Holds the static table of known file types and a lookup that picks entries by Subtype flag. Each
 * entry pairs an extension and a display text with Subtype flags and the kinds of data the file
 * can hold. GetFiletypes and DialogExtensions in the other part of the class filter by the same
 * flag test, and Find and MatchContent search the same table. Because entries are matched by flag,
 * one extension can serve several uses: ".jpg" is a raster map, a marks import and a photo.
 */
using System.Collections.Generic;
using System.Linq;
using EnumsConsts = LanraVia.Db.EnumsConsts;

namespace LanraVia.Files
{
    public static partial class Filetypes
    {
        /// <summary>
        /// returns possible fitting filetypes from MyConstEnums. Eg: FileExtension(MyConstEnums.Filetypes.Map/Poi/..)
        /// </summary>
        public static List<Filetype> GetFiletypes(Subtype subtype)
        {
            // HasFlag is true only when every bit of the requested value is set in an entry. So
            // Subtype.Rastermap returns .jpg, .png, .bmp and .qvmdb along with the plain raster
            // formats, and a combined value such as Rastermap | Symbol returns only entries
            // carrying both, here .png and .bmp. A zero value matches every entry. Results keep
            // the table's order and may hold the same extension twice, as with .qmz.
            List<Filetype> filter = (from Filetype f in All where f.Subtypes.HasFlag(subtype) select f).ToList();

            // A new list is built on each call, so callers may change it without touching All.
            return filter;
        }

        #region members
        /// <summary>
        /// Returns for FileOpenFilters
        /// </summary>
        public static string[] AllExtensions = { ".*" };

        /// <summary>
        /// Order matters: Find and the Find calls in MatchContent return the first matching entry,
        /// so where an extension appears more than once (.qmz, .zip, .pbf) the earlier entry wins.
        /// The .zip package entry comes before the rendertheme entry, so Find(".zip") gives the
        /// package. DialogExtensions and GetFiletypes take every matching entry, so a duplicated
        /// extension can appear twice in their results. The rendertheme entry reads a localized
        /// resource, so the list depends on that resource being available when the class is first
        /// used.
        /// </summary>
        public static List<Filetype> All { get; } = new List<Filetype>
        {
            new Filetype(".gdb", "Mapsource GDB", Subtype.MarksImport, EnumsConsts.eDatatypes.Waypoint,EnumsConsts.eDatatypes.Route,EnumsConsts.eDatatypes.Track),
            new Filetype(".gpx", "GPX", Subtype.MarksImport, EnumsConsts.eDatatypes.Waypoint,EnumsConsts.eDatatypes.Route,EnumsConsts.eDatatypes.Track),
            new Filetype(".kml", "KML", Subtype.MarksImport, EnumsConsts.eDatatypes.Waypoint,EnumsConsts.eDatatypes.Route,EnumsConsts.eDatatypes.Track),
            new Filetype(".kmz", "KMZ", Subtype.MarksImport, EnumsConsts.eDatatypes.Waypoint,EnumsConsts.eDatatypes.Route,EnumsConsts.eDatatypes.Track),
            new Filetype(".itn", "ITN", Subtype.MarksImport, EnumsConsts.eDatatypes.Waypoint,EnumsConsts.eDatatypes.Route,EnumsConsts.eDatatypes.Track),
            new Filetype(".nmea", "NMEA Tracks", Subtype.MarksImport, EnumsConsts.eDatatypes.Track),
            new Filetype(".fit", "FIT", Subtype.MarksImport, EnumsConsts.eDatatypes.Track),


            new Filetype(".gmg", "Dem GMG", Subtype.Dem, EnumsConsts.eDatatypes.Map),


            new Filetype(".ecw", "ErMapper ECW", Subtype.Rastermap, EnumsConsts.eDatatypes.Map),
            new Filetype(".jpg", "JPG image", Subtype.Rastermap | Subtype.MarksImport | Subtype.Photo, EnumsConsts.eDatatypes.Map,EnumsConsts.eDatatypes.Waypoint,EnumsConsts.eDatatypes.Photo),
            new Filetype(".png", "PNG map", Subtype.Rastermap | Subtype.Symbol, EnumsConsts.eDatatypes.Map),
            new Filetype(".qmz", "QVM Qmz", Subtype.Rastermap, EnumsConsts.eDatatypes.Map),
            new Filetype(".qbr", "QV Qbr", Subtype.Rastermap, EnumsConsts.eDatatypes.Map),

            new Filetype(".tif", "Tiff Map", Subtype.Rastermap, EnumsConsts.eDatatypes.Map),
            new Filetype(".tiff", "Tiff Map", Subtype.Rastermap, EnumsConsts.eDatatypes.Map),
            new Filetype(".mbtiles", "MapBox Rastertiles", Subtype.Rastermap, EnumsConsts.eDatatypes.Map),
            
            new Filetype(".qmz", "Qv7 Rastertiles", Subtype.Rastermap, EnumsConsts.eDatatypes.Map),

            new Filetype(".svg", "SVG image", Subtype.Symbol),
            new Filetype(".bmp", "BMP image", Subtype.Rastermap | Subtype.Symbol  ),
            new Filetype(".gvg", "VMI Raster", Subtype.Rastermap, EnumsConsts.eDatatypes.Map),

            new Filetype(".map", "Mapsforge Vectormap", Subtype.Vectormap, EnumsConsts.eDatatypes.Map),

            new Filetype(".poi", "Mapsforge Poi-database", Subtype.Poi, EnumsConsts.eDatatypes.Map),

            new Filetype(".cyterix", "QuoVadis Vectormap", Subtype.Vectormap | Subtype.Poi, EnumsConsts.eDatatypes.Map),

            new Filetype(".qmp", "QV Map/Routing/Db Package", Subtype.Package, EnumsConsts.eDatatypes.Map),
            new Filetype(".zip", "QV-Shop Package", Subtype.Package, EnumsConsts.eDatatypes.Map),

            new Filetype(".qmr", "QV Routing-Db", Subtype.Routing, EnumsConsts.eDatatypes.Map),

            new Filetype(".qgbfs", "HERE Map and Routing", Subtype.Vectormap | Subtype.Routing, EnumsConsts.eDatatypes.Map),

            new Filetype(".qvmdb", "QVM Database", Subtype.Rastermap | Subtype.QvmDb, EnumsConsts.eDatatypes.Database, EnumsConsts.eDatatypes.Map),
            new Filetype(".qv5db", "QV5/6/7 Database", Subtype.Qv5db , EnumsConsts.eDatatypes.Database),

            new Filetype(".zip", "Mapsforge " + LanraVia.Localization.AppResources.TextRendertheme, Subtype.RenderthemeZip),


            new Filetype(".pbf", "OSM-pbf", Subtype.OsmPbf),

            new Filetype(".pbf", "OSM-pbf", Subtype.OsmPbf),

            // Raw photos
            new Filetype(".nef", "Nikon Raw format", Subtype.Photo | Subtype.RAW, EnumsConsts.eDatatypes.Photo),
            new Filetype(".nrw", "Nikon Raw format", Subtype.Photo | Subtype.RAW, EnumsConsts.eDatatypes.Photo),
            new Filetype(".arw", "Sony Raw format", Subtype.Photo | Subtype.RAW, EnumsConsts.eDatatypes.Photo),
            new Filetype(".orf", "Olympus Raw format", Subtype.Photo | Subtype.RAW, EnumsConsts.eDatatypes.Photo),
            new Filetype(".pef", "Pentax Raw format", Subtype.Photo | Subtype.RAW, EnumsConsts.eDatatypes.Photo),
            new Filetype(".raf", "Fujifilm Raw format", Subtype.Photo | Subtype.RAW, EnumsConsts.eDatatypes.Photo),
            new Filetype(".cr2", "Canon Raw format", Subtype.Photo | Subtype.RAW, EnumsConsts.eDatatypes.Photo),
            new Filetype(".cr3", "Canon Raw format", Subtype.Photo | Subtype.RAW, EnumsConsts.eDatatypes.Photo),
            new Filetype(".crw", "Canon Raw format", Subtype.Photo | Subtype.RAW, EnumsConsts.eDatatypes.Photo),
            new Filetype(".chdk", "Canon Raw format", Subtype.Photo | Subtype.RAW, EnumsConsts.eDatatypes.Photo),
            new Filetype(".heic", "HEIF ", Subtype.Photo | Subtype.RAW, EnumsConsts.eDatatypes.Photo),
            new Filetype(".heif", "HEIC", Subtype.Photo | Subtype.RAW, EnumsConsts.eDatatypes.Photo),
            new Filetype(".dng", "Adobe Digital Negative", Subtype.Photo | Subtype.RAW, EnumsConsts.eDatatypes.Photo),

            new Filetype(".raw", "Casio Raw format", Subtype.Photo | Subtype.RAW, EnumsConsts.eDatatypes.Photo),
            new Filetype(".rw2", "Leica, Panasonic Raw format", Subtype.Photo | Subtype.RAW, EnumsConsts.eDatatypes.Photo),
            new Filetype(".rwl", "Leica Raw format", Subtype.Photo | Subtype.RAW, EnumsConsts.eDatatypes.Photo),
            new Filetype(".srw", "Samsung Raw format", Subtype.Photo | Subtype.RAW, EnumsConsts.eDatatypes.Photo),

            // Video
            new Filetype(".mp4", "Video", Subtype.Video, EnumsConsts.eDatatypes.Photo) 


        };

        #endregion
    }

}
