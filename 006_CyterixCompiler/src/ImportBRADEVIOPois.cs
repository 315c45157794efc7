/*
 * Turns one BRADEVIOPois record into a Poi, or into null when the record is filtered out, has no
 * matching style or has no spat_id. CreatePoi builds an attribute string from subcategory,
 * category and an optional icon name. AddStyleTag then checks that string against the tag mapping
 * and reuses or creates a StyleTags entry. The style dictionary, tag mapping and render theme come
 * from the caller and are changed in place: style counts are raised, new styles are added and
 * icons are registered. Icon files are looked up in a fixed folder, and a missing numbered icon
 * may be created there by copying its base icon.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LanraVia;
using TatukGIS.NDK;
using LanraVia.Cyterix;
using SQLite;
using OsmSharp.Streams;
using LanraVia.Geo;
using OsmSharp;
using OsmSharp.Streams.Filters;
using OsmSharp.Db;
using LanraVia.Db;

namespace CyterixCompiler
{
    public class ImportBRADEVIOPois
    {
        /// <summary>
        /// Shared with the caller and keyed by the full tag string; new style ids are derived from
        /// its entry count.
        /// </summary>
        Dictionary<string, StyleTags> _styleTags;
        TagMappingEx _tagMapping;
        RenderThemeEx _renderThemeex;

        /// <summary>
        /// Only the references are stored, so every change made here shows up in the caller's
        /// dictionary, mapping and theme.
        /// </summary>
        public ImportBRADEVIOPois(Dictionary<string, StyleTags> styletags, TagMappingEx tagmapping, RenderThemeEx renderthemeex)
        {
            _styleTags = styletags;
            _tagMapping = tagmapping;
            _renderThemeex = renderthemeex;
        }
        public Poi CreatePoi(BRADEVIOPois t4apoi)
        {
            // Records whose category contains "exclude" produce no Poi.
            if (t4apoi.category.ContainsCaseInvariant("exclude"))
                return null;

            // Records whose name matches this filter are dropped as well.
            if (t4apoi.name.ContainsCaseInvariant("dillman"))
                return null;

            // This writes the default back into the caller's record; type is not read again in
            // this class.
            if (string.IsNullOrEmpty(t4apoi.type))
                t4apoi.type = "POI";
            
            // For example, subcat "camp" and category "lodging" give "camp_lodging", which becomes
            // part of the style key.
            string attributes = t4apoi.subcat + "_" + t4apoi.category;
            
            // Path.GetFileName returns null for a null pic_url, so a record without a picture
            // skips the icon handling; "icons/tent_3.png" gives "tent_3.png".
            string iconfile = Path.GetFileName(t4apoi.pic_url);
            if (!string.IsNullOrEmpty(iconfile))
            {
                // übergangsweise: wo die Icons herkommen
                string iconfolder = @"n:\Alex_Work\Demo-Vektorkarten-Produkte\BRADEVIO\V13003_Tracks4Africa_2021\cyterix\icons_30_96dpi\";
                string originalpath = Path.Combine(iconfolder, iconfile);
                // When the numbered icon is missing, a trailing "_number" before the extension is
                // removed and the base icon is tried instead.
                if (!File.Exists(originalpath))
                {
                    // hack: "_numeric" is not existing, remove!
                    if (iconfile.Contains("_"))
                    {
                        // Trace for "tent_3.png": i is 4 and j is 8, the text between them is "3"
                        // and parses, so "_3" is removed and "tent.png" is tried.
                        int i = iconfile.LastIndexOf('_');
                        int j = iconfile.LastIndexOf('.');
                        // If the underscore comes after the last dot, or there is no dot, the
                        // number runs to the end of the name.
                        if (j < i)
                            j = iconfile.Length;
                        int n = 0;
                        // The j == i + 1 case covers an empty number, as in "tent_.png", where
                        // only the underscore is removed.
                        if (int.TryParse(iconfile.Substring(i + 1, j - i - 1), out n) || j == i + 1)
                        {
                            string hackpath = Path.Combine(iconfolder, iconfile.Remove(i, j - i));
                            if (File.Exists(hackpath))
                            {
                                // The base icon is copied under the numbered name, overwriting any
                                // file there, so later lookups of the numbered name succeed.
                                File.Copy(hackpath, originalpath, true);
                            }
                        }
                    }
                }

                // The icon name becomes part of the style key, so the same category with different
                // icons gives separate styles, e.g. "camp_lodging, icon=tent_3.png".
                attributes += ", icon=" + iconfile;
                _renderThemeex.AddIcon(iconfile);
            }

            // The road and speed classes are passed as zero. A null result means the tag mapping
            // gave no minimum zoom, and then no Poi is built.
            StyleTags st = AddStyleTag("points", attributes, 0, 0, "pois");
            if (st is object)
            {
                var xy = new LatLon() { Lat = t4apoi.y_coord, Lon = t4apoi.x_coord };
                string info = t4apoi.descript;
                // Joining with a space and trimming keeps a single present part clean; when both
                // parts are empty, the category line is left out.
                string cat = (t4apoi.subcat + " " + t4apoi.category).Trim();
                if (!string.IsNullOrEmpty(cat))
                {
                    // Each present field is added as its own key=value line after the description.
                    HelperX.AddToString(ref info, Environment.NewLine, "categorie=" + cat);
                }
                if (!string.IsNullOrEmpty(t4apoi.address))
                {
                    HelperX.AddToString(ref info, Environment.NewLine, "address=" + t4apoi.address);
                }
                if (!string.IsNullOrEmpty(t4apoi.email))
                {
                    HelperX.AddToString(ref info, Environment.NewLine, "email=" + t4apoi.email);
                }
                if (!string.IsNullOrEmpty(t4apoi.phone))
                {
                    HelperX.AddToString(ref info, Environment.NewLine, "phone=" + t4apoi.phone);
                }
                if (!string.IsNullOrEmpty(t4apoi.website))
                {
                    HelperX.AddToString(ref info, Environment.NewLine, "website=" + t4apoi.website);
                }
                // Only records with a spat_id become a Poi. The first character is dropped and the
                // rest is parsed, so "P1234" gives Id 1234; a non-numeric rest makes int.Parse
                // throw.
                if (!string.IsNullOrEmpty(t4apoi.spat_id))
                {
                    Poi poi = new Poi()
                    {
                        Id = int.Parse(t4apoi.spat_id.Substring(1)),
                        Label = t4apoi.name,
                        StyleId = st.Id,
                        Lat = xy.Lat,
                        Lon = xy.Lon,
                        Z = (float)st.Z0,
                        Info = info.ToHtml()
                    };
                    return poi;
                }
            }
            // Reached when no style matched or spat_id was empty.
            return null;
        }
        /// <summary>
        /// Trims both parts and joins them as key=value, so "points" and "camp_lodging" give
        /// "points=camp_lodging".
        /// </summary>
        string MakeTags(string attribute1, string attribute2, int roadclass, int speedclass)
        {
            return attribute1.Trim() + "=" + attribute2.Trim();
        }

        StyleTags AddStyleTag(string attribute1, string attribute2, int roadclass, int speedclass, string pois_or_ways)
        {
            string tags = MakeTags(attribute1, attribute2, roadclass, speedclass);
            // The minimum zoom is looked up with a trailing comma added to the tags, while the
            // maximum zoom below is looked up without it.
            float? zmin = _tagMapping.GetMinZoom(tags + ",", pois_or_ways);
            if (zmin.HasValue)
            {
                // A repeated tag string reuses the same StyleTags instance, so every Poi with
                // these tags shares one StyleId, and Count tracks how many used it.
                if (_styleTags.ContainsKey(tags))
                {
                    _styleTags[tags].Count++;
                    return _styleTags[tags];
                }
                // Ids are 1-based and follow the dictionary size: with two styles present, the
                // next one gets id 3. This relies on entries only ever being added.
                int id = _styleTags.Count + 1;
                StyleTags st = new StyleTags() { Id = id, Count = 1, Z0 = zmin.Value, Z1 = _tagMapping.GetMaxZoom(tags, pois_or_ways), Tags = tags };
                _styleTags.Add(tags, st);
                return st;
            }
            return null;
        }
    }
}
