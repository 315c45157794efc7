/*
 * Runs one autocomplete location search. FindResults turns the stored LocationSearchArgs into
 * AutocompleteGeocoderArgs and passes them, with the operation's GeocodeContext, to
 * AutocompleteGeocoder.RunSearch. It then converts each returned suggestion into a
 * LocationSearchSuggestion. The requested result types become an exclusion mask, and the search
 * depth is derived from the depth and query form. The context lives as long as the object, so
 * TryCancel calls Cancel on the same context that the search was given.
 */
namespace Support
{
    using System;

    using Zennetia.SyraLor;
    using Zennetia.SyraLor.Geocoding;
    using static Zennetia.SyraLor.Geocoding.LocationSearch;
    using Zennetia.SyraLor.Util;

    internal class AutocompleteSearchOperation : LocationSearchOperation
    {
        /// <summary>
        /// The caller's arguments, read again by GetExcludedResults and GetSearchDepth while the
        /// geocoder args are built.
        /// </summary>
        private LocationSearchArgs searchArgs;
        /// <summary>
        /// Created once per operation and handed to RunSearch, so TryCancel reaches the search that
        /// FindResults starts.
        /// </summary>
        private GeocodeContext context;

        public AutocompleteSearchOperation(LocationSearchArgs args)
        {
            searchArgs = args;
            context = new GeocodeContext();
        }

        /// <summary>
        /// Runs the search and wraps the converted suggestions; Errors is always an empty array and
        /// the geocoder's status is passed through unchanged.
        /// </summary>
        public override LocationSearchResult FindResults()
        {
            var geocoderArgs = ToGeocoderArgs(searchArgs);
            var geocoderResult = AutocompleteGeocoder.RunSearch(geocoderArgs, context);
            var suggestions = ConvertSuggestions(geocoderResult.Suggestions);

            return new LocationSearchResult
                       {
                           Suggestions = suggestions,
                           Errors = new string[0],
                           Status = geocoderResult.Status
                       };
        }

        /// <summary>
        /// Query, countries, location hint and limit are copied as they are, while exclusions and
        /// depth are derived from the stored searchArgs, not from the args parameter.
        /// </summary>
        private AutocompleteGeocoderArgs ToGeocoderArgs(LocationSearchArgs args)
        {
            var geocoderArgs = new AutocompleteGeocoderArgs
                                                        {
                                                            Query = args.Query,
                                                            Countries = args.Countries,
                                                            LocationHint = args.LocationHint,
                                                            ResultsLimit = args.ResultsLimit,
                                                            ExcludedResultTypes = GetExcludedResults(),
                                                            SearchDepth = GetSearchDepth()
                                                        };

            return geocoderArgs;
        }

        private LocationSearchSuggestion[] ConvertSuggestions(AutocompleteGeocoderSuggestion[] source)
        {
            return ArrayUtils.ConvertAll(source, ConvertSuggestion);
        }

        /// <summary>
        /// Starts with no flags and adds one for each of Region, Street and PostCode that is
        /// missing from the requested ResultTypes. For example, ResultTypes = Street gives Regions
        /// | PostCodes; requesting all three gives no flags.
        /// </summary>
        private AutocompleteGeocoder.ExcludedResults GetExcludedResults()
        {
            var excluded = default(AutocompleteGeocoder.ExcludedResults);

            if ((searchArgs.ResultTypes & ResultType.Region) == 0)
            {
                excluded |= AutocompleteGeocoder.ExcludedResults.Regions;
            }

            if ((searchArgs.ResultTypes & ResultType.Street) == 0)
            {
                excluded |= AutocompleteGeocoder.ExcludedResults.Streets;
            }

            if ((searchArgs.ResultTypes & ResultType.PostCode) == 0)
            {
                excluded |= AutocompleteGeocoder.ExcludedResults.PostCodes;
            }

            return excluded;
        }

        private AutocompleteGeocoder.SearchDepth GetSearchDepth()
        {
            // Depth 0 with a full query form is raised to Medium; any other value is cast by its
            // numeric value. Example: depth 0 with a non-full form stays (SearchDepth)0.
            if (searchArgs.SearchDepth == 0 && searchArgs.QueryForm == QueryForm.Full)
            {
                return AutocompleteGeocoder.SearchDepth.Medium;
            }

            return (AutocompleteGeocoder.SearchDepth)searchArgs.SearchDepth;
        }

        /// <summary>
        /// Region and PostCode map directly; every other geocoder type, MileMarker included, is
        /// reported as Street.
        /// </summary>
        private ResultType ConvertResultType(AutocompleteGeocoder.ResultType type)
        {
            if (type == AutocompleteGeocoder.ResultType.Region)
            {
                return ResultType.Region;
            }

            if (type == AutocompleteGeocoder.ResultType.PostCode)
            {
                return ResultType.PostCode;
            }

            return ResultType.Street;
        }

        /// <summary>
        /// Only Street and MileMarker suggestions carry a street name; all others get null.
        /// </summary>
        private String GetStreetName(AutocompleteGeocoderSuggestion suggestion)
        {
            var isStreet = (suggestion.ResultType == AutocompleteGeocoder.ResultType.Street) || (suggestion.ResultType == AutocompleteGeocoder.ResultType.MileMarker);

            if (!isStreet)
            {
                return null;
            }

            return suggestion.Name;
        }

        /// <summary>
        /// A region at level 0 or above puts its own name first in its region chain: Name X with
        /// Regions [A, B] gives [X, A, B]. Other suggestions keep Regions as they are.
        /// </summary>
        private string[] GetRegions(AutocompleteGeocoderSuggestion suggestion)
        {
            var isRegion = suggestion.ResultType == AutocompleteGeocoder.ResultType.Region &&
                                     suggestion.RegionLevel >= 0;

            if (isRegion)
            {
                return ArrayUtils.Concat(new[] { suggestion.Name }, suggestion.Regions);
            }

            return suggestion.Regions;
        }

        /// <summary>
        /// A region with a negative level counts as a subregion, and its name is put in front of
        /// its Subregions, with null read as empty. The result is never null.
        /// </summary>
        private string[] GetSubregions(AutocompleteGeocoderSuggestion suggestion)
        {
            var isSubregion = suggestion.ResultType == AutocompleteGeocoder.ResultType.Region &&
                                     suggestion.RegionLevel < 0;

            if (isSubregion)
            {
                var names = new[] { suggestion.Name };

                return ArrayUtils.Concat(
                    names,
                    suggestion.Subregions == null ? new string[0] : suggestion.Subregions);
            }

            return suggestion.Subregions ?? new string[0];
        }

        /// <summary>
        /// Reports success every time, without checking whether a search is running.
        /// </summary>
        public override bool TryCancel()
        {
            context.Cancel();
            return true;
        }

        /// <summary>
        /// RegionLevel keeps the geocoder's level only for regions; all other types get -999.
        /// DisplayText comes from the suggestion's own ToString.
        /// </summary>
        private LocationSearchSuggestion ConvertSuggestion(AutocompleteGeocoderSuggestion suggestion)
        {
            var resultType = ConvertResultType(suggestion.ResultType);

            var converted = new LocationSearchSuggestion
                                                        {
                                                            Name = suggestion.Name,
                                                            ResultType = resultType,
                                                            Location = suggestion.Location,
                                                            BoundingBox = suggestion.BoundingBox,
                                                            Confidence = suggestion.Confidence,
                                                            StreetNumber = suggestion.StreetNumber,
                                                            StreetName = GetStreetName(suggestion),
                                                            Regions = GetRegions(suggestion),
                                                            Subregions = GetSubregions(suggestion),
                                                            RegionLevel = resultType == ResultType.Region ? suggestion.RegionLevel : -999,
                                                            PostCode = suggestion.PostCode,
                                                            Country = suggestion.Country,
                                                            DisplayText = suggestion.ToString(),
                                                            Address = suggestion.Address
                                                        };

            // A link is attached only when street data exists, and it is looked up by the
            // suggestion's street number.
            if (suggestion.StreetData != null)
            {
                var link = suggestion.StreetData.GetLinkForNumber(suggestion.StreetNumber);
                converted.SetLink(link);
            }

            return converted;
        }
    }
}
