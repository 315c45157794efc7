using Zennetia.SyraLor.Geocoding;

namespace Support
{
    /// <summary>
    /// The search operation that AcgcLocationSearchSource creates under this name: the
    /// autocomplete geocoder run as a location search.
    /// </summary>
    internal class cb495f2ba53aeb1d60081bcde5bda55f8 : AutocompleteSearchOperation
    {
        public cb495f2ba53aeb1d60081bcde5bda55f8(LocationSearchArgs args) : base(args)
        {
        }
    }
}
