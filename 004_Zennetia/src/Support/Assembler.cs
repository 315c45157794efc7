/*
 * Builds assembler elements and one search operation. RangeMap keeps a static, shared list of
 * source-to-target offsets and translates values through it. ColorMapElement and BrushElement
 * collect colour-map entries or brush data; each element gives a text form through ToString and an
 * instruction through ToInstruction. PoiLocationSearch matches a query to point-of-interest
 * categories and searches within them.
 */
using System;
using System.Collections;
using OpCodes = Zennetia.SyraLor.Compiler.Assembler.OpCodes;
using Zennetia.SyraLor.Geocoding;
using System.Collections.Generic;

namespace Support
{
    class RangeMap
    {
        int target;
        int source;
        public RangeMap() { }

        /// <summary>
        /// Shared by every caller. Translate reads the list in insertion order and stops at the
        /// first entry with a larger Source, so its result relies on Source values having been
        /// added in ascending order.
        /// </summary>
        static List<RangeMap> entries = new List<RangeMap>();
        public int Target { get { return target; } }
        public int Source { get { return source; } }

        internal static void Add(int targetValue, int sourceValue) { entries.Add(new RangeMap() { source = sourceValue, target = targetValue }); }
        /// <summary>
        /// Maps a value through the last entry whose Source is not above it, keeping the offset
        /// from that Source. With entries (target 100, source 10) and (target 500, source 50),
        /// Translate(60) gives 500 + 10 = 510. Translate(5) stops at the first entry and returns 5
        /// unchanged, as an empty list also does.
        /// </summary>
        internal static int Translate(int value)
        {
            var t = entries.GetEnumerator();
            RangeMap last = t.Current; // Should be Invalid CurrentValue

            while (t.MoveNext()) { if (t.Current.Source > value) break; last = t.Current; }

            if (last == null) return value;

            var temp = value - last.Source;

            return last.Target + temp;
        }
    }

    class ColorMapElement : CamElement
    {
        /// <summary>
        /// Each entry is an int[4]: a 0 or 1 flag marking versioned entries, the option as an int,
        /// the index and the colour, in that order.
        /// </summary>
        private System.Collections.ArrayList entries = new System.Collections.ArrayList();

        public ColorMapElement()
        {
        }

        public void AddEntry(RouteOption option, int index, int color)
        {
            entries.Add(new int[4] { 0, (int)option, index, color });
        }
        public void AddVersionedEntry(RouteOption option, int index, int color)
        {
            entries.Add(new int[4] { 1, (int)option, index, color });
        }
        public override string ToString()
        {
            string ret = "COLORMAP:";
            foreach (int[] t in entries)
            {
                ret += String.Format("[{0},{1},{2},{3}]", t[0], t[1], t[2], t[3]);
            }
            return ret;
        }
        public override CamStatement ToInstruction()
        {
            return new PathInstruction(OpCodes.createColorMap, entries);
        }
    }
}

namespace Support
{
    class BrushElement : CamElement
    {
        public int brushId;
        public byte[] brushData;
        /// <summary>
        /// -1 means no index; ToInstruction looks at it only when brushData is null.
        /// </summary>
        public int brushIndex = -1;

        public BrushElement()
        {
        }

        public override string ToString()
        {
            if (brushData != null)
                return String.Format("BRUSH:{0}", GenerateBrushKey(brushData));
            else
                return String.Format("BRUSH:{0}", brushId);
        }
        /// <summary>
        /// Raw brush data wins over an index, and an index wins over the plain brushId.
        /// </summary>
        public override CamStatement ToInstruction()
        {
            if (brushData != null)
                return new BrushHashInstruction(this);
            if (brushIndex != -1)
                return new BrushIndexInstruction(this);

            return new ArgumentInstruction(OpCodes.createBrush, new int[] { brushId });
        }
        /// <summary>
        /// Returns the MD5 digest of the bytes as 32 lowercase hex characters with BitConverter's
        /// dashes removed, so equal data gives equal keys.
        /// </summary>
        private string GenerateBrushKey(byte[] imageData)
        {
            return System.BitConverter.ToString(
                new System.Security.Cryptography.MD5CryptoServiceProvider()
                .ComputeHash(imageData)).Replace("-", String.Empty).ToLower();
        }
    }

    class PoiLocationSearch : LocationSearchOperation
    {
        const int MaxReturnedResults = 10;
        LocationSearchArgs coords;

        public PoiLocationSearch(LocationSearchArgs coords)
        {
            this.coords = coords;
        }

        /// <summary>
        /// Searches only when the query matches at least one category from the allowed POI types;
        /// otherwise the result has no suggestions.
        /// </summary>
        public override LocationSearchResult FindResults()
        {
            var query = this.coords.Query;
            var poiTypes = this.coords.PoiTypes;

            LocationSearchSuggestion[] results = new LocationSearchSuggestion[0];

            var matchingCategories = PoiSearchHelper.FindPoiTypes(query,
                                                                  poiTypes, true);
            if (matchingCategories.Length > 0)
            {
                results = PoiSearchHelper.Search(null, this.coords.LocationHint, matchingCategories, this.coords.Countries, this.coords.ResultsLimit, LocationSearch.ResultType.LocalPointOfInterestCategory);
            }

            var result = new LocationSearchResult
            {
                Suggestions = results,
                Errors = new string[0],
            };

            // Reaching ResultsLimit counts as too many results; with a ResultsLimit of 0, even an
            // empty result is reported as TooManyResults.
            result.Status = results.Length < this.coords.ResultsLimit
                ? Zennetia.SyraLor.SearchResult.SearchCompleted
                : Zennetia.SyraLor.SearchResult.TooManyResults;

            return result;
        }

        public override bool TryCancel()
        {
            return true;
        }
    }
}
