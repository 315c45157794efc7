namespace Support
{
    using Zennetia.SyraLor;
    using Zennetia.SyraLor.Geocoding;

    /// <summary>
    /// Search for additional places of interest matches in categories that we know about, around
    /// a specified location hint
    /// </summary>
    internal class LocalPoiCategorySearchSource : LocationSearchSource
    {
        private const int MinimumQueryLength = 3;

        public LocalPoiCategorySearchSource()
        {
        }

        public override LocationSearchOperation CreateSearchOperation(LocationSearchArgs args)
        {
            // Each call builds a new operation from the given arguments.
            return new PoiLocationSearch(args);
        }

        public override bool IsApplicableToSearch(LocationSearchArgs args)
        {
            // Only applicable with a location hint and a query of at least the minimum length.
            return args.LocationHint != LatLon.Empty && (args.Query.Trim().Length >= MinimumQueryLength);
        }

        public override LocationSearch.ResultType HandledResultTypes
        {
            get { return LocationSearch.ResultType.PointOfInterestCategory; }
        }

        /// <summary>
        /// Returns the same priority whatever the arguments.
        /// </summary>
        public override int PriorityForSearch(LocationSearchArgs args)
        {
            return 60;
        }

        public override string Name
        {
            get { return "LocalPOICategory"; }
        }
    }
}
