/*
 * Represents one stop on a route: a location plus an optional arrival window, time spent at the
 * stop, penalties, heading, speed and approach/departure access paths, all saved to XML by GetXml
 * and read back by the XmlNode constructor. The stop also draws itself on a map in two passes. The
 * pre-labelling pass measures the stop and reserves screen space, keeping the size in m_size, and
 * the post-labelling pass draws the icon, handle or numbered box. Hit testing uses that stored
 * size, so it matches the most recent render. Setting Start, End or Heading picks a default icon
 * unless IconNumber was set directly, and reverse-geocode results are cached per location.
 */
#region

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Xml;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.ImageUtils;
using Zennetia.SyraLor.InternalAPI.Routing.AccessPath;
using Zennetia.SyraLor.Internal;

#endregion

namespace Zennetia.SyraLor
{
    /// <summary>
    /// Represents a stop on a route, it stores information about the desired arrival window and other properties of the stop.
    ///  </summary>
    [JSONSerializable]
    public class RouteStop : IMapRenderer, IMapMouseHandler
    {
        private const int LinkToAccessPathsThresholdMeters = 10;

        /// <summary>
        /// Represents how long the vehicle spends at this stop. Always 0 for normal stops.
        /// </summary>
        internal TimeSpan TimeSpentAtStop;

        #region Fields

        /// <summary>
        /// Shared by every stop to draw the dashed line from a stop to its heading handle. It is
        /// created once in the static constructor.
        /// </summary>
        internal static Pen m_dashPen;

        // Flags
        private bool m_start;
        private int m_stopNumber;
        private bool m_end;

        // constant location;
        [Serialize]
        [OptionalMember]
        protected LatLon m_Point;

        /// <summary>
        /// The obsolete public fields are serialized only up to the version named in their
        /// attribute and are otherwise not read by this class.
        /// </summary>
        [Obsolete("RouteStop.Load is obsolete.")]
        [Serialize(StopAtVersion = "3.8.0.0")]
        [OptionalMember]
        public double Load;

        private TimeSpan m_averageTime;

        /// <summary>
        /// Not used anymore.
        /// </summary>
        [OptionalMember]
        [Obsolete("RouteStop.SkillsRequired is obsolete.")]
        [Serialize(StopAtVersion = "3.8.0.0")]
        public uint SkillsRequired;

        [Obsolete("RouteStop.IncompatibleLoads is obsolete.")]
        [Serialize(StopAtVersion = "3.8.0.0")]
        [OptionalMember]
        public RouteStop[] IncompatibleLoads;

        [Serialize(StopAtVersion = "3.8.0.0")]
        [OptionalMember]
        [Obsolete("RouteStop.DontLoadBefore is obsolete.")]
        public RouteStop[] DontLoadBefore;

        /// <summary>
        /// Holds the cached reverse-geocode result for _lastReverseGeoCodeLocation. ReverseGeoCode
        /// refreshes it only when Location has moved.
        /// </summary>
        private GeoCodeFull _lastReverseGeoCodeResult;
        protected static Font fnt;
        internal bool m_drawHandle;

        private bool _customIcon;
        /// <summary>
        /// Both lists start empty rather than null. The XML constructor replaces a list only when
        /// the matching child element exists.
        /// </summary>
        private List<AccessPath> _approaches = new List<AccessPath>();
        private List<AccessPath> _departures = new List<AccessPath>();

        #endregion

        #region GeoCode

        /// <summary>
        /// Builds the shared pen and font once for all stops. The dash pattern 2,2 draws 2 units on
        /// and 2 units off, scaled by the pen width.
        /// </summary>
        static RouteStop()
        {
            m_dashPen = new Pen(Brushes.Black);
            fnt = new Font("Arial", 8, FontStyle.Bold);

            m_dashPen.DashPattern = new[] {2.0f, 2.0f};
        }

        public RouteStop(double lat, double lon) : this(new LatLon(lat, lon))
        {

        }

        /// <summary>
        /// Rejects LatLon.Empty for every stop type except Break, so a break may have no real
        /// location. The parameterless constructor skips this check entirely.
        /// </summary>
        public RouteStop(LatLon loc)
        {
            if (loc == LatLon.Empty && !(this is Break))
            {
                throw new InvalidLatLonException("Location cannot be LatLon.Empty");
            }
            Location = loc;
        }

        /// <summary>
        /// Sets the location first, through the checked constructor, and then the address used for
        /// directions text.
        /// </summary>
        internal RouteStop(LatLon loc, Address announcedAddress) : this(loc)
        {
            DirectionsGenerationAddress = announcedAddress;
        }

        /// <summary>
        /// Used by Clone and by subclasses' protected constructors. It leaves Location unset and
        /// does no validation.
        /// </summary>
        internal RouteStop()
        {

        }

        /// <summary>
        /// The Location attribute must be present, because its value is read before any check. The
        /// value also passes through the LatLon.Empty check of the chained constructor. Optional
        /// attributes are applied only when present, so missing ones keep the field defaults: NaN
        /// heading, unset speed and time, and a penalty of -1.
        /// </summary>
        internal RouteStop(XmlNode node) : this(new LatLon(node.Attributes["Location"].Value))
        {
            if (node.Attributes["Heading"] != null)
            {
                // Heading, speed and time are parsed with invariant formatting to match how GetXml
                // writes them.
                Heading = float.Parse(node.Attributes["Heading"].Value, CultureInfo.InvariantCulture.NumberFormat);
            }
            if (node.Attributes["TimeSincePreviousStop"] != null)
            {
                TimeSincePreviousStop = int.Parse(node.Attributes["TimeSincePreviousStop"].Value, CultureInfo.InvariantCulture.NumberFormat);
            }
            if (node.Attributes["Speed"] != null)
            {
                Speed = float.Parse(node.Attributes["Speed"].Value, CultureInfo.InvariantCulture.NumberFormat);
            }
            if (node.Attributes["Penalty"] != null)
            {
                // Goes through the Penalty setter, so a negative value in the XML is stored as -1.
                Penalty = double.Parse(node.Attributes["Penalty"].Value);
            }
            // A missing window attribute becomes DateTime.MinValue, which GetXml treats as no
            // window and leaves out again.
            WindowStart = GetTimeFromAttribute(node, "WindowStart");
            WindowEnd = GetTimeFromAttribute(node, "WindowEnd");
            AverageTime = GetTimeSpanFromAttribute(node, "AverageTime");
            // Each Approaches/Departures child element is turned into an AccessPath in document
            // order, matching the element lists GetXml writes.
            if (node.HasChildNodes)
            {
                XmlElement approaches = node["Approaches"];
                if (approaches != null)
                {
                    // Replaces the default list so that only the paths from the XML remain.
                    Approaches = new List<AccessPath>();
                    foreach (XmlElement approach in approaches)
                    {
                        Approaches.Add(new AccessPath(approach));
                    }
                }
                XmlElement deps = node["Departures"];
                if (deps != null)
                {
                    Departures = new List<AccessPath>();
                    foreach (XmlElement dep in deps)
                    {
                        Departures.Add(new AccessPath(dep));
                    }
                }
            }
        }

        #endregion

        [OptionalMember]
        [Serialize]
        public string Description { get; set; }

        /// <summary>
        /// Location of  RouteStop in lat/lon.
        /// </summary>
        [Serialize]
        public LatLon Location { get; set; }

        /// <summary>
        /// The stop's desired travel approach in the Access Path format.
        /// </summary>
        [Serialize(StartAtVersion = "4.3.0.0")]
        [OptionalMember]
        public List<AccessPath> Approaches
        {
            get { return _approaches; }
            set { _approaches = value; }
        }

        /// <summary>
        /// The stop's desired travel departure in the Access Path format.
        /// </summary>
        [OptionalMember]
        [Serialize(StartAtVersion = "4.3.0.0")]
        public List<AccessPath> Departures
        {
            get { return _departures; }
            set { _departures = value; }
        }

        internal bool DirectToNext { get; set; }

        internal int FullStopIndex { get; set; }

        /// <summary>
        ///  Indicates the stop number in the route.
        /// </summary>
        [OptionalMember]
        [Serialize]
        public int StopNumber
        {
            // Only code inside the assembly can set this. It decides the number drawn on the map
            // and the default for TimeSincePreviousStop.
            get { return m_stopNumber; }
            internal set { m_stopNumber = value; }
        }

        /// <summary>
        /// True if the routestop is the start of the route.
        /// </summary>
        [Serialize]
        [OptionalMember]
        public bool Start
        {
            get { return m_start; }
            // Setting either Start or End reruns SetAppearance, so the default icon follows the
            // most recent flag values.
            internal set
            {
                m_start = value;
                SetAppearance();
            }
        }

        /// <summary>
        /// True if the routestop is the end of the route.
        /// </summary>
        [OptionalMember]
        [Serialize]
        public bool End
        {
            get { return m_end; }
            internal set
            {
                m_end = value;
                SetAppearance();
            }
        }

        /// <summary>
        /// Optional address of the stop, used when generating directions.
        /// </summary>
        [OptionalMember]
        [Serialize(StartAtVersion = "4.6.0.0")]
        internal Address DirectionsGenerationAddress { get; set; }

        /// <summary>
        /// Returns a plain RouteStop even when called on a Break or Waypoint, and copies only the
        /// listed members. IdlePenalty, the access-path lists, IconNumber and DrawHandle are not
        /// assigned, so they take their defaults. Start and End are assigned, so SetAppearance
        /// picks the icon from the copied flags. The Tag and mouse-handler references are shared
        /// with the original.
        /// </summary>
        public RouteStop Clone()
        {
            // Reading Point on the source may first fill in its cached copy from Location, because
            // the getter initialises it lazily.
            return new RouteStop()
                   {
                           DirectionsGenerationAddress = DirectionsGenerationAddress,
                           AverageTime = AverageTime,
                           Description = Description,
                           Heading = Heading,
                           Location = Location,
                           Speed = Speed,
                           TimeSincePreviousStop = TimeSincePreviousStop,
                           End = End,
                           Point = Point,
                           Start = Start,
                           Penalty = Penalty,
                           m_MapMouseEventsHandler = m_MapMouseEventsHandler,
                           RenderBrush = RenderBrush,
                           RoadIntersection = RoadIntersection,
                           StopNumber = StopNumber,
                           Tag = Tag,
                           WindowEnd = WindowEnd,
                           WindowStart = WindowStart,
                           TimeSpentAtStop = TimeSpentAtStop,
                           FullStopIndex = FullStopIndex
                   };
        }

        /// <summary>
        /// Location of  RouteStop in lat/lon.
        /// </summary>
        internal LatLon Point
        {
            // Copies Location into m_Point when m_Point still holds its default value. After that,
            // m_Point stays fixed even if Location changes later, unless Point is set directly.
            get
            {
                if (m_Point.Equals(default(LatLon)))
                {
                    m_Point = new LatLon(Location);
                }
                return m_Point;
            }
            set { m_Point = value; }
        }


        [Serialize]
        [OptionalMember]
        public LatLon RoadIntersection { get; set; }

        [Serialize]
        [OptionalMember]
        public DateTime WindowStart { get; set; }

        /// <summary>
        ///  Specifies the latest arrival time at the stop.
        /// </summary>
        [OptionalMember]
        [Serialize]
        public DateTime WindowEnd { get; set; }

        /// <summary>
        ///  Specifies the average time to spend at this stop.
        /// </summary>
        [Serialize]
        [OptionalMember]
        public TimeSpan AverageTime
        {
            get { return m_averageTime; }
            set { m_averageTime = value; }
        }

        /// <summary>
        /// Defaults to -1 through m_penalty. The setter folds every negative value into -1, for
        /// example -5 is stored as -1. GetXml writes any non-zero penalty, including that -1.
        /// </summary>
        [Serialize]
        [OptionalMember]
        public double Penalty
        {
            get { return m_penalty; }
            set { m_penalty = value >= 0 ? value : -1; }
        }

        [Serialize]
        [OptionalMember]
        public double IdlePenalty
        {
            get { return m_idlePenalty; }
            // Follows the same rule as Penalty: a negative value is stored as -1, and -1 is also
            // the default.
            set { m_idlePenalty = value >= 0 ? value : -1; }
        }

        [OptionalMember]
        [Serialize]
        public Object Tag { get; set; }

        /// <summary>
        /// Heading in degrees in which the vehicle is facing at this stop. OPTIONAL.
        /// </summary>
        [Serialize]
        [OptionalMember]
        private float m_heading = float.NaN;

        /// <summary>
        /// NaN means no heading. That switches rendering and hit testing from the rotated icon to
        /// the numbered box. The setter reruns SetAppearance.
        /// </summary>
        [OptionalMember]
        public float Heading
        {
            get { return m_heading; }
            set
            {
                m_heading = value;
                SetAppearance();
            }
        }


        [OptionalMember]
        [Serialize]
        public int TimeSincePreviousStop
        {
            // When never set, the value depends on the stop's place. For example, StopNumber 3
            // gives 120, while StopNumber 0 or 1 gives 0. GetXml writes the value only when it was
            // set explicitly, so the derived default is not saved.
            get { return (m_timeSincePreviousStop ?? (StopNumber > 1 ? 120 : 0)); }
            set { m_timeSincePreviousStop = value; }
        }


        [Serialize]
        [OptionalMember]
        public float Speed
        {
            // Reads 0 when never set. GetXml uses the underlying nullable to tell an unset speed
            // from an explicit 0.
            get { return m_speed ?? 0f; }
            set { m_speed = value; }
        }

        /// <summary>
        /// Whether or not the Ignition of the Vehicle should be On when at this stop. OPTIONAL.
        /// </summary>
        [OptionalMember]
        [Serialize(StopAtVersion = "3.9.5.3")]
        [Obsolete]
        public bool IgnitionOn { get; set; }


        #region Handle Location

        /// <summary>
        /// A missing attribute gives DateTime.MinValue, the value the rest of the class uses to
        /// mean no window. A value that is present but badly formed makes DateTime.Parse throw.
        /// </summary>
        internal virtual DateTime GetTimeFromAttribute(XmlNode n, string name)
        {
            if (n.Attributes[name] == null)
            {
                return DateTime.MinValue;
            }
            DateTime res = DateTime.Parse(n.Attributes[name].Value);
            return (res);
        }

        /// <summary>
        /// A missing attribute gives TimeSpan.Zero. Both helpers are virtual, so subclasses can
        /// change how attributes are read.
        /// </summary>
        internal virtual TimeSpan GetTimeSpanFromAttribute(XmlNode n, string name)
        {
            if (n.Attributes[name] == null)
            {
                return TimeSpan.Zero;
            }
            TimeSpan res = TimeSpan.Parse(n.Attributes[name].Value);
            return (res);
        }

        /// <summary>
        /// Creates an XML element holding the data of this RouteStop.
        /// </summary>
        /// <returns>
        /// The XML element.
        /// </returns>
        internal virtual XmlElement GetXml(XmlDocument doc, string name)
        {
            // Writes only the values that differ from the "not set" state the XML constructor
            // assumes, so saving and loading gives the same stop. Location is always written,
            // including its Z part.
            XmlElement elm = doc.CreateElement(name);
            XmlAttribute att = doc.CreateAttribute("Location");
            att.Value = Location.ToStringWithZ();
            elm.SetAttributeNode(att);
            if (!float.IsNaN(Heading))
            {
                att = doc.CreateAttribute("Heading");
                // One decimal place with invariant formatting; for example, a heading of 90.25 is
                // written as "90.3".
                att.Value = Heading.ToString("0.0", CultureInfo.InvariantCulture.NumberFormat);
                elm.SetAttributeNode(att);
            }
            if (m_speed.HasValue)
            {
                att = doc.CreateAttribute("Speed");
                att.Value = Speed.ToString("0.0", CultureInfo.InvariantCulture.NumberFormat);
                elm.SetAttributeNode(att);
            }

            if (m_timeSincePreviousStop.HasValue)
            {
                att = doc.CreateAttribute("TimeSincePreviousStop");
                att.Value = TimeSincePreviousStop.ToString(CultureInfo.InvariantCulture.NumberFormat);
                elm.SetAttributeNode(att);
            }
            // Windows are converted to UTC and written in the "u" sortable format. A MinValue
            // window is left out.
            if (WindowStart != DateTime.MinValue)
            {
                elm.SetAttribute("WindowStart", WindowStart.ToUniversalTime().ToString("u"));
            }
            if (WindowEnd != DateTime.MinValue)
            {
                elm.SetAttribute("WindowEnd", WindowEnd.ToUniversalTime().ToString("u"));
            }
            if (AverageTime != TimeSpan.Zero)
            {
                elm.SetAttribute("AverageTime", AverageTime.ToString());
            }
            // Only a penalty of exactly 0 is left out. The default of -1 is written.
            if (Penalty != 0)
            {
                elm.SetAttribute("Penalty", Penalty.ToString());
            }
            // Empty or null lists produce no child element. Loading the XML then leaves the
            // default empty lists.
            if (Approaches != null && Approaches.Count > 0)
            {
                var approaches = doc.CreateElement("Approaches");
                foreach (var approach in Approaches)
                {
                    approaches.AppendChild(approach.GetXml(doc));
                }
                elm.AppendChild(approaches);
            }
            if (Departures != null && Departures.Count > 0)
            {
                var deps = doc.CreateElement("Departures");
                foreach (var dep in Departures)
                {
                    deps.AppendChild(dep.GetXml(doc));
                }
                elm.AppendChild(deps);
            }

            return elm;
        }

        /// <summary>
        /// Reports whether anything has subscribed to this stop's mouse events. Both HitTest
        /// methods return no hit when nothing has.
        /// </summary>
        protected internal bool HasSubscribers()
        {
            return m_MapMouseEventsHandler.HasHandlers;
        }

        /// <summary>
        /// Calls the geocoder only when Location differs from the cached location. The cached
        /// location starts as LatLon.Empty, so a stop located at LatLon.Empty gets the still-unset
        /// cached result without a geocoder call.
        /// </summary>
        internal GeoCodeFull ReverseGeoCode()
        {
            // caches last result
            if (!_lastReverseGeoCodeLocation.Equals(Location))
            {
                _lastReverseGeoCodeResult = GeoCoder.ReverseGeoCodeFull(Location);
                _lastReverseGeoCodeLocation = Location;
            }
            return _lastReverseGeoCodeResult;
        }

        /// <summary>
        /// Counts a stop as routable only when reverse geocoding returns a result that has a street
        /// link.
        /// </summary>
        internal bool IsRoutable()
        {
            GeoCodeFull gc = ReverseGeoCode();
            return gc != null && gc.StreetLink != null;
        }

        /// <summary>
        /// Compares the route-relevant values and ignores StopNumber and Description.
        /// TimeSincePreviousStop is compared through its getter, so an unset value still depends on
        /// each stop's StopNumber. Two NaN headings count as equal through the x != x test. Windows
        /// are compared as their UTC ToString text, so differences finer than that text shows are
        /// ignored.
        /// </summary>
        public bool EqualsIgnoreStopNumber(RouteStop other)
        {
            return Location == other.Location
                   && Penalty == other.Penalty
                   && IdlePenalty == other.IdlePenalty
                   && TimeSincePreviousStop == other.TimeSincePreviousStop
                   && AverageTime == other.AverageTime
                   && Speed == other.Speed
                   && (Heading == other.Heading || (Heading != Heading && other.Heading != other.Heading))
                   && WindowStart.ToUniversalTime().ToString() == other.WindowStart.ToUniversalTime().ToString()
                   && WindowEnd.ToUniversalTime().ToString() == other.WindowEnd.ToUniversalTime().ToString();
        }

        /// <summary>
        /// Controls rendering of the circle handle around the icon of the RouteStop.
        /// </summary>
        public bool DrawHandle
        {
            get { return m_drawHandle; }
            set { m_drawHandle = value; }
        }

        /// <summary>
        /// The initial icon applies only until Start, End or Heading is first set, or until
        /// IconNumber is assigned.
        /// </summary>
        private int _iconNumber = 42;

        /// <summary>
        /// Controls what Icon will be used from the icon cache to draw the RouteStop.
        /// </summary>
        public int IconNumber
        {
            // Assigning an icon marks it as custom. From then on SetAppearance leaves it alone,
            // and Render draws the icon instead of the numbered box.
            get { return _iconNumber; }
            set
            {
                _iconNumber = value;
                _customIcon = true;
            }
        }

        /// <summary>
        /// Calculated each time the RouteStop is Rendered.
        /// </summary>
        protected SizeF m_size = SizeF.Empty;


        /// <summary>
        /// Returns the size of the RouteStop when it was last rendered.
        /// </summary>
        public Size RenderSize { get { return new Size((int)m_size.Width, (int)m_size.Height); } }

      


        /// <summary>
        /// Picks the default icon by priority: Start, then End, then an ordinary stop. It does
        /// nothing once a custom icon has been set.
        /// </summary>
        private void SetAppearance()
        {
            if (!_customIcon)
            {
                if (Start)
                {
                    _iconNumber = 62;
                }
                else if (End)
                {
                    _iconNumber = 57;
                }
                else
                {
                    _iconNumber = 120;
                }
            }
        }

        private Brush m_renderBrush = null;
        #region IMapRenderer Members

        /// <summary>
        /// An explicitly set brush wins. Otherwise Start is green, End is red, a Break is gray and
        /// every other stop is yellow. Start is checked before End, so a stop that is both is drawn
        /// green.
        /// </summary>
        public Brush RenderBrush
        {
            get
            {
                if (m_renderBrush != null)
                    return m_renderBrush;
                if (Start)
                    return Brushes.Green;
                else if (End)
                    return Brushes.Red;
                if (this is Break)
                    return Brushes.Gray;

                return Brushes.Yellow;
            }
            set { m_renderBrush = value; }
        }

        /// <summary>
        /// Asks for both passes, because Render measures in one pass and draws in the other.
        /// </summary>
        public RenderMode RequiredRendermodes
        {
            get { return RenderMode.PreLabelling | RenderMode.PostLabelling; }
        }
        #endregion

        /// <summary>
        /// Projects the location to screen pixels and then acts according to the current pass.
        /// Pre-labelling sets m_size and reserves a rectangle centred on the stop. Post-labelling
        /// draws, using that size.
        /// </summary>
        public virtual void Render(Graphics graphics, RenderContext rc)
        {
            IMap SC = rc.Map;

            int x, y;
            SC.LatLontoXY(out x, out y, Location);
            if (rc.Mode == RenderMode.PreLabelling)
            {
                // Have we requested the stop to have direction icon?
                if (!float.IsNaN(Heading))
                {
                    // Get the size of the image we use in this mode
                    m_size = ((SizeF)IconCache.GetIcon(IconNumber).Size);
                    // Leaves room for the handle on each side. For example, a 16×16 icon with a
                    // handle width of 10 reserves 36×36.
                    m_size.Width += (2 * m_handleWidth);
                    m_size.Height += (2 * m_handleWidth);
                    rc.Place((int)(x - (m_size.Width / 2)), (int)(y - (m_size.Height / 2)), (int)(m_size.Width),
                             (int)(m_size.Height), 0, Heading);
                }
                else
                {
                    // Without a heading, the box is sized to the stop number's text plus 2 pixels,
                    // so the number has a small margin inside the drawn rectangle.
                    m_size = (graphics.MeasureString(StopNumber.ToString(), fnt));
                    m_size.Height += 2;
                    m_size.Width += 2;
                    rc.Place((int)(x - (m_size.Width / 2)), (int)(y - (m_size.Height / 2)), (int)(m_size.Width),
                             (int)(m_size.Height), 0, 0);
                }

            }
            else if (rc.Mode == RenderMode.PostLabelling)
            {
                // Have we requested the stop to have direction icon?
                if (!float.IsNaN(Heading))
                {
                    // Makes the heading relative to the map's rotation, so the icon still points
                    // the right way on a rotated map.
                    double r = MathUtil.NormalizeDegrees(Heading - rc.Map.Heading);

                    if (m_drawHandle)
                    {
                        // Adding 270 degrees puts a relative heading of 0 straight up on screen.
                        // For example, r = 0 gives cos = 0 and sin = -1, so the handle sits 24
                        // pixels above the stop, because screen y grows downward.
                        double offsetAngle = (r + 270) * (Math.PI / 180);
                        double xOffset = m_handleRadius * Math.Cos(offsetAngle);
                        double yOffset = m_handleRadius * Math.Sin(offsetAngle);
                        graphics.DrawLine(m_dashPen, x, y, x + (int)xOffset, y + (int)yOffset);
                        // A black circle 4 pixels larger than the white one is drawn first, which
                        // leaves a 2-pixel black ring around the handle.
                        graphics.FillEllipse(Brushes.Black, x + (int)xOffset - m_handleWidth / 2 - 2,
                                             y + (int)yOffset - m_handleWidth / 2 - 2, m_handleWidth + 4, m_handleWidth + 4);
                        graphics.FillEllipse(Brushes.White, x + (int)xOffset - m_handleWidth / 2, y + (int)yOffset - m_handleWidth / 2,
                                             m_handleWidth, m_handleWidth);
                    }
                    IconCache.DrawIcon(graphics, x, y, IconNumber, (float)r, false);
                    graphics.DrawString(StopNumber.ToString(), fnt, Brushes.Black, x + 6, y);
                }
                else
                {
                    if (_customIcon)
                    {
                        IconCache.DrawIcon(graphics, x, y, IconNumber, 0, false);
                        graphics.DrawString(StopNumber.ToString(), fnt, Brushes.Black, x + 6, y);
                    }
                    else
                    {
                        // The centred StringFormat is needed by Draw, so it is created here before
                        // the first call to Draw.
                        if (sf == null) // Cheap singleton, doesn't need a static constructor.
                        {
                            sf = new StringFormat();
                            sf.Alignment = StringAlignment.Center;
                            sf.LineAlignment = StringAlignment.Center;
                        }
                        Draw(graphics, x, y);
                    }
                }
            }
        }

        protected StringFormat sf;

        /// <summary>
        /// Draws a filled box with a border and the stop number centred in it, using the size
        /// measured in the pre-labelling pass. Waypoint overrides this to draw an ellipse.
        /// </summary>
        protected virtual void Draw(Graphics graphics, int x, int y)
        {
            if (Location != LatLon.Empty)
            {
                graphics.FillRectangle(RenderBrush, x - m_size.Width / 2, y - m_size.Height / 2, m_size.Width, m_size.Height);
                graphics.DrawRectangle(Pens.Black, x - m_size.Width / 2, y - m_size.Height / 2, m_size.Width, m_size.Height);
                graphics.DrawString(StopNumber.ToString(), fnt, Brushes.Black, x, y, sf);
            }
        }

        /// <summary>
        /// With the handle hidden, only the icon or box rectangle is tested and a hit returns Icon.
        /// With the handle shown, only the handle square is tested and a hit returns Widget, so the
        /// icon itself is not hit in that mode.
        /// </summary>
        public HitTestResult HitTest(Point p, IMap aMap)
        {
            if (!HasSubscribers())
            {
                return HitTestResult.Nothing;
            }
            if (!m_drawHandle)
            {
                int x, y;
                aMap.LatLontoXY(out x, out y, Location);
                System.Drawing.Rectangle rect = BuildRectangle(x, y);
                if (rect.Contains(p.X, p.Y))
                {
                    return HitTestResult.Icon;
                }
            }
            else
            {
                int x, y;
                aMap.LatLontoXY(out x, out y, Location);

                // Like Render, the heading is made relative to the map's own heading.
                double offsetAngle = (MathUtil.NormalizeDegrees(Heading - aMap.Heading) + 270) * (Math.PI / 180);
                double xOffset = m_handleRadius * Math.Cos(offsetAngle);
                double yOffset = m_handleRadius * Math.Sin(offsetAngle);
                var rect = new System.Drawing.Rectangle(x + (int)xOffset - m_handleWidth / 2, y + (int)yOffset - m_handleWidth / 2,
                                         m_handleWidth, m_handleWidth);
                if (rect.Contains(p.X, p.Y))
                {
                    return HitTestResult.Widget;
                }
            }

            return HitTestResult.Nothing;
        }

        /// <summary>
        /// With a heading, the icon cache gives the rectangle. Without one, the rectangle is the
        /// last rendered m_size centred on the stop, so it is empty until the stop has been
        /// rendered once.
        /// </summary>
        private System.Drawing.Rectangle BuildRectangle(int x1, int y1)
        {
            return !float.IsNaN(Heading) ? IconCache.Rectangle(IconNumber, x1, y1) : new System.Drawing.Rectangle
                                                                                      {
                                                                                              X =
                                                                                                      x1 -
                                                                                                      (int)
                                                                                                      (m_size
                                                                                                              .Width /
                                                                                                       2),
                                                                                              Y =
                                                                                                      y1 -
                                                                                                      (int)
                                                                                                      (m_size.Height /
                                                                                                       2),
                                                                                              Width = (int)m_size.Width,
                                                                                              Height = (int)m_size.Height
                                                                                      };
        }

        /// <summary>
        /// Returns this stop when the point is inside its area, otherwise null.
        /// </summary>
        public virtual IMapMouseHandler HitTest(int x, int y, IMap aMap)
        {
            if (!HasSubscribers())
            {
                return null;
            }
            int x1, y1;
            aMap.LatLontoXY(out x1, out y1, Location);
            System.Drawing.Rectangle rect = BuildRectangle(x1, y1);
            if (!m_drawHandle)
            {
                if (rect.Contains(x, y))
                {
                    return this;
                }
            }
            else
            {
                // Grows the rectangle far enough to take in the handle. For example, a rectangle
                // 36 pixels high gives 10/2 + 24 - 18 = 11, so the area extends 11 pixels on every
                // side.
                int offset = (m_handleWidth / 2 + m_handleRadius) - rect.Height / 2;
                var biggerRect = new System.Drawing.Rectangle(rect.X - offset, rect.Y - offset, rect.Width + 2 * offset, rect.Height + 2 * offset);
                if (biggerRect.Contains(x, y))
                {
                    return this;
                }
            }
            return null;
        }

        #endregion

        #region Nested type: HitTestResult

        public enum HitTestResult
        {
            Icon,
            Widget,
            Nothing
        }

        #endregion

        #region Render

        /// <summary>
        /// The handle's diameter and its distance from the stop centre, in pixels. Render, both
        /// HitTest methods and the pre-labelling size all depend on these two values.
        /// </summary>
        internal int m_handleWidth = 10;
        internal int m_handleRadius = 24;

        #endregion

        public MapMouseEventsHandler MapMouseEventsHandler
        {
            get { return m_MapMouseEventsHandler; }
        }

        private MapMouseEventsHandler m_MapMouseEventsHandler = new MapMouseEventsHandler();
        /// <summary>
        /// Both penalties start at -1, the same value their setters store for any negative input.
        /// </summary>
        private double m_penalty = -1;
        private double m_idlePenalty = -1;
        /// <summary>
        /// Stay null until set, so the getters can give their defaults and GetXml can leave unset
        /// values out.
        /// </summary>
        private int? m_timeSincePreviousStop;
        private float? m_speed;
        private LatLon _lastReverseGeoCodeLocation = LatLon.Empty;

    }

}
