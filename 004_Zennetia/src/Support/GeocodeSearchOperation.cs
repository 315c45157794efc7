/*
 * Answers a location search by geocoding a one-line query and turning each returned address into a
 * suggestion. FindResults rejects short queries and sends the query, the result limit and the
 * first country to the geocoder. It converts each address, then keeps only the result types the
 * caller asked for. Conversion reverse-geocodes each hit to place its names within the full
 * address, and that placement drives the region list and region level. The search arguments and
 * the geocode context are set in the constructor and shared by every method.
 */
using System;
using System.Collections.Generic;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Util;
using Zennetia.SyraLor.Geocoding;

namespace Support
{
    internal class GeocodeSearchOperation : LocationSearchOperation
    {
        /// <summary>
        /// A three-character query returns TooGeneric without calling the geocoder.
        /// </summary>
        const int MinimumQueryLength = 4;

        public GeocodeSearchOperation(LocationSearchArgs e)
        {
            this.e = e;
            this.geoCoderConnection = new GeocodeContext();
        }

        public override LocationSearchResult FindResults()
        {
            if (e.Query.Length < MinimumQueryLength)
            {
                return new LocationSearchResult
                {
                    Suggestions = new LocationSearchSuggestion[0],
                    Errors = new string[0],
                    Status = SearchResult.TooGeneric,
                };
            }

            var args = ConvertArgs(e);

            // The flag ties this request to geoCoderConnection, which lets TryCancel stop it.
            var geoCoderRequest = this.geoCoderConnection.CreateCancelFlag();
            var results = GeoCoder.GeoCode(args, geoCoderRequest);

            #region Process results (if any)

            var suggestions = ConvertToSuggestions(results);

            suggestions = ArrayUtils.FindAll(suggestions, IsDesiredResultType);

            var warnings = new string[0];

            // ConvertArgs sends only Countries[0], so extra countries produce a warning instead of
            // being searched.
            if (e.Countries.Length > 1)
            {
                warnings = new[] 
                    { "Geocoding with LocationSearch.QueryForm.Full does not support multiple countries. Only the first country was used." };
            }

            return new LocationSearchResult
            {
                Suggestions = suggestions,
                Errors = warnings,
                Status = SearchResult.SearchCompleted,
            };

            #endregion
        }

        /// <summary>
        /// Keeps a suggestion only when its type's flag is set in e.ResultTypes. For example,
        /// asking for Street and PostCode drops Region hits.
        /// </summary>
        private bool IsDesiredResultType(LocationSearchSuggestion c)
        {
            // it's the search result type they want
            var wantedSearchType = (c.ResultType == LocationSearch.ResultType.Street && (e.ResultTypes & LocationSearch.ResultType.Street) > 0)
                || (c.ResultType == LocationSearch.ResultType.Region && (e.ResultTypes & LocationSearch.ResultType.Region) > 0)
                || (c.ResultType == LocationSearch.ResultType.PostCode && ((e.ResultTypes & LocationSearch.ResultType.PostCode) > 0));
            return wantedSearchType;
        }

        private OneLineGeoCodeArgs ConvertArgs(LocationSearchArgs e)
        {
            return new OneLineGeoCodeArgs()
            {
                OneLineAddress = e.Query,
                MaxResults = e.ResultsLimit,
                Country = e.Countries[0],
            };
        }

        private LocationSearchSuggestion[] ConvertToSuggestions(GeocodeAddress[] addresses)
        {
            return ArrayUtils.ConvertAll(addresses, ConvertToSuggestion);
        }

        private double CalcConfidence(GeocodeAddress results)
        {  // 20/80 Location hint/confidence        
            // Example: a proximity of 0.5 and a confidence of 0.9 give 0.1 + 0.72 = 0.82.
            return CalcRelDisToLocationHint(results) * 0.2
                + results.ConfidenceIgnoringAbsentParts * 0.8;
        }

        private double CalcRelDisToLocationHint(GeocodeAddress results)
        {
            var ll = results.Location;
            if (ll == LatLon.Empty && results.BoundingBox != null)
                ll = results.BoundingBox.Center;
            return MathUtil.PrecisionForDistance(ll, e.LocationHint);
        }

        private LocationSearch.ResultType GetResultType(GeocodeAddress results)
        {
            // A post code match wins even when a street is present; otherwise an empty street
            // means a region.
            if (results.MatchType == GeoCodeMatch.MATCH_ZIP)
            {
                return LocationSearch.ResultType.PostCode;
            }
            else if (string.IsNullOrEmpty(results.Street))
            {
                return LocationSearch.ResultType.Region;
            }
            else
            {
                return LocationSearch.ResultType.Street;
            }
        }

        string[] GetRegions(GeocodeAddress r, Address addr, int regionLevel)
        {
            // Takes the address's regions from the level onward. For example, regions [A, B, C] at
            // level 1 give [B, C], level -1 clamps to 0 and gives all three, and level 3 gives
            // none.
            if (addr != null && regionLevel != RegionIndexInvalid)
            {
                var regions = addr.Regions;
                var o = Math.Max(regionLevel, 0);
                return o >= regions.Length ? new string[0] : new List<string>(regions)
                    .GetRange(o, regions.Length - o)
                    .ToArray();
            }

            // Without an address or a valid level, this falls back to the geocoder's own city and
            // region.
            return GetRegions(r);
        }

        string[] GetRegions(GeocodeAddress r)
        {
            if (string.IsNullOrEmpty(r.City))
            {
                return new[] { r.Region, };
            }
            return new[] { r.City, r.Region, };
        }

        int GetRegionLevel(GeocodeAddress results, int regionLevel)
        {
            var ret = RegionIndexInvalid;
            // Street and post code hits report RegionIndexInvalid. Region hits use the level
            // matched against the address, and deduce one from the match type only when that match
            // failed.
            if (GetResultType(results) == LocationSearch.ResultType.Region)
            {
                ret = regionLevel;
                if (ret == RegionIndexInvalid)
                {
                    ret = DeduceRegionLevel(results);
                }
            }

            return ret;
        }

        /// <summary>
        /// The region index gets used for more stuff than just finding the innermost
        /// region now.
        /// </summary>
        int GetSubRegionLevel(GeocodeAddress results, Address addr)
        {
            if (addr != null)
            {
                // The subregions, then the city and the region, with empty entries removed, form
                // the chain that is matched backwards from its last name.
                var srs = ArrayUtils.Concat(results.Subregions, GetRegions(results));
                var relevantSr = ArrayUtils.FindAll(srs, s => string.IsNullOrEmpty(s) == false);
                // start from the end, then work backwards through the array of relevant subregions, to see
                // if it matches the end of the region-level array
                if (relevantSr.Length == 0)
                    return RegionIndexInvalid;
                // FindEnd reads shortArray[iterator], so the empty case above must return first.
                int iterator = relevantSr.Length - 1;
                int index;
                if (FindEnd(addr.Regions, relevantSr, ref iterator, out index))
                    return index;
                else
                {
                    // iterator keeps the progress from the Regions pass, so the remaining names
                    // are looked for in SubRegions. Example: chain [S, C, R], Regions [C, R] and
                    // SubRegions [S, T]. The first pass matches R and C, and the second finds S at
                    // 0 and returns 0 - 2 = -2.
                    if (FindEnd(addr.SubRegions, relevantSr, ref iterator, out index))
                        return index - addr.SubRegions.Length;
                }
            }

            return RegionIndexInvalid;
        }

        /// <summary>
        /// Walks bigArray from its end and moves iterator down whenever the elements match. The
        /// names must therefore keep their order but need not be adjacent. On success, index is
        /// where shortArray[0] matched.
        /// </summary>
        bool FindEnd(string[] bigArray, string[] shortArray, ref int iterator, out int index)
        {
            index = bigArray.Length - 1;
            while (index >= 0)
            {
                if (bigArray[index] == shortArray[iterator])
                {
                    iterator--;
                    if (iterator < 0)
                        return true;
                }
                index--;
            }
            return false;
        }

        /// <summary>
        /// Levels are: city 0, region 1, state 2, and a suburb match gives
        /// RegionIndexDueToSubRegionMatch.
        /// </summary>
        int DeduceRegionLevel(GeocodeAddress results)
        {
            if (results.MatchType == GeoCodeMatch.MATCH_CITY)
            {
                return 0;
            }
            else if (results.MatchType == GeoCodeMatch.MATCH_STATE || results.MatchType == GeoCodeMatch.MATCH_STATE_ALONE)
            {
                return 2;
            }
            else if (results.MatchType == GeoCodeMatch.MATCH_REGION)
            {
                return 1;
            }
            else if (results.MatchType == GeoCodeMatch.MATCH_SUBURB)
            {
                // SUBURB is a form of region matching that doesn't have region info, it just has subregion info
                return RegionIndexDueToSubRegionMatch;
            }
            else
            {
                return RegionIndexInvalid;
            }
        }

        const int RegionIndexInvalid = -999;
        /// <summary>
        /// GetRegions clamps any negative level, this one included, to 0.
        /// </summary>
        const int RegionIndexDueToSubRegionMatch = -1;

        public override bool TryCancel()
        {
            geoCoderConnection.CancelPendingRequests();
            // Returns true without checking whether any request was pending.
            return true;
        }

        LocationSearchSuggestion ConvertToSuggestion(GeocodeAddress results)
        {
            var loc = results.Location;
            if (loc == LatLon.Empty && results.BoundingBox != null)
                loc = results.BoundingBox.Center;

            // Hits with neither a point nor a bounding box skip reverse geocoding, and a null addr
            // sends the region helpers to their fallbacks.
            var revGeocode = loc != LatLon.Empty ? GeoCoder.ReverseGeoCodeFull(loc) : null;
            var addr = revGeocode != null ? revGeocode.Address : null;
            var regionLevel = GetSubRegionLevel(results, addr);
            var res = new LocationSearchSuggestion()
            {
                ResultType = GetResultType(results),
                Location = results.Location,
                BoundingBox = results.BoundingBox,
                Confidence = CalcConfidence(results),
                StreetNumber = results.Number > 0 ? results.Number : -(1),
                StreetName = string.IsNullOrEmpty(results.Street) ? null : results.Street,
                Regions = GetRegions(results, addr, regionLevel),
                Subregions = ArrayUtils.FindAll(results.Subregions, s => !string.IsNullOrEmpty(s)),
                RegionLevel = GetRegionLevel(results, regionLevel),
                PostCode = string.IsNullOrEmpty(results.PostalCode) ? null : results.PostalCode,
                Country = results.Country,
                DisplayText = results.ToString(),
                Address = results.ToGeocodeResult().FoundAddress
            };
            // This must follow the initializer, because the name is built from the fields set
            // there.
            res.SetNameFromOtherFields(); // sets Name
            if (revGeocode != null && res.ResultType == LocationSearch.ResultType.Street)
            {
                res.SetLink(revGeocode.StreetLink);
            }
            return res;
        }

        LocationSearchArgs e;
        GeocodeContext geoCoderConnection;
    }
}
