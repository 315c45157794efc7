/*
 * Searches an online service for map nodes around a centre and turns them into waypoints. Search
 * builds one of two queries. A zero radius asks which areas contain the point. Otherwise it asks
 * for nodes within the radius, filtered by a tag expression from BuildNodeQuery. The escaped URL
 * is stored on the job, and the callback hands any XML reply to Parse. Parse walks every node
 * element, builds a Waypoint from its position and tags, filters by the job's phrase, and stops at
 * MaxResults. It always ends by passing the SearchResults to ProcessResults.
 */
using System;
using System.Linq;

using TorneLio.Db;
using TorneLio.Geo;
using static TorneLio.HelperWeb;
using System.Xml.Linq;

namespace TorneLio.Portal
{
    public class OsmPoisOverpass : IOnlinePortal
    {
        private const string UrlApi = "http://overpass.osm.rambler.ru/cgi/interpreter?";
        string IOnlinePortal.Message { get; set; }
        public int MaxResults { get; set; }


        void IOnlinePortal.Search(SearchJob thissearch)
        {

                // The radius is compared with exact equality, so only a radius of exactly 0
                // selects the containing-area query.
                if (thissearch.Radius_meter == 0)
                {
                    string range = "data=is_in({0},{1});out;";
                    thissearch.Url = UrlApi + string.Format(range, Units.FormatDouble5US(thissearch.Center.Latitude), Units.FormatDouble5US(thissearch.Center.Longitude));
                }
                else 
                {
                    string nodeBuild = BuildNodeQuery(thissearch.Key, thissearch.Phrase);
                    string url = "data=node{0}(around:{1},{2},{3});out;";
                    // For example, key "eating" with radius 500 gives
                    // data=node[amenity~'restaurant|fast food|bar'](around:500,lat,lon);out; where
                    // lat and lon are the centre's formatted coordinates.
                    thissearch.Url = UrlApi + string.Format(url, nodeBuild , thissearch.Radius_meter.ToString(),   Units.FormatDouble5US(thissearch.Center.Latitude), Units.FormatDouble5US(thissearch.Center.Longitude));
                }

                // Escaping turns the spaces inside the filter into %20, so "fast food" is sent as
                // "fast%20food".
                thissearch.Url = Uri.EscapeUriString(thissearch.Url);
                Action<DownloadResult> callbackFromCross = delegate(DownloadResult response)
                {
                    // A reply without XML passes null, not an empty SearchResults, to
                    // ProcessResults.
                    if (response.ResultAsXml != null)
                        Parse(response.ResultAsXml, thissearch);
                    else
                        thissearch.ProcessResults.Invoke(null);
                };
        }


        private void Parse(XElement allData, SearchJob thissearch)
        {
            SearchResults sr = new SearchResults(); 
            
            var xn = allData.GetDefaultNamespace();
            string phrase = "";
            if (!string.IsNullOrEmpty(thissearch.Phrase)) phrase = thissearch.Phrase.ToLower();

            var queryNotUsed = from level1 in allData.DescendantsAndSelf()
                               let osmnodes = level1.Descendants(xn + "node")
                               select new {OsmNodes = osmnodes };

            // DescendantsAndSelf yields the root first, so this picks the root. OsmNodes then
            // holds every node element below it in document order, matched in the reply's default
            // namespace.
            var query = queryNotUsed.FirstOrDefault();
            foreach (var item in query.OsmNodes)
            {
                bool contains = String.IsNullOrEmpty(phrase);
                // The name starts as the marker "0", so that a later check can tell whether a name
                // tag was seen.
                Waypoint wp = new Waypoint { Name = "0", Lat = HelperXml.XeAttributeDouble(item, "lat"), Lon = HelperXml.XeAttributeDouble(item, "lon")}; 
                string amenity = null;

                var queryNotUsed2 = (from tag in item.Descendants(xn + "tag")
                                    select tag).ToList();

                foreach (var tag in queryNotUsed2)
                {
                    string k = (string)tag.Attribute("k");
                    string v = (string)tag.Attribute("v");
                    if (k == "name") wp.Name = v;
                    else if (k == "amenity") amenity = v;
                    else
                    {
                        if (v.StartsWith("www.", StringComparison.OrdinalIgnoreCase)) v = " http://" + v;
                        else if (v.StartsWith("http", StringComparison.OrdinalIgnoreCase)) v = " " + v;
                        wp.Info += k + "=" + v + "\n";
                    }
                    // With no phrase, every node matches. Otherwise a node matches once any tag
                    // key or value contains the lower-cased phrase, including name and amenity
                    // tags and rewritten link values.
                    if (!contains) contains = k.ToLower().Contains(phrase) || v.ToLower().Contains(phrase);
                }
                // A node without a name tag takes its amenity value as its name. A node with
                // neither keeps "0" and is still listed. Only an empty name value drops a node.
                if (wp.Name == "0" & !string.IsNullOrEmpty(amenity)) wp.Name = amenity;
                if (!string.IsNullOrEmpty(wp.Name))
                {
                    if (contains)
                    {
                        sr.Marks.Add(wp);
                        // The check runs right after each add, so MaxResults 3 stops at three
                        // marks. A value of 0 or below is never hit, so all matching nodes are
                        // collected.
                        if (sr.Marks.Count == MaxResults) break;
                    }}
            }
            thissearch.ProcessResults.Invoke(sr);
        }

        private enum eTag { Accomodation=1,Eating=2,Shopping=3,Driving=4,Health=5 ,Specify_k_v=998 ,Any_k_v_name=999 }
        private string BuildNodeQuery(string key, string phrase)
        { 
            string osmArt = "";
            string nodeKey = "";
            // The key is parsed case-insensitively, by name or by number, so "eating" and "2" both
            // give Eating. An unknown name throws ArgumentException. An undefined number such as
            // "7" matches no case and yields an empty filter.
            eTag et = (eTag) Enum.Parse(typeof(eTag), key, true);
            switch (et)
            {
                // osmArt is always empty here, so appending it leaves each filter unchanged.
                case eTag.Accomodation: nodeKey = "[tourism~'camp site|caravan site|chalet|guest house|hostel|hotel|motel|information']"; nodeKey += osmArt; break;
                case eTag.Driving: nodeKey = "[amenity=fuel]";    nodeKey += osmArt; break;
                case eTag.Eating: nodeKey = "[amenity~'restaurant|fast food|bar']";   nodeKey += osmArt; break;
                case eTag.Shopping: nodeKey = "[shop]";   nodeKey += osmArt; break;
                case eTag.Health: nodeKey = "[amenity~'doctors|dentist|hospital|pharmacy|clinic']";   nodeKey += osmArt; break;
                // "[name~'.']" matches nodes whose name has at least one character.
                case eTag.Any_k_v_name: nodeKey = (!string.IsNullOrEmpty(osmArt) ? osmArt : "[name~'.']"); break;
                // The phrase is inserted as is, so "amenity=cafe" becomes "[amenity=cafe]".
                case eTag.Specify_k_v: nodeKey = "[" + phrase + "]"; break;
            }
            return nodeKey;
        }

        private void FillCategoryList(object cmbactivity, object value)
        {
        }
    }
}
