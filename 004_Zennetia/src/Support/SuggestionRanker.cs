/*
 * Assigns a confidence value to autocomplete geocoder suggestions and orders them by it. Each
 * suggestion is scored by one of three rule lists: one for mile markers, one for post codes, and
 * one for everything else. Each rule returns a value that is multiplied by that rule's maximum
 * score, and the sum is divided by the list's total maximum, so a suggestion with full marks on
 * every rule gets 1.0. The static constructor builds the lists and their totals before any member
 * is used. Sorting puts higher confidence first and breaks ties by normalized suffix, and
 * FindInsertIndex uses the same comparison to place a suggestion into a list already sorted that
 * way.
 */
using System;
using System.Collections.Generic;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Geocoding;

namespace Support {

    internal class SuggestionRanker {
        /// <summary>
        /// Besides being the lowest score, this value marks a suggestion as not yet scored for
        /// ScoreUnratedSuggestions.
        /// </summary>
        public const double MinimumScore = 0.0;
        private const double IdealConfidence = 1.0;

        /// <summary>
        /// Each rule's value is multiplied by its weight here, so a larger weight gives that rule
        /// more influence on the normalized confidence.
        /// </summary>
        private const int StreetNumberMaximumScore = 90;
        private const int DistanceMaximumScore = 50;
        private const int NameMatchMaximumScore = 50;
        private const int RegionHierarchyMaximumScore = 20;
        private const int BoundingBoxMaximumScore = 30;
        private const int RegionQueryMaximumScore = 70;

        /// <summary>
        /// These lists and the three totals below are filled once by the static constructor and are
        /// only read afterwards.
        /// </summary>
        private static List<ScoringRule> CityRankingMethods;

        private static List<ScoringRule> StreetRankingMethods;

        private static List<ScoringRule> PostCodeRankingMethods;

        private static double CityMaximumTotal;

        private static double StreetMaximumTotal;

        private static double PostCodeMaximumTotal;

        /// <summary>
        /// The delegate is created lazily and shared, so sorting and binary search always use the
        /// same order.
        /// </summary>
        private static Comparison<AutocompleteGeocoderSuggestion> cachedComparison;

        /// <summary>
        /// Comparing second against first gives descending confidence: for 0.8 versus 0.6,
        /// 0.6.CompareTo(0.8) is -1, so the 0.8 suggestion sorts first. Equal confidences fall back
        /// to ascending normalized suffix.
        /// </summary>
        private static int CompareSuggestions(AutocompleteGeocoderSuggestion first, AutocompleteGeocoderSuggestion second) {
            var result = second.Confidence.CompareTo(first.Confidence);

            if (result == 0) {
                result = StringUtil.Normalize(first.Suffix).CompareTo(StringUtil.Normalize(second.Suffix));
            }

            return result;
        }

        private static Comparison<AutocompleteGeocoderSuggestion> SuggestionComparison {
            get {
                if (cachedComparison == null) {
                    cachedComparison = new Comparison<AutocompleteGeocoderSuggestion>(CompareSuggestions);
                }
                return cachedComparison;
            }
        }

        /// <summary>
        /// A stable sort keeps the input order of suggestions whose confidence and normalized
        /// suffix are both equal. The sorted result is returned as a new list.
        /// </summary>
        public static List<AutocompleteGeocoderSuggestion> SortSuggestions(IEnumerable<AutocompleteGeocoderSuggestion> suggestions) {
            return new List<AutocompleteGeocoderSuggestion>(ArrayUtils.StableSort(suggestions, SuggestionComparison));
        }

        /// <summary>
        /// BinarySearch gives a meaningful result only if the list is already sorted by
        /// SuggestionComparison, for example the output of SortSuggestions.
        /// </summary>
        public static int FindInsertIndex(AutocompleteGeocoderSuggestion suggestion, List<AutocompleteGeocoderSuggestion> suggestions) {
            var comparer = new DelegateComparer(SuggestionComparison);
            var index = suggestions.BinarySearch(suggestion, comparer);

            // A negative result from BinarySearch is the bitwise complement of the position of the
            // first element that compares greater.
            if (index < 0) {
                index = ~index++;
            } else {
                // On a match, the index moves past the found element and then past every following
                // element equal to its predecessor, so the new suggestion goes after its equals.
                // For example, with confidences [0.9, 0.7, 0.7, 0.5] and a new 0.7 with the same
                // suffix, a hit at 1 moves to 2, then to 3, and stops before 0.5.
                index++;

                while (index < suggestions.Count && comparer.Compare(suggestions[index - 1], suggestions[index]) == 0) {
                    index++;
                }

            }

            return index;
        }

        public static void ScoreUnratedSuggestions(IEnumerable<AutocompleteGeocoderSuggestion> suggestions, AutocompleteQuery query, LatLon reference) {
            foreach (var suggestion in suggestions) {
                // Only suggestions still at MinimumScore are scored, so values already assigned
                // are kept. A suggestion whose computed score is exactly 0.0 is scored again on
                // the next call.
                if (suggestion.Confidence == MinimumScore) {
                    ScoreSuggestion(suggestion, query, reference);
                }
            }
        }

        public static void ScoreSuggestion(AutocompleteGeocoderSuggestion suggestion, AutocompleteQuery query, LatLon reference) {
            // Mile markers are checked before post codes, and every other result type, regions
            // included, uses the city rules.
            var rules = suggestion.IsMileMarker ? StreetRankingMethods : suggestion.ResultType == AutocompleteGeocoder.ResultType.PostCode ? PostCodeRankingMethods : CityRankingMethods;
            // The branches here follow the same order as the list selection, so the divisor always
            // matches the rules that were summed.
            var maximumTotal = suggestion.IsMileMarker ? StreetMaximumTotal : suggestion.ResultType == AutocompleteGeocoder.ResultType.PostCode ? PostCodeMaximumTotal : CityMaximumTotal;

            var total = 0.0;
            
            foreach (var rule in rules) {
                total += rule.GetWeightedScore(suggestion, query, reference);
            }

            // If every city rule returns 1.0, the total is 310, and 310 / 310 gives a confidence
            // of 1.0. IdealConfidence leaves the scale unchanged.
            suggestion.Confidence = total / maximumTotal * IdealConfidence;
        }

        static SuggestionRanker() {
            CityRankingMethods = new List<ScoringRule>();
            StreetRankingMethods = new List<ScoringRule>();
            PostCodeRankingMethods = new List<ScoringRule>();

            CityRankingMethods.Add(new StreetNumberRule() { MaximumScore = StreetNumberMaximumScore });
            CityRankingMethods.Add(new DistanceScoreRule() { MaximumScore = DistanceMaximumScore });
            CityRankingMethods.Add(new NameMatchScoreRule() { MaximumScore = NameMatchMaximumScore });
            CityRankingMethods.Add(new RegionHierarchyScoreRule() { MaximumScore = RegionHierarchyMaximumScore });
            CityRankingMethods.Add(new BoundingBoxScoreRule() { MaximumScore = BoundingBoxMaximumScore });
            CityRankingMethods.Add(new RegionQueryScoreRule() { MaximumScore = RegionQueryMaximumScore });

            // City total: 90 + 50 + 50 + 20 + 30 + 70 = 310.
            CityMaximumTotal = 0.0;
            foreach (var rule in CityRankingMethods) {
                CityMaximumTotal += rule.MaximumScore;
            }

            // Street total: 50 + 50 = 100. The suffix rule's weight is written as a literal rather
            // than taken from a constant.
            StreetRankingMethods.Add(new CitySuffixScoreRule() { MaximumScore = 50 });
            StreetRankingMethods.Add(new DistanceScoreRule() { MaximumScore = DistanceMaximumScore });

            StreetMaximumTotal = 0.0;
            foreach (var rule in StreetRankingMethods) {
                StreetMaximumTotal += rule.MaximumScore;
            }

            // Post code total: 50 + 50 + 70 = 170.
            PostCodeRankingMethods.Add(new DistanceScoreRule() { MaximumScore = DistanceMaximumScore });
            PostCodeRankingMethods.Add(new NameMatchScoreRule() { MaximumScore = NameMatchMaximumScore });
            PostCodeRankingMethods.Add(new RegionQueryScoreRule() { MaximumScore = RegionQueryMaximumScore });

            PostCodeMaximumTotal = 0.0;
            foreach (var rule in PostCodeRankingMethods) {
                PostCodeMaximumTotal += rule.MaximumScore;
            }
        }

        /// <summary>
        /// Wraps the Comparison delegate as an IComparer, because List.BinarySearch takes an
        /// IComparer.
        /// </summary>
        private class DelegateComparer : IComparer<AutocompleteGeocoderSuggestion>
        {
            private Comparison<AutocompleteGeocoderSuggestion> comparison;
            
            public DelegateComparer(Comparison<AutocompleteGeocoderSuggestion> comparison) {
                this.comparison = comparison;
            }
            
            public int Compare(AutocompleteGeocoderSuggestion suggestion1, AutocompleteGeocoderSuggestion suggestion2) {
                return comparison(suggestion1, suggestion2);
            }
        }

        /// <summary>
        /// A rule's contribution is ComputeScore times MaximumScore. MaximumScore is set through an
        /// object initializer; if left unset it stays 0, and the rule then adds nothing to the
        /// total.
        /// </summary>
        internal abstract class ScoringRule {
            public abstract double ComputeScore(AutocompleteGeocoderSuggestion suggestion, AutocompleteQuery query, LatLon reference);

            private int maximumScore;

            public int MaximumScore {
                
                get {
                    return maximumScore;
                }
                
                set {
                    maximumScore = value;
                }
                
            }
            
            public double GetWeightedScore(AutocompleteGeocoderSuggestion suggestion, AutocompleteQuery query, LatLon reference) {
                return ComputeScore(suggestion, query, reference) * MaximumScore;
            }
        }

        internal class StreetNumberRule : ScoringRule {
            public StreetNumberRule() {}
            private const double StreetNumberPresentScore = 1.0;
            private const double RegionResultScore = 1.0;

            private const double MissingStreetNumberScore = 0.0;

            private const double IncompleteStreetNumberScore = 0.7;

            /// <summary>
            /// Region results always get full marks. A non-region result with a street number gets
            /// 1.0. Without one, it gets 0.7 when the query also had no number (-1), and 0 when the
            /// query asked for a number the suggestion lacks.
            /// </summary>
            public override double ComputeScore(AutocompleteGeocoderSuggestion suggestion, AutocompleteQuery query, LatLon reference) {
                if (suggestion.ResultType != AutocompleteGeocoder.ResultType.Region) {
                    if (suggestion.StreetNumber == -1) {
                        if (query.StreetNumber == -1) {
                            return IncompleteStreetNumberScore;
                        } else {
                            return MissingStreetNumberScore;
                        }
                    } else {
                        return StreetNumberPresentScore;
                    }
                } else {
                    return RegionResultScore;
                }
            }
            
        }


        internal class DistanceScoreRule : ScoringRule {
            public DistanceScoreRule() {}
            public override double ComputeScore(AutocompleteGeocoderSuggestion suggestion, AutocompleteQuery query, LatLon reference) {
                // When the suggestion has no point location but does have a bounding box, the box
                // centre stands in for the distance calculation.
                var location = suggestion.Location;

                if (location == LatLon.Empty && suggestion.BoundingBox != null) {
                    location = suggestion.BoundingBox.Center;
                }

                return MathUtil.PrecisionForDistance(location, reference);
            }
        }

        internal class NameMatchScoreRule : ScoringRule {
            public NameMatchScoreRule() {}

            private const double NameRelativeImportance = 0.75;
            private const double EditDistanceWeight = 0.25;
            private const double SuffixRelativeImportance = 0.25;

            /// <summary>
            /// SearchedName, when present, replaces the primary query. For query "main" and name
            /// "Main Street", the match is at 0 and the remainder is " street" (7 characters). The
            /// edit distance is then 0, so nameScore is 1 and remainderScore is 1 / 2.75 ≈ 0.364,
            /// giving 0.75 + 0.091 ≈ 0.841. If the text is not found, the remainder stays empty and
            /// only the edit distance lowers the score.
            /// </summary>
            public override double ComputeScore(AutocompleteGeocoderSuggestion suggestion, AutocompleteQuery query, LatLon reference) {

                var searched = query.PrimaryQuery;

                if (suggestion.SearchedName != null) {
                    searched = suggestion.SearchedName;
                }

                searched = searched.ToLower();

                var name = suggestion.Name.ToLower();
                var remainder = string.Empty;
                // LastIndexOf takes the last occurrence, which gives the shortest trailing
                // remainder.
                var position = name.LastIndexOf(searched);

                if (position >= 0) {
                    remainder = name.Substring(position + searched.Length);
                    // Appending the remainder makes searched equal to the name from the match
                    // onward, so the edit distance counts only the text before the match. For "old
                    // main street" with "main", searched becomes "main street" and the distance is
                    // 4.
                    searched += remainder;
                }

                var nameDistance = MathUtil.EditDistance(suggestion.Name.ToLower(), searched.ToLower());

                var nameScore = 1.0 / (nameDistance * EditDistanceWeight + 1.0);
                var remainderScore = 1.0 / (remainder.Length * EditDistanceWeight + 1.0);

                var score = (nameScore * NameRelativeImportance + remainderScore * SuffixRelativeImportance);

                // A positive PrimaryQuerySplitLocation scales the score by 0.75; the 0.841 above
                // would become about 0.631.
                if (suggestion.PrimaryQuerySplitLocation > 0) {
                    score *= NameRelativeImportance;
                }

                return score;
            }
        }

        internal class RegionHierarchyScoreRule : ScoringRule {
            /// <summary>
            /// Weights are looked up by level number. Levels outside -1 to 3 are not in the table
            /// and count as 0 in both sums.
            /// </summary>
            internal const int OuterRegionWeight = 4;
            internal const int CountryWeight = 8;
            internal const int FirstRegionWeight = 2;
            internal const int SecondRegionWeight = 3;
            internal const int ThirdRegionWeight = 2;

            internal const double RegionPenaltyFactor = 0.4;

            static RegionHierarchyScoreRule() {
                RegionWeights = new Dictionary<int, int>();
                RegionWeights[-1] = OuterRegionWeight;
                RegionWeights[0] = CountryWeight;
                RegionWeights[1] = FirstRegionWeight;
                RegionWeights[2] = SecondRegionWeight;
                RegionWeights[3] = ThirdRegionWeight;
            }

            public RegionHierarchyScoreRule() {}

            private static Dictionary<int, int> RegionWeights;

            /// <summary>
            /// Result = matched weight × (1 − 0.4 × penalty) / expected weight. For example,
            /// expected levels {0, 1, 2} weigh 8 + 2 + 3 = 13; matched {0, 1} weigh 10; with
            /// penalty 0.5 the result is 10 × 0.8 / 13 ≈ 0.615.
            /// </summary>
            public override double ComputeScore(AutocompleteGeocoderSuggestion suggestion, AutocompleteQuery query, LatLon reference) {
                var expectedLevels = GetExpectedLevels(suggestion);
                double penalty;

                var matchedLevels = GetMatchedLevels(suggestion.QueryRegionForm.Words, suggestion, out penalty);
                var matchedWeight = 0;

                foreach (var level in matchedLevels) {
                    matchedWeight += RegionWeights.ContainsKey(level) ? RegionWeights[level] : 0;
                }

                var expectedWeight = 0;

                foreach (var level in expectedLevels) {
                    expectedWeight += RegionWeights.ContainsKey(level) ? RegionWeights[level] : 0;
                }

                var penaltyMultiplier = 1 - RegionPenaltyFactor * penalty;
                return (matchedWeight * penaltyMultiplier) / expectedWeight;
            }

            /// <summary>
            /// Levels run from firstLevel up to countryLevel. firstLevel is minus the subregion
            /// count for non-region results, or the region's own negative level. countryLevel is
            /// the region count, plus RegionLevel + 1 (at least 0) for region results. Neighbouring
            /// levels with the same non-null name are kept only once; null-named levels are always
            /// kept. For example, one subregion and two regions give levels -1 through 2.
            /// </summary>
            private int[] GetExpectedLevels(AutocompleteGeocoderSuggestion suggestion) {
                List<int> levels = new List<int>();

                int firstLevel = 0;

                if (suggestion.ResultType != AutocompleteGeocoder.ResultType.Region && suggestion.Subregions != null) {
                    firstLevel = -suggestion.Subregions.Length;
                } else if (suggestion.ResultType == AutocompleteGeocoder.ResultType.Region && suggestion.RegionLevel < 0) {
                    firstLevel = suggestion.RegionLevel;
                }

                var countryLevel = suggestion.Regions.Length + (suggestion.ResultType == AutocompleteGeocoder.ResultType.Region ? System.Math.Max(suggestion.RegionLevel + 1, 0) : 0);
                string previousName = null;

                for (var level = firstLevel; level <= countryLevel; level++) {
                    var regionName = GetRegionName(suggestion, level, countryLevel);

                    if (regionName == null || regionName != previousName) {
                        levels.Add(level);
                    }

                    previousName = regionName;
                }

                return levels.ToArray();
            }

            /// <summary>
            /// Maps a level number to a name. A region's own level gives Name, negative levels
            /// index Subregions from the end (-1 is the last), and countryLevel gives the country
            /// string. For region results, levels at or below RegionLevel are null and higher ones
            /// index Regions offset by RegionLevel + 1; otherwise Regions[level] is used.
            /// </summary>
            private string GetRegionName(AutocompleteGeocoderSuggestion suggestion, int level, int countryLevel) {
                if (suggestion.ResultType != AutocompleteGeocoder.ResultType.Region || level != suggestion.RegionLevel) {
                    if (level >= 0) {
                        if (level != countryLevel) {
                            if (suggestion.ResultType == AutocompleteGeocoder.ResultType.Region) {
                                if (level <= suggestion.RegionLevel) {
                                    return null;
                                }

                                return suggestion.Regions[level - suggestion.RegionLevel - 1];
                            }
                            return suggestion.Regions[level];
                        }
                        return CountryToString.ToString(suggestion.Country);
                    }
                    return suggestion.Subregions[level + suggestion.Subregions.Length];
                }
                return suggestion.Name;
            }

            /// <summary>
            /// A region result starts with its own level already matched. Names are walked in the
            /// order subregions, regions, country, and the level advances for every entry, even
            /// empty ones, so the numbering lines up with GetExpectedLevels. MatchTokens moves a
            /// token cursor forward through the query words.
            /// </summary>
            private int[] GetMatchedLevels(List<string> tokens, AutocompleteGeocoderSuggestion suggestion, out double penalty) {
                List<int> levels = new List<int>();
                int penaltyCount = 0;

                if (suggestion.ResultType == AutocompleteGeocoder.ResultType.Region) {
                    levels.Add(suggestion.RegionLevel);
                }

                if (tokens.Count > 0) {
                    List<string> regionNames = new List<string>();
                    regionNames.AddRange(suggestion.Subregions ?? new string[0]);
                    regionNames.AddRange(suggestion.Regions);
                    regionNames.Add(CountryToString.ToString(suggestion.Country));

                    int level = suggestion.ResultType == AutocompleteGeocoder.ResultType.Region ? System.Math.Max(suggestion.RegionLevel + 1, 0) : -(suggestion.Subregions ?? new string[0]).Length;

                    int tokenIndex = 0;
                    int tokenOffset = 0;

                    int lastTokenIndex = -1;
                    int lastTokenOffset = 0;
                    bool replacesPrevious;
                    
                    string previousName = null;
                    
                    foreach (var regionName in regionNames) {
                        if (!string.IsNullOrEmpty(regionName)) {
                            var startTokenIndex = tokenIndex;
                            var startTokenOffset = tokenOffset;
                            
                            if (AutocompleteGeocoder.MatchTokens(tokens, ref tokenIndex, ref tokenOffset, regionName, suggestion.Country, out replacesPrevious)) {

                                // When a match replaces the previous one, that level is dropped
                                // and one penalty point is taken back.
                                if (replacesPrevious) {
                                    penaltyCount--;
                                    levels.RemoveAt(levels.Count - 1);
                                }

                                // A match that leaves a nonzero token offset adds one penalty
                                // point.
                                if (tokenOffset > 0) {
                                    penaltyCount += 1;
                                }

                                levels.Add(level);

                                lastTokenIndex = startTokenIndex;
                                lastTokenOffset = startTokenOffset;
                            } else if (lastTokenIndex >= 0 && regionName != previousName) {
                                int retryTokenIndex = lastTokenIndex;
                                int retryTokenOffset = lastTokenOffset;

                                if (AutocompleteGeocoder.MatchTokens(tokens, ref retryTokenIndex, ref retryTokenOffset, regionName, suggestion.Country)) {
                                    levels.Add(level);
                                }
                            }

                            previousName = regionName;
                        }

                        level++;
                    }
                }

                // The comparison count leaves out the region's own level and one more. For
                // example, three matched levels on a non-region result with one penalty point give
                // a penalty of 1 / 2 = 0.5. With nothing compared, the penalty is 0.
                var comparedCount = levels.Count - (suggestion.ResultType == AutocompleteGeocoder.ResultType.Region ? 1 : 0) - 1;
                
                penalty = comparedCount > 0 ? (double)penaltyCount / comparedCount : 0.0;

                return levels.ToArray();
            }
        }

        internal class BoundingBoxScoreRule : ScoringRule {
            public BoundingBoxScoreRule() { }
            
            private const double IntermediatePrecision = 0.1;

            public override double ComputeScore(AutocompleteGeocoderSuggestion suggestion, AutocompleteQuery query, LatLon reference) {
                // Only region results at level 0 or below that have a box are scored by area;
                // everything else gets 1.0. An area of 0.025 gives sqrt(0.025 / 0.1) = 0.5, and
                // any area of 0.1 or more gives 1.0.
                if (suggestion.ResultType == AutocompleteGeocoder.ResultType.Region && suggestion.RegionLevel <= 0 && suggestion.BoundingBox != null) {
                    double area = suggestion.BoundingBox.Width * suggestion.BoundingBox.Height;
                    return System.Math.Sqrt(System.Math.Min(1.0, area / IntermediatePrecision));
                }

                return 1.0;
            }
        }

        internal class RegionQueryScoreRule : ScoringRule {
            public RegionQueryScoreRule() { }
            
            private const double NearbyRegionScore = 0.5;
            private const double MaximumDistance = 20000.0;

            public override double ComputeScore(AutocompleteGeocoderSuggestion suggestion, AutocompleteQuery query, LatLon reference) {
                // Non-region results always get 1.0. A region that matches the query's region form
                // also gets 1.0.
                if (suggestion.ResultType == AutocompleteGeocoder.ResultType.Region) {
                    bool matchesRegion = AutocompleteGeocoder.MatchesRegion(suggestion.QueryRegionForm, suggestion, query.CurrentRepository, true);

                    if (matchesRegion) {
                        return 1.0;
                    }

                    if (suggestion.QueryRegionForm.Centroid != LatLon.Empty) {
                        double distance = AutocompleteGeocoder.DistanceToBox(suggestion.BoundingBox, suggestion.QueryRegionForm.Centroid);
                        // The distance is divided by the square of MaximumDistance. A distance of
                        // 2×10^8 gives a closeness of 0.5 and a score of 0.25; larger distances
                        // are floored at 0.
                        double closeness = 1.0 - distance / (MaximumDistance * MaximumDistance);
                        
                        return System.Math.Max(0.0, NearbyRegionScore * closeness);
                    }

                    // With no centroid to compare against, a query that names a locality the
                    // region did not match scores 0; otherwise the region keeps 1.0.
                    if (!string.IsNullOrEmpty(suggestion.QueryRegionForm.Locality)) {
                        return 0.0;
                    }
                }

                return 1.0;
            }
        }

        internal class CitySuffixScoreRule : ScoringRule {
            public CitySuffixScoreRule() { }
            
            private const double PrimaryQueryRelativeImportance = 0.75;
            private const double SuffixRelativeImportance = 0.25;

            public override double ComputeScore(AutocompleteGeocoderSuggestion suggestion, AutocompleteQuery query, LatLon reference) {
                // The query is split at its first comma. namePart is the text before it;
                // suffixPart keeps the comma itself, and is set to ", " when empty.
                var commaIndex = query.PrimaryQuery.IndexOf(',');

                if (commaIndex < 0) {
                    commaIndex = query.PrimaryQuery.Length;
                }

                var namePart = query.PrimaryQuery.Substring(0, commaIndex).Trim();
                var suffixPart = query.PrimaryQuery.Substring(commaIndex).Trim();

                if (suffixPart.Length == 0) {
                    suffixPart = ", ";
                }

                var nameDistance = MathUtil.EditDistance(suggestion.Name.ToLower(), namePart.ToLower());
                // The suggestion's suffix plus its country is compared with the query's suffix
                // text.
                var fullSuffix = suggestion.Suffix + ", " + CountryToString.ToString(suggestion.Country);
                var suffixDistance = MathUtil.EditDistance(fullSuffix.ToLower(), suffixPart.ToLower());

                // Both edit distances are scaled by 0.25. An exact name with a suffix distance of
                // 4 gives 0.75 × 1 + 0.25 × 0.5 = 0.875.
                var nameScore = 1.0 / (nameDistance * SuffixRelativeImportance + 1.0);
                var suffixScore = 1.0 / (suffixDistance * SuffixRelativeImportance + 1.0);

                return nameScore * PrimaryQueryRelativeImportance + suffixScore * SuffixRelativeImportance;
            }
        }

    }

}
