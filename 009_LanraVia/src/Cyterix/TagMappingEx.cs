/*
 * Turns a tag-mapping XML document into zoom-range lookup tables and applies per-tag line
 * simplification rules. The constructor fills separate min and max zoom lists for ways and POIs
 * plus a population threshold list, and records every way key in UseKeys. GetMinZoom, GetMaxZoom
 * and CheckPopulation then match comma-terminated "key=value" tag strings against those lists.
 * SetZoomAndSimplification sets a Line's zoom bounds and flags from a StyleTags entry and the
 * fixed rule table. UseKeys is built lazily and shared by the constructor and UseKey.
 */
using static LanraVia.Packages.QuadeRel;
using LanraVia.Cyterix.Xml.MapsForge;
using System;
using System.Collections.Generic;
using System.IO;

namespace LanraVia.Cyterix
{
    /// <summary>
    /// One simplified-line rule: its Tag substring selects it and its Flag is written onto matching
    /// lines. MinZoomSimple is overwritten by SetZoomAndSimplification on each match.
    /// </summary>
    public class SimplificationRule
    {
        public string Tag { get; set; }
        public float MinZoomFull { get; set; }
        public float MinZoomSimple { get; set; }
        public float Resolution { get; set; }
        public int Flag { get; set; }
    }

    public class TagMappingEx
    {
        private tagmapping _tagMapping;
        /// <summary>
        /// These lists hold ("key=value", zoom) pairs in XML order, and the lookups return the
        /// first match, so earlier entries win.
        /// </summary>
        private List<Tuple<string, float>> _minZoomsPois;
        private List<Tuple<string, float>> _maxZoomsPois;
        private List<Tuple<string, float>> _minZoomsWays;
        private List<Tuple<string, float>> _maxZoomsWays;
        /// <summary>
        /// Holds ("key=value", zoomappear, population threshold) for POIs that declare a
        /// population. CheckPopulation keeps the last match rather than the first.
        /// </summary>
        private List<Tuple<string, float, int>> _minPopulation;

        /// <summary>
        /// Order matters: SetZoomAndSimplification stops at the first rule whose Tag, followed by a
        /// comma, occurs in the style tags. Some Tags contain a comma inside, so they match only
        /// when both key=value parts appear adjacent and in that order.
        /// </summary>
        private List<SimplificationRule> _simplificationRules = new List<SimplificationRule>()
        {
            new SimplificationRule { Flag=-1, MinZoomSimple = 0, MinZoomFull = 12,  Resolution = 0.0005f, Tag = "highway=motorway" },
            new SimplificationRule { Flag=-2, MinZoomSimple = 0, MinZoomFull = 12,  Resolution = 0.0005f, Tag = "highway=trunk" },
            new SimplificationRule { Flag=-4, MinZoomSimple = 0, MinZoomFull = 12,  Resolution = 0.0005f, Tag = "railway=rail" },
            new SimplificationRule { Flag=-3, MinZoomSimple = 0, MinZoomFull = 12,  Resolution = 0.0005f, Tag = "highway=primary" },
            new SimplificationRule { Flag=-5, MinZoomSimple = 0, MinZoomFull = 12,  Resolution = 0.0005f, Tag = "admin_level=2" },
            new SimplificationRule { Flag=-8, MinZoomSimple = 0, MinZoomFull = 12,  Resolution = 0.0005f, Tag = "contour_ext=elevation_major" },
            new SimplificationRule { Flag=-9, MinZoomSimple = 0, MinZoomFull = 12,  Resolution = 0.0005f, Tag = "contour_ext=elevation_medium" },

            new SimplificationRule { Flag=-11, MinZoomSimple = 0, MinZoomFull = 12,  Resolution = 0.0001f, Tag = "l_roads=001. Freeway (dual lanes/1way),surface=tar" },
            new SimplificationRule { Flag=-12, MinZoomSimple = 0, MinZoomFull = 12,  Resolution = 0.0001f, Tag = "l_roads=002. Highway (1line/2way),surface=tar" },
            new SimplificationRule { Flag=-13, MinZoomSimple = 0, MinZoomFull = 12,  Resolution = 0.0001f, Tag = "l_roads=003. National road (tar),surface=tar" },
            new SimplificationRule { Flag=-14, MinZoomSimple = 0, MinZoomFull = 12,  Resolution = 0.0001f, Tag = "l_roads=004. Main road (tar),surface=tar" },
            new SimplificationRule { Flag=-15, MinZoomSimple = 0, MinZoomFull = 12,  Resolution = 0.0001f, Tag = "l_roads=004. Main road (gravel),surface=gravel" },

            new SimplificationRule { Flag=-16, MinZoomSimple = 0, MinZoomFull = 12,  Resolution = 0.005f, Tag = "l_railway=025.  Railway" },
            new SimplificationRule { Flag=-18, MinZoomSimple = 0, MinZoomFull = 12,  Resolution = 0.005f, Tag = "l_rivers=026. River (main)" },

            new SimplificationRule { Flag=-20, MinZoomSimple = 0, MinZoomFull = 12,  Resolution = 0.005f, Tag = "a_features=041. Lake" },
        };

        public TagMappingEx(string file_content_xml)
        {
            try
            {
                // Content without this marker leaves every list null, so the lookup methods expect
                // content that contains it.
                if (file_content_xml.ContainsCaseInvariant("<tag-mapping"))
                {
                    _tagMapping = HelperX.DeserialiseXmlString<tagmapping>(file_content_xml, out Exception ex);

                    _minZoomsPois = new List<Tuple<string, float>>();
                    _maxZoomsPois = new List<Tuple<string, float>>();
                    _minZoomsWays = new List<Tuple<string, float>>();
                    _maxZoomsWays = new List<Tuple<string, float>>();
                    _minPopulation = new List<Tuple<string, float, int>>();

                    if (_tagMapping.ways != null)
                        foreach (var t in _tagMapping.ways)
                        {
                            // Keys are recorded before the enabled and renderable filters, so
                            // disabled or non-renderable ways still mark their key as used. POI
                            // keys are not recorded.
                            if (!UseKeys.ContainsKey(t.key))
                                UseKeys.Add(t.key, true);

                            // An attribute counts only when present, so a missing enabled or
                            // renderable attribute keeps the entry.
                            if (t.enabledSpecified && !t.enabled)
                                continue;
                            if (t.renderableSpecified && !t.renderable)
                                continue;

                            // A max zoom is stored only together with a min zoom, so a
                            // zoomdisappear without a zoomappear is ignored.
                            if (t.zoomappearSpecified)
                            {
                                _minZoomsWays.Add(Tuple.Create<string, float>($"{t.key}={t.value}", t.zoomappear));
                                if (t.zoomdisappearSpecified)
                                    _maxZoomsWays.Add(Tuple.Create<string, float>($"{t.key}={t.value}", t.zoomdisappear));
                            }
                        }

                    if (_tagMapping.pois != null)
                        foreach (var t in _tagMapping.pois)
                        {
                            if (t.renderableSpecified && !t.renderable)
                                continue;

                            if (t.zoomappearSpecified)
                            {
                                _minZoomsPois.Add(Tuple.Create<string, float>($"{t.key}={t.value}", t.zoomappear));
                                if (t.zoomdisappearSpecified)
                                    _maxZoomsPois.Add(Tuple.Create<string, float>($"{t.key}={t.value}", t.zoomdisappear));
                                // Population rules reuse zoomappear as the zoom to apply once the
                                // threshold is met.
                                if (t.populationSpecified)
                                    _minPopulation.Add(Tuple.Create<string, float, int>($"{t.key}={t.value}", t.zoomappear, t.population));
                            }
                        }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public List<string> LabelKeys = new List<string>()
            {
                "ref", "nat_ref", "int_ref", "addr:housenumber", "maxheight", "maxweight", "ele"
            };

        public List<SimplificationRule> SimplificationRules => _simplificationRules;


        public void SetZoomAndSimplification(StyleTags styletag, Line line)
        {
            // Rule tags are matched with a trailing comma, so the tag string must end with one.
            // This changes styletag.Tags for the caller too.
            if (!styletag.Tags.EndsWith(","))
                styletag.Tags += ",";

            // These defaults, flags 0 and the style's own zoom range, stay when no rule matches.
            line.Flags = 0;
            line.LatLons.Boundingbox.Z0 = styletag.Z0;
            line.LatLons.Boundingbox.Z1 = styletag.Z1;

            foreach (var sim in _simplificationRules)
            {
                if (styletag.Tags.Contains(sim.Tag + ","))
                {
                    // The matched rule object is shared, so its MinZoomSimple keeps the last
                    // styletag.Z0 seen.
                    sim.MinZoomSimple = styletag.Z0;
                    // Example: Z0 5 on a highway=motorway line gives 5 < 12, so the line gets flag
                    // -1 and its bounding box starts at zoom 12. With Z0 13, the flag stays 0 and
                    // Z0 stays 13.
                    if (sim.MinZoomSimple < sim.MinZoomFull)
                    {
                        line.Flags = sim.Flag;
                        line.LatLons.Boundingbox.Z0 = sim.MinZoomFull;
                    }
                    break;
                }
            }
        }

        public float? GetMinZoom(string tags, string pois_or_ways)
        {
            List<Tuple<string, float>> zoom;
            if (pois_or_ways == "pois")
                zoom = _minZoomsPois;
            else
                zoom = _minZoomsWays;

            // Matches either the exact "key=value," substring or, for a wildcard entry such as
            // "highway=*", any tag string containing "highway=". Returns null when nothing
            // matches, so the caller can fall back to another zoom.
            foreach (var t in zoom)
                if (tags.ContainsCaseInvariant($"{t.Item1},") || (t.Item1.ContainsCaseInvariant("*") && tags.ContainsCaseInvariant(t.Item1.Replace("*", ""))))
                {
                    return t.Item2;
                }
            return null;
        }

        public void CheckPopulation(string tags, string population, ref float? minzoom)
        {
            if (string.IsNullOrEmpty(population))
                return;
            // A parsable population resets minzoom to null. The last rule whose tag matches and
            // whose threshold is at or below the value then sets it: population 5000 against a
            // 1000 threshold at zoom 10 gives 10. An empty or non-numeric value leaves minzoom
            // untouched.
            if (int.TryParse(population, out int popi))
            {
                minzoom = null;
                foreach (var t in _minPopulation)
                    if (tags.ContainsCaseInvariant($"{t.Item1},") && popi >= t.Item3)
                        minzoom = t.Item2;
            }
        }

        public float GetMaxZoom(string tags, string pois_or_ways)
        {
            List<Tuple<string, float>> zoom;
            if (pois_or_ways == "pois")
                zoom = _maxZoomsPois;
            else
                zoom = _maxZoomsWays;

            // Unlike GetMinZoom, this uses case-sensitive Contains, and a wildcard "key=*" matches
            // any "key=". Subtracting 0.0001 makes the disappear zoom exclusive, so zoomdisappear
            // 14 returns 13.9999. No match returns 32.
            foreach (var t in zoom)
                if (tags.Contains($"{t.Item1},") || (t.Item1.Contains("*") && tags.Contains(t.Item1.Replace("=*", "="))))
                    return t.Item2 - 0.0001f;
            return 32;
        }

        /// <summary>
        /// Tags that shouldn't be shown in popup for user
        /// </summary>
        public static bool CheckTagShowInPopup(string tags)
        {
            // Null or empty tags are never shown, and tags containing either marker in any case
            // are hidden.
            if (string.IsNullOrEmpty(tags))
                return false;
            var dont_show = new List<string>();
            dont_show.Add("qvtrack");
            dont_show.Add("qvwp");

            foreach (var dont in dont_show)
                if (tags.ContainsCaseInvariant(dont))
                    return false;

            return true;
        }

        public Dictionary<string,bool> UseKeys
        {
            get
            {
                // Built on first access. The constructor adds way keys to this same dictionary, so
                // its contents depend on which mapping was loaded.
                if (_useKeys == null)
                {
                    _useKeys = new Dictionary<string, bool>();
                    _useKeys.Add("building",true);
                    _useKeys.Add("highway",true);
                    _useKeys.Add("landuse",true);
                    _useKeys.Add("natural",true);
                    _useKeys.Add("waterway",true);
                    _useKeys.Add("tunnel",true);
                    _useKeys.Add("railway",true);
                    _useKeys.Add("amenity",true);
                    _useKeys.Add("access",true);
                    _useKeys.Add("leisure",true);
                    _useKeys.Add("area",true);
                    _useKeys.Add("power",true);
                    _useKeys.Add("contour_ext",true);
                    _useKeys.Add("lock",true);
                    _useKeys.Add("military",true);
                    _useKeys.Add("sport",true);
                    _useKeys.Add("tourism",true);
                    _useKeys.Add("admin_level",true);
                    _useKeys.Add("public_transport",true);
                    _useKeys.Add("aeroway",true);
                    _useKeys.Add("bridge",true);
                    _useKeys.Add("tracktype",true);
                    _useKeys.Add("network",true); 
                    _useKeys.Add("hknetwork",true); 
                    _useKeys.Add("sac_scale",true);
                    _useKeys.Add("man_made",true);
                    _useKeys.Add("barrier",true);
                    _useKeys.Add("route",true);
                    _useKeys.Add("oneway",true);
                    _useKeys.Add("piste",true);
                    _useKeys.Add("aerialway",true);
                    _useKeys.Add("boundary",true);
                    _useKeys.Add("historic",true);
                    _useKeys.Add("place",true);
                    _useKeys.Add("denomination",true);
                    _useKeys.Add("religion",true);
                    _useKeys.Add("shop",true);
                    _useKeys.Add("information",true);
                    _useKeys.Add("mtb_scale",true);
                    _useKeys.Add("cycle_node",true);
                    _useKeys.Add("hike_node",true);
                    _useKeys.Add("wood",true);
                    _useKeys.Add("mtb_scale_uphill",true);
                    _useKeys.Add("via_ferrata_flag", true);
                    _useKeys.Add("surface", true);
                    _useKeys.Add("smoothness", true);
                    _useKeys.Add("population", true);
                    _useKeys.Add("layer", true);
                    _useKeys.Add("viaduct", true);
                }
                return _useKeys;
            }
        }

        Dictionary<string, bool> _useKeys;

        public bool UseKey(string key)
        {
            // Unknown keys return false and known keys return their stored flag; every entry added
            // in this class is true.
            return UseKeys.ContainsKey(key) && UseKeys[key];
        }
    }
}
