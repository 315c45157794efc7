namespace Zennetia.SyraLor.Routing.ReachableArea
{
    using System;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using Zennetia.SyraLor.GeoFence;

    /// <summary>
    /// A street link reached within a reachable area's limit: the link, the route cost at each of
    /// its ends, and how many of its segments lie inside the limit (the reached part starts at its
    /// first point). The native street link record is copied when the fence is made.
    /// </summary>
    public class StreetLinkFence : IGeoFence
    {
        /// <summary>A point counts as on the link within this many metres.</summary>
        private const double OnLinkMeters = 1.0;

        private readonly FeatureInfo street;
        private readonly uint startCost;
        private readonly uint endCost;
        private readonly int segmentCount;
        private readonly StreetLink link;
        private readonly LatLon[] points;

        [NonSerialized] private Pen _pen = new Pen(Color.Blue, 3);
        [NonSerialized] private Brush _brush = new SolidBrush(Color.Blue);

        internal StreetLinkFence(FeatureInfo street, uint startCost, int segmentCount, IntPtr streetLink, uint endCost)
        {
            this.street = street;
            this.startCost = startCost;
            this.segmentCount = segmentCount;
            this.endCost = endCost;
            UnmanagedStreetLink native = (UnmanagedStreetLink)Marshal.PtrToStructure(streetLink, typeof(UnmanagedStreetLink));
            link = new LocalStreetLink(ref native);
            LatLon[] all = link.Points;
            int count = Math.Max(0, Math.Min(all.Length, segmentCount + 1));
            points = new LatLon[count];
            Array.Copy(all, points, count);
        }

        /// <summary>The street the link belongs to.</summary>
        public FeatureInfo Street { get { return street; } }

        /// <summary>The link reached.</summary>
        public StreetLink Link { get { return link; } }

        /// <summary>Route cost at the first point of the link.</summary>
        public uint StartCost { get { return startCost; } }

        /// <summary>Route cost at the last point of the link.</summary>
        public uint EndCost { get { return endCost; } }

        /// <summary>Number of the link's segments inside the limit.</summary>
        public int SegmentCount { get { return segmentCount; } }

        /// <summary>The reached part of the link.</summary>
        public LatLon[] Points { get { return (LatLon[])points.Clone(); } }

        public Pen RenderPen
        {
            get { return _pen; }
            set { _pen = value; }
        }

        public Brush RenderBrush
        {
            get { return _brush; }
            set { _brush = value; }
        }

        /// <summary>True when the point lies on the reached part of the link.</summary>
        public bool Contains(LatLon point)
        {
            if (points.Length == 1)
            {
                return point.DistanceTo(points[0], DistanceUnit.METERS) <= OnLinkMeters;
            }
            for (int i = 0; i + 1 < points.Length; i++)
            {
                double a = point.DistanceTo(points[i], DistanceUnit.METERS);
                double b = point.DistanceTo(points[i + 1], DistanceUnit.METERS);
                double ab = points[i].DistanceTo(points[i + 1], DistanceUnit.METERS);
                // On the segment the two distances add up to its length.
                if (a + b - ab <= OnLinkMeters)
                {
                    return true;
                }
            }
            return false;
        }

        public BoundingBox BoundingBox
        {
            get { return new BoundingBox(points); }
        }
    }
}
