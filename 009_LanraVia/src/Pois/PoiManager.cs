/*
 * Keeps one database view model per POI file path for the whole process and builds the POI source
 * that fits a map item. Create picks the source type from the map's flags and hands it the render
 * theme. When the map has no stored list of visible categories, Create writes a default list into
 * the map's settings.
 */
using LanraVia.Db;
using LanraVia.Files;
using LanraVia.Localization;
using LanraVia.Pois;
using LanraVia.Portal;
using LanraVia.Cyterix;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace LanraVia.Pois
{
    public class PoiManager
    {
        static Dictionary<string,ViewModel> _allPoiDbs = new Dictionary<string,ViewModel>();
        public static ViewModel GetOrCreatePoiDb(string file)
        {
            // The key is the path string as given, so two spellings of one file get separate
            // connections and view models.
            if (!_allPoiDbs.ContainsKey(file))
            {
                SQLite.SQLiteConnectionEx conn = new SQLite.SQLiteConnectionEx(file, true, false) { AutoClose=true};
                var vm = new ViewModel(conn, conn.DatabasePath, Path.GetFileNameWithoutExtension(file), EnumsConsts.eDatatypes.Poi);
                _allPoiDbs.Add(file,vm);
            }
            return _allPoiDbs[file];
        }
        /// <summary>
        /// Returns null for an offline map whose path cannot be resolved and for a map that is
        /// neither online, Bradevio nor Cyterix.
        /// </summary>
        public static IPoiSource Create(MapItem map, RenderThemeEx rendertheme = null)
        {
            IPoiSource source = null;
            // Online layers are tested first, so a map flagged as both online and offline gets the
            // online source.
            if (map.IsOnlinePoiLayer)
            {
                source = new OnlinePoisPoiSource(map) { RenderthemeEx = rendertheme };
            }
            else if (map.IsOfflineMap)
            {
                string p = Rootfolder.ToRealPath(map.Url);
                // An unresolvable path returns before the map's settings are touched.
                if (string.IsNullOrEmpty(p)) return null;
                if (map.IsBradevio) source = new BradevioPoiSource(map,p) { RenderthemeEx = rendertheme };
                else if (map.IsCyterix) source = new CyterixPoiSource(map,p) { RenderthemeEx = rendertheme };
            }
            // Defaults are written only when the stored list is null, so a non-null empty list
            // chosen earlier is left alone.
            if(source!=null && map.Vecmapsettings.VisiblePoiCategories == null)
            {
                List<String> visiblecats = source.PoiCategories.Where(c => c.DefaultVsisible).Select(c => c.Key).ToList();
                // If no category is visible by default, the first category is used; an empty
                // category list gives a one-item list holding null.
                if (visiblecats.Count() == 0)
                    visiblecats = new List<String> { source.PoiCategories.FirstOrDefault()?.Key };

                // The changed settings are assigned back through the Vecmapsettings setter, so
                // whatever that setter does runs with the new list.
                var newsettings = map.Vecmapsettings;
                newsettings.VisiblePoiCategories = visiblecats;
                map.Vecmapsettings = newsettings;
            }
            return source;
        }
        public static bool IsPoi (IMark mark)
        {
            // Any other IMark, or a MapItem that is not an offline POI layer, is not a POI.
            return mark is MapItem && (mark as MapItem).IsOfflinePoiLayer;
        }
        public static bool IsPoi (string filename)
        {
            return Filetypes.MatchContent(filename, Subtype.Poi);
        }
    }
}
