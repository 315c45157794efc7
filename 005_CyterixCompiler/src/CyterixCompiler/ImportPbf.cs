/*
 * Reads an OpenStreetMap PBF file twice and writes its points of interest and lines into the
 * VectorMap database. The first pass only counts nodes, ways and relations, reporting progress
 * from the stream position, and that node count sizes the PbfNodeCache. The second pass caches
 * every node, turns styled nodes into Poi rows, rebuilds each way from cached nodes into a Line,
 * and assembles multipolygon and route relations from Lines already stored. It therefore depends
 * on the file listing nodes before ways and ways before relations. Styles are found or created in
 * the shared dictionary by AddStyleTag, and after the pass the map is simplified, placeholder
 * lines are deleted and the database is vacuumed.
 */
using OsmSharp.IO;
using OsmSharp.Osm.PBF.Streams;
using OsmSharp.Osm.Streams;
using LanraVia;
using LanraVia.Geo;
using LanraVia.Cyterix;
using System;
using System.Collections.Generic;
using System.IO;

namespace CyterixCompiler
{
    public class ImportPbf: IProjectImporter 
    {
        /// <summary>
        /// Reset at the start of Import, so the duration in Summary covers the most recent import.
        /// </summary>
        DateTime _start = DateTime.Now;
        private int _total;
        private int _shapes;
        private long _id;
        private int _maxLevel;
        private VectorMap _vecMap;
        Dictionary<string, StyleTags> _styleTags;
        private TagMappingEx _tagMapping;
        private ReportProgressDelegate _reportProgress;        
        /// <summary>
        /// Per-import counters read by Summary. Import zeroes all of them except _maxLevelCount.
        /// _rels is counted in the first pass and incremented again for each stored relation line.
        /// </summary>
        int _nodes, _rels, _ways, _noways, _unkonwn, _errors, _z12, _maxLevelCount;
        /// <summary>
        /// Holds every node seen in the second pass so ways can turn node ids into coordinates. It
        /// is created after the first pass from the node count and disposed after simplification
        /// and again in the finally block.
        /// </summary>
        PbfNodeCache _nodeCache;

        /// <summary>
        /// The style dictionary is shared with the caller and grows as new tag combinations are
        /// met. Way and relation styles whose minimum zoom is above maxlevel are not applied.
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
            get
            {
                // Placeholder {6} is relations, passed last in the argument list; all counts use
                // the "0,0" grouping format.
                return string.Format("Done in time {0},  Nodes {1},  Ways {2},  Relations {6},  Errors {3},  Z12 {4},  ZMax {5}"
                    , (DateTime.Now - _start).ToStringDuration()
                    , _nodes.ToString("0,0")
                    , _ways.ToString("0,0")
                    , _errors.ToString("0,0")
                    , _z12.ToString("0,0")
                    , _maxLevelCount.ToString("0,0")
                    , _rels.ToString("0,0"));
            }     
        }

        /// <summary>
        /// Any exception is reported as an Info message and rethrown, including the "Cancelled" one
        /// thrown when the progress callback returns false. The node cache is disposed in every
        /// case.
        /// </summary>
        public void Import(string file, ReportProgressDelegate reportprogress)
        {
            _reportProgress = reportprogress;
            try
            {
                _start = DateTime.Now;
                var starttime = _start;
                // Local counters that pick the progress phase of the second pass; ids counts ways
                // that are stored with the placeholder flag.
                var total = 0;
                var ids = 0;
                var nodescount = 0;
                var waycount = 0;
                var relationcount = 0;
                _nodes = 0;
                _rels = 0;
                _ways = 0;
                _noways = 0;
                _unkonwn = 0;
                _errors = 0;
                _z12 = 0;
                using (var fileStreamSource = new FileStream(file, FileMode.Open, FileAccess.Read))
                using (var source = new PBFOsmStreamSource(fileStreamSource))
                {
                    // The file length is the denominator for first-pass progress. For example, 50
                    // MB read of a 200 MB file gives 25, reported as 26 because of the +1.
                    long osmGeoEnumerator = fileStreamSource.Length;
                    foreach (var osmGeo in source)
                    {
                        // Elements without an id are skipped in both passes.
                        if (osmGeo.Id != null)
                        {
                            if (osmGeo.Type == OsmSharp.Osm.OsmGeoType.Node) _nodes++;
                            else if (osmGeo.Type == OsmSharp.Osm.OsmGeoType.Way) _ways++;
                            else if (osmGeo.Type == OsmSharp.Osm.OsmGeoType.Relation) _rels++;
                            else _unkonwn++;
                            total++;

                            float p = (((float)fileStreamSource.Position) / ((float)osmGeoEnumerator)) * 100;
                            if (!_reportProgress("1/5 Read pbf", eReportStatus.Busy, (int) p + 1)) throw new Exception("Cancelled");
                        }
                    }
                }

                _nodeCache = new PbfNodeCache();
                // Init receives the node count from the first pass. A false result aborts the
                // import, using the cache's Statistics text as the message.
                if (!_nodeCache.Init(_nodes)) throw new Exception(_nodeCache.Statistics);
                _reportProgress(_nodeCache.Statistics, eReportStatus.Info, 0);

                int SQLpers = 0;
                int SQLreadloops = 0;
                // Collects lines whose Flags are non-zero after styling, together with their first
                // and last node ids, for SimplifyMap once all inserts are done.
                SimplifacionIDs simplifications = new SimplifacionIDs();
                using (var fileStreamSource = new FileStream(file, FileMode.Open, FileAccess.Read))
                {
                    using (var source = new PBFOsmStreamSource(fileStreamSource))
                    {
                        // Inserts run inside explicit transactions, which are committed and
                        // reopened once more than 10000 rows have been written since the last
                        // commit.
                        _vecMap.Connection.Execute("BEGIN TRANSACTION");
                        foreach (var osmGeo in source)
                        {
                            if (SQLpers > 10000)
                            {
                                _vecMap.Connection.Execute("COMMIT TRANSACTION");
                                _vecMap.Connection.Execute("BEGIN TRANSACTION");
                                SQLpers = 0;
                            }
                            // Forces a garbage collection every 100000 elements, counted over all
                            // element types.
                            if (SQLreadloops > 100000)
                            {
                                SQLreadloops = 0;
                                GC.Collect();
                            }
                            SQLreadloops++;
                            if (osmGeo.Id != null)
                            {
                                if (osmGeo.Type == OsmSharp.Osm.OsmGeoType.Node)
                                {
                                    nodescount++;
                                    var node = osmGeo as OsmSharp.Osm.Node;

                                    // Every node is cached, styled or not, because later ways look
                                    // up their coordinates here.
                                    _nodeCache.AddNode(node);
                                    // Returns null for unmapped or untagged nodes, and these
                                    // produce no Poi.
                                    var style = AddStyleTag(osmGeo.Tags, "pois");
                                    if (style != null)
                                    {
                                        // The Poi's Z is the style's minimum zoom, and Info holds
                                        // the full tag collection as text.
                                        Poi poi = new Poi
                                        {
                                            Id = osmGeo.Id.Value,
                                            Label = this.AllLabels(osmGeo.Tags),
                                            Info = osmGeo.Tags.ToString(),
                                            StyleId = style.Id,
                                            Lat = (float)node.Coordinate.Latitude,
                                            Lon = (float)node.Coordinate.Longitude,
                                            Z = (float) style.Z0
                                        };

                                        _vecMap.AddPoi(poi);
                                        SQLpers++;
                                    }
                                }
                                else if (osmGeo.Type == OsmSharp.Osm.OsmGeoType.Way)
                                {
                                    try
                                    {
                                        waycount++;
                                        // Per-way map of node id to node. A repeated id, as in a
                                        // closed way whose first and last ids match, is fetched
                                        // only once. Ids missing from the cache are left out of
                                        // the dictionary.
                                        Dictionary<long, OsmSharp.Osm.Node> nodes = new Dictionary<long, OsmSharp.Osm.Node>();
                                        OsmSharp.Osm.Way way = osmGeo as OsmSharp.Osm.Way;
                                        foreach (var nodeid in way.Nodes)
                                        {
                                            if (!nodes.ContainsKey(nodeid))
                                            {
                                                OsmSharp.Osm.Node node = _nodeCache.GetNode(nodeid);
                                                if (node != null)
                                                {
                                                    nodes.Add(nodeid, node);
                                                }
                                            }
                                        }
                                        var item = OsmSharp.Osm.CompleteWay.CreateFrom(way, nodes);

                                        // A null result is counted in _noways and nothing is
                                        // stored. A way whose rebuilt node list is empty is
                                        // dropped without being counted.
                                        if (item == null)
                                        {
                                            _noways++;
                                        }
                                        else if (item.Nodes != null && item.Nodes.Count > 0)
                                        {
                                            // Every way with nodes is stored, styled or not,
                                            // starting with Flags -999 and a zoom range of 31 to
                                            // 31 as placeholders. Only the styled branch can
                                            // change these values. Unstyled geometry stays
                                            // available to relations through GetLinesByIds until
                                            // the final delete.
                                            Line line = new Line()
                                            {
                                                Id = item.Id,
                                                Flags = -999,
                                                LatLons =
                                                {
                                                    Boundingbox = new BoundingBox
                                                    {
                                                        X0 = (float)item.BoundingBox.MinLon,
                                                        X1 = (float)item.BoundingBox.MaxLon,
                                                        Y0 = (float)item.BoundingBox.MinLat,
                                                        Y1 = (float)item.BoundingBox.MaxLat,
                                                        Z0 = 31,
                                                        Z1 = 31
                                                    }
                                                }
                                            };
                                            var latlons = new ListLatLon();
                                            for (int i = 0; i < item.Nodes.Count; i++)
                                            {
                                                latlons.Add(new LatLon { Lat = (float)item.Nodes[i].Coordinate.Latitude, Lon = (float)item.Nodes[i].Coordinate.Longitude });
                                            }
                                            line.LatLons = latlons;
                                            var style = AddStyleTag(item.Tags, "ways");
                                            if (style != null)
                                            {
                                                // Styles with a minimum zoom above _maxLevel are
                                                // counted, and the way keeps its placeholder values.
                                                if (style.Z0 <= _maxLevel)
                                                {
                                                    line.Label = this.AllLabels(item.Tags);
                                                    line.StyleId = style.Id;
                                                    // SetZoomAndSimplification receives both the style
                                                    // and the line. The Flags and zoom range checked
                                                    // below are whatever values it leaves on the line.
                                                    _tagMapping.SetZoomAndSimplification(style, line);

                                                    // Lines with non-zero Flags are registered for
                                                    // SimplifyMap together with the ids of their first
                                                    // and last nodes.
                                                    if (line.Flags !=0 ) simplifications.Add(line.Id, item.Nodes[0].Id.Value, item.Nodes[item.Nodes.Count - 1].Id.Value, line.Flags);
                                                    
                                                    // Narrow landuse or natural areas are hidden below
                                                    // zoom 12. A polygon spanning 0.003 degrees of
                                                    // latitude with Z0 8 gets Z0 12, while one spanning
                                                    // 0.01 degrees keeps 8. The tag test is a substring
                                                    // match on the style's joined tag text.
                                                    if (line.LatLons.Boundingbox.Y1 - line.LatLons.Boundingbox.Y0 < 0.005 && line.LatLons.Boundingbox.Z0 < 12 && (style.Tags.Contains("landuse=") || style.Tags.Contains("natural=")))
                                                    {
                                                        _z12++;
                                                        line.LatLons.Boundingbox.Z0 = 12;
                                                    }
                                                }
                                                else _maxLevelCount++;

                                            }
                                            // Lines still carrying -999 at this point are unstyled
                                            // placeholders; they are counted and still inserted.
                                            if (line.Flags == -999)
                                            {
                                                ids++;
                                            }

                                            _vecMap.AddLine(line);
                                            SQLpers++;
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        _errors++;
                                        Console.WriteLine("--- error reading " + osmGeo.Id);
                                    }
                                }
                                else if (osmGeo.Type == OsmSharp.Osm.OsmGeoType.Relation)
                                {
                                    relationcount++;
                                    var rel = (OsmSharp.Osm.Relation)osmGeo;

                                    bool valid = false;
                                    if (rel.Members != null)
                                    {
                                        // Only multipolygon and route relations that have members
                                        // become lines. Their own tags must also map to a way
                                        // style within _maxLevel.
                                        var type = GetTag(rel.Tags, "type");
                                        if (type == "multipolygon" || type == "route")
                                        {
                                            var style = AddStyleTag(osmGeo.Tags, "ways");
                                            if (style != null)
                                            {
                                                if (style.Z0 <= _maxLevel)
                                                {

                                                    Line line = new Line()
                                                    {
                                                        Id = osmGeo.Id.Value,
                                                        Label = this.AllLabels(osmGeo.Tags),
                                                        StyleId = style.Id,
                                                        Flags = 0,
                                                    };
                                                    // Outer ways form the shell. inners collects inner
                                                    // rings and, for routes only, members whose role is
                                                    // empty, forward or backward. Other roles and
                                                    // non-way members are ignored.
                                                    List<long> outers = new List<long>();
                                                    List<long> inners = new List<long>();
                                                    foreach (var member in rel.Members)
                                                    {

                                                        if (member.MemberType == OsmSharp.Osm.OsmGeoType.Way)
                                                        {
                                                            if (member.MemberRole == "outer") outers.Add(member.MemberId.Value);
                                                            else if (member.MemberRole == "inner") inners.Add(member.MemberId.Value);
                                                            else if (type == "route")
                                                            {
                                                                if (string.IsNullOrEmpty(member.MemberRole) || member.MemberRole == "forward" || member.MemberRole == "backward")
                                                                    inners.Add(member.MemberId.Value);
                                                            }
                                                        }
                                                    }

                                                    // Member geometry comes from Lines already inserted
                                                    // in this pass, so members that appear later in the
                                                    // file, or not at all, contribute nothing.
                                                    var outerways = _vecMap.GetLinesByIds(outers);
                                                    var inwaylatlons = new List<ListLatLon>();
                                                    // Closed outer rings are added unchanged. Open outer
                                                    // pieces are collected and joined into a single
                                                    // polygon by PolygonSingleFromUnsortedList.
                                                    foreach (var item in outerways)
                                                    {
                                                        if (item.LatLons.IsClosed) line.LatLons.AddList(item.LatLons);
                                                        else inwaylatlons.Add(item.LatLons);
                                                    }
                                                    var inwaylatlon = ListLatLon.PolygonSingleFromUnsortedList(inwaylatlons);
                                                    line.LatLons.AddList(inwaylatlon);


                                                    var innerways = _vecMap.GetLinesByIds(inners);
                                                    var polylatlons = new List<ListLatLon>();
                                                    foreach (var item in innerways)
                                                    {
                                                        polylatlons.Add(item.LatLons);
                                                    }
                                                    // Inner and route members are merged by
                                                    // PolyMultiFromUnsortedList and appended after the
                                                    // outer geometry.
                                                    var polylatlon = ListLatLon.PolyMultiFromUnsortedList(polylatlons);
                                                    line.LatLons.AddList(polylatlon);

                                                    // The relation is stored only when it has more than
                                                    // one point, and it takes the style's full zoom
                                                    // range.
                                                    if (line.LatLons.Count > 1)
                                                    {
                                                        line.LatLons.Boundingbox.Z0 = style.Z0;
                                                        line.LatLons.Boundingbox.Z1 = style.Z1;
                                                        _vecMap.AddLine(line);
                                                        _rels++;
                                                        valid = true;
                                                        SQLpers++;
                                                    }
                                                }
                                                else _maxLevelCount++;
                                            }
                                        }
                                    }
                                }

                                // Progress is reported at most every 5 seconds, with the phase
                                // chosen by which element types have been seen. For example,
                                // before any way is read it reports nodescount/_nodes: 500 of 2000
                                // gives 25, shown as 26.
                                DateTime check = DateTime.Now;
                                if ((check - starttime).TotalSeconds > 5)
                                {
                                    string readingMessage;
                                    float Percent;
                                    if (waycount == 0)
                                    {
                                        readingMessage = "2/5 read nodes";
                                        Percent = (((float)nodescount) / ((float)_nodes)) * 100;
                                    }
                                    else if (relationcount == 0)
                                    {
                                        readingMessage = "3/5 read ways";
                                        Percent = (((float)waycount) / ((float)_ways)) * 100;
                                    }
                                    else
                                    {
                                        readingMessage = "4/5 read relations";
                                        Percent = (((float)relationcount) / ((float)_rels)) * 100;
                                    }
                                    if (!_reportProgress(readingMessage, eReportStatus.Busy, (int)Percent + 1)) throw new Exception("Cancelled");
                                    starttime = check;
                                }
                            }
                        }
                    }
                    // After the pass the last transaction is ended and simplification runs over
                    // the registered lines. Placeholder lines with Flags -999 are then deleted,
                    // and VACUUM reclaims their space.
                    _vecMap.Connection.Execute("END TRANSACTION");
                    _vecMap.SimplifyMap(simplifications, _tagMapping.SimplificationRules, _reportProgress);
                    _nodeCache.Dispose();
                    _reportProgress("Cleaning up, vacuum", eReportStatus.Warning, 0);
                    _vecMap.Connection.Execute("DELETE FROM Lines WHERE Flags=-999");
                    _vecMap.Connection.Execute("VACUUM");
                }

            }
            catch (Exception exp)
            {
                _reportProgress(exp.CreateExeptionMessage(false), eReportStatus.Info, 0);
                throw;
            }
            finally
            {
                if (_nodeCache != null) _nodeCache.Dispose();
            }
        }

        /// <summary>
        /// Builds the label from the mapping's LabelKeys in order, adding key=value for each key
        /// with a non-empty value through HelperX.AddToString with a newline separator. For
        /// example, keys name and ref with only name set give "name=Main Street".
        /// </summary>
        private string AllLabels(OsmSharp.Collections.Tags.TagsCollectionBase tags)
        {
            string result = string.Empty;
            foreach (var key in this._tagMapping.LabelKeys)
            {
                var tag = GetTag(tags, key);
                if (!string.IsNullOrEmpty(tag)) HelperX.AddToString(ref result, "\n", key + "=" + tag);
            }
            return result;
        }


        /// <summary>
        /// Returns an empty string for a missing key, so callers can compare the result or call
        /// IsNullOrEmpty without a null check.
        /// </summary>
        private string GetTag(OsmSharp.Collections.Tags.TagsCollectionBase tags, string key)
        {
            if (tags.ContainsKey(key)) return tags[key];
            else return string.Empty;
        }

        /// <summary>
        /// Builds a style key from the lower-cased key=value pairs whose key the mapping uses,
        /// sorted and joined with ", ". For example, Name=X and Highway=Primary with only highway
        /// used give "highway=primary". GetMinZoom receives the key with a trailing comma, and a
        /// null result means no style. A known key has its Count raised; a new one gets Id =
        /// dictionary count + 1 and the mapping's maximum zoom as Z1.
        /// </summary>
        private StyleTags AddStyleTag(OsmSharp.Collections.Tags.TagsCollectionBase tags, string pois_or_ways)
        {
            // Null or empty tags never produce a style.
            if (tags == null || tags.Count == 0) return null;
            List<string> list = new List<string>();
            foreach (var tag in tags)
            {
                var key = tag.Key.ToLower();
                var value = tag.Value.ToLower();
                if (this._tagMapping.UseKey(key)) list.Add(key + "=" + value);
            }
            list.Sort();
            var style = string.Join(", ", list);
            var minzoom = this._tagMapping.GetMinZoom(style + ",", pois_or_ways);
            if (minzoom != null)
            {
                if (_styleTags.ContainsKey(style))
                {
                    _styleTags[style].Count++;
                    return _styleTags[style];
                }
                else
                {
                    int id = _styleTags.Count + 1;
                    var s = new StyleTags { Id = id, Count = 1, Z0 = minzoom.Value, Z1 = this._tagMapping.GetMaxZoom(style, pois_or_ways), Tags = style };
                    _styleTags.Add(style, s);
                    return s;
                }
            }
            else return null;
        }
    }
}
