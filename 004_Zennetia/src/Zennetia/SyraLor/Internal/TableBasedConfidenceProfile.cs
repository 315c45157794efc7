/*
 * Holds a table of scoring rows, keyed by name, where each row lists the confidence parts it
 * affects and the points it gives each. Rows are read as comma-separated text lines, by default
 * from an embedded resource. The constructor keeps only values of zero or more and records, for
 * each part, the highest value seen in any row as the perfect confidence. Most public methods
 * return one row by a fixed key, while a few scale or choose rows from distances passed in.
 * toIntArray and fromIntArray flatten the table into a fixed-width integer grid and rebuild it
 * from one.
 */
using System.Collections.Generic;
using System.IO;
using Zennetia.SyraLor.Routing;
using Zennetia.SyraLor.Util;

namespace Zennetia.SyraLor.Internal
{
    public partial class TableBasedConfidenceProfile : IConfidenceProfile
    {
        /// <summary>
        /// Loads the default table from the embedded resource. If that resource is absent,
        /// GetManifestResourceStream returns null and the StreamReader then throws.
        /// </summary>
        public TableBasedConfidenceProfile()
            : this(typeof(TableBasedConfidenceProfile).Assembly.GetManifestResourceStream("Zennetia.SyraLor.USA.defaultConfidenceProfile.txt"))
        {}

        /// <summary>
        /// Construct a TableBasedConfidenceProfile from text file formatted as a CSV
        /// </summary>
        internal TableBasedConfidenceProfile(Stream confidenceProfileStream)
            : this(readLines(confidenceProfileStream))
        {}

        /// <summary>
        /// Maps a row name to the parts and points it gives. Every lookup method below throws
        /// KeyNotFoundException when its key is missing from the loaded table.
        /// </summary>
        Dictionary<string, Pair<ConfidencePart, int>[]> confidenceScores = new Dictionary<string, Pair<ConfidencePart, int>[]>();
    	/// <summary>
    	/// Per-part maximum over all rows, filled while the table is built.
    	/// </summary>
    	ConfidenceDetails perfect = new ConfidenceDetails();

        TableBasedConfidenceProfile(Pair<string, int[]>[] lines)
        {
            foreach (var lineCont in lines)
            {
                var isNulls = new List<Pair<ConfidencePart, int>>();
                for (int i = 0; i < lineCont.second.Length; i++)
                {
                    // A value of -1 marks a part the row does not touch, so it is left out of both
                    // the row and the perfect maximum. For example, if row A has name 30 and row B
                    // has name 40, perfect name becomes 40.
                    if (lineCont.second[i] > -1)
                    {
                        if (perfect[(ConfidencePart)i] < lineCont.second[i])
                            perfect[(ConfidencePart)i] = lineCont.second[i];

                        isNulls.Add(new Pair<ConfidencePart, int>((ConfidencePart)i, lineCont.second[i]));
                    }
                }
                // A repeated key replaces the earlier row, but values from the earlier row still
                // count toward perfect.
                confidenceScores[lineCont.first] = isNulls.ToArray();
            }
        }

        /// <summary>
        /// Lays rows out in the dictionary's value order, each row pparts.Length wide, with -1 for
        /// absent parts. For example, 3 parts and 2 rows give 6 ints, and row 1's part 2 sits at
        /// index 5.
        /// </summary>
        public static int[] toIntArray(TableBasedConfidenceProfile tbcp)
        {
            ConfidencePart[] pparts = Support.EnumHelper<System.Enum>.GetAllValues<ConfidencePart>().ToArray();
            int[] returning = new int[tbcp.confidenceScores.Count * pparts.Length];
            returning.SetAllTo(-1);
            var arr = tbcp.confidenceScores.Values.ToArray();
            for (int i = 0; i < arr.Length; i++)
            {
                foreach (var j in arr[i])
                {
                    returning[i * pparts.Length + ((int)j.first)] = j.second;
                }
            }
            return returning;
        }

        /// <summary>
        /// Takes the key order from a freshly loaded default profile, so the array must have been
        /// built with that same key order and row width. Each slice is rebuilt into a
        /// "key,v1,v2,..." line, the same form parseLine splits.
        /// </summary>
        public static TableBasedConfidenceProfile fromIntArray(int[] array)
        {
            TableBasedConfidenceProfile TBCP = new TableBasedConfidenceProfile();
            ConfidencePart[] pparts = Support.EnumHelper<System.Enum>.GetAllValues<ConfidencePart>().ToArray();
            var kvps = TBCP.confidenceScores.ToArray();
            var entries = new List<string>();
            for (int i = 0; i < kvps.Length; i++)
            {
                var kvp = kvps[i];
                var toConvert = array.SubArray(i*pparts.Length,pparts.Length);
                entries.Add(kvp.Key + "," + string.Join(",",toConvert.ConvertAll(
                    s => s.ToString())));
            }
            return new TableBasedConfidenceProfile(entries.ToArray());
        }

        /// <summary>
        /// Exposes the live dictionary, not a copy, so changes made through it affect every lookup.
        /// </summary>
        internal Dictionary<string, Pair<ConfidencePart, int>[]> ConfidenceTable
        {
            get { return confidenceScores; }
        }

        /// <summary>
        /// Reads every line, blank ones included, and disposing the reader also closes the stream
        /// it was given.
        /// </summary>
        private static string[] readLines(Stream confidenceProfileStream)
        {
            using (StreamReader sr = new StreamReader(confidenceProfileStream))
            {
                var lines = new List<string>();

                while (!sr.EndOfStream)
                {
                    lines.Add(sr.ReadLine());
                }

                return lines.ToArray();
            }
        }

        /// <summary>
        /// Like the other fixed-key accessors, this returns the stored array itself, so a caller
        /// that changes its elements changes the table.
        /// </summary>
        public Pair<ConfidencePart, int>[] PrefixAbsenceImplies()
        {
            return confidenceScores["PrefixAbsenceImplies"];
        }

        public Pair<ConfidencePart, int>[] TypBefAbsenceImplies()
        {
            return confidenceScores["TypBefAbsenceImplies"];
        }

        public Pair<ConfidencePart, int>[] NameAbsenceImplies()
        {
            return confidenceScores["NameAbsenceImplies"];
        }

        public Pair<ConfidencePart, int>[] TypAftAbsenceImplies()
        {
            return confidenceScores["TypAftAbsenceImplies"];
        }

        public Pair<ConfidencePart, int>[] SuffixAbsenceImplies()
        {
            return confidenceScores["SuffixAbsenceImplies"];
        }

        public Pair<ConfidencePart, int>[] CityAbsenceImplies()
        {
            return confidenceScores["CityAbsenceImplies"];
        }

        public Pair<ConfidencePart, int>[] RegionAbsenceImplies()
        {
            return confidenceScores["RegionAbsenceImplies"];
        }

        public Pair<ConfidencePart, int>[] PostcodeAbsenceImplies()
        {
            return confidenceScores["PostcodeAbsenceImplies"];
        }

        public Pair<ConfidencePart, int>[] NumberAbsenceImplies()
        {
            return confidenceScores["NumberAbsenceImplies"];
        }

        public Pair<ConfidencePart, int>[] SubregionAbsenceImplies()
        {
            return confidenceScores["SubregionAbsenceImplies"];
        }

        public ConfidenceDetails PerfectConfidence
        {
            get { return perfect; }
        }

        /// <summary>
        /// A fixed value, not read from the table.
        /// </summary>
        public double ConsiderThreshold 
        {
            get { return 0.65; }
        }

        public int GoodScore
        {
            // 94% of the perfect total, using integer division. For example, a total of 100 gives
            // 4700 / 50 = 94, and a total of 99 gives 4653 / 50 = 93.
            get { return PerfectConfidence.TotalScore * 47 / 50; }
        }

        public Pair<ConfidencePart, int>[] PrefixMatch()
        {
            return confidenceScores["PrefixMatch"];
        }

        public Pair<ConfidencePart, int>[] TypBefMatch()
        {
            return confidenceScores["TypBefMatch"];
        }

        public Pair<ConfidencePart, int>[] NameMatch()
        {
            return confidenceScores["NameMatch"];
        }

        public Pair<ConfidencePart, int>[] TypAftMatch()
        {
            return confidenceScores["TypAftMatch"];
        }

        public Pair<ConfidencePart, int>[] SuffixMatch()
        {
            return confidenceScores["SuffixMatch"];
        }

        public Pair<ConfidencePart, int>[] CityMatch()
        {
            return confidenceScores["CityMatch"];
        }

        public Pair<ConfidencePart, int>[] RegionMatch()
        {
            return confidenceScores["RegionMatch"];
        }

        public Pair<ConfidencePart, int>[] PostcodeEntirelyMatch()
        {
            return confidenceScores["PostcodeEntirelyMatch"];
        }

        public Pair<ConfidencePart, int>[] NumberMatch()
        {
            return confidenceScores["NumberMatch"];
        }

        public Pair<ConfidencePart, int>[] SubregionMatch()
        {
            return confidenceScores["SubregionMatch"];
        }

        public Pair<ConfidencePart, int>[] StateMatch()
        {
            return confidenceScores["StateMatch"];
        }

        /// <summary>
        /// Turns each distance into the perfect subregion score minus the distance, floored at 0,
        /// then averages the results with integer division and scales the row by average / perfect.
        /// For example, with perfect subregion 10 and dists [2, 15], the results are [8, 0] and the
        /// average is 4, so conv is 0.4 and a row value of 20 becomes 8. dists must not be empty,
        /// because the count is then zero and the integer division throws.
        /// </summary>
        public Pair<ConfidencePart, int>[] SuburbEditDistances(int[] dists)
        {
            var newDists = new List<int>();

            foreach (var dist in dists)
            {
                if (dist > PerfectConfidence[ConfidencePart.subregion])
                    newDists.Add(0);
                else if (dist > PerfectConfidence[ConfidencePart.subregion])
                    newDists.Add(0);
                else
                    newDists.Add(PerfectConfidence[ConfidencePart.subregion] - dist);
            }

            int total=0;
            newDists.ForEach(x=>total+=x);
            var avg = total/newDists.Count;

            var conv = avg / (double)PerfectConfidence[ConfidencePart.subregion];
            return confidenceScores["SuburbEditDistances"]
                .ConvertAll(pair => new Pair<ConfidencePart, int>(pair.first, (int)(pair.second * conv)));
        }

        public Pair<ConfidencePart, int>[] SuburbMisparsedAsCity()
        {
            return confidenceScores["SuburbMisparsedAsCity"];
        }

        public Pair<ConfidencePart, int>[] SearchedNumIsNotInRange()
        {
            return confidenceScores["SearchedNumIsNotInRange"];
        }

        public Pair<ConfidencePart, int>[] SearchedNumButNoRange()
        {
            return confidenceScores["SearchedNumButNoRange"];
        }

        public Pair<ConfidencePart, int>[] SearchedNumButStripped()
        {
            return confidenceScores["SearchedNumButStripped"];
        }

        public Pair<ConfidencePart, int>[] TypeBefAndAftAreSwapped() { return confidenceScores["TypeBefAndAftAreSwapped"]; }

        public Pair<ConfidencePart, int>[] CityEditDistance(int dist)
        {
            // Distances up to 3 subtract the distance from each value in the row, so 20 with a
            // distance of 2 becomes 18. Larger distances give a single city entry of 0.
            return dist <= 3 ? confidenceScores["CityEditDistance"].ConvertAll(pair => new Pair<ConfidencePart, int>(pair.first, pair.second - dist))
                             : new []{new Pair<ConfidencePart, int>(ConfidencePart.city, 0)};
        }

        /// <summary>
        /// Picks the first band whose upper bound exceeds kms, so 25 km returns the
        /// CityGeoDistance30 row. At 300 km or more, it returns a single city entry of 0.
        /// </summary>
        public Pair<ConfidencePart, int>[] CityGeoDistance(double kms)
        {
            if (kms < 1) return confidenceScores["CityGeoDistance"];
            if (kms < 10) return confidenceScores["CityGeoDistance10"];
            if (kms < 30) return confidenceScores["CityGeoDistance30"];
            if (kms < 100) return confidenceScores["CityGeoDistance100"];
            if (kms < 300) return confidenceScores["CityGeoDistance300"];

            return new []{new Pair<ConfidencePart, int>(ConfidencePart.city, 0)};
        }

        public Pair<ConfidencePart, int>[] PCPrefixOnlyMatch()
        {
            return confidenceScores["PCPrefixOnlyMatch"];
        }

        public Pair<ConfidencePart, int>[] PCSuffixOnlyMatch()
        {
            return confidenceScores["PCSuffixOnlyMatch"];
        }

        public Pair<ConfidencePart, int>[] CitySoundexMatches()
        {
            return confidenceScores["CitySoundexMatches"];
        }

        public Pair<ConfidencePart, int>[] CityFirstTwoLettersMatch()
        {
            return confidenceScores["CityFirstTwoLettersMatch"];
        }

        public Pair<ConfidencePart, int>[] CityFirstLetterMatches()
        {
            return confidenceScores["CityFirstLetterMatches"];
        }

        public Pair<ConfidencePart, int>[] HighwayNumberMatches()
        {
            return confidenceScores["HighwayNumberMatches"];
        }

        public Pair<ConfidencePart, int>[] HighwayFeatureNotKnown()
        {
            return confidenceScores["HighwayFeatureNotKnown"];
        }

        public Pair<ConfidencePart, int>[] HighwayFeatureIsKnownAndPrefixIsCorrect()
        {
            return confidenceScores["HighwayFeatureIsKnownAndPrefixIsCorrect"];
        }

        public Pair<ConfidencePart, int>[] HighwayFeatureIsKnownAndNameIsCorrect()
        {
            return confidenceScores["HighwayFeatureIsKnownAndNameIsCorrect"];
        }

        public Pair<ConfidencePart, int>[] HighwayFeatureIsCompletelyMatching()
        {
            return confidenceScores["HighwayFeatureIsCompletelyMatching"];
        }

        public Pair<ConfidencePart, int>[] HighwayTypeMatches()
        {
            return confidenceScores["HighwayTypeMatches"];
        }

        public Pair<ConfidencePart, int>[] NameIsNumberAndMatches()
        {
            return confidenceScores["NameIsNumberAndMatches"];
        }

        public Pair<ConfidencePart, int>[] NameEditDistance(int dist, int nameLength)
        {
            return nonSpacedNameDistCheck(dist, nameLength, "NameEditDistance");
        }

        /// <summary>
        /// When the ratio dist / nameLength is below bound, each value is scaled by one minus that
        /// ratio. For example, a distance of 2 on a name of length 10 gives 0.2 &lt; 0.6, so 50
        /// becomes 40. A negative distance, a ratio at or above bound, or a 0/0 NaN ratio all give
        /// a single name entry of 0.
        /// </summary>
        private Pair<ConfidencePart, int>[] nonSpacedNameDistCheck(int dist, int nameLength,
                                                                   string confidenceTableKey, double bound=0.6)
        {
            if (dist >= 0 && ((double) dist)/nameLength < bound)
                return confidenceScores[confidenceTableKey]
                    .ConvertAll(pair => new Pair<ConfidencePart, int>(pair.first,
                                                                      (int) (pair.second*(1.0 - ((double) dist)/nameLength))));

            return new []{new Pair<ConfidencePart, int>(ConfidencePart.name, 0)};
        }

        public Pair<ConfidencePart, int>[] NameContainsTypAft()
        {
            return confidenceScores["NameContainsTypAft"];
        }

        public Pair<ConfidencePart, int>[] NameContainsTypAftAndTypAftNotCorrect()
        {
            return confidenceScores["NameContainsTypAftAndTypAftNotCorrect"];
        }

        public Pair<ConfidencePart, int>[] PartOfNameSplitIntoTypAft()
        {
            return confidenceScores["PartOfNameSplitIntoTypAft"];
        }

        public Pair<ConfidencePart, int>[] NameIsSubstringOfStreet()
        {
            return confidenceScores["NameIsSubstringOfStreet"];
        }

        public Pair<ConfidencePart, int>[] NameDeSpacedDistance(int dist, int nameLength)
        {
            // Uses a tighter bound of 0.33 than NameEditDistance's default of 0.6.
            return nonSpacedNameDistCheck(dist, nameLength, "NameDeSpacedDistance", 0.33);
        }

        public Pair<ConfidencePart, int>[] PostcodePrefixMatches()
        {
            return confidenceScores["PostcodePrefixMatches"];
        }

        public Pair<ConfidencePart, int>[] PostcodeFirstThreeLettersMatch()
        {
            return confidenceScores["PostcodeFirstThreeLettersMatch"];
        }

        public Pair<ConfidencePart, int>[] CityAndNameIsCorrectButPrefixNoMatch()
        {
            return confidenceScores["CityAndNameIsCorrectButPrefixNoMatch"];
        }

        public Pair<ConfidencePart, int>[] CityFails()
        {
            return confidenceScores["CityFails"];
        }

        public Pair<ConfidencePart, int>[] SuffixAbsentButAbsenceImplies() 
        {
            return confidenceScores["SuffixAbsentButAbsenceImplies"];
        }

        public Pair<ConfidencePart, int>[] ReconstructedAddressIsTheSameAsInput()
        {
            return confidenceScores["ReconstructedAddressIsTheSameAsInput"];
        }

        /// <summary>
        /// The first field is the row key, and the fields returned by Tail are parsed with
        /// int.Parse, which throws FormatException on any field that is not an integer, such as an
        /// empty one.
        /// </summary>
        private static Pair<string, int[]> parseLine(string line)
        {
            string[] parts = line.Split(',');
            return new Pair<string, int[]>(parts[0], parts.Tail().ConvertAll(s => int.Parse(s)));
        }
    }
}
