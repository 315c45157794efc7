/*
 * Converts an OSM PBF or XML extract into a VectorMap database by reading the same file twice. The
 * first pass only counts nodes, ways and relations, which sizes the node cache and gives the later
 * progress percentages their totals. The second pass caches every node's coordinates, turns styled
 * nodes into POIs, rebuilds way geometry from the cache into lines, and assembles multipolygon and
 * route relations from lines already written in that pass. New tag combinations found by
 * AddStyleTag are appended to the caller's style dictionary. Afterwards the map is simplified,
 * placeholder lines are deleted and the database is vacuumed.
 */
using OsmSharp;
using OsmSharp.Complete;
using OsmSharp.Streams;
using OsmSharp.Tags;
using LanraVia;
using LanraVia.Geo;
using LanraVia.Cyterix;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CyterixCompiler
{
    /// <summary>
    /// Import resets most counters at its start, but _maxLevelCount is never reset, so its value
    /// accumulates across Import calls on one instance.
    /// </summary>
    public class ImportPbf : IProjectImporter
    {
        private long _id;
        private int _total;
        private VectorMap _vecMap;
        private Dictionary<string, StyleTags> _styleTags;
        private TagMappingEx _tagMapping;
        private int _maxLevel;
        private int _nodes;
        private int _rels;
        private int _ways;
        private int _noways;
        private int _unkonwn;
        private int _shapes=0;
        private int _errors;
        private int _z12;
        /// <summary>
        /// Source of ids for contour pieces written by AddElevation; it is pre-incremented, so the
        /// first id handed out is 120000000001.
        /// </summary>
        private long _elevationID = 120000000000;
        /// <summary>
        /// Counts styled ways and relations whose style minimum zoom is above _maxLevel, so they
        /// are not written as styled lines.
        /// </summary>
        private int _maxLevelCount;

        /// <summary>
        /// The style dictionary is not copied; AddStyleTag adds entries to it and increments their
        /// counts in place.
        /// </summary>
        public ImportPbf(Dictionary<string, StyleTags> styletags, VectorMap vecmap, int maxlevel, TagMappingEx tagmapping)
        {
            _vecMap = vecmap;
            _styleTags = styletags;
            _maxLevel = maxlevel;
            _tagMapping = tagmapping;
        }

        public string Summary
        {
            // The duration runs from _start, which Import resets; relations go in placeholder {6}.
            // _rels holds the first-pass relation count plus one for each relation written in the
            // second pass.
            get { return string.Format("Done in time {0},  Nodes {1},  Ways {2},  Relations {6},  Errors {3},  Z12 {4},  ZMax {5}", Units.ToStringDuration(DateTime.Now - _start), _nodes.ToString("0,0"), _ways.ToString("0,0"), _errors.ToString("0,0"), _z12.ToString("0,0"), _maxLevelCount.ToString("0,0"), _rels.ToString("0,0")); }
        }

        private OsmStreamSource GetSource(string file, Stream stream)
        {
            // The extension is matched case-insensitively. Any other extension returns null, and
            // the foreach over that source in Import then throws a NullReferenceException, which
            // the outer handler reports and rethrows.
            string x = Path.GetExtension(file).ToLower();
            if (x == ".pbf") return new PBFOsmStreamSource(stream);
            else if (x == ".osm") return new XmlOsmStreamSource(stream);
            else return null;
        }

        /// <summary>
        /// Set at construction so that Summary has a start time before Import runs.
        /// </summary>
        DateTime _start=DateTime.Now;
        ReportProgressDelegate _reportProgress;

        /// <summary>
        /// Holds node coordinates during the second pass so that ways, which carry only node ids,
        /// can be turned into geometry; it is disposed on both the success path and the failure
        /// path.
        /// </summary>
        PbfNodeCache _nodeCache;

        public void Import(string file, ReportProgressDelegate reportprogress)
        {
            _reportProgress = reportprogress;
            try
            {
                _start = DateTime.Now;
                var start = _start;
                // Counts elements with an id in the first pass and is used only to throttle
                // progress reports.
                int cnt = 0;
                int counter = 0;
                string status;
                int counter_nodes = 0;
                int counter_ways = 0;
                int counter_rels = 0;

                _nodes = 0;
                _rels = 0;
                _ways = 0;
                _noways = 0;
                _unkonwn = 0;
                _errors = 0;
                _z12 = 0;
                using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read))
                using (OsmStreamSource source = GetSource(file, fs))
                {
                    long filemax = fs.Length;
                    // Elements without an Id are skipped in both passes and are left out of all
                    // counts.
                    foreach (OsmGeo osmGeo in source)
                    {
                        if (osmGeo.Id != null)
                        {
                            if (osmGeo.Type == OsmGeoType.Node)
                            {
                                _nodes++;
                            }
                            else if (osmGeo.Type == OsmGeoType.Way)
                            {
                                _ways++;
                            }
                            else if (osmGeo.Type == OsmGeoType.Relation)
                            {
                                _rels++;
                            }
                            else
                            {
                                _unkonwn++;
                            }
                            cnt++;
                            // Every 100000 elements, progress is the share of the file's bytes
                            // read so far. The +1 keeps it at least 1, e.g. 0.4% is reported as 1.
                            if (cnt % 100000 == 0)
                            {
                                float percent = ((float)fs.Position / (float)filemax) * 100;
                                // A callback returning false aborts the import through this
                                // exception, which the outer catch reports and rethrows.
                                if (!_reportProgress("1/5 Read pbf", eReportStatus.Info, (int)percent + 1))
                                    throw new Exception("Cancelled");
                            }
                        }
                    }
                }

                _nodeCache = new PbfNodeCache();
                // The cache is sized from the first-pass node count; if Init fails, its statistics
                // text becomes the exception message.
                if (!_nodeCache.Init(_nodes))
                    throw new Exception(_nodeCache.Statistics);
                _reportProgress(_nodeCache.Statistics, eReportStatus.Good);

                int transcnt = 0;
                int gc_counter = 0;

                // Collects the ids and end node ids of ways that need simplification; SimplifyMap
                // consumes it after the pass.
                SimplifacionIDs simplificationIDs = new SimplifacionIDs();

                // The file is opened again because the stream source is read forward only once per
                // enumeration.
                using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read))
                {
                    using (OsmStreamSource source = GetSource(file, fs))
                    {
                        _vecMap.Connection.Execute("BEGIN TRANSACTION");
                        foreach (OsmGeo osmGeo in source)
                        {
                            // transcnt counts database writes. After more than 10000 of them the
                            // transaction is committed and a new one begins, which keeps each
                            // transaction bounded.
                            if (transcnt > 10000)
                            {
                                _vecMap.Connection.Execute("COMMIT TRANSACTION");
                                _vecMap.Connection.Execute("BEGIN TRANSACTION");
                                transcnt = 0;
                            }
                            // Forces a collection after each 100001 elements of any type, styled
                            // or not.
                            if (gc_counter > 100000)
                            {
                                gc_counter = 0;
                                GC.Collect();
                            }
                            gc_counter++;

                            if (osmGeo.Id != null)
                            {
                                if (osmGeo.Type == OsmGeoType.Node)
                                {
                                    counter_nodes++;

                                    Node node = osmGeo as Node;
                                    // Every node is cached, tagged or not, because ways need the
                                    // coordinates of their untagged member nodes.
                                    _nodeCache.AddNode(node);

                                    // A node becomes a POI only when its tags resolve to a "pois"
                                    // style; the POI's Z is that style's minimum zoom.
                                    StyleTags poistag = AddStyleTag(osmGeo.Tags,  "pois");
                                    if (poistag != null)
                                    {
                                        Poi poi = new Poi
                                        {
                                            Id = osmGeo.Id.Value,
                                            Label = FirstLabel(osmGeo.Tags),
                                            Info = GetTagInfo(osmGeo.Tags),
                                            StyleId = poistag.Id,
                                            Lat = (float)node.Latitude.Value,
                                            Lon = (float)node.Longitude.Value,
                                            Z = (float)poistag.Z0
                                        };
                                        _vecMap.AddPoi(poi);
                                        transcnt++;
                                    }
                                }
                                else if (osmGeo.Type == OsmGeoType.Way)
                                {
                                    counter_ways++;
                                    try
                                    {
                                        // Filled from the cache with each distinct node id of the
                                        // way. Ids not found in the cache are left out, and if
                                        // CreateComplete then throws, the exception is swallowed
                                        // and the way counts as _noways.
                                        NodeSource nodesource = new NodeSource();

                                        Way way = osmGeo as Way;
                                        foreach (long nodeID in way.Nodes)
                                        {
                                            if (!nodesource.ContainsKey(nodeID))
                                            {
                                                Node node = _nodeCache.GetNode(nodeID);
                                                if (node != null)
                                                {
                                                    nodesource.Add(nodeID,node);
                                                }
                                            }
                                        }

                                        CompleteWay x = null;
                                        try
                                        {
                                            x = way.CreateComplete(nodesource);
                                        }
                                        catch (Exception)
                                        {
                                        }

                                        if (x == null)
                                        {
                                            _noways++;
                                        }
                                        else if (x.Nodes != null && x.Nodes.Length != 0)
                                        {
                                            // -999 marks a line without a usable way style unless
                                            // SetZoomAndSimplification below changes Flags. Such
                                            // lines are still written so that relation assembly
                                            // can load their geometry by id, and they are deleted
                                            // by this Flags value after the pass.
                                            Line line = new Line() { Id = x.Id, Flags = -999 };
                                            line.LatLons.Boundingbox = new BoundingBox()
                                            {
                                                Z0 = 31,
                                                Z1 = 31
                                            };

                                            ListLatLon ll = new ListLatLon();
                                            // Coordinates are copied as floats in the way's node
                                            // order, and the new list replaces the line's LatLons.
                                            for (int i = 0; i < x.Nodes.Length; i++)
                                            {
                                                ll.Add(new LatLon() { Lat = (float)x.Nodes[i].Latitude.Value, Lon = (float)x.Nodes[i].Longitude.Value });
                                            }
                                            line.LatLons = ll;

                                            // A way can produce both a POI and a line; the POI
                                            // sits at the centre of the bounding box of the way's
                                            // points.
                                            StyleTags poistag = AddStyleTag(x.Tags,  "pois");
                                            if (poistag != null)
                                            {
                                                Poi poi = new Poi
                                                {
                                                    Id = osmGeo.Id.Value,
                                                    Label = FirstLabel(osmGeo.Tags),
                                                    Info = GetTagInfo(osmGeo.Tags),
                                                    StyleId = poistag.Id,
                                                    Lat = (float)line.LatLons.Boundingbox.CenterY,
                                                    Lon = (float)line.LatLons.Boundingbox.CenterX,
                                                    Z = (float)poistag.Z0
                                                };
                                                _vecMap.AddPoi(poi);
                                            }

                                            StyleTags waytag = AddStyleTag(x.Tags,  "ways");
                                            if (waytag != null)
                                            {
                                                // If the style's minimum zoom is above _maxLevel,
                                                // the line keeps no label or style and is counted in
                                                // _maxLevelCount instead.
                                                if (waytag.Z0 <= _maxLevel)
                                                {
                                                    line.Label = AllLabels(x.Tags);
                                                    line.StyleId = waytag.Id;

                                                    _tagMapping.SetZoomAndSimplification(waytag, line);
                                                    // Any non-zero Flags value left by
                                                    // SetZoomAndSimplification registers the way
                                                    // together with its first and last node ids for
                                                    // SimplifyMap.
                                                    if (line.Flags != 0)
                                                        simplificationIDs.Add(line.Id, x.Nodes[0].Id.Value, x.Nodes[x.Nodes.Length - 1].Id.Value, line.Flags);

                                                    // Small landuse or natural areas get a minimum zoom
                                                    // of at least 12. For example, Y0 48.100 and Y1
                                                    // 48.103 give a span of 0.003, below 0.005, so a Z0
                                                    // of 8 becomes 12 and _z12 counts the change.
                                                    if (line.LatLons.Boundingbox.Y1 - line.LatLons.Boundingbox.Y0 < 0.005 && line.LatLons.Boundingbox.Z0 < 12 && (waytag.Tags.Contains("landuse=") || waytag.Tags.Contains("natural=")))
                                                    {
                                                        _z12++;
                                                        line.LatLons.Boundingbox.Z0 = 12;
                                                    }
                                                }
                                                else
                                                    _maxLevelCount++;
                                            }


                                            if (line.Flags == -999)
                                                counter++;

                                            // Only lines with Flags 0 are checked for elevation
                                            // tags; those go through AddElevation, which splits
                                            // and renumbers them. Every other line, including -999
                                            // placeholders, is written under the way's own id.
                                            if (line.Flags == 0)
                                            {
                                                if (x.Tags.ContainsKey("elevation") || x.Tags.ContainsKey("ele") || x.Tags.ContainsKey("contour") || x.Tags.ContainsKey("contour_ext"))
                                                {
                                                    AddElevation(line);
                                                }
                                                else
                                                {
                                                    _vecMap.AddLine(line);
                                                }
                                            }
                                            else
                                            {
                                                _vecMap.AddLine(line);
                                            }

                                            transcnt++;
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        // Any exception while handling a way is counted in _errors
                                        // and logged with the way id, and the import moves on to
                                        // the next element.
                                        _errors++;
                                        System.Console.WriteLine("--- error reading "+osmGeo.Id.ToString());
                                    }
                                }
                                else if (osmGeo.Type == OsmGeoType.Relation)
                                {
                                    counter_rels++;
                                    Relation r = (Relation)osmGeo;

                                    if (r.Members != null)
                                    {
                                        // A relation without a type tag yields an empty string
                                        // here, so it is skipped like any other type.
                                        string type = GetTag(r.Tags, "type");

                                        if (type == "multipolygon" || type== "route")
                                        {
                                            StyleTags ways = AddStyleTag(r.Tags, "ways");
                                            if (ways != null)
                                            {
                                                if (ways.Z0 <= _maxLevel)
                                                {
                                                    Line line = new Line();
                                                    line.Id = r.Id.Value;
                                                    line.Label = AllLabels(r.Tags);
                                                    line.StyleId = ways.Id;
                                                    line.Flags = 0;

                                                    // Outer-role ways go to the outer list. Inner-role
                                                    // ways go to the inner list, and for routes so do
                                                    // ways with an empty, forward or backward role, so
                                                    // route segments are joined by the same multi-part
                                                    // step as inner rings. Other roles and non-way
                                                    // members are ignored.
                                                    List<long> wayidsOuter = new List<long>();
                                                    List<long> wayidsInner= new List<long>();

                                                    foreach (RelationMember re in r.Members)
                                                    {
                                                        if (re.Type == OsmGeoType.Way)
                                                        {
                                                            if (re.Role == "outer")
                                                            {
                                                                wayidsOuter.Add(re.Id);
                                                            }
                                                            else if (re.Role == "inner")
                                                            {
                                                                wayidsInner.Add(re.Id);
                                                            }
                                                            else if (type == "route")
                                                            {
                                                                if (string.IsNullOrEmpty(re.Role) || re.Role== "forward" || re.Role== "backward")
                                                                {
                                                                    wayidsInner.Add(re.Id);
                                                                }

                                                            }
                                                        }

                                                    }

                                                    // Member geometry is read back from lines written
                                                    // earlier in this pass, placeholders included, so it
                                                    // depends on ways coming before relations in the
                                                    // file. Members with no stored line contribute
                                                    // nothing.
                                                    var ouermembers = _vecMap.GetLinesByIds(wayidsOuter);
                                                    List<ListLatLon> unsortedOuter = new List<ListLatLon>();
                                                    // Closed outer rings are appended unchanged; open
                                                    // outer pieces are gathered and joined into a single
                                                    // polygon below.
                                                    foreach (var member in ouermembers)
                                                        if (member.LatLons.IsClosed)
                                                        {
                                                            line.LatLons.AddList(member.LatLons);
                                                        }
                                                        else
                                                            unsortedOuter.Add(member.LatLons);

                                                    ListLatLon ll = ListLatLon.PolygonSingleFromUnsortedList(unsortedOuter);
                                                    line.LatLons.AddList(ll);

                                                    var innermembers = _vecMap.GetLinesByIds(wayidsInner);
                                                    List<ListLatLon> innerWays = new List<ListLatLon>();
                                                    foreach (var member in innermembers)
                                                    {
                                                        innerWays.Add(member.LatLons);
                                                    }
                                                    // Inner and route pieces are combined into a
                                                    // multi-part list and appended after the outer
                                                    // geometry.
                                                    ListLatLon li = ListLatLon.PolyMultiFromUnsortedList(innerWays);
                                                    line.LatLons.AddList(li);

                                                    // The relation is written only when more than one
                                                    // point was collected. Its zoom range comes directly
                                                    // from the style with Flags 0, so it is neither
                                                    // registered for simplification nor treated as a
                                                    // placeholder.
                                                    if (line.LatLons.Count > 1)
                                                    {
                                                        line.LatLons.Boundingbox.Z0 = ways.Z0;
                                                        line.LatLons.Boundingbox.Z1 = ways.Z1;
                                                        _vecMap.AddLine(line);
                                                        _rels++;
                                                        transcnt++;
                                                    }

                                                }
                                                else
                                                    _maxLevelCount++;
                                            }
                                        }

                                    }
                                }

                                var end = DateTime.Now;
                                // Progress is checked after each element but reported at most
                                // every five seconds. The phase is inferred from which counters
                                // are still zero, which assumes the file lists nodes, then ways,
                                // then relations. For example, 300000 of 1200000 ways gives 25,
                                // reported as 26.
                                if ((end - start).TotalSeconds > 5)
                                {
                                    float percent;
                                    if (counter_ways == 0)
                                    {
                                        status = "2/5 read nodes";
                                        percent = ((float)counter_nodes / (float)_nodes) * 100;
                                    }
                                    else if (counter_rels == 0)
                                    {
                                        status = "3/5 read ways";
                                        percent = ((float)counter_ways / (float)_ways) * 100;
                                    }
                                    else
                                    {
                                        status = "4/5 read relations";
                                        percent = ((float)counter_rels / (float)_rels) * 100;
                                    }
                                    if (!_reportProgress(status, eReportStatus.Info, (int)percent + 1))
                                        throw new Exception("Cancelled");
                                    start = end;
                                }
                            }
                        }
                    }
                    // Closes the last open batch before simplification reads from the database.
                    _vecMap.Connection.Execute("END TRANSACTION");
                    // Uses the collected way ids and the mapping's simplification rules, reporting
                    // progress through the same callback.
                    _vecMap.SimplifyMap(simplificationIDs, _tagMapping.SimplificationRules,_reportProgress);
                    _nodeCache.Dispose();


                    _reportProgress("Cleaning up, vacuum", eReportStatus.Warning);
                    // Placeholder lines are removed only after relation assembly and
                    // simplification have had access to them; VACUUM then reclaims the freed
                    // space.
                    _vecMap.Connection.Execute("DELETE FROM Lines WHERE Flags=" + (int)-999);
                    _vecMap.Connection.Execute("VACUUM");
                }

            }
            catch (Exception ex)
            {
                // Every failure, cancellation included, is passed to the callback as a message and
                // then rethrown to the caller.
                _reportProgress(HelperX.CreateExeptionMessage(ex), eReportStatus.Good);
                throw;
            }
            finally
            {
                if (_nodeCache!=null)
                {
                    _nodeCache.Dispose();
                }
            }

        }

        /// <summary>
        /// For each key in LabelKeys whose value is non-empty, adds "key=value" in LabelKeys order,
        /// with newline as the separator; the result is an empty string when no key matches.
        /// </summary>
        private string AllLabels(TagsCollectionBase tags)
        {
            string result = string.Empty;
            foreach (var tag in _tagMapping.LabelKeys)
            {
                string name = GetTag(tags, tag);
                if (!string.IsNullOrEmpty(name))
                {
                    HelperX.AddToString( ref result, "\n", $"{tag}={name}");
                }
            }
            return result;
        }

        private string FirstLabel(TagsCollectionBase tags)
        {
            // Only the name tag is used; a missing name gives an empty string.
            string tag = "name";
            return GetTag(tags, tag);
        }

        private string GetTagInfo(TagsCollectionBase tags)
        {
            // All tags are kept unfiltered and in their original case, joined by commas, e.g.
            // "amenity=cafe,name=Blue".
            List<string> list = new List<string>();
            foreach(Tag tag in tags)
                list.Add($"{tag.Key}={tag.Value}");
            return string.Join(",", list);
        }

        

        private string GetTag(TagsCollectionBase tags, string key)
        {
            // A missing key gives an empty string rather than null, so callers can compare against
            // literals or use IsNullOrEmpty.
            if (tags.ContainsKey(key))
                return tags[key];
            return string.Empty;
        }





        /// <summary>
        /// Builds a normalized tag string and returns the shared StyleTags for it when the mapping
        /// yields a minimum zoom for that string as a POI or way; otherwise returns null. Empty or
        /// null tag collections return null straight away.
        /// </summary>
        private StyleTags AddStyleTag(TagsCollectionBase tags, string pois_or_ways)
        {
            if (tags == null || tags.Count == 0) return null;

            List<string> tagslist = new List<string>();
            foreach (Tag tag in tags)
            {
                // Keys and values are lowercased so that style matching does not depend on case.
                string key = tag.Key.ToLower();
                string value = tag.Value.ToLower();


                // Population values are rounded down to coarse buckets so that towns of similar
                // size share one style key. For example, 1234567 becomes "1200000", 250000 becomes
                // "200000", 45678 becomes "40000", 3500 becomes "3000", 150 becomes "100", and
                // anything below 100 becomes "90". Non-numeric values stay unchanged.
                if (key == "population")
                {
                    int val;
                    if (int.TryParse(value, out val))
                    {
                        if (val >= 1000000)
                            value = value.Substring(0, 2) + "00000";
                        else if (val >= 100000)
                            value = value.Substring(0, 1) + "00000";
                        else if (val >= 10000)
                            value = value.Substring(0, 1) + "0000";
                        else if (val >= 1000)
                            value = value.Substring(0, 1) + "000";
                        else if (val >= 100)
                            value = value.Substring(0, 1) + "00";
                        else value = "90";
                    }
                }

                // Only keys accepted by UseKey contribute; the sort below makes the result
                // independent of tag order, e.g. "name=x, highway=primary" reduces to
                // "highway=primary" if UseKey rejects name.
                if (_tagMapping.UseKey(key))
                {
                    tagslist.Add(key + "=" + value);
                }
            }
            tagslist.Sort();

            string tagstr = string.Join(", ", tagslist);
            // GetMinZoom receives the string with a trailing comma, while GetMaxZoom and the
            // dictionary key use it without one.
            float? z0 = _tagMapping.GetMinZoom(tagstr + ",", pois_or_ways);
            // CheckPopulation receives the raw population value, not the rounded one, and can
            // change z0 through the ref parameter.
            _tagMapping.CheckPopulation(tagstr, tags.GetValue("population"), ref z0);

            if (z0.HasValue)
            {
                // The key is the tag string alone, so a string first seen as a POI keeps that
                // entry's Z0 and Z1 when it is later looked up for ways.
                if (_styleTags.ContainsKey(tagstr))
                {
                    _styleTags[tagstr].Count++;
                    return _styleTags[tagstr];
                }
                else
                {
                    // Ids are Count+1, so they run 1, 2, 3… as long as entries are only added
                    // here; reusing an entry increments its Count.
                    int id = _styleTags.Count + 1;
                    StyleTags stag = new StyleTags()
                    {
                        Id = id,
                        Count = 1,
                        Z0 = z0.Value,
                        Z1 = _tagMapping.GetMaxZoom(tagstr, pois_or_ways),
                        Tags = tagstr,
                    };
                    _styleTags.Add(tagstr, stag);
                    return stag;
                }
            }
            return null;
        }

        private void AddElevation(Line line)
        {
            // Lines with more than 50 points are split by Cut(50), and each piece gets a fresh
            // elevation id. The same Line instance is reassigned and passed to AddLine for every
            // piece.
            if (line.LatLons.Count> 50)
            {
                foreach (var ll in line.LatLons.Cut(50))
                {
                    line.Id = ++_elevationID;
                    line.LatLons = ll;
                    _vecMap.AddLine(line);
                }
            }
            else
            {
                // Short contour lines are written whole but still take an elevation id in place of
                // the way id.
                line.Id = ++_elevationID;
                _vecMap.AddLine(line);
            }
        }

        
    }
}
