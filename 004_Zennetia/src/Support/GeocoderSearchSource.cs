/*
 * Plugs a geocoding search into the location search framework. It claims a search only when the
 * query form is full, the search depth is not cached and at least one country is given. It reports
 * that it handles all address result types, and it creates a GeocodeSearchOperation that takes the
 * same args and does the work.
 */
using Zennetia.SyraLor;
using Zennetia.SyraLor.Geocoding;
using Zennetia.SyraLor.Internal;

namespace Support
{
    internal class GeocoderSearchSource : Zennetia.SyraLor.Geocoding.LocationSearchSource
    {
        public override Zennetia.SyraLor.Geocoding.LocationSearchOperation CreateSearchOperation(Zennetia.SyraLor.Geocoding.LocationSearchArgs args)
        {
            return new GeocodeSearchOperation(args);
        }

        public override bool IsApplicableToSearch(Zennetia.SyraLor.Geocoding.LocationSearchArgs args)
        {
            return args.QueryForm == Zennetia.SyraLor.Geocoding.LocationSearch.QueryForm.Full && args.SearchDepth != Zennetia.SyraLor.Geocoding.LocationSearch.SearchDepth.Cached && args.Countries.Length > 0;
        }

        public override Zennetia.SyraLor.Geocoding.LocationSearch.ResultType HandledResultTypes
        {
            get
            {
                return Zennetia.SyraLor.Geocoding.LocationSearch.ResultType.AllAddresses;
            }
        }

        public override int PriorityForSearch(Zennetia.SyraLor.Geocoding.LocationSearchArgs args)
        {
            // Fixed priority whatever the args, below the 60 that LocalPoiSearchSource returns.
            return 50;
        }

        public override string Name
        {
            get
            {
                return "Geocoder";
            }
        }
    }
}
