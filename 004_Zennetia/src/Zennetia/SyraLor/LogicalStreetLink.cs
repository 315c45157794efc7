/*
 * Joins the StreetLink segments that share one link id into a single logical link with one address
 * range and one point sequence. The static Get methods build these groups, either for one segment
 * or for a whole street, and the private constructor merges each group. Most descriptive
 * properties, such as vendor, name, postcode and the class and speed values read from Flags, come
 * from the first segment only.
 */
using System;
using System.Collections.Generic;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Routing;
using Zennetia.SyraLor.Util;

namespace Zennetia.SyraLor
{
    [JSONSerializable]
    public class LogicalStreetLink
    {
        public LogicalStreetLink()
        {
        }

        /// <summary>
        /// Requires at least one segment; a null or empty sequence throws before any property is
        /// set.
        /// </summary>
        private LogicalStreetLink(IEnumerable<StreetLink> links)
        {
            if (links == null)
                throw new ArgumentNullException("Links collection cannot be null.");

            Links = new List<StreetLink>(links).ToArray();
            if (Links.Length == 0)
                throw new ArgumentException("Cannot create a LogicalStreetLink with 0 links.");

            // The range spans all four address references of every segment. Segments with
            // references 10, 12, 11, 13 and 20, 22, 21, 23 give LowAddress 10 and HighAddress 23.
            List<int>[] addressesPerLink = ArrayUtils.ConvertAll<StreetLink, List<int>>(links,
                link => new List<int> { link.LAddrRef, link.LAddrNRef, link.RAddrRef, link.RAddrNRef });
            List<int> allAddresses = ArrayUtils.Aggregate<List<int>>(addressesPerLink,
                (a, b) => new List<int>(ArrayUtils.Concat<int>(a, b)));

            LowAddress = ArrayUtils.Aggregate<int>(allAddresses, Math.Min);
            HighAddress = ArrayUtils.Aggregate<int>(allAddresses, Math.Max);
            // This must follow the assignment of Links, because GetPointsWithZLevel reads its
            // first and last entries for the end z-levels.
            Points = GetPointsWithZLevel(links);
        }

        public string Vendor
        {
            get { return Links[0].Vendor; }
        }

        public ulong LinkId
        {
            get { return Links[0].LinkId; }
        }

        [Serialize]
        public int LowAddress { get; private set; }

        [Serialize]
        public int HighAddress { get; private set; }

        public string StreetName
        {
            get { return ArrayUtils.FirstOrNull<string>(Links[0].Names) ?? string.Empty; }
        }

        public string Postcode
        {
            get { return Links[0].LPostcode; }
        }

        public Country Country
        {
            get { return Flags.Country; }
        }

        public uint FunctionalClass
        {
            get { return Flags.FUNC_CLASS; }
        }

        public char SpeedCategory
        {
            get { return Flags.SPEED_CAT; }
        }

        public int SpeedLimit
        {
            get { return Flags.ImpliedSpeedLimit; }
        }

        public SpeedUnit SpeedLimitUnit
        {
            get { return Flags.SPEED_UNITS; }
        }

        public SpeedLimitSource SpeedLimitSource
        {
            get { return Flags.SpeedLimitSource; }
        }

        [Serialize]
        public LatLon[] Points { get; private set; }

        public RouteFlag Flags
        {
            get { return Links[0].Flags; }
        }

        public LatLon StartPoint
        {
            get { return Points[0]; }
        }

        public LatLon EndPoint
        {
            get { return Points[Points.Length - 1]; }
        }

        [Serialize]
        public StreetLink[] Links { get; private set; }

        /// <summary>
        /// Concatenates the segments' points, dropping the first point of each segment after the
        /// first, so [A, B, C] and [C, D] give [A, B, C, D]. Only the two end points then get
        /// z-levels, from the first segment's start and the last segment's end.
        /// </summary>
        private LatLon[] GetPointsWithZLevel(IEnumerable<StreetLink> links)
        {
            LatLon[][] pointsPerLink = ArrayUtils.ConvertAll<StreetLink, LatLon[]>(links, link => link.Points);
            LatLon[] joined = ArrayUtils.Aggregate<LatLon[]>(pointsPerLink,
                (a, b) => ArrayUtils.Concat<LatLon>(a, ArrayUtils.Skip<LatLon>(b, 1)));
            LatLon[] points = new List<LatLon>(joined).ToArray();

            points[0].ZLevel = (uint)Links[0].Z_Start;
            points[points.Length - 1].ZLevel = (uint)Links[Links.Length - 1].Z_End;
            return points;
        }

        /// <summary>
        /// Matches on LinkId alone across the whole street, without checking Vendor or adjacency,
        /// so segments separated by other links still end up in one group here.
        /// </summary>
        public static LogicalStreetLink Get(StreetLink link)
        {
            return new LogicalStreetLink(ArrayUtils.FindAll<StreetLink>(link.Street.Links,
                other => other.LinkId == link.LinkId));
        }

        /// <summary>
        /// Groups runs of neighbouring segments with equal LinkId and Vendor. For example, ids 5,
        /// 5, 7, 5 give three logical links of 2, 1 and 1 segments, and a street with no links
        /// gives an empty list.
        /// </summary>
        public static IList<LogicalStreetLink> Get(Street street)
        {
            IList<StreetLink> links = street.Links;
            List<LogicalStreetLink> result = new List<LogicalStreetLink>();
            for (int i = 0; i < links.Count; i++)
            {
                int count = 1;
                while (i + count < links.Count
                    && links[i].LinkId == links[i + count].LinkId
                    && links[i].Vendor == links[i + count].Vendor)
                {
                    count++;
                }
                result.Add(new LogicalStreetLink(ArrayUtils.Take<StreetLink>(ArrayUtils.Skip<StreetLink>(links, i), count)));
                // Together with the loop's own increment, this moves i to the first segment of the
                // next run.
                i += count - 1;
            }
            return result;
        }
    }
}
