/*
 * A plain container of public, mutable region settings with no methods, so all filling and reading
 * happens in other code. Address prefixes and suffixes sit next to lookup tables keyed by
 * characters and strings. A per-heading abbreviation cache and a regular expression sit alongside
 * them. Units, speed, driving side, speed limits and routing profile make up the rest.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

using Zennetia.SyraLor;
using Zennetia.SyraLor.Addresses;
using Zennetia.SyraLor.Navigation;
using Zennetia.SyraLor.Routing;

namespace Support
{
    internal class RegionSettings
    {
        /// <summary>
        /// Starts false, and nothing in this class changes it.
        /// </summary>
        public bool loaded;

        /// <summary>
        /// Set to Unknown explicitly rather than left at the enum's default value.
        /// </summary>
        public AddressConvention convention = AddressConvention.Unknown;
        public Country country;

        public UnitSystem defaultUnitSystem;
        public SpeedUnit defaultSpeedUnit;
        public DrivingSide drivingSide;
        public SpeedLimitTable speedLimits;
        public RoutingProfile routingProfile;

        public List<string> prefixes = new List<string>();
        public List<string> suffixes = new List<string>();

        /// <summary>
        /// Maps a character to an integer; both lookup pairs stay empty until filled by other code.
        /// </summary>
        public Dictionary<char, int> prefix_first_chars = new Dictionary<char, int>();
        public Dictionary<char, int> prefix_last_chars = new Dictionary<char, int>();

        public Dictionary<string, List<string>> prefix_by_left_hand_char = new Dictionary<string, List<string>>();
        public Dictionary<string, List<string>> prefix_by_right_hand_char = new Dictionary<string, List<string>>();

        public List<string> suffixes_segment0 = new List<string>();
        public List<string> suffixes_segment1 = new List<string>();

        public Dictionary<char, int> suffix_first_chars = new Dictionary<char, int>();
        public Dictionary<char, int> suffix_last_chars = new Dictionary<char, int>();


        public Dictionary<string, List<string>> suffix_by_left_hand_char = new Dictionary<string, List<string>>();
        public Dictionary<string, List<string>> suffix_by_right_hand_char = new Dictionary<string, List<string>>();

        /// <summary>
        /// Keyed by heading and empty when the object is created.
        /// </summary>
        public Dictionary<AddressEx.HeadingEnum, string> directionAbbrCache = new Dictionary<AddressEx.HeadingEnum, string>();

        /// <summary>
        /// Null until assigned.
        /// </summary>
        public Regex uknitRegEx;
    }
}
