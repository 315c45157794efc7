/*
 * Offers a point-of-interest search near a known location. It applies only when a location hint is
 * set and the trimmed query is long enough, handles individual points of interest, and creates a
 * PoiSearchOperation for the args.
 */
using System;
using System.Web;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Geocoding;
using Zennetia.SyraLor.Internal;

namespace Support
{
    internal class LocalPoiSearchSource : LocationSearchSource
    {
        private const int MinimumQueryLength = 3;

        public override LocationSearchOperation CreateSearchOperation(Zennetia.SyraLor.Geocoding.LocationSearchArgs args)
        {
            return new PoiSearchOperation(args);
        }

        public override bool IsApplicableToSearch(Zennetia.SyraLor.Geocoding.LocationSearchArgs args)
        {
            // Only the trimmed length counts, so "  ab " is rejected while "cafe" passes.
            return args.LocationHint != LatLon.Empty && args.Query.Trim().Length >= 3;
        }

        public override LocationSearch.ResultType HandledResultTypes
        {
            get
            {
                return LocationSearch.ResultType.IndividualPointOfInterest;
            }
        }

        public override int PriorityForSearch(Zennetia.SyraLor.Geocoding.LocationSearchArgs args)
        {
            return 60;
        }

        public override string Name
        {
            get
            {
                return "LocalPOI";
            }
        }
    }
}
