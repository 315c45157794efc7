using Zennetia.SyraLor;

namespace Support
{
    /// <summary>
    /// The names the local geocoder reads a detailed reverse geocode under.
    /// </summary>
    internal partial class ReverseGeocodeResult
    {
        /// <summary>Set when the location was settled without a street link; only the address is then used.</summary>
        public bool Resolved;

        /// <summary>The point on the street link nearest to the queried location.</summary>
        public LatLon Intersection
        {
            get { return Position; }
        }

        /// <summary>The region (time zone) number of the matched link in its file.</summary>
        public int RegionId
        {
            get { return Rank; }
        }
    }
}
