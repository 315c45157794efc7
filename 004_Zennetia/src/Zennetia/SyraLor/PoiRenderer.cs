/*
 * Draws point-of-interest icons on a map and shows a hover label that lists nearby points. Render
 * checks visibility and zoom, then RenderPoi computes the visible bounding box, asks the nested
 * PoiQueryWorker for points in that box, and draws whatever array is currently held in points,
 * filtered by POI type and restaurant food type. For MapCtrl maps the worker runs the query on a
 * background thread, swaps the result into points under m_pointSync and invalidates the map. A
 * newly panned view is therefore first drawn with the previous points and drawn again when the
 * query finishes. HitTest and the mouse-move handler each copy the same array to decide whether
 * this renderer handles the pointer and what the label shows.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Support;
using Zennetia.SyraLor;
using Zennetia.SyraLor.ImageUtils;
using Zennetia.SyraLor.Repositories;

namespace Zennetia.SyraLor
{
    /// <summary>
    /// Acts as both a map renderer and a mouse handler. Each instance owns one query worker, one
    /// tooltip Label and one mouse-events handler.
    /// </summary>
    public class PoiRenderer : IMapRenderer, IMapMouseHandler
    {
        /// <summary>
        /// Half-width in pixels of the square hover box used by the mouse-move handler; HitTest
        /// uses its own literals instead.
        /// </summary>
        const int HoverTolerance = 8;

        /// <summary>
        /// When false, Render and HitTest return immediately.
        /// </summary>
        public bool Visible = true;
        /// <summary>
        /// Only the keys matter, because every value added is true. An empty dictionary means all
        /// POI types are shown.
        /// </summary>
        Dictionary<PoiType, bool> m_filter = new Dictionary<PoiType, bool>();
        /// <summary>
        /// Applied only to points whose Type is Restaurant, matched against their FoodType; an
        /// empty dictionary means all food types pass.
        /// </summary>
        Dictionary<PoiRestaurantType, bool> m_restauranttype = new Dictionary<PoiRestaurantType, bool>();
        /// <summary>
        /// The latest query result. It is replaced as a whole array and never modified in place, so
        /// a reference copied under m_pointSync stays consistent while it is iterated.
        /// </summary>
        public Poi[] points = new Poi[0];
        /// <summary>
        /// Lock order is always m_pointSync first and then the worker's m_queryMapSync, both in
        /// RenderPoi (through RequestQuery) and in ProcessQueries. Keeping that order avoids a
        /// deadlock between the UI and worker threads.
        /// </summary>
        object m_pointSync = new object();
        double m_MaximumVisibleZoom = 5.0;

        MapMouseEventsHandler mapMouseEventsHandler;
        Label label;

        /// <summary>
        /// Only wires events, styles the label and creates the worker object; the worker thread
        /// itself is started lazily by the first query for a MapCtrl.
        /// </summary>
        public PoiRenderer()
        {
            mapMouseEventsHandler = new MapMouseEventsHandler();
            mapMouseEventsHandler.MouseMove += mapMouseEventsHandler_MouseMove;
            mapMouseEventsHandler.OnMouseLeave += mapMouseEventsHandler_OnMouseLeave;

            label = new Label();
            label.BackColor = Color.White;
            label.BorderStyle = BorderStyle.FixedSingle;
            label.Font = new Font("Tahoma", 8.0f, FontStyle.Regular);

            m_queryThread = new PoiQueryWorker(this);
        }

        /// <summary>
        /// Stop sets the exit flag and signals the event, so a worker blocked in WaitOne wakes up
        /// and leaves its loop.
        /// </summary>
        ~PoiRenderer()
        {
            m_queryThread.Stop();
        }

        /// <summary>
        /// Sets the filter to 'filter'. Leave null to clear filter.
        /// </summary>
        /// <param name="filter">An array of PoiTypes</param>
        public void SetFilter(PoiType[] filter)
        {
            if (filter == null)
            {
                m_filter.Clear();
                return;
            }

            // A duplicate entry in filter makes Dictionary.Add throw ArgumentException, after the
            // entries before it have already been added.
            m_filter.Clear();
            foreach (PoiType t in filter)
                m_filter.Add(t, true);
        }

        /// <summary>
        /// Sets the restaurant filter types to 'filter'. Leave null to clear filter.
        /// </summary>
        /// <param name="types">An array of PoiRestaurantTypes</param>
        public void SetRestaurantType(PoiRestaurantType[] types)
        {
            if (types == null)
            {
                m_restauranttype.Clear();
                return;
            }

            // As with SetFilter, a duplicate value makes Add throw partway through, after earlier
            // entries are already in place.
            m_restauranttype.Clear();
            foreach (PoiRestaurantType t in types)
                m_restauranttype.Add(t, true);
        }

        /// <summary>
        /// Render PoiPois to a specific map use current settings.
        /// </summary>
        /// <param name="g">The graphics surface to use.</param>
        /// <param name="rc">The render context holding the map used to convert geographical to map points</param>
        void RenderPoi(Graphics g, RenderContext rc)
        {
            IMap aMap = rc.Map;

            // get bounding box
            LatLon aUL = aMap.XYtoLatLon(0, 0);
            // All four screen corners are converted and added, so the box spans the whole visible
            // area no matter which variable holds which corner.
            LatLon aLR = aMap.XYtoLatLon(0, aMap.Size.Height);
            LatLon aUR = aMap.XYtoLatLon(aMap.Size.Width, 0);
            LatLon aLL = aMap.XYtoLatLon(aMap.Size.Width, aMap.Size.Height);
            BoundingBox aBB = new BoundingBox();
            aBB.Add(aUL);
            aBB.Add(aUR);
            aBB.Add(aLR);
            aBB.Add(aLL);

            // Check the current filter and convert to array
            PoiType[] t = new PoiType[m_filter.Keys.Count];
            // The array order follows the dictionary's key order, and checkResultIsValid compares
            // type arrays element by element. The same set of types in a different order therefore
            // counts as a new query.
            m_filter.Keys.CopyTo(t, 0);

            // At zoom 2.5 or less, types with two icon ids use the first one. Above 2.5 they use
            // the second, so a PetrolStation draws id 142 at zoom 2.0 and id 23 at zoom 3.0.
            bool inclusiveods = true;
            if (aMap.Zoom > 2.5)
                inclusiveods = false;


            // Empty dictionaries mean no filtering, so both checks below are switched off rather
            // than rejecting every point.
            bool filterExists = m_filter.Count != 0;
            bool typesExists = m_restauranttype.Count != 0;

            Poi[] points;
            // The request is made while m_pointSync is held, and the points reference is copied,
            // so a swap by the worker during the loop below cannot change the array being drawn.
            lock (m_pointSync)
            {
                m_queryThread.RequestQuery(aMap, aBB, t);
                points = this.points;
            }
            for (int i = 0; i < points.Length; i++)
            {
                // Type filter first; the restaurant food-type filter is then applied only to
                // Restaurant points.
                if (filterExists && !m_filter.ContainsKey(points[i].Type))
                    continue;

                if (typesExists && points[i].Type == PoiType.Restaurant)
                {
                    if (!m_restauranttype.ContainsKey(points[i].FoodType)) continue;
                }

                // The array may still hold the result for an earlier, different box, so points
                // outside the current view are skipped here.
                if (aBB.Contains(points[i].Location) == false)
                    continue;

                int X;
                int Y;

                int iconid = 0;

                // Maps each POI type to an IconCache id. Types not listed fall to the default id
                // 22, and several types share an id.
                switch (points[i].Type)
                {
                    case PoiType.Unknown:
                        iconid = 16; break;
                    case PoiType.Business:
                        iconid = 17; break;
                    case PoiType.TouristInformation:
                        iconid = 17; break;
                    case PoiType.CourtHouse:
                        iconid = 140; break;
                    case PoiType.SportsComplex:
                        iconid = inclusiveods ? 163 : 20; break;
                    case PoiType.PetrolStation:
                        iconid = inclusiveods ? 142 : 23; break;
                    case PoiType.CommuterRailStation:
                        iconid = inclusiveods ? 183 : 20; break;
                    case PoiType.TrainStation:
                        iconid = inclusiveods ? 182 : 20; break;
                    case PoiType.BritishRail:
                        iconid = 257; break;
                    case PoiType.LondonUnderground:
                        iconid = 258; break;
                    case PoiType.CarDealer:
                    case PoiType.CarRepair:
                    case PoiType.AutomobileClub:
                        iconid = inclusiveods ? 143 : 23; break;
                    case PoiType.HotelMotel:
                        iconid = inclusiveods ? 104 : 20; break;
                    case PoiType.Bank:
                        iconid = inclusiveods ? 140 : 23; break;
                    case PoiType.ATM:
                        iconid = inclusiveods ? 185 : 23; break;
                    case PoiType.Park:
                        iconid = inclusiveods ? 92 : 22; break;
                    case PoiType.Museum:
                        iconid = inclusiveods ? 140 : 23; break;
                    case PoiType.Monument:
                        iconid = inclusiveods ? 111 : 23; break;
                    case PoiType.RentalCar:
                        iconid = inclusiveods ? 181 : 23; break;
                    case PoiType.ConventionCenter:
                        iconid = inclusiveods ? 116 : 23; break;
                    case PoiType.TouristAttraction:
                        iconid = inclusiveods ? 95 : 23; break;
                    case PoiType.GolfCourse:
                        iconid = inclusiveods ? 175 : 25; break;
                    case PoiType.BusStation:
                        iconid = inclusiveods ? 180 : 23; break;
                    case PoiType.PoliceStation:
                        iconid = inclusiveods ? 151 : 23; break;
                    case PoiType.Restaurant:
                        iconid = inclusiveods ? 136 : 22; break;
                    case PoiType.Shopping:
                    case PoiType.GroceryStore:
                        iconid = inclusiveods ? 127 : 17; break;
                    case PoiType.Hospitals:
                        iconid = inclusiveods ? 119 : 23; break;
                    case PoiType.Schools:
                    case PoiType.HigherEducation:
                        iconid = inclusiveods ? 118 : 23; break;
                    case PoiType.Laundry:
                        iconid = 174; break;
                    case PoiType.Church:
                        iconid = 79; break;
                    case PoiType.AmusementPark:
                        iconid = inclusiveods ? 107 : 23; break;
                    case PoiType.PerformingArts:
                        iconid = inclusiveods ? 204 : 17; break;
                    case PoiType.CommunityCenter:
                    case PoiType.CityHall:
                        iconid = 17; break;
                    case PoiType.Airport:
                        iconid = inclusiveods ? 89 : 20; break;
                    case PoiType.ParkAndRide:
                        iconid = inclusiveods ? 179 : 23; break;
                    case PoiType.ParkingGarage:
                    case PoiType.ParkingLot:
                        iconid = inclusiveods ? 181 : 23; break;
                    case PoiType.Marina:
                        iconid = inclusiveods ? 186 : 23; break;
                    case PoiType.Cinema:
                        iconid = inclusiveods ? 203 : 23; break;
                    case PoiType.Casino:
                        iconid = inclusiveods ? 185 : 23; break;
                    case PoiType.EntryPoint:
                        iconid = 114; break;
                    case PoiType.PublicPhone:
                        iconid = 184; break;
                    case PoiType.Warehouse:
                        iconid = 115; break;
                    case PoiType.Library:
                        iconid = 190; break;
                    case PoiType.CargoCentre:
                        iconid = 189; break;
                    case PoiType.CoachandLorryParking:
                        iconid = 180; break;
                    case PoiType.Embassy:
                        iconid = 73; break;
                    case PoiType.EmergencyCallStation:
                        iconid = 151; break;
                    case PoiType.DrivethroughBottleShop:
                        iconid = 178; break;
                    case PoiType.RestaurantArea:
                        iconid = 144; break;
                    case PoiType.MoutainPeak:
                        iconid = 51; break;
                    case PoiType.Campground:
                        iconid = 153; break;
                    case PoiType.Pharmacy:
                        iconid = 119; break;
                    case PoiType.PostOffice:
                        iconid = 189; break;
                    case PoiType.Cemetery:
                        iconid = 164; break;
                    case PoiType.FerryTerminal:
                        iconid = 154; break;
                    case PoiType.TruckStop:
                        iconid = 86; break;
                    case PoiType.Condominium:
                        iconid = 74; break;
					case PoiType.IndustrialArea:
						iconid = 143; break;
					case PoiType.IndustrialHarborArea:
						iconid = 186; break;
					case PoiType.Entertainment:
						iconid = 204; break;
					case PoiType.HolidayArea:
						iconid = 187; break;
					case PoiType.Lighthouse:
						iconid = 169; break;
					case PoiType.NaturalReserve:
						iconid = 141; break;
					case PoiType.Prison:
						iconid = 202; break;
					case PoiType.WalkingArea:
						iconid = 94; break;
					case PoiType.Windmill:
						iconid = 156; break;
					case PoiType.Rentacarparking:
						iconid = 181; break;
					case PoiType.ToiletPublicAmenities:
						iconid = 206; break;
					case PoiType.BoatLaunchingRamp:
						iconid = 91; break;
					case PoiType.Playground:
						iconid = 168; break;
					case PoiType.ClubsAssociations:
						iconid = 118; break;
					case PoiType.ProfessionalServices:
						iconid = 75; break;
					case PoiType.RetailOutlet:
						iconid = 79; break;
					case PoiType.TrafficLight:
						iconid = 132; break;
					case PoiType.PublicTransportStop:
						iconid = 182; break;
					case PoiType.ConvenienceStore:
                        iconid = 158; break;
                    default:
                        iconid = 22; break;
                }

                if (iconid == 0)
                    continue;

                // Converts the point's location to pixel coordinates; the icon is positioned from
                // this X, Y.
                aMap.LatLontoXY(out X, out Y, points[i].Location);

                System.Drawing.Rectangle r = IconCache.Rectangle(iconid, X, Y);
                // The icon's screen rectangle from IconCache is handed to the render context
                // before the icon is drawn at the same X, Y.
                rc.Place(r.X, r.Y, r.Width, r.Height, 0, 0.0);

                IconCache.DrawIcon(
                    g, X, Y, iconid, false);
            }
        }

        /// <summary>
        /// Holds a single pending request slot and the key (box and types) of the data now in
        /// parent.points. Each new request overwrites the slot, so only the newest one is processed
        /// and earlier ones are dropped.
        /// </summary>
        class PoiQueryWorker
        {
            PoiRenderer parent;
            Thread thread = null;

            /// <summary>
            /// Set by Stop and read by the worker loop both before and after the long-running
            /// query.
            /// </summary>
            bool m_exiting = false;
            /// <summary>
            /// The pending request. It is filled by RequestQuery and cleared by ProcessQueries when
            /// taken, both under m_queryMapSync.
            /// </summary>
            MapCtrl m_queryMap = null;
            BoundingBox m_queryBB = null;
            PoiType[] m_queryT = null;

            /// <summary>
            /// Describe the query that produced parent.points; requests matching them are skipped.
            /// </summary>
            BoundingBox m_resultBB = null;
            PoiType[] m_resultT = null;

            object m_queryMapSync = new object();

            /// <summary>
            /// Auto-reset, so several Set calls made before the worker wakes collapse into one
            /// wake-up, which suits the single request slot.
            /// </summary>
            AutoResetEvent m_waitForQueries = new AutoResetEvent(false);

            public PoiQueryWorker(PoiRenderer parent)
            {
                this.parent = parent;
            }

            public void Stop()
            {
                m_exiting = true;
                m_waitForQueries.Set();
            }
            /// <summary>
            /// Called from RenderPoi while the caller holds m_pointSync. A MapCtrl is queried
            /// asynchronously; any other IMap is queried at once on the calling thread.
            /// </summary>
            public void RequestQuery(IMap aMap, BoundingBox aBB, PoiType[] t)
            {
                lock (m_queryMapSync)
                {
                    if (aMap is MapCtrl)
                    {
                        // Returns without queueing when the last result already matches. It also
                        // returns when aBB or t is null, because checkResultIsValid reports true
                        // for that case.
                        if (checkResultIsValid(aBB, t))
                            return;

                        // The thread is created on the first asynchronous request and reused
                        // afterwards; it runs at BelowNormal priority.
                        if (thread == null)
                        {
                            thread = GBThread.CreateThread(ProcessQueries, Repository.Default, "Point of Interest Query Thread", ThreadPriority.BelowNormal);
                            thread.Start();
                        }

                        m_queryMap = aMap as MapCtrl;
                        m_queryBB = aBB;
                        m_queryT = t;

                        m_waitForQueries.Set();
                    }
                    else
                    {
                        // Synchronous path. The result is stored while both locks are held, so
                        // RenderPoi's next line reads it straight away.
                        parent.points = DataQuery.QueryPoi(aBB, t, null);
                        m_resultBB = aBB;
                        m_resultT = t;
                    }
                }
            }

            /// <summary>
            /// Loops until Stop is called. Each pass waits for a signal, takes the pending request,
            /// queries outside the locks, publishes the result and repaints the map.
            /// </summary>
            public void ProcessQueries()
            {
                while (!m_exiting)
                {
                    m_waitForQueries.WaitOne();

                    // Stop signals the event too, so the flag is checked again right after waking.
                    if (m_exiting)
                        return;

                    MapCtrl queryMap;
                    BoundingBox queryBB;
                    PoiType[] queryT;
                    lock (m_queryMapSync)
                    {
                        bool done = false;

                        // done becomes true when any pending field is null; the wake is then
                        // ignored and the loop returns to waiting.
                        ConditionGuard.Require(m_queryMap != null, delegate { done = true; });
                        ConditionGuard.Require(m_queryBB != null, delegate { done = true; });
                        ConditionGuard.Require(m_queryT != null, delegate { done = true; });
                        if (done)
                            continue;

                        queryMap = m_queryMap;
                        queryBB = m_queryBB;
                        queryT = m_queryT;
                        // Clearing the slot marks the request as consumed, so a later wake without
                        // a new request is skipped by the checks above.
                        m_queryMap = null;
                        m_queryBB = null;
                        m_queryT = null;

                        // Checked again under the lock, since an earlier pass or the synchronous
                        // path may already have produced this exact result.
                        if (checkResultIsValid(queryBB, queryT))
                            continue;
                    }

                    // The query runs without any lock held, so rendering and hover handling are
                    // not blocked while it runs.
                    Poi[] result = DataQuery.QueryPoi(queryBB, queryT, null);
                    if (m_exiting)
                        return;

                    // Same lock order as RenderPoi. parent.points and the result key are updated
                    // together, so they never describe different queries.
                    lock (parent.m_pointSync)
                    {
                        lock (m_queryMapSync)
                        {
                            parent.points = result;
                            m_resultBB = queryBB;
                            m_resultT = queryT;
                        }
                    }

                    try
                    {
                        // Invalidate must run on the control's own thread, so it is marshalled
                        // with Invoke. The exception caught here is thrown when the thread that
                        // created the control no longer exists.
                        queryMap.Invoke((MethodInvoker)(queryMap.Invalidate));
                    }
                    catch (System.ComponentModel.InvalidAsynchronousStateException)
                    {
                    }
                }
            }
            /// <summary>
            /// Returns true when no new query is needed. That is the case for null inputs, or when
            /// the box equals m_resultBB and t matches m_resultT in length and element order. For
            /// example, types {Bank, ATM} against a stored {ATM, Bank} returns false. Callers hold
            /// m_queryMapSync.
            /// </summary>
            bool checkResultIsValid(BoundingBox aBB, PoiType[] t)
            {
                bool invalid = false;
                ConditionGuard.Require(aBB != null, delegate { invalid = true; });
                ConditionGuard.Require(t != null, delegate { invalid = true; });
                if (invalid)
                    return true;

                if (!aBB.Equals(m_resultBB))
                    return false;

                if (m_resultT == null)
                    return false;

                if (t.Length != m_resultT.Length)
                    return false;

                for (int i = 0; i < t.Length; i++)
                    if (t[i] != m_resultT[i])
                        return false;

                return true;
            }

        }

        PoiQueryWorker m_queryThread;

        #region IMapRenderer Implementation
        /// <summary>
        /// Only render POI at these modes.  Default is Labelling
        /// </summary>
        public RenderMode RequiredRendermodes
        {
            // Only the Labelling mode is requested by this renderer.
            get { return RenderMode.Labelling; }
        }

        /// <summary>
        /// When within this zoom POIs will be visible.  Default is 5.0.
        /// </summary>
        public double MaximumVisibleZoom
        {
            get { return m_MaximumVisibleZoom; }
            set { m_MaximumVisibleZoom = value; }
        }

        /// <summary>
        /// Render PoiPois to a specific map use current settings.
        /// </summary>
        /// <param name="graphics">The graphics surface to use.</param>
        /// <param name="rc">The render context holding the map used to convert geographical to map points</param>
        public void Render(Graphics graphics, RenderContext rc)
        {
            var renderMode = rc.Mode;
            if (!Visible)  return;
            // Drawing is skipped when the map's Zoom value exceeds MaximumVisibleZoom.
            if (rc.Map.Zoom > MaximumVisibleZoom) return;
            RenderPoi(graphics, rc);
        }
        #endregion

        /// <summary>
        /// Returns this renderer when at least one type-filtered point lies within a small box
        /// around (x, y), otherwise null. The zoom limit is the literal 5.0. Only the type filter
        /// is applied here, not the restaurant filter.
        /// </summary>
        public IMapMouseHandler HitTest(int x, int y, IMap aMap)
        {
            if (!Visible)
                return null;

            if (aMap.Zoom > 5.0)
                return null;

            // The box is 8 pixels each way at zoom 2.5 or less and 4 pixels above it; for example,
            // at zoom 3.0 a click at (100, 100) tests the area from (96, 96) to (104, 104).
            int tolerance = 8;
            if (aMap.Zoom > 2.5)
                tolerance = 4;

            BoundingBox aBB = new BoundingBox();

            aBB.Add(aMap.XYtoLatLon(x - tolerance, y - tolerance));
            aBB.Add(aMap.XYtoLatLon(x + tolerance, y + tolerance));
            aBB.Normalize();

            PoiType[] t = m_filter.Keys.ToArray();

            List<Poi> list;
            lock (m_pointSync)
                list = new List<Poi>(points);
            // Keeps points inside the box whose type is in the filter, or all in-box points when
            // the filter is empty.
            list.RemoveAll(delegate(Poi p) { return aBB.Contains(p.Location) == false || (t.Length != 0 && !Array.Exists(t, delegate(PoiType pt) { return p.Type == pt; })); });

            return (list.Count > 0) ? this : null;
        }

        #region IMapMouseHandler Members

        public MapMouseEventsHandler MapMouseEventsHandler
        {
            get
            {
                return mapMouseEventsHandler;
            }
        }

        /// <summary>
        /// Last handled pointer position; a repeated MouseMove at the same pixel is ignored, so the
        /// label is not rebuilt.
        /// </summary>
        int lastX = -1;
        int lastY = -1;
        void mapMouseEventsHandler_MouseMove(object sender, MouseEventArgs e)
        {
            // Hover text is shown only while no mouse button is pressed.
            if (e.Button != MouseButtons.None)
                return;

            if (e.X == lastX && e.Y == lastY)
                return;
            else
            {
                lastX = e.X;
                lastY = e.Y;
            }

            // The sender must be a SenderObjects wrapping a MapCtrl; the casts throw otherwise.
            SenderObjects so = (SenderObjects)sender;
            MapCtrl aMap = (MapCtrl)so.Sender;

            BoundingBox aBB = new BoundingBox();
            // Unlike HitTest, this box uses HoverTolerance at every zoom level and is not
            // normalized.
            aBB.Add(aMap.XYtoLatLon(e.X - HoverTolerance, e.Y - HoverTolerance));
            aBB.Add(aMap.XYtoLatLon(e.X + HoverTolerance, e.Y + HoverTolerance));

            PoiType[] t = m_filter.Keys.ToArray();

            List<Poi> list;
            lock (m_pointSync)
                list = new List<Poi>(points);
            list.RemoveAll(delegate(Poi p) { return aBB.Contains(p.Location) == false || (t.Length != 0 && !Array.Exists(t, delegate(PoiType pt) { return p.Type == pt; })); });

            // When no point is near, the label is left as it was; only OnMouseLeave hides it.
            if (list.Count > 0)
            {
                label.Parent = aMap;
                label.Left = e.X + 2;

                label.Text = ("");

                string prefix = "";
                string prevText = "";
                string currText = "";

                bool filterExists = m_filter.Count != 0;
                bool typesExists = m_restauranttype.Count != 0;

                // Builds one line per point from its name, an " ATM" suffix, the food type and the
                // phone number. A line that, after trimming, equals the previously added line is
                // skipped. For example, "Cafe" followed by "\nCafe" adds only the first.
                foreach (Poi p in list)
                {
                    if (filterExists && !m_filter.ContainsKey(p.Type))
                        continue;

                    if (typesExists && p.Type == PoiType.Restaurant)
                    {
                        if (!m_restauranttype.ContainsKey(p.FoodType)) continue;
                    }

                    currText = prefix + p.Name;
                    if (p.Type == PoiType.ATM)
                        currText += " ATM";

                    // The food type is appended for any point whose FoodType is not UNKNOWN, not
                    // only for restaurants.
                    if (p.FoodType != PoiRestaurantType.UNKNOWN)
                        currText += " " + p.FoodType.ToString();

                    if (p.Phone != null && p.Phone.Length != 0)
                        currText += String.Format(" ({0})", p.Phone);

                    if (prevText.Trim() != currText.Trim())
                    {
                        prevText = currText;
                        label.Text += currText;
                    }

                    // The newline prefix is set only after a point passes the filters, so the
                    // first shown line has no leading newline.
                    prefix = "\n";
                }

                label.AutoSize = true;

                // A Label treats a single & as a mnemonic marker, so every & is doubled to display
                // it literally.
                label.Text = label.Text.Replace("&", "&&");

                // The text is measured on a 1x1 scratch bitmap to set the height, with 4 pixels of
                // padding. The label is then placed 2 pixels above the cursor; AutoSize sets its
                // width.
                using (System.Drawing.Bitmap bmp = BitmapFactory.CreateBitmap(1, 1, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp))
                using (System.Drawing.Font f = new System.Drawing.Font(label.Font.Name, label.Font.Size))
                {
                    SizeF size = g.MeasureString(label.Text, f);
                    label.Height = (int)size.Height + 4;
                    label.Top = e.Y - 2 - label.Height;
                }

                // When the label would extend past the map's right edge, it is moved left by the
                // overflow.
                if (label.Right > aMap.Right)
                    label.Left -= label.Right - aMap.Right;

                if (!label.Visible)
                    label.Show();
            }
        }

        /// <summary>
        /// Clears and hides the label when the pointer leaves the map.
        /// </summary>
        void mapMouseEventsHandler_OnMouseLeave(object sender, EventArgs e)
        {
            label.Text = ("");
            label.Hide();
        }

        #endregion
    }

}
