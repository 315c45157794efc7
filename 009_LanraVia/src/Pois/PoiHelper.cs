/*
 * Turns a theme's node style for an icon name into image bytes and stores hits in one static cache
 * shared by all callers and themes.
 */
using LanraVia.Db;
using LanraVia.Cyterix;

namespace LanraVia.Pois
{
    public class PoiHelper
    {
        static ObjectCache<string,byte[]> _listIconCache = new ObjectCache<string, byte[]>();

        public static byte[] GetListIconAsByteArray(string iconname, RenderThemeEx rendertheme, int size = 16)
        {
            // For icon amenity=fuel, a theme named T and size 16, the key is amenity=fuel_T_16, so
            // the same icon under another theme gets its own entry.
            string fullkey = iconname + "_" + rendertheme.Name + "_" + size.ToString();
            if (_listIconCache.TryGetValue(fullkey, out var bytes)) return bytes;
          
            var style = rendertheme.MapsforgeGetStyle(iconname, "node");
            // Misses are not cached, so a name without a POI image is looked up in the theme again
            // on every call.
            if (style == null || !style.HasNodeStyles) return null;

            foreach (var s in style.Styles)
            {
                // The first POI style found wins, and only its image is cached.
                if (s.IsPoi)
                {
                    _listIconCache.AddItem(fullkey, s.Image);
                    return s.Image;
                }
            }
            return null;
        }

    }
}
