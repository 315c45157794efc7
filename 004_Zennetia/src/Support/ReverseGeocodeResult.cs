/*
 * Plain holder for one reverse-geocode hit: both address forms, position, feature, id, rank,
 * distance and exact/partial match flags.
 */
using Zennetia.SyraLor;

namespace Support
{
    internal partial class ReverseGeocodeResult
    {
        public AddressEx ExtendedAddress;
        public Address Address;
        public LatLon Position;
        internal FeatureInfo Feature;
        public uint Id;
        public int Rank;
        public bool IsExact;
        public int Distance;
        public bool IsPartial;
    }
}
