/*
 * Looks up places on Wikidata's SPARQL endpoint inside a box around the search center and turns
 * the JSON answer into waypoint marks. Search checks radius and center, fills a query template
 * with box corners, language and an optional label filter, adds a LIMIT, stores the URL on the job
 * and passes the downloaded text to ParseData. ParseData deserializes into the nested binding
 * classes, builds one mark per distinct place, prefers an article in a supported culture, and
 * writes description plus links as HTML. Download and parse failures are reported through
 * ErrorMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Localization;
using System.Threading.Tasks;

namespace LanraVia.Portal
{
    public class Wikidata : IOnlinePortal
    {
        /// <summary>
        /// Holds the same key as the single entry in Categories.
        /// </summary>
        public static List<string> DefaultCategories = new List<string> { "wikidatalocations"};

        public string Description => "Wikibase Online Datenbank";

        public List<Category> Categories => new List<Category>() {
            new Category { Key = "wikidatalocations" , Label = "Wikidata locations", Icon = "wikidata"}
            };

        /// <summary>
        /// This is an explicit interface implementation, so it can only be called through an
        /// IOnlinePortal reference.
        /// </summary>
        async Task<SearchResults> IOnlinePortal.Search(SearchJob thissearch)
        {
            // Placeholders {0}–{5} are filled with string.Replace rather than string.Format,
            // because the literal braces of the SPARQL blocks would make Format throw. cornerWest
            // gets West/South and cornerEast gets East/North, both in WKT longitude-then-latitude
            // order. A place with several Wikipedia articles returns one row per article.
            string sparqlQuery = @"SELECT DISTINCT ?place ?placeLabel ?placeDescription ?location ?article WHERE
{
  SERVICE wikibase:box
  {
     ?place wdt:P625 ?location.
     bd:serviceParam wikibase:cornerWest 'Point({0} {1})'^^geo:wktLiteral.
     bd:serviceParam wikibase:cornerEast 'Point({2} {3})'^^ geo:wktLiteral.
  }
  SERVICE wikibase:label
  { 
      bd:serviceParam wikibase:language '[AUTO_LANGUAGE],en,fr,es,{4}'. 
      ?place schema:description ?placeDescription ; rdfs:label ?placeLabel. 
  }
  ?place(wdt:P31/wdt:P279*) wd:Q618123.
  ?article schema:about ?place.
  FILTER REGEX(STR(?article), '.wikipedia.org/wiki/').
  {5}
}";

            // A zero radius or an invalid center is rejected before any request is built.
            if (thissearch.Radius_meter == 0 || !Coordinate.IsCoordinateOk(thissearch.Center))
            {
                return new SearchResults() { ErrorMessage = AppResources.SarchErrorNoArea };
            }

            // Exactly 100000 m is still accepted; only larger radii are refused.
            if (thissearch.Radius_meter > 100000)
            {
                return new SearchResults() { ErrorMessage = "Area is limited to less then 100km" };
            }

            LocationArea area = new LocationArea(thissearch.Center, thissearch.Radius_meter);

            string query = sparqlQuery.Replace("{0}", Units.FormatDouble5US(area.West));
            query = query.Replace("{1}", Units.FormatDouble5US(area.South));
            query = query.Replace("{2}", Units.FormatDouble5US(area.East));
            query = query.Replace("{3}", Units.FormatDouble5US(area.North));
            query = query.Replace("{4}", AppResources.ResourceLanguage);
            if (!string.IsNullOrEmpty(thissearch.Phrase))
            {
                // Lowercasing matches lcase(?placeLabel) in the filter. Backslashes are doubled
                // before quotes are escaped, so the backslash added for a quote is not doubled
                // again: O'Hare becomes o\'hare.
                string escapedPhrase = thissearch.Phrase.ToLower().Replace("\\", "\\\\").Replace("'", "\\'");
                query = query.Replace("{5}", string.Format("FILTER CONTAINS(lcase(?placeLabel), '{0}').", escapedPhrase));
            }
            else
            {
                // Without this, a literal {5} would stay in the query text.
                query = query.Replace("{5}", "");
            }

            // This overrides whatever MaxResults the caller set.
            thissearch.MaxResults = 1000; // hard coded, due to long query time
            query = query + " LIMIT " + thissearch.MaxResults.ToString();

            // The whole query is percent-encoded so it travels as a single query parameter value.
            string phrase = AppSettings.UrlWikidata + "/sparql?format=json&query=" + System.Uri.EscapeDataString(query);
            thissearch.Url = phrase;


            HelperWeb.DownloadResult result = await HelperWeb.DownloadAsyncResult(thissearch.Url, HelperWeb.eWhat.text);
            SearchResults data;

            // A timeout is recognized only by searching the response text for TimeoutException;
            // any other failure passes through the download's own message.
            if (!result.IsOk)
            {
                data = new SearchResults()
                {
                    ErrorMessage = result.ResultAsString.Contains("TimeoutException") ? "Timeout, please simplify query to get less results" : result.ErrorMessage
                };
            }
            else
            {
                data = ParseData(result.ResultAsString, thissearch.Phrase);
            }

            // Copying Tag lets the caller match these results to its job.
            data.Tag = thissearch.Tag;


            return data;
        }


        /// <summary>
        /// Strips "Point(" and ")" and splits on a space. Only exactly two parts are parsed; any
        /// other shape returns the default Coordinate. Example: "Point(13.12 52.36)" gives
        /// longitude 13.12 and latitude 52.36.
        /// </summary>
        private LanraVia.Geo.Coordinate ParseLocation(string location)
        {
            //// POINT(13.1252561 52.3611551)
            LanraVia.Geo.Coordinate coordinate = new Coordinate();

            string[] locs = location.Replace("Point(", "").Replace(")", "").Split(' ');
            if (locs.Length == 2)
            {
                coordinate.Longitude = LanraVia.Geo.Units.StringToDouble(locs[0]);
                coordinate.Latitude = LanraVia.Geo.Units.StringToDouble(locs[1]);
            }
            return coordinate;
        }



        /// <summary>
        /// These classes follow the shape of the SPARQL JSON result: head.vars and
        /// results.bindings, where each binding holds type/value objects per selected variable.
        /// </summary>
        public class Rootobject
        {
            public Head head { get; set; }
            public Results results { get; set; }
        }

        public class Head
        {
            public string[] vars { get; set; }
        }

        public class Results
        {
            public Binding[] bindings { get; set; }
        }

        public class Binding
        {
            public Place place { get; set; }
            public Location location { get; set; }
            public Article article { get; set; }
            public Placelabel placeLabel { get; set; }
            public Placedescription placeDescription { get; set; }
        }

        public class Place
        {
            public string type { get; set; }
            public string value { get; set; }
        }

        public class Article
        {
            public string type { get; set; }
            public string value { get; set; }
        }

        public class Location
        {
            public string datatype { get; set; }
            public string type { get; set; }
            public string value { get; set; }
        }

        public class Placelabel
        {
            public string xmllang { get; set; }
            public string type { get; set; }
            public string value { get; set; }
        }

        public class Placedescription
        {
            public string xmllang { get; set; }
            public string type { get; set; }
            public string value { get; set; }
        }


        private SearchResults ParseData(string json, string filter)
        {
            SearchResults x = new SearchResults();
            x.Marks = new List<Db.IMarkEx>();
            try
            {
                var search = JsonConvert.DeserializeObject<Rootobject>(json,
                    new JsonSerializerSettings
                    {
                        TypeNameHandling = TypeNameHandling.None,
                        NullValueHandling = NullValueHandling.Ignore
                    });

                // Rows are reduced to distinct place URIs, so a place that came back once per
                // article still produces a single mark.
                var allplaces = search.results.bindings.Select(b => b.place.value).Distinct().ToList();

                foreach (var qurl in allplaces)
                {

                    Binding data = null;
                    string culreInfo = null;
                    foreach (var cul in LanraVia.Localization.LocalizedStrings.AllSupportedCultures)
                    {
                        data = search.results.bindings.FirstOrDefault(b => b.place.value == qurl && b.article.value.Contains("/" + cul + "."));
                        if (data != null)
                        {
                            culreInfo = cul;
                            break;
                        }
                    }

                    // When no culture matches, the first row for the place is used and culreInfo
                    // stays null, so Source becomes just "@wikidata/".
                    if (data == null)
                    {
                        data = search.results.bindings.FirstOrDefault(b => b.place.value == qurl);
                    }


                    // Info starts as the description, or as an empty string when the description
                    // is missing.
                    var mark = new LanraVia.Db.PoiMark
                    {
                        Coordinate = ParseLocation(data.location.value),
                        Name = data.placeLabel.value,
                        Symbol = "wikidata",
                        Source = "@wikidata/" + culreInfo,
                        Info = string.IsNullOrEmpty(data.placeDescription?.value) ? "" : data.placeDescription.value
                    };

                    // Append link in html or text format to additional info...
                    var article = data.article?.value;
                    List<string> additionalInfo = new List<string>();
                    if (!string.IsNullOrEmpty(article))
                    {
                        additionalInfo.Add(HelperX.HtmlLink(article, "Wikipedia", false));
                    }
                    additionalInfo.Add(HelperX.HtmlLink(qurl, "Wkidata", false));
                    if (additionalInfo.Count > 0)
                    {
                        // The links are joined with <p>. The description's newlines become <br>,
                        // and the whole text is wrapped in <html>.
                        string addInfo = string.Join("<p>", additionalInfo.ToArray());
                        mark.Info = string.Format("<html>{0}<p>{1}</html>",
                                                               mark.Info.Replace("\n", "<br>"), addInfo);
                    }

                    // The PoiMark is wrapped in a WaypointEx before it is added to the Marks list
                    // of IMarkEx.
                    var way = new Db.WaypointEx(mark);
                    x.Marks.Add(way);
                }
            }
            catch (Exception ex)
            {
                x.ErrorMessage = HelperX.CreateExeptionMessage(ex);
            }

            return x;

        }
    }
}
