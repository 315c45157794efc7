/*
 * Describes one point of a routing path as a serializable value: its kind, LatLon position,
 * on-street and key-point flags, and the IDs of the links before and after it. Equality uses all
 * six properties, so points differing only in a link ID are unequal. MarshalToNative packs a list
 * of points into one unmanaged block, and GetKeyPoints filters a path to its key points.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Routing;
using static Zennetia.SyraLor.Routing.Intersection;

namespace Zennetia.SyraLor.InternalAPI.Routing.AccessPath
{
    [Serializable]
    public struct PathPoint
    {
        /// <summary>
        /// Points built without link IDs get Link.OffStreetLinkId on both sides.
        /// </summary>
        public PathPoint(PointType type, LatLon point, bool isOnStreet, bool isKeyPoint)
            : this(type, point, isOnStreet, isKeyPoint, Link.OffStreetLinkId, Link.OffStreetLinkId)
        {
        }

        /// <summary>
        /// Calling this() zeroes the struct first, which lets the constructor assign the
        /// auto-properties.
        /// </summary>
        public PathPoint(PointType type, LatLon point, bool isOnStreet, bool isKeyPoint, ulong prevLinkID, ulong nextLinkID) :
            this()
        {
            Type = type;
            Point = point;
            IsOnStreet = isOnStreet;
            IsKeyPoint = isKeyPoint;
            PrevLinkID = prevLinkID;
            NextLinkID = nextLinkID;
        }

        [Serialize]
        public PointType Type { get; private set; }

        [Serialize]
        public LatLon Point { get; private set; }

        [Serialize]
        public bool IsOnStreet { get; private set; }

        [Serialize]
        public bool IsKeyPoint { get; internal set; }

        [Serialize]
        public ulong PrevLinkID { get; internal set; }

        [Serialize]
        public ulong NextLinkID { get; internal set; }

        public override bool Equals(object other)
        {
            if (!(other is PathPoint))
            {
                return false;
            }

            if ((PathPoint?) other == null)
            {
                return false;
            }

            PathPoint otherResult = (PathPoint) other;

            return otherResult.IsOnStreet == IsOnStreet &&
                    otherResult.Point == Point &&
                    otherResult.IsKeyPoint == IsKeyPoint &&
                    otherResult.Type == Type &&
                    otherResult.PrevLinkID == PrevLinkID &&
                    otherResult.NextLinkID == NextLinkID;
        }

        public override int GetHashCode()
        {
            // XOR of the parts; e.g. Type Control (1), on street (2), not a key point (16),
            // PrevLinkID 10 gives 10<<5 = 320, NextLinkID 8180 gives (8180 % 8179)<<18 = 262144,
            // all combined with the point's hash.
            return  Point.GetHashCode() ^
                    ((int) Type) ^
                    (IsOnStreet ? 2 : 4) ^
                    (IsKeyPoint ? 8 : 16) ^
                   (int)((PrevLinkID % 8179) << 5) ^
                   (int)((NextLinkID % 8179) << 18);
        }

        public static bool operator ==(PathPoint a, PathPoint b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(PathPoint a, PathPoint b)
        {
            return !(a == b);
        }

        internal static IntPtr MarshalToNative(List<PathPoint> path, List<IntPtr> allocatedPtrList)
        {
            // One contiguous block sized for every point; it is recorded in allocatedPtrList and
            // not freed here.
            IntPtr toReturn = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(PathPointUnmanaged)) * path.Count);
            allocatedPtrList.Add(toReturn);
            IntPtr iterator = toReturn;
            foreach (PathPoint point in path)
            {
                // Only Type, IsOnStreet, Point and the two link IDs are written; passing false
                // skips freeing any old structure at that address.
                Marshal.StructureToPtr(new PathPointUnmanaged {
                    Type = point.Type, IsOnStreet = point.IsOnStreet, Point = point.Point, PrevLinkID = point.PrevLinkID, NextLinkID = point.NextLinkID
                }, iterator, false);
                // Advances by one element size so the points land back to back in list order.
                iterator = new IntPtr(iterator.ToInt64() + Marshal.SizeOf(typeof(PathPointUnmanaged)));
            }
            return toReturn;
        }

        internal static List<PathPoint> GetKeyPoints(List<PathPoint> pointPath)
        {
            // Builds a new list in input order; an empty path yields an empty list.
            List<PathPoint> toReturn = new List<PathPoint>();

            foreach (PathPoint point in pointPath)
            {
                if (point.IsKeyPoint)
                {
                    toReturn.Add(point);
                }
            }
            return toReturn;
        }

        [MakeNativeEnum("../syralor_shared/Source/Gen/PathPoint_PointType.h", "PathPointType", "PointType")]
        public enum PointType
        {
            None = 0,
            Control,
            Direction,
            Implicit
        }
    }
}
