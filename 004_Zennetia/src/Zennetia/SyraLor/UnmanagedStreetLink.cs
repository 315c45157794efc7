using System;
using System.Runtime.InteropServices;

namespace Zennetia.SyraLor
{
    /// <summary>
    /// A link as the native link builder fills it: its place in the map data, its points, the
    /// address references of both sides, its flag block and names.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct UnmanagedStreetLink
    {
        public FeatureInfo linkid;
        public uint linkno;
        public int num_points;
        public IntPtr points;
        public IntPtr flags;
        public ushort flag_num;
        public int num_names;
        public IntPtr names;
        public int laddr_ref;
        public int laddr_nref;
        public int raddr_ref;
        public int raddr_nref;
        public IntPtr lpostcode;
        public IntPtr rpostcode;
        public int z_start;
        public int z_end;
        public IntPtr vendor;
    }
}
