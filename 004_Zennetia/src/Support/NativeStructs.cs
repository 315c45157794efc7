/*
 * Plain data structs, some shaped for exchange with native code: address and location records, a
 * block of eight ushorts, a count with a fixed byte array, and a point count with a raw pointer.
 */
using System.Runtime.InteropServices;
using Zennetia.SyraLor.Internal;

namespace Support
{
    internal struct AddressRecord
    {
        internal string Name;
        internal int Code;
        internal string City;
        internal string Street;
        internal string PostalCode;
    }

    internal partial struct UShortBlock
    {
        public ushort Value1;
        public ushort Value2;
        public ushort Value3;
        public ushort Value4;
        public ushort Value5;
        public ushort Value6;
        public ushort Value7;
        public ushort Value8;
    }

    internal partial struct NativeHeaderBlock
    {
        public uint Count;
        /// <summary>
        /// ByValArray with SizeConst 12 marshals Data inline as 12 bytes right after the 4-byte
        /// Count, not as a pointer.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
        public byte[] Data;
    }

    internal struct NamedLocation
    {
        public string Title;
        public string Description;
        public string Address;
        public int Rank;
    }

    /// <summary>
    /// Pack = 1 removes padding, so Points follows PointCount at offset 4, and the struct is 8
    /// bytes in a 32-bit process and 12 in a 64-bit one.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct NativePointList
    {
        [CustomNativeName("num_points")]
        internal int PointCount;
        [CustomNativeName("points")]
        internal unsafe IntPoint* Points;
    }

    internal struct DirectionOptions
    {
        public string Language;
        public string Country;
        public string Region;
        public string Postcode;
        public bool UseTolls;
        public string Avoid;
        public bool AvoidFerries;
        public bool AvoidHighways;
        public bool UseTraffic;
    }
}
