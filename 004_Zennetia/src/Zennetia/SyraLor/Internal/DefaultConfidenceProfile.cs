using System.Collections.Generic;
using Zennetia.SyraLor.Util;

namespace Zennetia.SyraLor.Internal
{
    /// <summary>
    /// Fixed scoring table: each method returns (part, points) pairs. Perfect scores sum to
    /// 6+2+2+8+2+2+10+6+8+4 = 50.
    /// </summary>
    public
    class DefaultConfidenceProfile : IConfidenceProfile
    {
        public DefaultConfidenceProfile()
        {
        }

        #region internal confidence profile

        /// <summary>
        /// The AbsenceImplies methods give a missing part full points, the same as an exact match.
        /// </summary>
        public Pair<ConfidencePart, int>[] PrefixAbsenceImplies()
        {
            return PrefixMatch();
        }

        public Pair<ConfidencePart, int>[] TypBefAbsenceImplies()
        {
            return TypBefMatch();
        }

        public Pair<ConfidencePart, int>[] NameAbsenceImplies()
        {
            return NameMatch();
        }

        public Pair<ConfidencePart, int>[] TypAftAbsenceImplies()
        {
            return TypAftMatch();
        }

        public Pair<ConfidencePart, int>[] SuffixAbsenceImplies()
        {
            return SuffixMatch();
        }

        public Pair<ConfidencePart, int>[] CityAbsenceImplies()
        {
            return new[] { new Pair<ConfidencePart, int>(ConfidencePart.city, PerfectConfidence[ConfidencePart.city]) };
        }

        public Pair<ConfidencePart, int>[] RegionAbsenceImplies()
        {
            return RegionMatch();
        }

        public Pair<ConfidencePart, int>[] PostcodeAbsenceImplies()
        {
            return new[] { new Pair<ConfidencePart, int>(ConfidencePart.postcode, PerfectConfidence[ConfidencePart.postcode]) };
        }

        public Pair<ConfidencePart, int>[] NumberAbsenceImplies()
        {
            return NumberMatch();
        }

        public Pair<ConfidencePart, int>[] SubregionAbsenceImplies()
        {
            return SubregionMatch();
        }

        public ConfidenceDetails PerfectConfidence
        {
            get
            {
                // A new ConfidenceDetails is built on every read, so changing a returned instance
                // never affects later reads.
                var c = new ConfidenceDetails();

                //note that this isn't number - it is just the num element. Number may not match in number only addresses
                c[ConfidencePart.num] = 6;
                // Changing any value here shifts every method that reads PerfectConfidence, and
                // the 50-point total that GoodScore sits under.
                c[ConfidencePart.bf] = 2;
                c[ConfidencePart.pref] = 2;
                c[ConfidencePart.name] = 8;
                c[ConfidencePart.suff] = 2;
                c[ConfidencePart.af] = 2;
                c[ConfidencePart.city] = 10;
                c[ConfidencePart.region] = 6;
                c[ConfidencePart.postcode] = 8;
                c[ConfidencePart.subregion] = 4;

                return c;
            }
        }

        #endregion

        #region IConfidenceProfile Members

        public double ConsiderThreshold
        {
            get
            {
                return 0.65;
            }
        }

        public int GoodScore
        {
            get
            {
                // Three points below the perfect total of 50.
                return 47;
            }
        }

        /// <summary>
        /// Prefixes exactly match
        /// </summary>
        public Pair<ConfidencePart, int>[] PrefixMatch()
        {
            return new[] { new Pair<ConfidencePart, int>(ConfidencePart.pref, PerfectConfidence[ConfidencePart.pref]) };
        }

        /// <summary>
        /// Exact Match
        /// </summary>
        public Pair<ConfidencePart, int>[] TypBefMatch()
        {
            return new[] { new Pair<ConfidencePart, int>(ConfidencePart.bf, PerfectConfidence[ConfidencePart.bf]) };
        }

        /// <summary>
        /// Names exactly matched
        /// </summary>
        public Pair<ConfidencePart, int>[] NameMatch()
        {
            return new[] { new Pair<ConfidencePart, int>(ConfidencePart.name, PerfectConfidence[ConfidencePart.name]) };
        }

        /// <summary>
        /// Exact Match
        /// </summary>
        public Pair<ConfidencePart, int>[] TypAftMatch()
        {
            return new[] { new Pair<ConfidencePart, int>(ConfidencePart.af, PerfectConfidence[ConfidencePart.af]) };
        }

        /// <summary>
        /// Suffix Match
        /// </summary>
        public Pair<ConfidencePart, int>[] SuffixMatch()
        {
            return new[] { new Pair<ConfidencePart, int>(ConfidencePart.suff, PerfectConfidence[ConfidencePart.suff]) };
        }

        /// <summary>
        /// City Match
        /// </summary>
        public Pair<ConfidencePart, int>[] CityMatch()
        {
            return new[] { new Pair<ConfidencePart, int>(ConfidencePart.city, PerfectConfidence[ConfidencePart.city]) };
        }

        /// <summary>
        /// Region Match
        /// </summary>
        public Pair<ConfidencePart, int>[] RegionMatch()
        {
            return new[] { new Pair<ConfidencePart, int>(ConfidencePart.region, PerfectConfidence[ConfidencePart.region]) };
        }

        /// <summary>
        /// Postcode exactly matches
        /// </summary>
        public Pair<ConfidencePart, int>[] PostcodeEntirelyMatch()
        {
            return new[] { new Pair<ConfidencePart, int>(ConfidencePart.postcode, PerfectConfidence[ConfidencePart.postcode]) };
        }

        /// <summary>
        /// Number Matches
        /// </summary>
        public Pair<ConfidencePart, int>[] NumberMatch()
        {
            return new[] { new Pair<ConfidencePart, int>(ConfidencePart.num, PerfectConfidence[ConfidencePart.num]) };
        }

        /// <summary>
        /// Subregion/suburb matched exactly
        /// </summary>
        public Pair<ConfidencePart, int>[] SubregionMatch()
        {
            return new[] { new Pair<ConfidencePart, int>(ConfidencePart.subregion, PerfectConfidence[ConfidencePart.subregion]) };
        }

        public Pair<ConfidencePart, int>[] StateMatch()
        {
            // Every part is at full except city, which is one less: 49 in total.
            return new[]
			{
				new Pair<ConfidencePart, int>(ConfidencePart.num,PerfectConfidence[ConfidencePart.num]),
				new Pair<ConfidencePart, int>(ConfidencePart.bf,PerfectConfidence[ConfidencePart.bf]),
				new Pair<ConfidencePart, int>(ConfidencePart.pref,PerfectConfidence[ConfidencePart.pref]),
				new Pair<ConfidencePart, int>(ConfidencePart.name,PerfectConfidence[ConfidencePart.name]),
				new Pair<ConfidencePart, int>(ConfidencePart.suff,PerfectConfidence[ConfidencePart.suff]),
				new Pair<ConfidencePart, int>(ConfidencePart.af,PerfectConfidence[ConfidencePart.af]),
				new Pair<ConfidencePart, int>(ConfidencePart.city,PerfectConfidence[ConfidencePart.city] - 1),//-1 so that anything exactly on state line will round to zero
				new Pair<ConfidencePart, int>(ConfidencePart.region,PerfectConfidence[ConfidencePart.region]),
				new Pair<ConfidencePart, int>(ConfidencePart.postcode,PerfectConfidence[ConfidencePart.postcode]),
				new Pair<ConfidencePart, int>(ConfidencePart.subregion,PerfectConfidence[ConfidencePart.subregion]),
			};
        }

        /// <summary>
        /// Suburb edit distance is list of edit distances. Transformes them into scores
        /// </summary>
        /// <param name="dists">Edit distances between all available suburb names and found street suburb name. It can conatin several values because search considers empty suffixes to be a match as well</param>
        public Pair<ConfidencePart, int>[] SuburbEditDistances(int[] dists)
        {
            // Each distance becomes 4 - dist, or 0 when dist exceeds 4. For example, {0, 1, 5}
            // gives {4, 3, 0}.
            var improvements = new List<int>();
            foreach (int dist in dists)
            {
                if (dist > PerfectConfidence[ConfidencePart.subregion])
                {
                    improvements.Add(0);
                }
                else
                    improvements.Add(PerfectConfidence[ConfidencePart.subregion]-dist);
            }
            var sumOfImprovements = 0;
            improvements.ForEach(
                delegate(int dist) { sumOfImprovements += dist; });
            // Integer division truncates: a sum of 7 over 3 entries gives 2. An empty dists array
            // scores 0.
            var average = improvements.Count == 0 ? 0 : (sumOfImprovements) / improvements.Count;
            return new[] { new Pair<ConfidencePart, int>(ConfidencePart.subregion, average) };
        }

        /// <summary>
        /// Suburb misparsed as city
        /// </summary>
        public Pair<ConfidencePart, int>[] SuburbMisparsedAsCity()
        {
            return new[] { new Pair<ConfidencePart, int>(ConfidencePart.subregion, PerfectConfidence[ConfidencePart.subregion]) };
        }

        public Pair<ConfidencePart, int>[] SearchedNumIsNotInRange()
        {
            return new[] { new Pair<ConfidencePart, int>(ConfidencePart.num, 0) };
        }

        public Pair<ConfidencePart, int>[] SearchedNumButNoRange()
        {
            // Half of 6, so 3.
            return new[] { new Pair<ConfidencePart, int>(ConfidencePart.num, PerfectConfidence[ConfidencePart.num] / 2) };
        }

        public Pair<ConfidencePart, int>[] SearchedNumButStripped()
        {
            return new[] { new Pair<ConfidencePart, int>(ConfidencePart.subregion, PerfectConfidence[ConfidencePart.subregion]) };
        }

        /// <summary>
        /// Not an exact match but the components could potentially (and should) be swapped
        /// </summary>
        public Pair<ConfidencePart, int>[] TypeBefAndAftAreSwapped()
        {
            // Both type parts get full points, 2 + 2 = 4.
            return new[]
			{
				new Pair<ConfidencePart, int>(ConfidencePart.bf,PerfectConfidence[ConfidencePart.bf]), 
				new Pair<ConfidencePart, int>(ConfidencePart.af,PerfectConfidence[ConfidencePart.af])
			};
        }

        /// <summary>
        /// City edit distance was found
        /// </summary>
        public Pair<ConfidencePart, int>[] CityEditDistance(int dist)
        {
            // A distance of 0 to 3 gives 10 down to 7. Anything larger drops straight to 0.
            if (dist <= 3)
                return new[] { new Pair<ConfidencePart, int>(ConfidencePart.city, PerfectConfidence[ConfidencePart.city] - dist) };
            else
                return new[] { new Pair<ConfidencePart, int>(ConfidencePart.city, 0) };
        }

        /// <summary>
        /// City edit distance is too big, but  geo distance is found
        /// </summary>
        public Pair<ConfidencePart, int>[] CityGeoDistance(double kms)
        {
            // Bands are upper-exclusive: 0.5 km gives 10, 1 km gives 9, and 300 km or more gives
            // 0. Even the 6 band beats a city edit distance of 4.
            int result = 0;
            if (kms < 1)
                result = 10;
            else if (kms < 10)
                result = 9;
            else if (kms < 30)
                result = 8;
            else if (kms < 100)
                result = 7;
            else if (kms < 300)
                result = 6;

            return new[] { new Pair<ConfidencePart, int>(ConfidencePart.city, result) };
        }

        /// <summary>
        /// Prefix matches only for postcode addresses
        /// </summary>
        public Pair<ConfidencePart, int>[] PCPrefixOnlyMatch()
        {
            return new[] { new Pair<ConfidencePart, int>(ConfidencePart.city, 9) };
        }

        /// <summary>
        /// Suffix matches only for postcode addresses
        /// </summary>
        public Pair<ConfidencePart, int>[] PCSuffixOnlyMatch()
        {
            return new[] { new Pair<ConfidencePart, int>(ConfidencePart.postcode, 0) };
        }

        /// <summary>
        /// City soundex matches
        /// </summary>
        public Pair<ConfidencePart, int>[] CitySoundexMatches()
        {
            return new[] { new Pair<ConfidencePart, int>(ConfidencePart.city, 3) };
        }

        /// <summary>
        /// City's first two letters match
        /// </summary>
        public Pair<ConfidencePart, int>[] CityFirstTwoLettersMatch()
        {
            return new[] { new Pair<ConfidencePart, int>(ConfidencePart.city, 2) };
        }

        /// <summary>
        /// City's first letter matches
        /// </summary>
        public Pair<ConfidencePart, int>[] CityFirstLetterMatches()
        {
            return new[] { new Pair<ConfidencePart, int>(ConfidencePart.city, 1) };
        }

        /// <summary>
        /// Highway name stem as defined in NavTeq map-file
        /// </summary>
        public Pair<ConfidencePart, int>[] HighwayNumberMatches()
        {
            // Highway scores are out of the name's perfect 8.
            return new[] { new Pair<ConfidencePart, int>(ConfidencePart.name, 5) };
        }

        /// <summary>
        /// A case when highway name is treated as a number, but the HW stem (identical for all roads/exits within the HW) is not defined
        /// </summary>
        public Pair<ConfidencePart, int>[] HighwayFeatureNotKnown()
        {
            return new[] { new Pair<ConfidencePart, int>(ConfidencePart.name, 3) };
        }

        /// <summary>
        /// A case when highway name is treated as a number, and the HW stem is defined and matches with the one in input.
        /// But prefix in the road name does not match the one in input
        /// </summary>
        public Pair<ConfidencePart, int>[] HighwayFeatureIsKnownAndPrefixIsCorrect()
        {
            return new[] { new Pair<ConfidencePart, int>(ConfidencePart.name, 4) };
        }

        /// <summary>
        /// A case when highway name is treated as a number, the HW stem is defined and matches with the one in input.
        /// Prefix in the road name also matches with the one in input, but we are searching in the cat map
        /// </summary>
        public Pair<ConfidencePart, int>[] HighwayFeatureIsKnownAndNameIsCorrect()
        {
            return new[] { new Pair<ConfidencePart, int>(ConfidencePart.name, 4) };
        }

        /// <summary>
        /// A case when highway name is treated as a number, the HW stem is defined and matches with the one in input.
        /// Prefix and highway number of the highway also should match with the ones in the highway name of the input
        /// </summary>
        public Pair<ConfidencePart, int>[] HighwayFeatureIsCompletelyMatching()
        {
            return new[] { new Pair<ConfidencePart, int>(ConfidencePart.name, 5) };
        }

        /// <summary>
        /// A case when highway name is treated as road/street and highway type matches with the one defined in map
        /// </summary>
        public Pair<ConfidencePart, int>[] HighwayTypeMatches()
        {
            return new[] { new Pair<ConfidencePart, int>(ConfidencePart.name, 3) };
        }

        /// <summary>
        /// Name is number and addresses match exactly
        /// </summary>
        public Pair<ConfidencePart, int>[] NameIsNumberAndMatches()
        {
            return new[] { new Pair<ConfidencePart, int>(ConfidencePart.name, 8) };
        }

        /// <summary>
        /// Edit distance of the name was found to be between the given values
        /// </summary>
        public Pair<ConfidencePart, int>[] NameEditDistance(int dist, int nameLength)
        {
            // Allows up to 60% of the name to differ. NameDeSpacedDistance allows 33%.
            return _NameEditDistance(dist, nameLength, 0.6);
        }

        static Pair<ConfidencePart, int>[] _NameEditDistance(int dist, int nameLength, double percentage)
        {
            // Score is 8 × (1 − dist/len), truncated: dist 2, len 10 gives 6.4, so 6. The lowest
            // nonzero result is 3 at 0.6 and 5 at 0.33. A nameLength of 0 or a negative dist
            // scores 0.
            if (dist >= 0 && dist / (double)nameLength < percentage)
                return
                    new[] { new Pair<ConfidencePart, int>(ConfidencePart.name, (int)(8 * (1 - dist / (double)nameLength))) };
            else
                return new[] { new Pair<ConfidencePart, int>(ConfidencePart.name, 0) };
        }

        /// <summary>
        /// Name combined with typ_aft stil didnt match fully
        /// </summary>
        public Pair<ConfidencePart, int>[] NameContainsTypAft()
        {
            // Name and typ_aft both at full, 8 + 2 = 10.
            return
                new[]
				{
					new Pair<ConfidencePart, int>(
						ConfidencePart.name,PerfectConfidence[ConfidencePart.name]),
					new Pair<ConfidencePart, int>(ConfidencePart.af, PerfectConfidence[ConfidencePart.af])
				};
        }

        /// <summary>
        /// Name contains Typ after but Typ after is scored to the number of matching characters only
        /// </summary>
        public Pair<ConfidencePart, int>[] NameContainsTypAftAndTypAftNotCorrect()
        {
            return new[] { new Pair<ConfidencePart, int>(ConfidencePart.name, 6) };
        }

        /// <summary>
        /// Part of the name was split into Typaft
        /// </summary>
        public Pair<ConfidencePart, int>[] PartOfNameSplitIntoTypAft()
        {
            return new[] { new Pair<ConfidencePart, int>(ConfidencePart.name, 8) };
        }

        /// <summary>
        /// Name is a substring of the output street
        /// </summary>
        public Pair<ConfidencePart, int>[] NameIsSubstringOfStreet()
        {
            return new[] { new Pair<ConfidencePart, int>(ConfidencePart.name, 6) };
        }

        /// <summary>
        /// Edit distance of the name was found to be between the given values
        /// </summary>
        public Pair<ConfidencePart, int>[] NameDeSpacedDistance(int dist, int nameLength)
        {
            return _NameEditDistance(dist, nameLength, 0.33);
        }

        /// <summary>
        /// postcode prefix matches
        /// </summary>
        public Pair<ConfidencePart, int>[] PostcodePrefixMatches()
        {
            return new[] { new Pair<ConfidencePart, int>(ConfidencePart.postcode, 8) };
        }

        /// <summary>
        /// postcode's first three letters match only
        /// </summary>
        public Pair<ConfidencePart, int>[] PostcodeFirstThreeLettersMatch()
        {
            return new[] { new Pair<ConfidencePart, int>(ConfidencePart.postcode, 7) };
        }

        /// <summary>
        /// When all the components exactly match, except the postcode prefix
        /// </summary>
        public Pair<ConfidencePart, int>[] CityAndNameIsCorrectButPrefixNoMatch()
        {
            return new[] { new Pair<ConfidencePart, int>(ConfidencePart.postcode, 2) };
        }

        /// <summary>
        /// City didn't match, postcode scores 6
        /// </summary>
        public Pair<ConfidencePart, int>[] CityFails()
        {
            return new[] { new Pair<ConfidencePart, int>(ConfidencePart.postcode, 6) };
        }

        /// <summary>
        /// Postcode suffix absent but the absence implies correctness
        /// </summary>
        public Pair<ConfidencePart, int>[] SuffixAbsentButAbsenceImplies()
        {
            return new[] { new Pair<ConfidencePart, int>(ConfidencePart.postcode, 8) };
        }

        #endregion

        /// <summary>
        /// The reconstructed address is the same as the input
        /// </summary>
        public Pair<ConfidencePart, int>[] ReconstructedAddressIsTheSameAsInput()
        {
            // Street parts only, 2+2+8+2+2 = 16. Number, city, region, postcode and subregion are
            // left out.
            return new[]
			{
				new Pair<ConfidencePart, int>(ConfidencePart.af, PerfectConfidence[ConfidencePart.af]),
				new Pair<ConfidencePart, int>(ConfidencePart.bf, PerfectConfidence[ConfidencePart.bf]),
				new Pair<ConfidencePart, int>(ConfidencePart.name, PerfectConfidence[ConfidencePart.name]),
				new Pair<ConfidencePart, int>(ConfidencePart.pref, PerfectConfidence[ConfidencePart.pref]),
				new Pair<ConfidencePart, int>(ConfidencePart.suff, PerfectConfidence[ConfidencePart.suff])
			};
        }
    }
}
