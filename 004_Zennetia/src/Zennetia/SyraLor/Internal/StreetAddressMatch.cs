using System;
using Zennetia.SyraLor.Geocoding;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor;
using System.Linq;

namespace Zennetia.SyraLor.Internal
{
	/// <summary>
	/// Wrapper for a native memory structure that contains information about a successful geocode operation.
	/// </summary>
	/// <remarks>
	/// This class is not shared and is implemented once for platform that we support.
	/// The native representation is <c>gb_geocode_addr</c> and is defined in syralor/streets/geocode_addr.h
	/// With prototype <c>sa_list</c> which is defined in syralor/streets/search_address.h
	/// </remarks>
	/// <seealso cref="gb_geocode_addr"/>
	[Unobfuscated]
	public class StreetAddressMatch
	{
        /// <summary>
        /// The distance fromt the requested city in meters
        /// </summary>
        public double DistanceFromRequestedCity = 9.9999999999e10;
        
        /// <summary>
		/// Number of original file added when building combined file.
		/// </summary>
		public int fileNo;

		/// <summary>
		/// Confidence in
		/// </summary>
        /// <seealso cref="Confidence"/>
		public Confidence confidence;
        
        /// <summary>
        /// If this address is a backup search then it might have a different name from the requested street name
        /// </summary>
        public string original_name;

		/// <summary>
		/// Number before any change made by a backup search, kept next to original_name.
		/// </summary>
		public int original_number;

		/// <summary>
		/// house number in street or intersection number used internally make a network point for routing
		/// </summary>
		public int number;

		/// <summary>
		/// Prefix part of the name field minus the bf_type, name, af_type, and suffix fields.
		/// eg North or West
		/// </summary>
		public string prefix;
		/// <summary>
		/// First type/abbr in name field. Some tiger names include the type within the name eg 'County Route 3' would be country bf_type, 3 name and '' af_type
		/// but some name 'USH 67' which would be USH bf_type, 67 name and '' af_type.
		/// For this reason bf_type should be checked whenever name is. But in general it should be blank unless the file said to be one of the tiger versions
		/// Also when searching tiger files the type is removed from the name when it is identified before making s
		/// </summary>
		public string bf_type;

		/// <summary>
		/// Name part of the name field minus the prefix, bf_type, af_type and suffix fields.
		/// Eg if name is North Front Street then norht is prefix, Front is name and Street is af_type
		/// </summary>
		public string name;

		/// <summary>
		/// After base name type or abbreviation.
		/// eg Rd or Highway
		/// </summary>
		public string af_type;

		/// <summary>
		/// Some name have type/abbr after the af_type but this is rare could be a direction or something odd
		/// </summary>
		public string suffix;

		/// <summary>
		/// <para>Street post (zip) code for localised search address or combined file.</para>
		/// <para>Can also be cross street post code for localised files.</para>
		/// </summary>
		public string postcode;

		/// <summary>
		/// City for localised file if defined.
		/// </summary>
		public string city;

		/// <summary>
		/// Could be populated if the guessed cities feature was turned on and this street was found via guessed cities
		/// </summary>
		public bool cityHasBeenInferred;

		/// <summary>
		/// State/Province this file may represent an aggregation of states/provinces.
		/// </summary>
		public string region;

		/// <summary>
		/// Subregion for subaggregation.
		/// </summary>
		public string[] subregion;

		/// <summary>
		/// Not used
		/// </summary>
		public bool probably_street;

		/// <summary>
		/// Set once address is converted to high level object
		/// </summary>
		public SyraLor.GeocodeAddress addr;

		/// <summary>
		/// Presumed to be duplicates of another match in the result.
		/// </summary>
		public bool dupe;

		/// <summary>
		/// Formatted intersections and other cross street information
		/// </summary>
		/// <remarks>
		/// Not currently used
		/// </remarks>
		public StreetAddressMatch[] cross_street;
		/// <summary>
		/// Kept next to number and name, and carried over by the copy constructor.
		/// </summary>
		public int highway_type;
		public int highway_number;

		/// <summary>
		/// Search type used to locate this record
		/// </summary>
		internal SEARCH_TYPE found_by;

		/// <summary>
		/// Whether this is a last ditch throw away search.
		/// </summary>
		internal bool backup;

		/// <summary>
		/// Create a new <see cref="StreetAddressMatch"/>
		/// </summary>
		public StreetAddressMatch() { }

		/// <summary>
		/// Create a new <see cref="StreetAddressMatch"/> from an existing one
		/// </summary>
		public StreetAddressMatch(StreetAddressMatch copy)
		{
			fileNo = copy.fileNo;
			confidence = copy.confidence;
			number = copy.number;
			prefix = copy.prefix;
			bf_type = copy.bf_type;
			name = copy.name;
			af_type = copy.af_type;
			suffix = copy.suffix;
			postcode = copy.postcode;
			city = copy.city;
            cityHasBeenInferred = copy.cityHasBeenInferred;
			region = copy.region;
			// A null subregion stays null in the copy.
			if (copy.subregion != null)
			{
				subregion = new string[copy.subregion.Length];
				Array.Copy(copy.subregion, subregion, copy.subregion.Length);
			}
			probably_street = copy.probably_street;
			addr = copy.addr;
			dupe = copy.dupe;
			cross_street = copy.cross_street;
			highway_type = copy.highway_type;
			highway_number = copy.highway_number;
			found_by = copy.found_by;
			original_number = copy.original_number;
            original_name = copy.original_name;
		}

        public override string ToString()
        {
		    string[] parts = new[]{prefix, bf_type, name, af_type, suffix, city, region, postcode};
		    
			// Null and empty parts are dropped, so missing fields leave no empty separators; the
			// subregions follow the postcode.
			return string.Join(" | ", ArrayUtils.FindAll(ArrayUtils.Concat(parts, subregion ?? new string[0]), x => !string.IsNullOrEmpty(x)));
        }
	}
}
