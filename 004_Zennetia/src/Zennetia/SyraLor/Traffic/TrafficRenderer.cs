/*
 * Colours road links on a map by comparing current traffic speed with each link's speed limit. The
 * constructor picks a map style and reads per-category speed-ratio thresholds from its "traffic"
 * template variable, or uses built-in thresholds when that variable is absent. Render asks an
 * ArrowDrawer map to draw with ApplyToLinks as its link filter. ApplyToLinks stamps each link with
 * the render time in epoch form, has the Traffic object fill in speeds, and writes the category
 * from GetTrafficColor into each link.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.IO;

using System.Drawing;

using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Routing;
using Support;

namespace Zennetia.SyraLor.Traffic
{
    /// <summary>
    /// Renders the tiles with traffic data on top.
    /// </summary>
    public class TrafficRenderer : IMapRenderer, IDisposable
    {                                   
        /// <summary>
        /// Despite the Mph suffix, these lists hold ratios of traffic speed to speed limit in
        /// ascending order. The first list applies at or above limitSpeed and the second at or
        /// below lowLimitSpeed.
        /// </summary>
        private List<double> trafficLimitsMph, trafficLowLimitsMph;
        private int limitSpeed;
        private int lowLimitSpeed;
        private Traffic traffic;
        private MapStyle trafficMapStyle, preTrafficMapStyle;
        private DateTime CurrentDateTime;        
        private double _zoom;        
        private static MapStyle defaultMapStyleScript;

        static TrafficRenderer()
        {
            // Loads the embedded traffic template once for the type. A missing resource or any
            // style error throws from the static constructor, which then surfaces as a
            // TypeInitializationException on any later use of the type.
            Stream trafficTemplate = Assembly.GetExecutingAssembly().GetManifestResourceStream("Zennetia.SyraLor.trafficTemplate.ecm");
            if (trafficTemplate == null)
            {
                throw new TrafficException("Could not load traffic style file");
            }
            ArrayList errors;
            defaultMapStyleScript =
                MapStyle.CreateFromEncrypted(trafficTemplate, out errors, false);
            if (errors != null && errors.Count > 0)
            {
                throw new TrafficException("Could not create traffic style.");
            }
        }
        
        private const int DEFAULT_LIMIT_SPEED = 65;
        private const int DEFAULT_LOW_LIMIT_SPEED = 40;

        /// <summary>
        /// Creates a traffic renderer based on the current traffic and time.
        /// </summary>
        /// <param name="traff">Traffic to render</param>
        /// <param name="time">Time to use</param>
        public TrafficRenderer(Traffic traff, DateTime time)
            : this(traff, time, null, null)
        {
        }

        /// <summary>
        /// Creates a traffic renderer based on the current traffic and time, with the specified chartstyle.
        /// </summary>
        /// <param name="traff">Traffic to render</param>
        /// <param name="time">Time to use</param>
        /// <param name="mapStyle">MapStyle to use</param>
        public TrafficRenderer(Traffic traff, DateTime time, MapStyle mapStyle)
            : this(traff, time, mapStyle, null)
        {
        }

        /// <summary>
        /// Creates a traffic renderer based on the current traffic and time, with the specified chartstyle.
        /// </summary>
        /// <param name="traff">Traffic to render</param>
        /// <param name="time">Time to use</param>
        /// <param name="mapStyle">MapStyle to use</param>
        /// <param name="preTrafficMapStyle">MapStyle to use for pre-traffic rendering</param>

        public TrafficRenderer(Traffic traff, DateTime time, MapStyle mapStyle, MapStyle preTrafficMapStyle)
        {                             
            // Stored as UTC, so ApplyToLinks converts the same instant to epoch time whatever the
            // caller's time zone.
            CurrentDateTime = time.ToUniversalTime();
            
            traffic = traff;

            if (mapStyle == null)
                trafficMapStyle = defaultMapStyleScript;
            else
                trafficMapStyle = mapStyle;

            if (preTrafficMapStyle != null)
            {
                this.preTrafficMapStyle = preTrafficMapStyle;
                // Marks the pre-traffic style with Pre_Traffic set to true before Render draws it.
                this.preTrafficMapStyle.SetParameter("Pre_Traffic",true);
            }

            if (trafficMapStyle != null)
            {
                object traffic_variable = trafficMapStyle.GetTemplateVariable("traffic");

                if (traffic_variable == null)
                {
                    // Default thresholds: on roads at 65 mph or more, a speed below 31%, 62% or
                    // 92% of the limit selects category 1, 2 or 3. Roads at 40 mph or less use
                    // 20%, 38% and 56% instead.
                    trafficLimitsMph = new List<double>(new double[] { 0.31, 0.62, 0.92 });
                    trafficLowLimitsMph = new List<double>(new double[] { 0.2, 0.38, 0.56 });

                    limitSpeed = DEFAULT_LIMIT_SPEED;
                    lowLimitSpeed = DEFAULT_LOW_LIMIT_SPEED;
                }
                else
                {
                    // The variable must be a list of dictionaries with string values; any other
                    // shape fails these casts with InvalidCastException.
                    List<object> arraryObj = (List<object>)traffic_variable;
                    List<Dictionary<string, object>> trafficCategories = arraryObj.ConvertAll<Dictionary<string, object>>(
                        delegate(object arr)
                        {
                            return (Dictionary<string, object>)arr;
                        });

                    trafficLimitsMph = new List<double>();
                    trafficLowLimitsMph = new List<double>();

                    // The speed bounds come from the first category, and the loop below requires
                    // every category it reads to repeat them.
                    limitSpeed = int.Parse((string)trafficCategories[0]["limitSpeed"]);
                    lowLimitSpeed = int.Parse((string)trafficCategories[0]["lowLimitSpeed"]);

                    // The loop stops one short of the end, so the last category adds no threshold.
                    // N categories give N-1 thresholds, and GetTrafficColor then returns
                    // categories 1 to N.
                    for (int i= 0; i+ 1 <  trafficCategories.Count; i++)
                    {
                        trafficLimitsMph.Add(
                            double.Parse((string)trafficCategories[i]["limit"]
                            , System.Globalization.CultureInfo.InvariantCulture)
                        );
                        trafficLowLimitsMph.Add(double.Parse((string)trafficCategories[i]["lowLimit"]
                            , System.Globalization.CultureInfo.InvariantCulture)
                        );
                        
                        if (limitSpeed != int.Parse((string)trafficCategories[i]["limitSpeed"]) 
                            || lowLimitSpeed != int.Parse((string)trafficCategories[i]["lowLimitSpeed"]))
                        {
                            throw new TrafficException("Traffic categories speed limits must be the same.");
                        }
                    }                    

                    // check that the list is sorted
                    for (int i = 0; i + 1 < trafficLimitsMph.Count; i++)
                    {
                        // Both lists must be non-decreasing, because GetTrafficColor returns at
                        // the first threshold the ratio falls below.
                        if (trafficLimitsMph[i] > trafficLimitsMph[i + 1] ||
                            trafficLowLimitsMph[i] > trafficLowLimitsMph[i + 1])
                        {
                            throw new TrafficException("Traffic categories must be sorted by limit.");
                        }
                    }
                }        
            }
        }

        /// <summary>
        /// Gets or sets the Traffic object to render.
        /// </summary>
        public Traffic TrafficBase
        {
            get { return traffic; }
            set { traffic = value; }
        }

        /// <summary>
        /// Gets or sets the time to use for rendering. 
        /// This always returns the time in UTC. It will be converted to UTC if a local time value is set. 
        /// </summary>        
        public DateTime CurrentTime
        {
            get { return CurrentDateTime; }
            set
            {
                // DateTime.ToUniversalTime treats a value of Unspecified kind as local time.
                CurrentDateTime = value.ToUniversalTime ();
            }
        }

        /// <summary>
        /// Default chart style used for rendering.
        /// </summary>
        public static MapStyle DefaultStyle
        {
            get { return defaultMapStyleScript; }
        }

        unsafe internal  void ApplyToLinks(IntPtr ptr,int num)
        {            
            // ptr must point to num consecutive LinkInfo structs, which are updated in place.
            LinkInfo * infos = (LinkInfo*)ptr.ToPointer();

            for (int i = 0; i < num; i++)
            {
                LinkInfo *info = &infos[i];
                // Every link gets the render time before the speed lookup, which fills
                // trafficSpeedMph for all num links in one call.
                info->time = (ulong)TimeConverter.ToEpoch(CurrentTime);
            }

            traffic.GetSpeedInt(infos, num);

            for (int i = 0; i < num; i++)
            {
                LinkInfo *info = &infos[i];

                RouteFlag route = new RouteFlag((int)info->offset.file, info->routeFlagsPtr, info->routeFlags);

                // Uses the posted limit when that is the limit's source and the implied limit
                // otherwise, then converts from the route's units to mph so the value matches the
                // thresholds.
                double limit_speed = route.SpeedLimitSource == SpeedLimitSource.Posted ? route.SPEED_LIM
                        : route.ImpliedSpeedLimit;

                double speed_limit = MathUtil.ConvertUnits(limit_speed,
                     route.SPEED_UNITS, SpeedUnit.MilesPerHour);

                info->category = GetTrafficColor(speed_limit, info->trafficSpeedMph);
            }           
        }

        private struct SortKey : IComparable<SortKey>
        {
            public uint Index;
            public ushort Priority;

            public SortKey(uint id, ushort lim)
            {
                Index = id;
                Priority = lim;
            }

            /// <summary>
            /// Orders by Priority first and uses Index only to break ties, so keys with equal
            /// priority are ordered by id.
            /// </summary>
            public int CompareTo(SortKey other)
            {
                if (Priority != other.Priority) return Comparer<ushort>.Default.Compare(Priority, other.Priority);
                else return Comparer<uint>.Default.Compare(Index, other.Index);
            }
        }

        /// <summary>
        /// Returns 0 for a negative ratio; otherwise it returns the 1-based position of the first
        /// threshold the ratio is below, or the threshold count plus 1 when the ratio is below
        /// none. Between lowLimitSpeed and limitSpeed each threshold is interpolated linearly. With
        /// the defaults and a 52.5 mph limit the thresholds are 0.255, 0.5 and 0.74, so a speed of
        /// 20 mph gives a ratio of 0.38 and category 2.
        /// </summary>
        private byte GetTrafficColor(double limit, int speedMph)
        {
            double ratio = speedMph / limit;
                        
            List<double> ranges = new List<double>();
            for (int i = 0; i < trafficLimitsMph.Count; i++)
            {
                double curRange;
                if (limit >= limitSpeed)
                {
                    curRange = trafficLimitsMph[i];
                }
                else if (limit <= lowLimitSpeed)
                {
                    curRange = trafficLowLimitsMph[i];
                }
                else
                {
                    curRange = trafficLowLimitsMph[i] +
                        (trafficLimitsMph[i] - trafficLowLimitsMph[i]) *
                        (limit - lowLimitSpeed) / (limitSpeed - lowLimitSpeed);
                }

                ranges.Add(curRange);
            }

            if (ratio < 0)
            {
                return 0; // close to red
            }

            for (int i =  0; i < ranges.Count; i++)
            {
                if (ratio < ranges [i])
                {
                    return (byte)(i+1);
                }
            }

            return (byte)(ranges.Count+1); // close to green

        }

        /// <summary>
        /// Renders the given graphics.
        /// </summary>
        /// <param name="graphics">Graphics to render.</param>
        /// <param name="rc">RenderContext used for rendering</param>
        public void Render(Graphics graphics, RenderContext rc)
        {
            // Fails outright in GeoStream mode rather than drawing nothing.
            if (Zennetia.SyraLor.Repositories.Repository.IsGeoStreamMode)
            {
                throw new NotImplementedException ("Traffic data is not available in GeoStream mode");
            }
            // When one pixel covers more than 350 metres, rendering ends with nothing drawn.
            if (rc.Map.PixelSizeMeters > 350) // traffic is only drawn when zoomed in
            {
                return;
            }

            _zoom = rc.Map.Zoom;

            // Only an ArrowDrawer map is drawn on; any other map type leaves the graphics
            // untouched.
            ArrowDrawer dataRetriever = rc.Map as ArrowDrawer;

            if(dataRetriever != null)
            {
                // The pre-traffic pass runs first with no link filter, and the traffic pass,
                // filtered through ApplyToLinks, follows it.
                if (this.preTrafficMapStyle != null)
                    dataRetriever.RenderImage(graphics, null, IntPtr.Zero, preTrafficMapStyle, true);

                dataRetriever.RenderImage(graphics, 
                    new ArrowDrawer.LabelFilterDelegate(ApplyToLinks),
                    IntPtr.Zero, trafficMapStyle, false);
            }
        }
        #region IMapRenderer Members

        /// <summary>
        /// The rendermodes that this renderer needs
        /// </summary>
        public RenderMode RequiredRendermodes
        {
            get { return RenderMode.PreLabelling; }
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Disposes the traffic data.
        /// </summary>
        public void Dispose()
        {
            // Disposes whichever Traffic is held at this point, including one assigned through
            // TrafficBase, so the caller should not keep using that object afterwards.
            traffic.Dispose();
        }

        #endregion
    }
}
