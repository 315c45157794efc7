using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Support;
using Zennetia.SyraLor.Routing;

namespace Zennetia.SyraLor
{
    /// <summary>
    /// A link of the local map data, read through the native link builder.
    /// </summary>
    public class LocalStreetLink : StreetLink
    {
        private LatLon[] points;
        private RouteFlag flags;
        private string[] names;
        private int laddrRef, laddrNRef, raddrRef, raddrNRef, zStart, zEnd;
        private string lpostcode, rpostcode, vendor;

        /// <summary>
        /// Every field is copied out of the native record here, because the caller releases that
        /// record as soon as this returns.
        /// </summary>
        internal LocalStreetLink(ref UnmanagedStreetLink native)
        {
            linkid = native.linkid;
            linkno = native.linkno;
            points = new LatLon[native.num_points];
            for (int i = 0; i < points.Length; i++)
                points[i] = (LatLon)Marshal.PtrToStructure(native.points + i * Marshal.SizeOf(typeof(LatLon)), typeof(LatLon));
            // A null flag pointer gives an empty RouteFlag rather than null, so Flags is never
            // null.
            flags = native.flags == IntPtr.Zero ? new RouteFlag() : new RouteFlag((int)native.linkid.file, native.flags, native.flag_num);
            names = GBMarshalHelper.gb_address.ExtractConsecutiveNativeStrings((uint)native.num_names, native.names);
            laddrRef = native.laddr_ref;
            laddrNRef = native.laddr_nref;
            raddrRef = native.raddr_ref;
            raddrNRef = native.raddr_nref;
            // A missing postcode becomes an empty string, while a missing vendor below becomes
            // null, so callers test the two differently.
            lpostcode = native.lpostcode == IntPtr.Zero ? string.Empty : StringUtil.FromNativeUtf8(native.lpostcode);
            rpostcode = native.rpostcode == IntPtr.Zero ? string.Empty : StringUtil.FromNativeUtf8(native.rpostcode);
            zStart = native.z_start;
            zEnd = native.z_end;
            vendor = native.vendor == IntPtr.Zero ? null : StringUtil.FromNativeUtf8(native.vendor);
        }

        /// <summary>
        /// Builds link linkNo of the street at info; the native record is copied and released.
        /// </summary>
        internal static LocalStreetLink GetStreetLink(FeatureInfo info, uint linkNo)
        {
            var native = new UnmanagedStreetLink();
            NativeBindings.BuildLink(info, linkNo, ref native);
            // UnrefLink runs whether or not the copy succeeds, and only after the constructor has
            // finished reading the record.
            try
            {
                return new LocalStreetLink(ref native);
            }
            finally
            {
                NativeBindings.UnrefLink(ref native);
            }
        }

        internal static LocalStreetLink GetStreetLink(FeatureInfo info, int linkNo)
        {
            // The cast does not check for negative numbers: -1 becomes 4294967295.
            return GetStreetLink(info, (uint)linkNo);
        }

        public override LatLon[] Points { get { return points; } }
        public override RouteFlag Flags { get { return flags; } }
        public override string[] Names { get { return names; } }
        public override int LAddrRef { get { return laddrRef; } }
        public override int LAddrNRef { get { return laddrNRef; } }
        public override int RAddrRef { get { return raddrRef; } }
        public override int RAddrNRef { get { return raddrNRef; } }
        public override string LPostcode { get { return lpostcode; } }
        public override string RPostcode { get { return rpostcode; } }
        public override int Z_Start { get { return zStart; } }
        public override int Z_End { get { return zEnd; } }
        public override string Vendor { get { return vendor; } }

        /// <summary>
        /// Whether going from this link onto outbound at the intersection is allowed: outbound
        /// must be enterable there in its direction of travel. Coming back onto this same link is
        /// a U-turn, allowed only where no other link leaves the intersection.
        /// </summary>
        internal bool LegalTurn(List<LocalStreetLink> links, StreetLink outbound, Intersection inter, Country country, out bool isUTurn)
        {
            // Set before the first return so the out value is always assigned, even for a link
            // that cannot be entered.
            isUTurn = outbound.Equals(this);
            // The direction check comes first, so a U-turn onto a link that cannot be entered here
            // is refused no matter what other links exist.
            if (!IntersectionDescription.LinkCanBeTraversedFromHere(outbound, inter.Location))
                return false;
            if (!isUTurn)
                return true;
            // The list may hold this link itself; it is skipped, so only other enterable links
            // rule out the U-turn.
            foreach (LocalStreetLink other in links)
            {
                if (!other.Equals(this) && IntersectionDescription.LinkCanBeTraversedFromHere(other, inter.Location))
                    return false;
            }
            return true;
        }
    }
}
