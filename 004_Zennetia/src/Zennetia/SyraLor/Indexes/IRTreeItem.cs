using System;
using System.Runtime.InteropServices;
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.Indexes
{
    /// <summary>
    /// Native code calls this back for each B-tree hit, passing raw pointers plus a managed state
    /// object.
    /// </summary>
    [Unobfuscated]
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void BTreeResult(IntPtr btree, IntPtr data, object obj);

    /// <summary>
    /// Items stored in an R-tree must give a bounding box to be indexed.
    /// </summary>
    public interface IRTreeItem
    {
        RTreeRect BoundingBox { get; }
    }

    /// <summary>
    /// Set abort to true to stop the search early.
    /// </summary>
    public delegate void RTreeAbortableResult(IRTreeItem item, out bool abort);

    /// <summary>
    /// Represents a linear dimension of a rectangle, including the upper and
    /// lower bounds.
    /// </summary>
    /// <remarks>
    /// The values of this structure are unsigned because Rectangle's LatLon values are unsigned but
    /// some Bounds and Locations in the Syralor API use decimal degrees -90, 90.
    /// 
    /// Start with always using uint values to represent Rectangles, then use local variables when you need
    /// to specify decimal degrees. Points are easy to typecast.
    /// </remarks>
    [StructLayout(LayoutKind.Sequential)]
    public struct RTreeDimension
    {
        /// <summary>
        /// The lower bound of this dimension
        /// </summary>
        public uint LowerBound;
        /// <summary>
        /// The upper bound of this dimension
        /// </summary>
        public uint UpperBound;
    }

    /// <summary>
    /// Called once for each R-tree item that matches.
    /// </summary>
    public delegate void RTreeResult(IRTreeItem item);
}
