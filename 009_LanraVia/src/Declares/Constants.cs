/*
 * Shared names for data folders and file extensions.
 */
using System;
using System.Collections.Generic;

namespace LanraVia.Declares
{
    public class Constants
    {
        /// <summary>
        /// Same text as ROOT_FOLDER_QVM, so code using either one gets the same folder.
        /// </summary>
        public const String ROOT_FOLDER = "QVM_Data";
        public const String ROOT_FOLDER_QVM = "QVM_Data";
        public const String ROOT_FOLDER_LANRAVIA = "LANRAVIA_Data";
        /// <summary>
        /// Literal token text, to be matched or replaced exactly as written.
        /// </summary>
        public const String ROOTPLACEHOLDER = "{qvdata}";

        // DBs
        public const String DBS_FOLDER = "DBs";
        public const String DB_EXTENSION = "qvmdb"; //attach separately
        /// <summary>
        /// Extensions come in pairs, with and without the leading dot, so callers pick the form
        /// that matches how they build or compare file names.
        /// </summary>
        public const String DB_DOT_EXTENSION = ".qvmdb";

        // Gpx
        public const String GPX_FOLDER = "GPX";
        public const String GPX_EXTENSION = "gpx";
        public const String GPX_DOT_EXTENSION = ".gpx";
        public const String KML_EXTENSION = "kml";
        public const String KML_DOT_EXTENSION = ".kml";

        // Maps
        public const String MAPS_FOLDER = "Maps";
        /// <summary>
        /// Being a static list rather than a const, any code can change its entries, and the change
        /// is seen by every reader.
        /// </summary>
        public static List<String> MAP_DOT_EXTENSIONS = new List<String> { ".qmz", ".cyterix", ".mbtiles" };
        public const String CACHE_FOLDER = "Cache";
        public const String EXPORT_FOLDER = "Export";
        public const String IMPORT_FOLDER = "Import";
        public const String CLOUDS_FOLDER = "Clouds";
        /// <summary>
        /// This suffix already carries its own extension and is appended to a base name, so "x"
        /// becomes "x_cache.qvmdb".
        /// </summary>
        public const String MAPCACHE_DOT_EXTENSION = "_cache.qvmdb";  // *** Don't guess the filename, because the name if the mapfilename migt got changed by ios***

        // Pics
        public const String PIC_FOLDER = "Pics";
        public const String SYMBOLS_FOLDER = "Symbols";

        // Routing
        public const String ROUTING_FOLDER = "Routing";
        /// <summary>
        /// Has only the dotted form, so callers that need the bare extension must strip the dot.
        /// </summary>
        public const String ROUTING_DOT_EXTENSION = ".qmr"; //attach separately
        public const String RENDERTHEME_FOLDER = "Renderthemes";
        public const String ZIP_DOT_EXTENSION = ".zip";

        // Package
        public const String PACKAGE_FOLDER = "Packages";
        public const String PACKAGE_DOT_EXTENSION = ".qmp";

        // Styles
        public const String ICON_FOLDER = "Icons";

        // Drawing
        public const float DRAWTEXTFONTFACTORDPI = 1.3333334f;
    }
}
