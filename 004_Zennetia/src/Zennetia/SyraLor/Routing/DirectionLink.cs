using System;
using System.Collections.Generic;
using Support;
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.Routing
{
    /// <summary>
    /// <para>A <see cref="DirectionLink"/> is primarily used to store the direction data within 
    /// a <see cref="Directions">Directions</see> object. Each link contains the time, address, points, length, name, next and previous link,
    /// time and distance of the route beyond the link and id of the road that it is a part of
    /// and as a link going around it represents a change in heading. Note the directions for
    /// a route do not contain a direction link for each link in a route. They only contain direction
    /// links for links that require a left, right or u turn not any for left slight and right slight
    /// as they are not useful turn by turn directions.</para>
    /// <para>Note: You may not create <see cref="DirectionLink"/> objects directly as you cannot
    /// be sure that you have the correct waypoint links or the info required to generate a street link.
    /// Also you cannot create the directions object that is required for the links. While the
    /// direction link is not sealed just so you would have to have modified the library
    /// routing code to extend the directionlink type or directions type.
    /// </para>
    /// </summary>
    [JSONSerializable]
    public class DirectionLink
    {
        /// <summary>
        /// The maximum distance between geometry points in two different links
        /// which will be used to make sure links are good going around the UI.
        /// </summary>
        internal const double MaxAdjacentLinksDistanceMeter = 0.5;

        /// <summary>
        /// Creates a new instance of the <see cref="DirectionLink"/> class.
        /// </summary>
        internal DirectionLink()
        {

        }

        /// <summary>
        /// Initializes an instance of the <see cref="DirectionLink"/> class.
        /// </summary>
        /// <param name="addr">The <see cref="AddressEx"/> of the link.</param>
        /// <param name="interApp">The <see cref="IntersectionAppearance"/> that the link starts at.</param>
        /// <param name="toInterApp">The <see cref="IntersectionAppearance"/> that the link ends at.</param>
        internal DirectionLink(AddressEx addr, IntersectionAppearance interApp, IntersectionAppearance toInterApp)
        {
            // This overload sets no geometry, so points stays null until a subclass assigns it;
            // AddPoints reads points.Length and needs that first.
            this.m_From = interApp;
            this.m_To = toInterApp;

            // m_time is taken from the end intersection's cost, so it is the time on the route at
            // the end of this link, not the time spent on the link.
            m_time = toInterApp.Cost.Time;
            if (addr.Names != null && addr.Names.Length > 0)
                name = addr.CatName;
            else
                name = string.Empty;

            m_Address = addr;
        }

        /// <summary>
        /// Initializes an instance of the <see cref="DirectionLink"/> class.
        /// </summary>
        /// <param name="pnts">The points that the direction link contains. These points represent all the points on the road from <paramref name="interApp"/> to <paramref name="toInterApp"/>.</param>
        /// <param name="addr">The <see cref="AddressEx"/> of the link.</param>
        /// <param name="interApp">The <see cref="IntersectionAppearance"/> that the link starts at.</param>
        /// <param name="toInterApp">The <see cref="IntersectionAppearance"/> that the link ends at.</param>
        /// <param name="link">The <see cref="Intersection.Link"/> between <paramref name="interApp"/> and <paramref name="toInterApp"/>.</param>
        internal DirectionLink(LatLon[] pnts, AddressEx addr, IntersectionAppearance interApp, IntersectionAppearance toInterApp, Intersection.Link link)
        {
            // The geometry always starts at the start intersection's location, and the road shape
            // is appended after it. AddPoints can reverse the road shape or drop a repeated first
            // point.
            points = new LatLon[] { interApp.Inter.Location };
            AddPoints(pnts);

            m_From = interApp;
            m_To = toInterApp;

            m_time = toInterApp.Cost.Time;

            SourceLink = link;

            // A link counts as off-street only when its source link is off-street, it does not
            // leave a stop onto an on-street connection, and it does not reach a stop from an
            // on-street approach.
            bool fromIsStop = interApp.Inter is StopIntersection;
            bool toIsStop = toInterApp.Inter is StopIntersection;
            bool fromOnOffStreet = interApp.RouteTo != null && !interApp.RouteTo.IsOffStreet;
            // This stays true unless the link leaves a stop into a ComplexIntersection. In that
            // case it follows whether the link to that intersection's connecting intersection is
            // on-street.
            bool toOnOffStreet = true;
            ComplexIntersection iinfo = toInterApp.intersection as ComplexIntersection;
            if (fromIsStop && iinfo != null)
                toOnOffStreet = !iinfo.LinkTo(iinfo.FindConnectingIntersection()).IsOffStreet;

            bool onOffstreet = link.IsOffStreet && !(fromIsStop && toOnOffStreet) && (!toIsStop || !fromOnOffStreet);
            // This marks the first off-street link after a stop or after an on-street approach.
            justOffStreetAP = onOffstreet && (fromIsStop || (interApp.RouteTo != null && !interApp.RouteTo.IsOffStreet));

            // Off-street links get an empty name even when the address has names.
            if (addr.Names != null && addr.Names.Length > 0 && !onOffstreet)
                name = addr.CatName;
            else
                name = string.Empty;

            m_Address = addr;

            // A ramp with no street name is labelled "Ramp" so the directions still have a name to
            // show. This reads Flags, which comes from SourceLink.
            if (this.Flags.RAMP && name.Length == 0)
                name = "Ramp";
        }

        /// <summary>
        /// Gets the name of the road which this direction link is on.
        /// </summary>
        /// <value>The name of the road which this direction link is on.</value>
        public string Name { get { return name; } }

        /// <summary>
        /// True only for a link with exactly two points at the same position, ignoring Z.
        /// </summary>
        internal bool HasZeroLength { get { return points.Length == 2 && points[0].EqualsNoZ(points[1]); } }

        /// <summary>
        /// Gets/Sets the next direction link after this link.
        /// </summary>
        /// <value>The next direction link after this link.</value>
        public DirectionLink Next { get { return m_Next; } internal set { m_Next = value; } }

        /// <summary>
        /// Gets/Sets the previous direction link before to this link.
        /// </summary>
        /// <value>The previous direction link before to this link.</value>
        public DirectionLink Prev { get { return m_Prev; } internal set { m_Prev = value; } }

        /// <summary>
        /// Gets the array of points which contains all the points on the direction link.
        /// The geometry of the link eg shape of the link. 
        /// </summary>
        /// <value>The array of points that make up the links geometry.</value>
        public LatLon[] Points { get { return points; } }
        /// <summary>
        /// Gets the first point on the direction link.
        /// </summary>
        /// <value>First point on the direction link.</value>
        public LatLon FirstPoint { get { return points[0]; } }
        /// <summary>
        /// Gets the last point on the direction link.
        /// </summary>
        /// <value>Last point on the direction link.</value>
        public LatLon LastPoint { get { return points[points.Length - 1]; } }

        /// <summary>
        /// Gets the street the link is on.
        /// </summary>
        internal FeatureInfo Street { get { return SourceLink == null ? new FeatureInfo() : SourceLink.Street; } }
        /// <summary>
        /// The ID of the road that this link is part of.
        /// </summary>
        public ulong LinkId { get { return SourceLink == null ? 0 : SourceLink.LinkId; } }
        /// <summary>
        /// The half the length of the road being traveled in meters. This value should be doubled to get the links
        /// distance.
        /// </summary>
        internal uint distance { get { return SourceLink == null ? 0 : SourceLink.distance; } }

        /// <summary>
        /// The link within the street which this link represents.
        /// </summary>
        internal ushort LinkNo { get { return SourceLink == null ? (ushort)0 : SourceLink.LinkNo; } }

        /// <summary>
        /// Gets the address of the direction link.
        /// </summary>
        public Address Address { get { return m_Address == null ? null : m_Address.m_addr; } }

        /// <summary>
        /// Gets the <see cref="RouteFlag"></see> of the link.
        /// </summary>
        public RouteFlag Flags { get { return SourceLink == null ? null : SourceLink.Flags; } }

        /// <summary>
        /// False when there is no source link.
        /// </summary>
        internal bool OffStreet { get { return SourceLink != null && SourceLink.IsOffStreet; } }
        /// <summary>
        /// Gets/Sets the expected travel time remaining on route at the end of the direction link.
        /// </summary>
        /// <value>The expected travel time remaining on route at the end of the direction link.</value>
        internal uint Time { get { return m_time; } set { m_time = value; } }

        /// <summary>
        /// Gets the expected time to arrive at the end of this <see cref="DirectionLink"/>.
        /// </summary>
        /// <value>Gets the expected travel time to this direction link.</value>
        public TimeSpan ExpectedEndTime
        {
            get
            {
                // m_time counts hundredths of a second. For example, 12345 gives 123.45 seconds.
                return TimeSpan.FromSeconds(m_time / 100.0);
            }
        }

        /// <summary>
        /// Gets the heading of the link from its first point to its second point
        /// </summary>
        /// <value>The heading.</value>
        internal double StartHeading
        {
            get
            {
                // With fewer than two points there is no segment, so 0 is returned.
                if (points.Length < 2)
                {
                    return 0.0;
                }
                return MathUtil.GetHeading(FirstPoint, points[1]);
            }
        }


        /// <summary>
        /// This method attempts to determine a more accurate heading than the <see cref="StartHeading"/> 
        /// by using more data points than just the first two in the <see cref="Points"/> collection.
        /// </summary>
        /// <returns>The General heading of the link from its first point to its second point</returns>
        internal double GeneralStartHeading
        {
            get
            {
                // With two points or fewer, this falls back to the first-to-last heading. The same
                // happens when no point is more than 100 m from the first point.
                if (points.Length > 2)
                {
                    for (int i = 1; i < points.Length; i++)
                    {
                        // find the heading to the first point that is sufficiently far away
                        if (FirstPoint.QuickDistanceTo(points[i], DistanceUnit.METERS) > 100.0)
                        {
                            return MathUtil.GetHeading(FirstPoint, points[i]);
                        }
                    }
                }
                // Heading, not StartHeading, is used here.
                return Heading;
            }
        }

        /// <summary>
        /// Gets the heading of the link from its second last to its last point
        /// </summary>
        /// <value>The heading.</value>
        internal double EndHeading
        {
            get
            {
                if (points.Length < 2)
                {
                    return 0.0;
                }
                return MathUtil.GetHeading(points[points.Length - 2], LastPoint);
            }
        }


        /// <summary>
        /// This method attempts to determine a more accurate heading than the <see cref="EndHeading"/> 
        /// by using more data points than just the last two in the <see cref="Points"/> collection.
        /// </summary>
        /// <returns>The General heading of the link from its second last point to its last point</returns>
        internal double GeneralEndHeading
        {
            get
            {
                if (points.Length > 2)
                {
                    // This walks back from the second-last point and takes the nearest point that
                    // is more than 100 m before the end.
                    for (int i = points.Length - 2; i >= 0; i--)
                    {
                        // find the heading from the last point that is sufficiently far away
                        if (points[i].QuickDistanceTo(LastPoint, DistanceUnit.METERS) > 100.0)
                        {
                            return MathUtil.GetHeading(points[i], LastPoint);
                        }
                    }
                }
                return Heading;
            }
        }

        /// <summary>
        /// Gets the actual heading of the link this ignores all other data points
        /// and returns the heading from the first to the last element in <see cref="Points"/> 
        /// </summary>
        /// <value>The heading.</value>
        internal double Heading
        {
            get
            {
                // ignore the geometry and compute the heading from the first to last point
                return MathUtil.GetHeading(FirstPoint, LastPoint);
            }
        }

        static string[] CompassHeadings = new string[] {
			"North", "North East",	"East",	"South East",	"South",
			"South West",	"West",	"North West",		"North"};
        internal string CompassHeading
        {
            get
            {
                // Adding 22.5 centres each 45-degree sector on its compass point. For example, 30
                // becomes 52, and 52 / 45 = 1, which is "North East". 350 becomes 372, which gives
                // index 8, the second "North". The array has nine entries so headings from 337.5
                // up to 360 do not index past the end.
                int hdg = (int)(Heading + 22.5);
                return CompassHeadings[hdg / 45];
            }
        }
        #region private Implementation

        internal bool JustOffStreetAP
        {
            get
            {
                return justOffStreetAP;
            }
        }

        [Serialize]
        internal string name;
        [Serialize]
        internal LatLon[] points;
        [Serialize]
        internal Intersection.Link SourceLink;

        /// <summary>
        /// This appends road geometry to points, joining it at whichever end is nearer to the
        /// current last point.
        /// </summary>
        protected void AddPoints(LatLon[] pts)
        {
            // An empty input leaves points unchanged.
            if (pts.Length == 0)
            {
                return;
            }
            if (points.Length == 0)
            {
                // When there are no existing points, the given array is kept by reference, not
                // copied.
                points = pts;
                return;
            }

            // direction the new points are added in may need to be reversed
            LatLon lastPoint = points[points.Length - 1];
            double startToStart = lastPoint.DistanceTo(pts[0], DistanceUnit.METERS);
            double startToEnd = lastPoint.DistanceTo(pts[pts.Length - 1], DistanceUnit.METERS);

            // The new points are reversed when the current last point is at least as close to
            // their end as to their start, unless it is the same as their first point. The
            // reversal happens in place on the caller's array.
            if (startToStart >= startToEnd && !lastPoint.Equals(pts[0]))
            {
                // reverse the points
                System.Array.Reverse(pts);
            }

            // determine if we need to remove a duplicate point at the beginning of the points we're going to append to our points
            int startIndex = 0;
            // A shared join point is kept once. For example, 3 existing points and 4 new points
            // that start on the last one give 6 points.
            if (pts[0].Equals(lastPoint))
            {
                startIndex++;
            }
            // creat a new array containing both sets of points.
            LatLon[] newPoints = new LatLon[points.Length + pts.Length - startIndex];
            points.CopyTo(newPoints, 0);
            System.Array.Copy(pts, startIndex, newPoints, points.Length, pts.Length - startIndex);
            points = newPoints;
        }

        [Serialize]
        protected uint m_time;
        internal IntersectionAppearance m_From;
        internal IntersectionAppearance m_To;
        /// <summary>
        /// This field is only populated when the values in the Address objec are populated. So that the Address object can be instantiated.
        /// </summary>
        [Serialize(StartAtVersion = "4.5.0.0", OnlyIf = GeoStreamMode.Navigation)]
        [OptionalMember]
        internal AddressEx m_Address;
        private DirectionLink m_Next;
        private DirectionLink m_Prev;
        private bool justOffStreetAP;
        internal StreetLink StreetLink;

        /// <summary>
        /// This sets only the forward link. The Prev of newLink is not touched, unlike the overload
        /// below.
        /// </summary>
        internal virtual DirectionLink AddLink(DirectionLink newLink)
        {
            m_Next = newLink;
            return m_Next;
        }

        internal virtual DirectionLink AddLink(LatLon[] points, AddressEx addr, IntersectionAppearance interApp, IntersectionAppearance toInterApp, Intersection.Link link)
        {
            // The new link is chained both ways, with Next set here and its Prev set to this link.
            m_Next = new DirectionLink(points, addr, interApp, toInterApp, link);
            m_Next.m_Prev = this;
            return m_Next;
        }

        internal double Distance(DistanceUnit unit)
        {
            // distance holds half the link length, so it is doubled. For example, 150 gives 300 m
            // before the unit conversion.
            return MathUtil.ConvertUnits(distance * 2.0, DistanceUnit.METERS, unit);
        }

        /// <summary>
        /// The street link is computed on the first call and cached in StreetLink.
        /// </summary>
        public StreetLink GetStreetLink()
        {
            if (StreetLink != null)
                return StreetLink;

            // Without a source link, the street link comes from reverse geocoding the last point.
            if (SourceLink != null)
                StreetLink = LocalStreetLink.GetStreetLink(SourceLink.Street, SourceLink.LinkNo);
            else
                StreetLink = GeoCoder.ReverseGeoCodeFull(LastPoint).StreetLink;
            return StreetLink;
        }
        #endregion

    }

    /// <summary>
    /// This is a link that belongs to a route stop. The stop is kept in m_Stop.
    /// </summary>
    [Unobfuscated]
    [JSONSerializable]
    internal class WayPointLink : DirectionLink
    {
        [Serialize]
        internal RouteStop m_Stop;

        /// <summary>
        /// This constructor is only to be used by JSON deserialization and must be public for them to use it.
        /// </summary>
        public WayPointLink() { }

        internal WayPointLink(RouteStop aStop, IntersectionAppearance start, IntersectionAppearance end, AddressEx addr)
            : base(addr, start, end)
        {
            m_Stop = aStop;
            // The base constructor used above leaves points unset, so it is seeded here before
            // AddPoints reads it. The geometry is just the two intersection locations.
            points = new LatLon[] { start.Inter.Location };
            AddPoints(new LatLon[] { end.Inter.Location });
            SourceLink = start.intersection.LinkTo(end.intersection);
            // When the two intersections are not directly linked, a placeholder link with LinkId 1
            // is used. Members that read SourceLink then no longer fall back to their null
            // defaults, so LinkId reports 1, not 0.
            if (SourceLink == null)
            {
                SourceLink = new Routing.Intersection.Link();
                SourceLink.LinkId = 1;
            }
            // Flags can be null on a link made here, so it is checked before RAMP is read.
            if (SourceLink != null && this.SourceLink.Flags != null &&
                this.Flags.RAMP && name.Length == 0)
                name = "Ramp";
        }

        public WayPointLink(RouteStop aStop, IntersectionAppearance startApp, IntersectionAppearance endApp, AddressEx addr, LatLon[] points, Intersection.Link link)
            : base(points, addr, startApp, endApp, link)
        {
            m_Stop = aStop;
        }
    }

}
