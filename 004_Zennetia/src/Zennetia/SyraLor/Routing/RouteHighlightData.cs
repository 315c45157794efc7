/*
 * Describes a route to highlight and turns it into a Route, either from stops held inline or by
 * downloading CSV text from a URL. GetRouteData picks the source by whether DataUrl is set. The
 * CSV path reads a route header row, one route row, a stop header row, and then one stop per
 * remaining line. Column labels are matched to the nested sink classes through two static
 * dictionaries filled once by the static constructor. Strategy and access keys come from the
 * instance in both cases, and every line read is passed to the logger.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using Support;
using Zennetia.SyraLor.Diagnostics;
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.Routing
{
    [JSONSerializable]
    public class RouteHighlightData
    {
        [Serialize, OptionalMember]
        private String DataUrl;

        [Serialize, OptionalMember]
        public RouteStop[] Stops;

        [Serialize, OptionalMember]
        private RoutingStrategy Strategy;

        [Serialize, OptionalMember]
        public DateTime CurrentTime;

        /// <summary>
        /// Starts as an empty array, so an instance whose keys are never set holds no keys rather
        /// than null.
        /// </summary>
        private uint[] _customRoutingAccessKeys = new uint[0];

        /// <summary>
        /// Shared by every instance and filled only in the static constructor; keyed by each sink's
        /// Label so a CSV header cell can be looked up by its text.
        /// </summary>
        private static Dictionary<string, ISink<Route>> RouteDataItems = new Dictionary<string, ISink<Route>>();
        private static Dictionary<string, ISink<RouteStop>> RouteStopDataItems = new Dictionary<string, ISink<RouteStop>>();

        private RouteHighlightData()
        {
        }

        static RouteHighlightData()
        {
            // Dictionary.Add throws on a repeated label, so each label within one dictionary must
            // be unique or the type fails to initialize.
            AddCSVDataItem(RouteDataItems, new StartTimeColumn());

            AddCSVDataItem(RouteStopDataItems, new LatColumn());
            AddCSVDataItem(RouteStopDataItems, new LonColumn());
            AddCSVDataItem(RouteStopDataItems, new TimeSincePreviousStopColumn());
            AddCSVDataItem(RouteStopDataItems, new SpeedColumn());
            AddCSVDataItem(RouteStopDataItems, new HeadingColumn());
            AddCSVDataItem(RouteStopDataItems, new IgnitionOnColumn());
        }

        public RouteHighlightData(string dataUrl, RoutingStrategy strategy)
            : this(dataUrl, strategy, null)
        { }

        public RouteHighlightData(string dataUrl, RoutingStrategy strategy, string[] customRoutingAccessKeys)
        {
            this.DataUrl = dataUrl;
            this.Strategy = strategy;
            this.CustomRoutingAccessKeys = customRoutingAccessKeys;
        }

        /// <summary>
        /// Flattens the remote route's optional Start and End around its inner stops into one
        /// array.
        /// </summary>
        internal RouteHighlightData(RemoteRoute rt)
        {
            int stopsCount = rt.Stops.Length;
            // Example: 3 inner stops with Start and End both set give totalCount 5, with Start at
            // index 0, the inner stops at 1 to 3 and End at 4; with Start null the inner stops are
            // copied from index 0.
            int stopStartOffset = (rt.Start == null) ? 0 : 1;
            int stopEndOffset = (rt.End == null) ? 0 : 1;
            int totalCount = stopsCount + stopStartOffset + stopEndOffset;

            var stops = new RouteStop[totalCount];
            if (rt.Start != null)
                stops[0] = rt.Start;

            rt.Stops.CopyTo(stops, (rt.Start != null) ? 1 : 0);

            if (rt.End != null)
                stops[totalCount - 1] = rt.End;

            Stops = stops;
            Strategy = rt.Strategy;
            CurrentTime = rt.CurrentTime;

            CustomRoutingAccessKeys = rt.CustomRoutingAccessKeys;
        }

        /// <summary>
        /// Serialized as strings, but held internally as a uint array; each get builds a new string
        /// array through the Route conversion helpers.
        /// </summary>
        [OptionalMember, Serialize]
        private String[] CustomRoutingAccessKeys
        {
            get
            {
                return Route.ConvertCustomRoutingAccessKeysToStrings(_customRoutingAccessKeys);
            }
            set
            {
                _customRoutingAccessKeys = Route.ConvertCustomRoutingAccessKeysFromStrings(value);
            }
        }

        /// <summary>
        /// With DataUrl set, the stops and current time come only from the downloaded CSV and the
        /// inline Stops are ignored.
        /// </summary>
        internal Route GetRouteData(ILogger logger, Guid requestId)
        {
            var result = new Route();

            if (DataUrl != null)
            {
                var logStr = new StringBuilder();

                String NewLine = System.Environment.NewLine;
                
                logStr.Append("Guid requestId = " + requestId.ToString());
                logStr.Append(NewLine);

                try
                {
                    var request = (HttpWebRequest)WebRequest.Create(DataUrl);
                    // Lets gzip or deflate encoded responses be read as plain text without extra
                    // handling.
                    request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                    using (var response = (HttpWebResponse)request.GetResponse())
                    using (var stream = response.GetResponseStream())
                    using (var reader = new StreamReader(stream))
                    {

                    // Row numbers are 1-based and go up after every line, so the parser is given
                    // the file line it is working on.
                    var parseRowNum = 1;

                    // The first line is the route header; its cells are matched against the route
                    // columns, currently only StartTime.
                    String curLine = reader.ReadLine();
                    logStr.Append(curLine);
                    logStr.Append(NewLine);
                    var columns = CSVParser.ParseColumnRow(RouteDataItems, curLine, parseRowNum);
                    parseRowNum++;

                    // Parse data row
                    curLine = reader.ReadLine();
                    logStr.Append(curLine);
                    logStr.Append(NewLine);
                    CSVParser.ParseDataRow(columns, curLine, result, parseRowNum);
                    parseRowNum++;

                    // Record column data

                    curLine = reader.ReadLine();
                    logStr.Append(curLine);
                    logStr.Append(NewLine);
                    // The third line is the stop header, and its column mapping is reused for
                    // every stop row below.
                    var stopColumns = CSVParser.ParseColumnRow(RouteStopDataItems, curLine, parseRowNum);
                    parseRowNum++;

                    // Parse RouteStop data rows
                    while (!reader.EndOfStream)
                    {
                        RouteStop stop = new RouteStop();

                        curLine = reader.ReadLine();
                        logStr.Append(curLine);
                        logStr.Append(NewLine);
                        CSVParser.ParseDataRow(stopColumns, curLine, stop, parseRowNum);

                        result.AddStopAtEnd(stop);

                        parseRowNum++;
                    }
                    }
                }
                catch (Exception e)
                {
                    logStr.Append(e.GetType().Name + ": " + e.Message);
                    logStr.Append(NewLine);
                    logStr.Append(e.StackTrace);
                    logStr.Append(NewLine);

                    // When the remote service fails the request is logged with the reason, and the
                    // failure goes on to the caller instead of an empty or partial route.
                    throw;
                }
                finally
                {
                    // Runs on both success and failure, so each request writes one log entry
                    // holding the request id, the lines read so far and any exception.
                    logger.Incoming(logStr.ToString());
                }
            }
            else
            {
                // Only used when there is no URL: the route takes the stops and time held by this
                // instance.
                result.Stops = Stops;
                result.CurrentTime = CurrentTime;
            }

            // Applied after either branch, since the CSV has no columns for strategy or access
            // keys.
            result.Strategy = Strategy;
            result.CustomRoutingAccessKeys = this.CustomRoutingAccessKeys;

            return result;
        }

        private static void AddCSVDataItem<T>(Dictionary<String, ISink<T>> dictionary, ISink<T> item)
        {
            dictionary.Add(item.Label, item);
        }

        #region CSVData
        #region Routes
        private class StartTimeColumn : ISink<Route>
        {
            public string Label { get { return "StartTime"; } }
            public bool IsEnabled { get { return true; } }

            public void Assign(Route theRoute, string data)
            {
                // The cell is read as a tick count, the DateTime unit of 100 nanoseconds.
                theRoute.CurrentTime = new DateTime(long.Parse(data));
            }
        }
        #endregion
        #region RouteStops
        private class LatColumn : ISink<RouteStop>
        {
            public string Label { get { return "Lat"; } }
            public bool IsEnabled { get { return true; } }

            public void Assign(RouteStop theStop, string data)
            {
                // Replaces only the latitude and keeps the current longitude, so Lat and Lon
                // columns can appear in either order; the invariant format means "47.5" reads as
                // 47.5 in any culture.
                theStop.Location = new LatLon(float.Parse(data, NumberFormatInfo.InvariantInfo), theStop.Location.Lon);
            }
        }
        private class LonColumn : ISink<RouteStop>
        {
            public string Label { get { return "Lon"; } }
            public bool IsEnabled { get { return true; } }

            public void Assign(RouteStop theStop, string data)
            {
                // Mirror of the latitude sink: keeps the current latitude and replaces only the
                // longitude.
                theStop.Location = new LatLon(theStop.Location.Lat, float.Parse(data, NumberFormatInfo.InvariantInfo));
            }
        }
        private class TimeSincePreviousStopColumn : ISink<RouteStop>
        {
            public string Label { get { return "TimeSincePreviousStop"; } }
            public bool IsEnabled { get { return true; } }

            public void Assign(RouteStop theStop, string data)
            {
                // The value must be a whole number; a decimal such as "1.5" makes int.Parse throw.
                theStop.TimeSincePreviousStop = int.Parse(data, NumberFormatInfo.InvariantInfo);
            }
        }
        private class SpeedColumn : ISink<RouteStop>
        {
            public string Label { get { return "Speed"; } }
            public bool IsEnabled { get { return false; } }

            public void Assign(RouteStop theStop, string data)
            {
                // A blank cell leaves Speed at whatever value the stop already had instead of
                // failing to parse.
                if (data.Length > 0)
                    theStop.Speed = float.Parse(data, NumberFormatInfo.InvariantInfo);
            }
        }
        private class HeadingColumn : ISink<RouteStop>
        {
            public string Label { get { return "Heading"; } }
            public bool IsEnabled { get { return false; } }

            public void Assign(RouteStop theStop, string data)
            {
                // As with speed, a blank cell is skipped and Heading keeps its existing value.
                if (data.Length > 0)
                    theStop.Heading = float.Parse(data, NumberFormatInfo.InvariantInfo);
            }
        }
        /// <summary>
        /// Registered so an IgnitionOn header has a matching sink, but its cell values are never
        /// written to the stop.
        /// </summary>
        private class IgnitionOnColumn : ISink<RouteStop>
        {
            public string Label { get { return "IgnitionOn"; } }
            public bool IsEnabled { get { return false; } }

            public void Assign(RouteStop theStop, string data)
            {
                // Do nothing for the time being.
            }
        }
        #endregion
        #endregion
    }
}
