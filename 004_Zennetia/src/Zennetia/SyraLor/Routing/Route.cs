/*
 * Wraps two route implementations behind one public routing object: a local contraction-hierarchy
 * route and a remote route. Every call that changes the route is applied to both so they stay in
 * step. This covers stops, start, end, strategy, vehicle, time and connection settings. Reads,
 * calculations, rendering and hit testing go through InternalRoute, which picks the local route
 * when the calling thread's current repository is a LocalRepository and the remote one otherwise.
 * Constraints, route progress, speed limits and network export exist only on the local side and
 * yield empty or default values in remote mode. The class also loads routes from CSV and XML,
 * writes XML and JSON, and disposes both inner routes.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Web;
using System.Xml;
using Support;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Internal.Routing;
using Zennetia.SyraLor.Concurrency;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Internal.Routing.ContractionHierarchy;
using Zennetia.SyraLor.Navigation;
using Zennetia.SyraLor.Repositories;
using Zennetia.SyraLor.Traffic;
using Zennetia.SyraLor.Util;

namespace Zennetia.SyraLor.Routing
{
    /// <summary>
    /// Public route facade that also renders itself on a map and answers mouse hit tests. Its
    /// mutators write to both inner routes and its queries read whichever one InternalRoute
    /// selects, so both must exist before any member is used.
    /// </summary>
    [JSONSerializable]
    public class Route : IRoute, IMapRenderer, IMapMouseHandler, IDisposable
    {
         
        #region Private Members

        /// <summary>
        /// Inner route used when the calling thread's repository is not local. It receives every
        /// mutation the local route receives, except constraints, bonded links and
        /// contraction-hierarchy behaviour flags.
        /// </summary>
        RemoteRoute remote;
        /// <summary>
        /// Inner route used when the calling thread's repository is a LocalRepository. It also
        /// holds the constraints, bonded links and route progress that the remote side lacks.
        /// </summary>
        LocalRoute local;

        public static int MemoryLimit;

        #endregion

        #region Constructors

        /// <summary>
        /// The license check runs first, so an unlicensed caller gets its exception before either
        /// inner route is built. Both inner routes start empty.
        /// </summary>
        public Route ()
        {
            SyraLorLicense.CheckCanRoute();
            local = new ContractionHierarchyRoute();
            remote = new RemoteRoute();
        }

       
        /// <summary>
        /// Same license check as the default constructor. The same start and end stop objects are
        /// handed to both inner routes.
        /// </summary>
        public Route(RouteStop start, RouteStop end)
        {
            SyraLorLicense.CheckCanRoute();
            local = new ContractionHierarchyRoute(start, end);
            remote = new RemoteRoute(start, end);
        }

        #endregion

        #region Rendering

        /// <summary>
        /// The route draws in all three labelling phases: before labels, with labels and after
        /// labels.
        /// </summary>
        public RenderMode RequiredRendermodes
        {
            get
            {
                return RenderMode.PreLabelling | RenderMode.Labelling | RenderMode.PostLabelling;
            }
        }

        /// <summary>
        /// Delegates drawing to the inner route for the current thread's repository, so the same
        /// Route can render differently depending on which thread calls it.
        /// </summary>
        public void Render(System.Drawing.Graphics graphics, RenderContext rc)
        {
            InternalRoute.Render(graphics, rc);
        }

        #endregion

        #region IMapMouseHandler Members

        public MapMouseEventsHandler MapMouseEventsHandler
        {
            get { return InternalRoute.MapMouseEventsHandler; }
        }

        /// <summary>
        /// Hit testing is forwarded to the active inner route, and the handler it returns, possibly
        /// null, is passed back unchanged.
        /// </summary>
        public IMapMouseHandler HitTest(int x, int y, IMap aMap)
        {
            return InternalRoute.HitTest(x, y, aMap);
        }

        #endregion

        /// <summary>
        /// Turns access-key strings into numeric keys one by one. A null array becomes an empty
        /// result. A string that parses as an integer is cast to uint; in an unchecked context,
        /// "-1" becomes 4294967295. A non-numeric string shorter than two characters, including an
        /// empty one, becomes 0. Otherwise the first two ASCII bytes are packed little-endian and
        /// the rest are ignored. For example, "AB" gives (66 &lt;&lt; 8) + 65 = 16961, and "ABC"
        /// gives the same value.
        /// </summary>
        internal static uint[] ConvertCustomRoutingAccessKeysFromStrings(string[] customRoutingAccessKeys)
        {
            customRoutingAccessKeys = customRoutingAccessKeys ?? new string[0];

            return ArrayUtils.ConvertAll<string, uint>(customRoutingAccessKeys, new Converter<string, uint>(key =>
            {
                int value;
                if (ParseHelpers.TryParseInt(key, out value))
                {
                    return (uint)value;
                }
                else if (key.Length < 2)
                {
                    return 0;
                }
                else
                {
                    // Non-ASCII characters are encoded by ASCII as '?', so they contribute the
                    // value 63 to the key.
                    var bytes = System.Text.Encoding.ASCII.GetBytes(key);
                    return ((uint)bytes[1] << 8) + bytes[0];
                }
            }));
        }

        /// <summary>
        /// Reverse direction for display or storage: each key is written as its decimal number. A
        /// key built from two letters therefore comes back as digits, not the original letters;
        /// "AB" returns as "16961".
        /// </summary>
        internal static string[] ConvertCustomRoutingAccessKeysToStrings(uint[] customRoutingAccessKeys)
        {
            return ArrayUtils.ConvertAll<uint, string>(customRoutingAccessKeys, new Converter<uint, string>(key =>
            {
                return key.ToString();
            }));
        }

        /// <summary>
        /// Loads a route from a CSV file, the columns required in the CSV are <code>Lat</code>, <code>Lon</code>, 
        /// <code>TimeSincePreviousStop</code>, <code>Speed</code> and <code>Heading</code>. 
        /// This uses the first line in the csv file to find which column is which.
        /// </summary>
        /// <remarks>Note, this will clear the current route</remarks>
        public void LoadRouteHighlightFromCsv(String csvFilename)
        {
            // The route is cleared before the file is even opened. If reading or parsing fails,
            // the route stays empty rather than keeping its old stops.
            Clear();
            var stops = new List<RouteStop>();
            try
            {
                string[] line;
                using (var sr = new StreamReader(new FileStream(csvFilename, FileMode.Open, FileAccess.Read)))
                {
                    // The whole file is read at once and split on both CR and LF. A CRLF file
                    // therefore produces an empty entry between each pair of real lines; the
                    // blank-line check below skips these.
                    line = sr.ReadToEnd().Split('\r', '\n');
                }
                // The header is split on plain commas. Header cells may be bare or wrapped in
                // double quotes, which GetColumn handles. Data cells are converted exactly as
                // split.
                var columns = line[0].Split(',');
                int latIdx = GetColumn(columns, "Lat");
                int lonIdx = GetColumn(columns, "Lon");
                int timeIdx = GetColumn(columns, "TimeSincePreviousStop");
                int speedIdx = GetColumn(columns, "Speed");
                int headingIdx = GetColumn(columns, "Heading");
                // Row 0 is the header, so data starts at index 1. A row with too few cells, or a
                // value that Convert cannot parse in the current culture, throws and aborts the
                // whole load.
                for (int i = 1; i < line.Length; i++)
                {
                    if (line[i].Trim().Length == 0) continue;
                    string[] parts = line[i].Split(',');

                    var stop = new RouteStop(Convert.ToDouble(parts[latIdx]), Convert.ToDouble(parts[lonIdx]));
                    // TimeSincePreviousStop must be an integer string. A value such as "12.5"
                    // fails Convert.ToInt32 and aborts the load.
                    stop.TimeSincePreviousStop = Convert.ToInt32(parts[timeIdx]);
                    stop.Speed = (float)Convert.ToDouble(parts[speedIdx]);
                    stop.Heading = (float)Convert.ToDouble(parts[headingIdx]);
                    stops.Add(stop);
                }
            }
            catch (Exception e)
            {
                var ex = new Exception("Failed to load route stops from csv.", e);
                throw ex;
            }
            // Stops are added only after the whole file has parsed, so a bad row anywhere leaves
            // the route with no stops at all. Each stop is appended to both inner routes in file
            // order.
            foreach (RouteStop stop in stops)
            {
                AddStopAtEnd(stop);
            }
        }

        /// <summary>
        /// Finds a header column by exact, case-sensitive match. The bare name is tried first, then
        /// the name wrapped in double quotes. The error message shows the quoted form, because that
        /// was the last attempt.
        /// </summary>
        private static int GetColumn(string[] columns, string column)
        {
            int index = Array.IndexOf(columns, column);
            if (index < 0)
            {
                column = "\"" + column + "\"";
                index = Array.IndexOf(columns, column);
                if (index < 0)
                {
                    throw new IOException(string.Format("Can't find column {0}", column));
                }
            }
            return index;
        }


        #region Customer Property Getters/Setters

        /// <summary>
        /// Write-only and local-only: bonded links go to the local route and are never passed to
        /// the remote one.
        /// </summary>
        public IList<ulong> BondedLinks
        {
            set { local.BondedLinks = value; }
        }
    
        #endregion


        #region properties

        /// <summary>
        /// Chooses the inner route per call from the current thread's repository, not once per
        /// instance. Two threads with different repositories can therefore see different stops,
        /// results or strategies from the same Route. Most getters and every Calculate and
        /// GetDirections overload read through here.
        /// </summary>
        internal IRoute InternalRoute
        {
            get
            {
                if (Repository.CurrentThreadRepository is LocalRepository) return local;
                return remote;
            }
        }

        #endregion

        #region Serializable Props




        [Serialize, OptionalMember]
        public VehicleSpec VehicleSpec
        {
            // Reads from the active inner route, while the setter writes both. Mixing threads with
            // different repository types still sees the same spec, as long as it was set through
            // this property.
            get { return InternalRoute.VehicleSpec; }
            set
            {
                local.VehicleSpec  = value;
                remote.VehicleSpec = value;
            }
        }

        [Serialize, OptionalMember]
        public DateTime CurrentTime
        {
            get { return InternalRoute.CurrentTime; }
            set
            {
                local.CurrentTime  = value;
                remote.CurrentTime = value;
            }
        }

        [Serialize, OptionalMember]
        public string[] CustomRoutingAccessKeys
        {
            get
            {
                // Returns the array last assigned here, not a value read back from either inner
                // route. Its default is an empty array, never null unless null is assigned.
                return _customRoutingAccessKeys;
            }
            set
            {
                _customRoutingAccessKeys = value;
                // Both null checks let this setter run even if an inner route is not yet assigned.
                // In that case the value is kept only in the backing field.
                if (local != null)
                {
                    local.CustomRoutingAccessKeys = _customRoutingAccessKeys;
                }
                if (remote != null)
                {
                    remote.CustomRoutingAccessKeys = _customRoutingAccessKeys;
                }
            }
        }
        
        string[] _customRoutingAccessKeys = new string[0];

        #endregion

        #region Serialization

        public void FromXml(XmlNode doc)
        {
            // Clears both inner routes first, so loading replaces the route rather than merging
            // into it.
            Clear();

            VehicleSpec vehicleSpec;
            // Accepts either a VehicleType or a VehicleSpec child, whichever XPath finds first in
            // document order. When a VehicleType element is found, the whole document node is also
            // passed in; with neither element, an automobile spec is used.
            XmlNode node = doc.SelectSingleNode ("VehicleType|VehicleSpec");
            if (node == null)
            {
                vehicleSpec = new VehicleSpec {VehicleType = VehicleType.Auto};
            }
            else if (node.Name == "VehicleType")
            {
                vehicleSpec = VehicleSpec.FromXml(node, doc);
            }
            else
            {
                vehicleSpec = VehicleSpec.FromXml(node);
            }

            // An InvalidLicenseException from setting the vehicle is swallowed. The rest of the
            // XML still loads, and the route keeps whatever vehicle spec it had before.
            try
            {
                VehicleSpec = vehicleSpec;
            } catch (InvalidLicenseException)
            {
            }


            node = doc.SelectSingleNode("StartTime");
            if ( node != null )
            {
                // The ticks attribute is read as UTC, matching ToXmlString, which writes
                // ToUniversalTime ticks. A missing ticks attribute throws a null reference.
                CurrentTime = new DateTime(long.Parse(node.Attributes["ticks"].Value), DateTimeKind.Utc);
            }

            node = doc.SelectSingleNode("UseTollRoads");
            if ( node != null )
            {
                // This flag is applied to the strategy in place at this moment. If a Strategy
                // element appears later in the XML, the whole strategy is replaced and this flag
                // goes with it.
                Strategy.UseTollRoads = bool.Parse(node.InnerText);
            }

            node = doc.SelectSingleNode("Start");
            if ( node != null )
            {
                var start = new RouteStop(node);
                // Start and End go through their property setters. A Start or End element that
                // built a Waypoint would throw, but RouteStop's constructor builds a plain stop
                // here.
                Start = start;
            }

            node = doc.SelectSingleNode("End");
            if ( node != null )
            {
                var end = new RouteStop(node);
                End = end;
            }
            int n = 0;
            // Stop elements become a Waypoint if they carry a Waypoint attribute, otherwise a
            // Break if they carry a Break attribute, otherwise a plain RouteStop. The attribute's
            // value is never read; only its presence counts.
            foreach (XmlNode scan in doc.SelectNodes("Stop"))
            {
                RouteStop stop;
                if (scan.Attributes.GetNamedItem("Waypoint") != null)
                {
                    stop = new Waypoint(scan);
                }
				else if (scan.Attributes.GetNamedItem("Break") != null)
				{
					stop = new Break(scan);
				}
                else
                {
                    stop = new RouteStop(scan);
                }	
                // Each stop is inserted at its position in document order without renumbering.
                // NumberStops then renumbers all stops once on both inner routes after the loop.
                AddStopNoNumber(stop, n++);
            }
            NumberStops();
            
            // The custom cost function is captured before the strategy may be replaced. It is then
            // copied onto the loaded strategy, so it survives the load. If none was set, the
            // loaded strategy's own value stays.
            var oldCCF = Strategy.CustomCostFunction;
            
            node = doc.SelectSingleNode("Strategy");
            if ( node != null )
            {
                // Assigning Strategy also calls ForceRecalculate through the property setter.
                Strategy = RoutingStrategy.FromXml(node);
            }

            if (oldCCF != null)
            {
                Strategy.CustomCostFunction = oldCCF;
            }
            
            node = doc.SelectSingleNode("Constraints");
            if ( node != null )
            {
                // Each Link element must contain FirstLinkID, StartLocation, FirstLocation and
                // EndLocation children with their attributes. A missing one throws a null
                // reference partway through, leaving earlier constraints added.
                foreach ( XmlNode scan in node.SelectNodes ( "Link" ) )
                {
                    XmlNode child = scan.SelectSingleNode("FirstLinkID");
                    ulong fromLink = ulong.Parse ( child.Attributes ["id"].Value );

                    child = scan.SelectSingleNode ( "StartLocation" );
                    var start = new LatLon ( child.Attributes ["start"].Value );

                    child = scan.SelectSingleNode("FirstLocation");
                    var firstInter = new LatLon ( child.Attributes ["first"].Value );

                    child = scan.SelectSingleNode ( "EndLocation" );
                    var end = new LatLon ( child.Attributes ["end"].Value );

                    // Constraints are rebuilt only on the local route and with an empty follow-on
                    // link list. Only the first link and three locations from the XML are used.
                    local.AddConstraint(fromLink, new List<ulong>(), start, firstInter, end);
                }
            }
        }

        /// <summary>
        /// JSON output includes the members marked Serialize, such as Start, End, Stops, Strategy
        /// and the optional vehicle, time, keys, traffic source and server settings.
        /// </summary>
        public void Serialize ( Stream outputStream )
        {
            JsonSerialization.SerializeJson ( outputStream, this );
        }

        public static Route Deserialize ( Stream inputStream )
        {
            var route = JsonSerialization.DeserializeJson<Route>(inputStream);
            return route;
        }
        
        /// <summary>
        /// Appends a single Route element under the given node. If that node is an XmlDocument it
        /// is used directly; otherwise its owner document creates the new elements.
        /// </summary>
        public void ToXmlString(XmlNode node)
        {
            XmlDocument doc;

            if (node is XmlDocument)
                doc = (XmlDocument)node;
            else
                doc = node.OwnerDocument;

            XmlElement route = doc.CreateElement("Route");

            if (route.ChildNodes.Count < 1)
            {
                // The vehicle spec is written first. Its XML element name decides which branch
                // FromXml takes when reading it back.
                VehicleSpec.ToXml(route);

                XmlElement startTime = doc.CreateElement("StartTime");
                var ticks = doc.CreateAttribute("ticks");
                // Time is stored as UTC ticks. A local DateTime is converted first, so FromXml
                // restores the same instant with DateTimeKind.Utc.
                ticks.Value = CurrentTime.ToUniversalTime().Ticks.ToString();
                startTime.SetAttributeNode(ticks);
                route.AppendChild(startTime);

                if (Start != null)
                {
                    var start = Start.GetXml(doc, "Start");
                    route.AppendChild(start);
                }
                if (End != null)
                {
                    var end = End.GetXml(doc, "End");
                    route.AppendChild(end);
                }

                // Create the Stop nodes
                for (var i = 0; i < StopCount; i++)
                {
                    var stop = GetStop(i);
                    XmlElement xmlStop = stop.GetXml(doc, "Stop");
                    route.AppendChild ( xmlStop );
                }
            }

            Strategy.ToXml(route);

            var constraints = doc.CreateElement("Constraints");

            // Constraints are read only when the active inner route is local. In remote mode the
            // Constraints element is built but never appended.
            var localRoute = InternalRoute as LocalRoute;
            if (localRoute != null && localRoute.Constraints.Count > 0)
            {
                foreach ( RoutePath2 constraint in localRoute.Constraints )
                {
                    var xmlConstraint = doc.CreateElement("Link");
                    constraints.AppendChild(xmlConstraint);
                    
                    var xmlFirstLink = doc.CreateElement("FirstLinkID");
                    var firstLinkId = doc.CreateAttribute("id");
                    firstLinkId.Value = constraint.FirstLinkId.ToString();
                    xmlFirstLink.SetAttributeNode(firstLinkId);
                    xmlConstraint.AppendChild(xmlFirstLink);
                    
                    var xmlOrigin = doc.CreateElement("StartLocation");
                    var origPoint = doc.CreateAttribute("start");
                    origPoint.Value = constraint.StartLocation.ToStringWithZ();
                    xmlOrigin.SetAttributeNode(origPoint);
                    xmlConstraint.AppendChild(xmlOrigin);
                    
                    var xmlFirstLoc = doc.CreateElement("FirstLocation");
                    var firstLocation = doc.CreateAttribute("first");
                    firstLocation.Value = constraint.FirstInterLocation.ToStringWithZ();
                    xmlFirstLoc.SetAttributeNode(firstLocation);
                    xmlConstraint.AppendChild(xmlFirstLoc);
                    
                    var xmlDestination = doc.CreateElement("EndLocation");
                    var destPoint = doc.CreateAttribute("end");
                    destPoint.Value = constraint.EndLocation.ToStringWithZ();
                    xmlDestination.SetAttributeNode(destPoint);
                    xmlConstraint.AppendChild(xmlDestination);
                }
                // The Constraints element is attached only when at least one constraint exists, so
                // routes without constraints produce no empty element.
                route.AppendChild(constraints);
            }

            node.AppendChild(route);
        }

        #endregion

        /// <summary>
        /// Progress exists only on the local route. In remote mode the getter returns null and the
        /// setter does nothing.
        /// </summary>
        public RouteProgress RouteProgress
        {
            get
            {
                if(InternalRoute is LocalRoute)
                    return ((LocalRoute) InternalRoute).RouteProgress;
                return null;
            }
            set
            {
                if(InternalRoute is LocalRoute)
                    ((LocalRoute) InternalRoute).RouteProgress = value;
            }
        }

        /// <summary>
        /// Before writing, the local routing engine is given the current Strategy and VehicleSpec,
        /// so the exported network reflects them. In remote mode nothing is written and 0 is
        /// returned.
        /// </summary>
        public int WriteNetworkToFile(String filename)
        {
            if(InternalRoute is LocalRoute)
            {
                local.routing.Strategy = Strategy;
                local.routing.Vehicle = VehicleSpec;
                return ((LocalRoute)InternalRoute).WriteNetworkToFile(filename);
            }
            return 0;
        }

        [Serialize]
        internal RouteStop[] Stops
        {
            // Same selection as InternalRoute, written out inline.
            get { return Repository.CurrentThreadRepository is LocalRepository ? local.Stops : remote.Stops; }
            set
            {
                // Both inner routes are emptied even when value is null. Assigning null therefore
                // clears the stops.
                local.ClearStops();
                remote.ClearStops();

                if (value != null)
                {
                    local.AddStops(value);
                    remote.AddStops(value);
                }
            }
        }

        #region Public Methods

        /// <summary>
        /// The same stop object is added to both inner routes.
        /// </summary>
        public void AddStop(RouteStop stop)
        {
            local.AddStop(stop);
            remote.AddStop(stop);
        }

        public bool PersistNetwork
        {
            get { return InternalRoute.PersistNetwork; }
            set
            {
                local.PersistNetwork = value;
                remote.PersistNetwork = value;
            }
        }

        #region Customer Property Getters/Setters


        /// <summary>
        /// Connection settings for a contraction-hierarchy server. They are serialized optionally,
        /// written to both inner routes and read from the active one via its RouteBase type.
        /// </summary>
        [Serialize, OptionalMember]
        internal string ContractionHierarchyServerHostName
        {
            get { return ((RouteBase) InternalRoute).ContractionHierarchyServerHostName; }
            set
            {
                local.ContractionHierarchyServerHostName = value;
                remote.ContractionHierarchyServerHostName = value;
            }
        }

        [Serialize, OptionalMember]
        internal int ContractionHierarchyServerPort
        {
            get { return ((RouteBase)InternalRoute).ContractionHierarchyServerPort; }
            set
            {
                local.ContractionHierarchyServerPort = value;
                remote.ContractionHierarchyServerPort = value;
            }
        }


        internal bool UseContractionHierarchies
        {
            get { return ((RouteBase)InternalRoute).UseContractionHierarchies; }
            set
            {
                local.UseContractionHierarchies = value;
                remote.UseContractionHierarchies = value;
            }
        }

        /// <summary>
        /// Only the local route receives these fallback and detour flags.
        /// </summary>
        internal void SetContractionHierarchyBehaviorProperties(bool allowsFallback, bool allowsDetour)
        {
            local.SetContractionHierarchyBehaviorProperties(allowsFallback, allowsDetour);
        }

        
        #endregion

        /// <exception cref="DuplicateStopNumberException">Route already contains a stop with the number.</exception>
        /// <param name="stop">The stop to add.</param>
        /// <param name="at">The stop number the specified stop should take.</param>
        public void AddStop(RouteStop stop, int at)
        {
            local.AddStop(stop, at);
            remote.AddStop(stop, at);
        }

        /// <summary>
        /// Each inner route appends at its own current stop count. Both stay aligned only while
        /// their stop lists have the same length.
        /// </summary>
        public void AddStopAtEnd(RouteStop stop)
        {
            remote.AddStop(stop, remote.StopCount);
            local.AddStop(stop, local.StopCount);
        }

        public void AddStops(params RouteStop[] stops)
        {
            local.AddStops(stops);
            remote.AddStops(stops);
        }

        /// <summary>
        /// Used when loading in bulk: stops are placed by position without renumbering. NumberStops
        /// must be called afterwards to give them stop numbers.
        /// </summary>
        internal void AddStopNoNumber(RouteStop stop, int at)
        {
            local.AddStopNoNumber(stop, at);
            remote.AddStopNoNumber(stop, at);
        }

        internal void NumberStops()
        {
            local.NumberStops();
            remote.NumberStops();
        }

        public void Calculate()
        {
            InternalRoute.Calculate();
        }

        /// <summary>
        /// A null cancellation token is replaced with a fresh one, so callers may pass null. All
        /// the token-taking overloads below follow this pattern.
        /// </summary>
        public void Calculate(CancellationToken cancelToken)
        {
            InternalRoute.Calculate(cancelToken ?? new CancellationToken());
        }

        public void Calculate(UnitSystem units)
        {
            InternalRoute.Calculate(units);
        }

        public void Calculate(UnitSystem units, CancellationToken cancelToken)
        {
            InternalRoute.Calculate(units, cancelToken ?? new CancellationToken());
        }

        public void Calculate(UnitSystem units, IAsyncDirectionsHandler handler)
        {
            InternalRoute.Calculate(units, handler);
        }

        public void Calculate(UnitSystem units, IAsyncDirectionsHandler handler, CancellationToken cancelToken)
        {
            InternalRoute.Calculate(units, handler, cancelToken ?? new CancellationToken());
        }

        /// <summary>
        /// The overload without a token passes a new one. The result shape is defined by the active
        /// inner route.
        /// </summary>
        public double[][] CalculateCostMatrix()
        {
            return InternalRoute.CalculateCostMatrix(new CancellationToken());
        }

        public double[][] CalculateCostMatrix(CancellationToken cancelToken)
        {
            return InternalRoute.CalculateCostMatrix(cancelToken ?? new CancellationToken());
        }

        public bool Calculated
        {
            get { return InternalRoute.Calculated; }
        }

        /// <summary>
        /// Resets both inner routes. LoadRouteHighlightFromCsv and FromXml call this before they
        /// load.
        /// </summary>
        public void Clear()
        {
            local.Clear();
            remote.Clear();
        }


        public void ClearStops()
        {
            local.ClearStops();
            remote.ClearStops();
        }

        /// <summary>
        /// The stop is removed from both inner routes by the same object reference that was added
        /// to both.
        /// </summary>
        public void DeleteStop(RouteStop aStop)
        {
            local.DeleteStop(aStop);
            remote.DeleteStop(aStop);
        }

        [Serialize]
        public RouteStop End
        {
            get { return InternalRoute.End; }
            set
            {
                // Waypoints are rejected before either inner route is touched, so a failed
                // assignment leaves End unchanged on both.
                var waypoint = value as Waypoint;
                if (waypoint != null)
                    throw new WaypointStartEndException();
                local.End = value;
                remote.End = value;
            }
        }

        public void ForceRecalculate()
        {
            InternalRoute.ForceRecalculate();
        }

        public Directions GetDirections()
        {
            return InternalRoute.GetDirections();
        }

        public Directions GetDirections(CancellationToken cancelToken)
        {
            return InternalRoute.GetDirections(cancelToken ?? new CancellationToken());
        }

        public Directions GetDirections(UnitSystem units)
        {
            return InternalRoute.GetDirections(units);
        }

        public Directions GetDirections(UnitSystem units, CancellationToken cancelToken)
        {
            return InternalRoute.GetDirections(units, cancelToken ?? new CancellationToken());
        }

        public Directions GetDirections(String culture)
        {
            return InternalRoute.GetDirections(culture);
        }

        public Directions GetDirections(String culture, CancellationToken cancelToken)
        {
            return InternalRoute.GetDirections(culture, cancelToken ?? new CancellationToken());
        }

        public Directions GetDirections(UnitSystem units, String culture)
        {
            return InternalRoute.GetDirections(units, culture);
        }

        public Directions GetDirections(UnitSystem units, String culture, CancellationToken cancelToken)
        {
            return InternalRoute.GetDirections(units, culture, cancelToken ?? new CancellationToken());
        }

        /// <summary>
        /// The overload without a token passes a new one rather than null.
        /// </summary>
        public Directions GetDirections(UnitSystem units, String culture, IAsyncDirectionsHandler handler)
        {
            return InternalRoute.GetDirections(units, culture, handler, new CancellationToken());
        }

        public Directions GetDirections(UnitSystem units, String culture, IAsyncDirectionsHandler handler, CancellationToken cancelToken)
        {
            return InternalRoute.GetDirections(units, culture, handler, cancelToken ?? new CancellationToken());
        }

        public Directions GetQuickDirections()
        {
            return InternalRoute.GetQuickDirections();
        }

        public Directions GetQuickDirections(CancellationToken cancelToken)
        {
            return InternalRoute.GetQuickDirections(cancelToken ?? new CancellationToken());
        }

        public Directions GetPath()
        {
            return InternalRoute.GetPath();
        }

        public Directions GetPath(CancellationToken cancelToken)
        {
            return InternalRoute.GetPath(cancelToken ?? new CancellationToken());
        }

        public void GetTimeAndDistance(DistanceUnit units, out double distance, out TimeSpan time)
        {
            // Without a cost limit, LinkCost.Infinite is passed, so the search is not capped by
            // cost.
            InternalRoute.GetTimeAndDistance(units, out distance, out time, LinkCost.Infinite);
        }

        public void GetTimeAndDistance(DistanceUnit units, out double distance, out TimeSpan time, CancellationToken cancelToken)
        {
            InternalRoute.GetTimeAndDistance(units, out distance, out time, LinkCost.Infinite, cancelToken ?? new CancellationToken());
        }
        public void GetTimeAndDistance(DistanceUnit units, out double distance, out TimeSpan time, LinkCost maxCost)
        {
            InternalRoute.GetTimeAndDistance(units, out distance, out time, maxCost);
        }

        public void GetTimeAndDistance(DistanceUnit units, out double distance, out TimeSpan time, LinkCost maxCost, CancellationToken cancelToken)
        {
            InternalRoute.GetTimeAndDistance(units, out distance, out time, maxCost, cancelToken ?? new CancellationToken());
        }
        
        public RouteStop GetStop(int number)
        {
            return InternalRoute.GetStop(number);
        }

        [NativeType("LinkDoneFunc")]
        internal delegate void RouteCostCallback(LatLon start, LatLon end, uint mincost, uint astarcost, LinkCost cost, uint bitmask, uint universeId, bool specialcost);

        /// <summary>
        /// The route-fitting license check runs before delegation. An unlicensed caller fails
        /// before any work on the route, and every GetRouteHighlight overload does the same.
        /// </summary>
        public Directions GetRouteHighlight()
        {
            SyraLorLicense.CheckCanUseRouteFitting();
            return InternalRoute.GetRouteHighlight();
        }

        public Directions GetRouteHighlight(CancellationToken cancelToken)
        {
            SyraLorLicense.CheckCanUseRouteFitting();
            return InternalRoute.GetRouteHighlight(cancelToken ?? new CancellationToken());
        }

        // Takes a uri to a uriroutehighlight mapping service
        public Directions GetRouteHighlight(string dataUrl)
        {
            SyraLorLicense.CheckCanUseRouteFitting();
            return InternalRoute.GetRouteHighlight(dataUrl);

        }

        public Directions GetRouteHighlight(string dataUrl, CancellationToken cancelToken)
        {
            SyraLorLicense.CheckCanUseRouteFitting();
            return InternalRoute.GetRouteHighlight(dataUrl, cancelToken ?? new CancellationToken());
        }

        public void OptimizeStops()
        {
            InternalRoute.OptimizeStops();
        }

        public OptimizeResult OptimizeStops(DateTime startTime)
        {
            return InternalRoute.OptimizeStops(startTime);
        }

        /// <summary>
        /// Exposes the extra options and thread count, which only RouteBase offers, by casting the
        /// active inner route.
        /// </summary>
        internal OptimizeResult OptimizeStops(DateTime startTime, OptimizeStopOptions options, int numberThreads)
        {
            return ((RouteBase)InternalRoute).OptimizeStops(startTime, options, numberThreads);
        }

        /// <summary>
        /// Traffic is set up only when a TrafficSource string is present. Messages are read from
        /// that source and used to configure the current Strategy object in place.
        /// </summary>
        internal void SetUpGeoStreamTraffic()
        {
            if (!string.IsNullOrEmpty(TrafficSource))
            {
                var trafficRouting = new TrafficRouting(GeostreamTrafficFactory.GeoStreamReader(TrafficSource).ReadMessages());
                trafficRouting.setUpRouteStrategy(Strategy);
            }
        }

        [Serialize]
        public RouteStop Start
        {
            get { return InternalRoute.Start; }
            set
            {
                // Same waypoint rule as End: the exception is thrown before either inner route is
                // changed.
                var waypoint = value as Waypoint;
                if ( waypoint != null )
                    throw new WaypointStartEndException();
                local.Start = value;
                remote.Start = value;
            }
        }

        /// <summary>
        /// Optional serialized setting read by SetUpGeoStreamTraffic. A null or empty value turns
        /// traffic setup off.
        /// </summary>
        [Serialize, OptionalMember]
        internal string TrafficSource;

        public int StopCount
        {
            get { return InternalRoute.StopCount; }
        }

        [Serialize]
        public RoutingStrategy Strategy
        {
            get { return InternalRoute.Strategy; }
            set
            {
                // The recalculation is forced before the new strategy is assigned, using the
                // strategy still in place.
                ForceRecalculate();
                local.Strategy = value;
                remote.Strategy = value;
            }
        }

        #endregion

        #region Constraints

        /// <summary>Gets the valid constraints for the specified location.</summary>
        public List<ConstraintLinks> GetConstraints(LatLon latLon)
        {
            // Defaults to returning valid constraints only.
            return GetConstraints(latLon, true);
        }

        /// <summary>Gets the valid constraints for the specified location.</summary>
        /// <param name="latLon">The location to search for constraints.</param>
        /// <param name="validOnly">True if just valid constraints should be returned.</param>
        /// <returns>The valid constraints for the specified location.</returns>
        public List<ConstraintLinks> GetConstraints(LatLon latLon, bool validOnly)
        {
            // Constraint lookup needs a time zone, so the location is reverse geocoded first. GMT
            // is used when no time zone comes back. In remote mode a new empty list is returned.
            if (InternalRoute is LocalRoute)
            {
                var timezone = GeoCoder.ReverseGeoCodeFull(latLon).TimeZone; ;
                return ((LocalRoute) InternalRoute).GetConstraints(latLon, timezone ?? TimeZone.GMT, validOnly);
            }

            return new List<ConstraintLinks>();
        }

        /// <summary>Creates a constraint that restricts travel through a network if any part of the route
        /// matches the sequence of links specified in the rest of the parameters.</summary>
        /// <param name="fromLink">The link from which the route will begin to be restrained</param>
        /// <param name="linkids">The subsequent links which will have their travel restricted.</param>
        /// <param name="length">The distance of the restriction from a travel beginning from the first inter link position (<code>firstInterLoc</code>)</param>
        /// <param name="startLoc">The start location of the travel along the <code>fromLink</code>.</param>
        /// <param name="firstInterLoc">The point on the <code>fromLink</code> the restriction begins, encompasses the <code>length</code>.</param>
        /// <param name="endLoc">The end location of the travel along the last link.</param> 
        public void CreateConstraint(ulong fromLink, ulong[] linkids, int length, LatLon startLoc, LatLon firstInterLoc, LatLon endLoc)
        {
            // Unlike AddStop and similar methods, this goes only to the active inner route.
            InternalRoute.CreateConstraint(fromLink, linkids, length, startLoc, firstInterLoc, endLoc);
        }
        #endregion

        /// <summary>
        /// Gets the vehicle speed limit in the specified units for the given link.
        /// </summary>
        /// <param name="link">The link to get the vehicle speed limit for.</param>
        /// <param name="units">The units to return the speed limit in</param>
        /// <returns>The vehicle speed limit for the given link</returns>
        /// <exception cref="StreetLinkNotFoundException">If the provided link could not be found in the database.</exception>
        /// <exception cref="NotSupportedException">If route's repository is not local</exception>
        public double GetVehicleSpeedLimit(StreetLink link, SpeedUnit units)
        {
            // Null is rejected before the mode check, so a null link fails with
            // ArgumentNullException even in remote mode.
            if(link == null)
            {
                throw new ArgumentNullException("link");
            }
            
            if (!(InternalRoute is LocalRoute))
            {
                throw new NotSupportedException("GetVehicleSpeedLimit is only supported in local mode");
            }
            // The speed is computed in miles per hour and converted to the requested unit. The
            // negative "unset" value goes through the same conversion.
            return MathUtil.ConvertUnits(GetVehicleSpeedLimitMph(link), SpeedUnit.MilesPerHour, units);
        }
        
        /// <summary>
        /// Gets the vehicle speed limit in the specified units for the given linkId on the given location
        /// </summary>
        /// <param name="location">The location on the link to get the speed limit for</param>
        /// <param name="linkId">The linkId to to get the speed limit for</param>
        /// <param name="units">The units to return the speed limit in</param>
        /// <returns>The vehicle speed limit for the given link</returns>
        /// <exception cref="StreetLinkNotFoundException">If the provided link could not be found in the database.</exception>
        /// <exception cref="NotSupportedException">If route's repository is not local</exception>
        public double GetVehicleSpeedLimit(LatLon location, ulong linkId, SpeedUnit units)
        {
            if (!(InternalRoute is LocalRoute))
            {
                throw new NotSupportedException("GetVehicleSpeedLimit is only supported in local mode");
            }
            return MathUtil.ConvertUnits(GetVehicleSpeedLimitMph(location, linkId), SpeedUnit.MilesPerHour, units);
        }

        /// <summary>
        /// Collects constraints at the link's endpoints according to its travel direction. 'B' and
        /// 'T' look at FirstPoint, and 'B' and 'F' look at LastPoint; GetConstraints may return a
        /// new list, so AddRange extends it.
        /// </summary>
        private double GetVehicleSpeedLimitMph(StreetLink link)
        {
            var constraints = GetConstraints(link.FirstPoint);

            if (link.Flags.DIR_TRAVEL == 'B' || link.Flags.DIR_TRAVEL == 'T')
            {
                constraints.AddRange(GetConstraints(link.FirstPoint));
            }

            if (link.Flags.DIR_TRAVEL == 'B' || link.Flags.DIR_TRAVEL == 'F')
            {
                constraints.AddRange(GetConstraints(link.LastPoint));
            }

            // double.MaxValue stands for "no limit found yet", so any real speed will be lower
            // under Math.Min.
            var speedMph = double.MaxValue;
            if(link.Flags.SpeedLimitSource == SpeedLimitSource.Posted)
            {
                // Posted limits are converted to mph. A SPEED_UNITS value of 0 is treated as miles
                // per hour.
                speedMph = MathUtil.ConvertUnits(link.Flags.SPEED_LIM, link.Flags.SPEED_UNITS == 0 ? SpeedUnit.MilesPerHour : link.Flags.SPEED_UNITS, SpeedUnit.MilesPerHour);
            }

            constraints.ForEach(cd => 
            {
                // Only constraints that start on this link and have no follow-on links can lower
                // the limit. For example, a posted 40 mph and such a constraint of 30 mph give 30.
                if (ArrayUtils.IsNullOrEmpty(cd.links) && cd.fromLinkId == link.LinkId)
                {
                    speedMph = Math.Min(speedMph, cd.milesPerHour);    
                }
            });

            return ReturnNegativeSpeedIfUnset(speedMph);
        }

        private double GetVehicleSpeedLimitMph(LatLon location, ulong linkId)
        {
            // The search box is built from the single location, so only links at or touching that
            // point are returned.
            var searchBounds = new BoundingBox();
            searchBounds.Add(location);
            var links = DataQuery.QueryLinks(searchBounds);  //Find all links within a miniscule bounding box (well...pretty small!) around the location.
            var speed = double.MaxValue;
            var foundLink = false;
            foreach (var link in links)
            {
                //There may be more than one link with the same id, ensure the link has one end on the given location.
                if (link.LinkId == linkId)
                {
                    var linkMatch = false;
                    // A link matches only if the location is at the end the travel direction
                    // allows. 'T' needs FirstPoint, 'F' needs LastPoint, and 'B' accepts either
                    // end.
                    if (link.Flags.DIR_TRAVEL == 'B' || link.Flags.DIR_TRAVEL == 'T')
                    {
                        if (link.FirstPoint == location)
                        {
                            linkMatch = true;
                        }
                    }
                    if (link.Flags.DIR_TRAVEL == 'B' || link.Flags.DIR_TRAVEL == 'F')
                    {
                        if (link.LastPoint == location)
                        {
                            linkMatch = true;
                        }
                    }
                    if (linkMatch)
                    {
                        foundLink = true;
                        // When several matching links share the id, the lowest per-link limit
                        // wins.
                        speed = Math.Min(speed, GetVehicleSpeedLimitMph(link));
                    }
                }
            }
            // If no link with this id ends at the location in an allowed direction,
            // StreetLinkNotFoundException is thrown instead of returning a sentinel.
            if (!foundLink)
            {
                throw new StreetLinkNotFoundException("No StreetLink with the specified properties could be found");
            }

            return ReturnNegativeSpeedIfUnset(speed);
        }

        /// <summary>
        /// Anything above 1000 mph counts as unset and becomes -1. The double.MaxValue starting
        /// value returns -1, while 65 passes through as 65.
        /// </summary>
        private double ReturnNegativeSpeedIfUnset(double inputSpeedMph)
        {

            if (inputSpeedMph > 1000)
            {
                return -1;
            }
            return inputSpeedMph;
        }

        internal RouteCalcInfo CalcInfo
        {
            get
            {
                // Calculation info exists only on the local route. In remote mode an empty
                // RouteCalcInfo is returned.
                if (InternalRoute is LocalRoute) return ((LocalRoute) InternalRoute).CalcInfo;
                return new RouteCalcInfo();
            }
        }

        #region IDisposable Members

        internal bool Disposed { get; private set;}
        private void Dispose ( bool disposing )
        {

            // The flag makes repeated Dispose calls, and a later finalizer run, do nothing.
            if ( Disposed )
                return;

            // Inner routes are disposed only on an explicit Dispose. From the finalizer, disposing
            // is false, so other managed objects are not touched.
            if ( disposing )
            {
                local.Dispose();
                remote.Dispose();
            }

            Disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            // After an explicit Dispose the finalizer has no work left, so it is suppressed.
            GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// Finalizer path: it only marks the route disposed and leaves the inner routes to their
        /// own cleanup.
        /// </summary>
        ~Route()
        {
            Dispose(false);
        }
    }
}
