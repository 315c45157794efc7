namespace Zennetia.SyraLor.GeoStream.Server
{
    using Zennetia.SyraLor.Geocoding;

    public class JSONLocationSearch : JSONHandler 
    {
        /// <summary>
        /// Performs a free-format location search.
        /// </summary>
        [JsonRpcMethod("Search", false)]
        public LocationSearchResult Search(LocationSearchArgs args)
        {
            // Each call gets a fresh LocationSearch built from the request arguments.
            var locSearch = new LocationSearch(args);
            return locSearch.Search();
        }

        /// <summary>
        /// Returns a list of all custom arguments for free-format searches.
        /// </summary>
        [JsonRpcMethod("GetCustomSearchArgs", false)]
        public CustomArg[] GetCustomSearchArgs()
        {
            // These are the custom arguments accepted by the free-format Search method.
            return LocationSearch.GetCustomSearchArgs();
        }
    }
}
