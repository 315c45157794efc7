/*
 * Plugs a search source into the geocoding framework, which hands each accepted query to a new
 * AcgcSearchOperation built from the same arguments.
 */
using Zennetia.SyraLor.Routing;
using Geocoding = Zennetia.SyraLor.Geocoding;
namespace Support {
	class AcgcLocationSearchSource : Geocoding.LocationSearchSource {
		public override Geocoding.LocationSearchOperation CreateSearchOperation(Geocoding.LocationSearchArgs args) {
			return new AcgcSearchOperation(args);
		}
		/// <summary>
		/// Accepts a query when either condition holds, so a low-depth search is taken whatever its
		/// query form.
		/// </summary>
		public override bool IsApplicableToSearch(Geocoding.LocationSearchArgs args) {
			return args.QueryForm == Geocoding.LocationSearch.QueryForm.Normal
				|| args.SearchDepth == Geocoding.LocationSearch.SearchDepth.Low;
		}
		public override Geocoding.LocationSearch.ResultType HandledResultTypes {
			get {
				return Geocoding.LocationSearch.ResultType.AllAddresses;
			}
		}
		public override int PriorityForSearch(Geocoding.LocationSearchArgs args) {
			return 50;
		}
		public override string Name {
			get { return "ACGC"; }
		}
	}
}
