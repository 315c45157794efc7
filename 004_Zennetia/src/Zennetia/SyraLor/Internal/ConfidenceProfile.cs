/*
 * Hands out one shared confidence profile per country, created once in the static constructor, and
 * falls back to the Unknown country's default profile when a country has no entry of its own.
 */
using System.Collections.Generic;
using Support;

namespace Zennetia.SyraLor.Internal
{
    [Unobfuscated]
    static class ConfidenceProfile
    {
        [Unobfuscated]
        internal const int RegionMispellingThreshold = 3;
        internal const double PermissibleEditDistanceFractionOfName = 0.6;
        internal const double PermissibleEditDistanceFractionOfNameWithNoSpaces = 0.33;
        /// <summary>
        /// Written only by the static constructor, so repeated lookups for one country return the
        /// same instance.
        /// </summary>
        static Dictionary<Country, IConfidenceProfile> profiles;
        static ConfidenceProfile()
        {
            profiles = new Dictionary<Country, IConfidenceProfile>();
            profiles[Country.Unknown] = new DefaultConfidenceProfile();
            profiles[Country.UK] = new UkConfidenceProfile();
            profiles[Country.Italy] = new ItalyConfidenceProfile();
            profiles[Country.France] = new FranceConfidenceProfile();
            profiles[Country.USA] = new UsaConfidenceProfile();
            profiles[Country.Brazil] = new BrazilConfidenceProfile();
        }
        public static IConfidenceProfile GetProfile(Country cntry)
        {
            // For example, a country without its own entry skips this branch and receives the
            // DefaultConfidenceProfile stored under Country.Unknown.
            if (profiles.ContainsKey(cntry))
            {
                return profiles[cntry];
            }
            return profiles[Country.Unknown];
        }
    }
}
