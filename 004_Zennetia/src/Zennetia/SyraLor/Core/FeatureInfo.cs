using System;
using System.Runtime.InteropServices;

namespace Zennetia.SyraLor
{
    /// <summary>
    /// Where a feature lives in the map data: the data file number and the feature's offset in
    /// it. Native structs carry it, so the layout is fixed.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct FeatureInfo : IEquatable<FeatureInfo>
    {
        public uint file;
        public uint offset;

        /// <summary>No feature.</summary>
        public static readonly FeatureInfo Empty = new FeatureInfo();

        /// <summary>A feature whose place in the data is not known.</summary>
        public static readonly FeatureInfo Unknown = new FeatureInfo { file = uint.MaxValue, offset = uint.MaxValue };

        public bool Equals(FeatureInfo other)
        {
            return file == other.file && offset == other.offset;
        }

        public override bool Equals(object obj)
        {
            return obj is FeatureInfo && Equals((FeatureInfo)obj);
        }

        public override int GetHashCode()
        {
            return unchecked((int)(file * 397 ^ offset));
        }

        public static bool operator ==(FeatureInfo a, FeatureInfo b) { return a.Equals(b); }
        public static bool operator !=(FeatureInfo a, FeatureInfo b) { return !a.Equals(b); }

        public override string ToString()
        {
            return file + ":" + offset;
        }
    }
}
