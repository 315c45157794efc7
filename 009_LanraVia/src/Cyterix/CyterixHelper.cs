/*
 * Converts between map items and Waypoint objects, and builds display names from label text. A
 * label holds newline-separated lines, each either a bare name or a key=name pair. For a Poi, the
 * name comes from the label, then from the Info tags, then from a fixed default. An optional
 * render theme replaces the symbol with its icon. A "more info" URL is added to the info as one
 * extra tag pair.
 */
namespace LanraVia.Cyterix
{
    using System;
    using System.Linq;
    using Newtonsoft.Json;
    using LanraVia.Crypt.Zip;
    using LanraVia.Db;
    using LanraVia.Pois;
    using LanraVia.Cyterix;

    public static class CyterixHelper
    {

        /// <summary>
        /// Coordinates are narrowed to float.
        /// </summary>
        public static Poi ToPoi(this Waypoint wp, long id)
        {
            return new Poi()
            {
                Id = id,
                Label = wp.Name,
                Info = wp.Info,
                Lat = (float)wp.Lat,
                Lon = (float)wp.Lon,
                Alt = (float)wp.Alt,
                Symbol = wp.Symbol
            };
        }

        public static Waypoint ToWP(this Poi poi, string url_moreinfo = null, RenderThemeEx rendertheme=null)
        {

            // All Infos + "_MoreInfoOnline"=url_moreinfo === stored in Infos, parsed to visible infos
            var additionalinfos = "";
            // The URL becomes a key=value pair that TagsList parses together with the stored Info.
            if (!string.IsNullOrEmpty(url_moreinfo))
            {
                additionalinfos = LanraVia.Localization.AppResources.MoreInfosOnline + "=" + url_moreinfo;
            }


            // The empty default lets the check below spot a missing label.
            var wp = new Waypoint()
            {
                // cyterix label are all 'names'
                Name = poi.BuildNameFromLabel(""), // no name => we try with rendertheme 
                Info = new LanraVia.Cyterix.TagsList(additionalinfos).ToInfo(poi.Info),
                Lat = poi.Lat,
                Lon = poi.Lon,
                Alt = poi.Alt,
                Symbol = poi.Symbol,
            };

            // Falls back to the Info text, shortened by Ellipse to 20 characters, or to "Poi" when
            // Info is empty too.
            if (wp.Name == "")
                wp.Name = poi.BuildNameFromTags(poi.Info, "Poi");
            if (rendertheme != null)
            {
                // The theme icon overrides the stored Symbol even when it comes back empty.
                // Flagstyle 1 is set only for a non-empty icon.
                wp.Symbol = rendertheme.GetStyleIconPoi(poi).ArrayToBase64String();
                if (!string.IsNullOrEmpty(wp.Symbol))
                    wp.Flagstyle = 1;
            }


            return wp;
        }

        
        /// <summary>
        /// The waypoint sits at the line's first point. The URL pair joins taglist with a ","
        /// separator, and the name defaults to "Way".
        /// </summary>
        public static Waypoint ToWP(this Line line, string taglist, string url_moreinfo)
        {
            // All Infos + "_MoreInfoOnline"=url_moreinfo === stored in Infos, parsed to visible infos
            if (!string.IsNullOrEmpty(url_moreinfo))
            {
                HelperX.AddToString(ref taglist, ",", LanraVia.Localization.AppResources.MoreInfosOnline + "=" + url_moreinfo);
            }
            return new Waypoint()
            {
                Name = line.BuildNameFromLabel("Way"),
                Info = new LanraVia.Cyterix.TagsList(taglist).ToInfo(""),
                Lat = line.LatLons.FirstPoint.Lat,
                Lon = line.LatLons.FirstPoint.Lon,
            };
        }

        public static string BuildNameFromLabel(this IVectorMapItem item, string default_when_empty = "No Name")
        {
            var n = "";
            if (!string.IsNullOrEmpty(item.Label))
            {
                // Lines with exactly one '=' contribute the part after it, and bare lines
                // contribute all of it. Lines with two or more '=' are skipped, so
                // "name:de=Berg\nname:en=Mount" yields both names.
                var ls = item.Label.Split(new char[] { '\n' });
                foreach(var l in ls)
                {
                    var parts = l.Split(new[] { '=' });
                    // only names
                    if (parts.Length == 2) // name:language=<Name>
                        HelperX.AddToString(ref n, ", ", parts[1]);
                    else if (parts.Length == 1)
                        HelperX.AddToString(ref n, ", ", parts[0]); // <Name>
                }
            }
            if (string.IsNullOrEmpty(n))
                n = default_when_empty;

            return n;
        }

        public static string BuildNameFromTags(this IVectorMapItem item, string tags, string default_when_empty = "No Name")
        {
            var n = "";
            if (!string.IsNullOrEmpty(tags))
            {
                n = tags.Ellipse(20, true, true);
            }

            if (string.IsNullOrEmpty(n))
                n = default_when_empty;

            return n;
        }

        /// <summary>
        /// Removes the label followed by a comma and puts a space after each comma. For label
        /// "Cafe", "Cafe,amenity=cafe,wifi" becomes "amenity=cafe, wifi". A null Info throws.
        /// </summary>
        public static void ClearPoiInfo(this Poi poi)
        {
            // This changes an Info string of an item
            poi.Info = poi.Info.Replace(poi.Label+",", "");
            poi.Info = poi.Info.Replace(",", ", ");
            poi.Info = poi.Info.Replace("  ", " ");
        }
    
        public static string GetLabelK(this IVectorMapItem item, string k)
        {
            return GetLabelK(item.Label, k);
        }

        /// <summary>
        /// Returns null for an empty label, and the whole label when it has no '=' or no key is
        /// given. Otherwise it collects the values of lines that start with k, which is a prefix
        /// match, skips any value already contained in the result, and joins them with " / ". For k
        /// "name:" and lines Berg, Mount, Berg the result is "Berg / Mount". No match gives "".
        /// </summary>
        public static string GetLabelK(string itemlabel, string k)
        {
            if (string.IsNullOrEmpty(itemlabel))
                return null;
            if (!itemlabel.Contains("="))
                return itemlabel;

            if (string.IsNullOrEmpty(k))
                return itemlabel;

            var parts = itemlabel.Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            var n = "";
            foreach (var p in parts)
            {
                if (p.StartsWith(k))
                {
                    var idx = p.IndexOf("=") + 1;
                    var pp = p.Substring(idx);
                    if (!n.Contains(pp))
                    {
                        if (!string.IsNullOrEmpty(n))
                            n += " / ";
                        n += pp;
                    }
                }
            }

            return n;
        }
    }
}
