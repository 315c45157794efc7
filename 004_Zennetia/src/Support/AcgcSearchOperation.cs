using Zennetia.SyraLor.Geocoding;

namespace Support
{
    /// <summary>
    /// The search operation that AcgcLocationSearchSource creates: the
    /// autocomplete geocoder run as a location search.
    /// </summary>
    internal class AcgcSearchOperation : AutocompleteSearchOperation
    {
        public AcgcSearchOperation(LocationSearchArgs args) : base(args)
        {
        }
    }
}
