using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Support;
using Zennetia.SyraLor.Routing;

namespace Zennetia.SyraLor
{
    /// <summary>
    /// One link (segment between two nodes) of a street.
    /// </summary>
    [Internal.JSONSerializable]
    public abstract class StreetLink
    {
        /// <summary>The street this link belongs to.</summary>
        [Internal.Serialize] public FeatureInfo linkid;
        /// <summary>The number of this link within its street.</summary>
        [Internal.Serialize] public uint linkno;

        public abstract LatLon[] Points { get; }
        public abstract RouteFlag Flags { get; }
        public abstract string[] Names { get; }
        public abstract int LAddrRef { get; }
        public abstract int LAddrNRef { get; }
        public abstract int RAddrRef { get; }
        public abstract int RAddrNRef { get; }
        public abstract string LPostcode { get; }
        public abstract string RPostcode { get; }
        public abstract int Z_Start { get; }
        public abstract int Z_End { get; }
        public abstract string Vendor { get; }

        /// <summary>
        /// The link id: the street offset in the high half, the file number and link number in
        /// the low half.
        /// </summary>
        public ulong LinkId
        {
            get { return ((ulong)linkid.offset << 32) | ((ulong)(linkid.file & 0xFFFF) << 16) | (linkno & 0xFFFF); }
        }

        public LatLon FirstPoint
        {
            get { return Points[0]; }
        }

        public LatLon LastPoint
        {
            get { return Points[Points.Length - 1]; }
        }

        public virtual Street Street
        {
            get { return GBMarshalHelper.QueryStreet(linkid); }
        }

        internal LinkExtraData ExtraData
        {
            get
            {
                LinkExtraData data;
                NativeBindings.GetLinkExtraData(linkid, linkno, out data);
                return data;
            }
        }

        /// <summary>Only pedestrians may use the link.</summary>
        public bool IsPedestrianOnly
        {
            get { return Flags.AR_PEDEST && !Flags.AR_AUTO && !Flags.AR_TRUCK && !Flags.AR_EMERVEH; }
        }

        /// <summary>The end of the link that is not at the given point.</summary>
        public LatLon GetOtherEnd(LatLon end)
        {
            return FirstPoint == end ? LastPoint : FirstPoint;
        }

        /// <summary>The length along the points of the link.</summary>
        public double ApproximateLength(DistanceUnit units)
        {
            double length = 0;
            LatLon[] points = Points;
            for (int i = 1; i < points.Length; i++)
                length += points[i - 1].DistanceTo(points[i], units);
            return length;
        }

        public override bool Equals(object obj)
        {
            var other = obj as StreetLink;
            return other != null && other.linkid == linkid && other.linkno == linkno;
        }

        public override int GetHashCode()
        {
            return linkid.GetHashCode() ^ (int)linkno;
        }
    }
}
