/*
 * Represents one autocomplete geocoding result and builds a structured address from it. Serialized
 * members are tagged with the version that introduced them, and IsRegion is kept as a boolean view
 * over ResultType. A static table of English type descriptors feeds both GetAllTypeDescriptors and
 * a lazily built regex that finds a descriptor in parentheses. Address turns the name, regions and
 * result type into StructuredAddressData, which ToString formats and GetHashCode hashes, while
 * Equals compares a fixed set of fields so duplicate results can be found.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using Support;
using Zennetia.SyraLor.Addresses;
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.Geocoding
{
	[JSONSerializable]
	public class AutocompleteGeocoderSuggestion : ISearchSuggestion
	{
		public const int InvalidStreetNumber = -1;
		/// <summary>
		/// -1 means the suggestion is not a mile marker, and IsMileMarker tests against exactly
		/// this value.
		/// </summary>
		private float _mileMarkerDistance = -1;

		public AutocompleteGeocoderSuggestion()
		{
			PrimaryQuerySplitLocation = -1;
			StreetNumber = InvalidStreetNumber;
		}

		/// <summary>
		/// After the shallow copy, the Regions and Subregions arrays are cloned again into this
		/// instance, so the original and the copy stop sharing those arrays. Every other reference
		/// stays shared.
		/// </summary>
		internal AutocompleteGeocoderSuggestion Clone()
		{
			var copy = (AutocompleteGeocoderSuggestion)MemberwiseClone();

			Regions = Regions != null ? (string[])Regions.Clone() : null;
			Subregions = Subregions != null ? (string[])Subregions.Clone() : null;

			return copy;
		}

		#region Type Descriptors

		enum TypeDescriptorKey
		{
			None,
			Street,
			City,
			Suburb,
			Region
		};

		static Dictionary<TypeDescriptorKey, string> __englishTypeDescriptors;
		static Dictionary<TypeDescriptorKey, AutocompleteGeocoder.ResultType> __typeDescriptorResultTypes;

		/// <summary>
		/// Fills both tables for Street, City, Suburb and Region only. City, Suburb and Region all
		/// map to ResultType.Region, and None has no entry in either table.
		/// </summary>
		static AutocompleteGeocoderSuggestion()
		{
			__englishTypeDescriptors = new Dictionary<TypeDescriptorKey, string>();
			__englishTypeDescriptors[TypeDescriptorKey.Street] = "street center";
			__englishTypeDescriptors[TypeDescriptorKey.City] = "city";
			__englishTypeDescriptors[TypeDescriptorKey.Suburb] = "suburb";
			__englishTypeDescriptors[TypeDescriptorKey.Region] = "region";

			__typeDescriptorResultTypes = new Dictionary<TypeDescriptorKey, AutocompleteGeocoder.ResultType>();
			__typeDescriptorResultTypes[TypeDescriptorKey.Street] = AutocompleteGeocoder.ResultType.Street;
			__typeDescriptorResultTypes[TypeDescriptorKey.City] = AutocompleteGeocoder.ResultType.Region;
			__typeDescriptorResultTypes[TypeDescriptorKey.Suburb] = AutocompleteGeocoder.ResultType.Region;
			__typeDescriptorResultTypes[TypeDescriptorKey.Region] = AutocompleteGeocoder.ResultType.Region;
		}

		/// <summary>
		/// Inverts the tables into a map from English text to result type with four entries, for
		/// example "city" to Region and "street center" to Street.
		/// </summary>
		internal static Dictionary<string, AutocompleteGeocoder.ResultType> GetAllTypeDescriptors()
		{
			var results = new Dictionary<string, AutocompleteGeocoder.ResultType>();

			foreach (var id in __englishTypeDescriptors.Keys)
			{
				results[__englishTypeDescriptors[id]] = __typeDescriptorResultTypes[id];
			}

			return results;
		}


		static Regex __typeDescriptorRegex = null;
		internal static Regex TypeDescriptorRegex
		{
			get
			{
				// The regex is built on first access and then reused. Its pattern is a space
				// followed by one descriptor in parentheses, matched case-insensitively, so "
				// (City)" in "Adelaide (City)" matches and the descriptor group captures "City".
				if (__typeDescriptorRegex == null)
				{
					var descriptors = GetAllTypeDescriptors();
					var keys = new string[descriptors.Count];
					descriptors.Keys.CopyTo(keys, 0);

					var descriptorPattern = string.Format(" \\((?<descriptor>{0})\\)", string.Join("|", keys));

					__typeDescriptorRegex = new Regex(descriptorPattern, RegexOptions.IgnoreCase);
				}

				return __typeDescriptorRegex;
			}
		}
		#endregion Type Descriptors

		[Serialize]
		[OptionalMember]
		public Boolean IsRegion
		{
			get
			{
				return ResultType == AutocompleteGeocoder.ResultType.Region;
			}

			// The setter takes effect only while ResultType is still None, so an explicit
			// ResultType wins over this boolean: true gives Region and false gives Street.
			set
			{
				if (ResultType == AutocompleteGeocoder.ResultType.None)
				{
					ResultType = value ? AutocompleteGeocoder.ResultType.Region : AutocompleteGeocoder.ResultType.Street;
				}
			}
		}

		[Serialize(StartAtVersion = "4.5")]
		[OptionalMember]
		public AutocompleteGeocoder.ResultType ResultType { get; set; }

		[OptionalMember]
		[Serialize(StartAtVersion = "4.2")]
		public Boolean IsCity { get; set; }

		[Serialize(StartAtVersion = "4.2")]
		[OptionalMember]
		public Boolean IsSuburb { get; set; }

		public bool IsMileMarker
		{
			// This depends only on the distance field, not on ResultType.
			get { return MileMarkerDistance != -1; }
		}

		[OptionalMember]
		[Serialize(StartAtVersion = "4.4")]
		public float MileMarkerDistance
		{
			get { return _mileMarkerDistance; }
			set { _mileMarkerDistance = value; }
		}

		[Serialize(StartAtVersion = "4.4")]
		[OptionalMember]
		public Double Confidence { get; set; }

		[OptionalMember]
		[Serialize(StartAtVersion = "4.2")]
		public Int32 RegionLevel { get; set; }

		[Serialize]
		public String Name { get; set; }

		[Serialize]
		public Int32 StreetNumber { get; set; }

		[Serialize]
		[OptionalMember]
		public Boolean IsStreetNameOnly
		{
			get { return false; }
			// Setting false is accepted so that serialized data carrying false still loads, while
			// setting true throws ArgumentException.
			set { if (value) throw new ArgumentException("IsStreetNameOnly must always be false"); }
		}

		[Serialize]
		[OptionalMember]
		public String Suffix { get; set; }

		[Serialize(StartAtVersion = "4.2")]
		[OptionalMember]
		public String[] Regions { get; set; }

		[Serialize(StartAtVersion = "4.3")]
		[OptionalMember]
		public String[] Subregions { get; set; }

		[OptionalMember]
		[Serialize(StartAtVersion = "4.5")]
		public String PostCode { get; set; }

		[Serialize]
		public Country Country { get; set; }

		[Serialize] public AddressConvention AddressConvention { get; set; }

		/// <summary>
		/// The bounding box enclosing this suggestion.
		/// </summary>
		[Serialize]
		public BoundingBox BoundingBox { get; set; }

		[Serialize]
		public LatLon Location { get; set; }

		#region Non-Serializable Internals

		// name containing the hashed segments the geocoder was searching for
		internal string SearchedName { get; set; }

		internal StreetData StreetData { get; set; }

		/* When no PrimaryQuerySplitLocation was calculated, it is -1.
		 * A non-negative value represents the split in the 'primary' search query (excluding region names).
		 * e.g If you search for "Hutt Street, Adelaide", then the PrimaryQuerySplitLocation is "Hutt |Street",
		 * assuming "Hutt Street" is found as a potential suggestion.
		 * */
		internal int PrimaryQuerySplitLocation { get; set; }

		/// <summary>
		/// The full location of the region suggestion this suggestion belongs to.
		/// </summary>
		internal RegionSuggestionHolder.RegionSuggestionItem RegionSuggestion{ get; set; }

		/// <summary>
		/// The regions making up the autocomplete query this suggestion belongs to.
		/// </summary>
		internal AutocompleteQuery.QueryCandidate QueryRegionForm{ get; set; }
		#endregion NonSerializable Internals

		/// <summary>
		/// Compares the name, street number, regions and Country, but not distance from hint.
		/// This is because we need to be able to check for duplicates in the AutocompleteGeocoder results.
		/// </summary>
		public override Boolean Equals(Object obj)
		{
			var query = obj as AutocompleteGeocoderSuggestion;
			if(query == null)
			{
				return false;
			}

			// Both bounding boxes must be null, or they must be equal. Name is compared with
			// string.Equals, which is ordinal and case-sensitive. ResultType, PostCode, Location
			// and Confidence are not compared.
			if((BoundingBox == null && query.BoundingBox == null || (BoundingBox != null && BoundingBox.Equals(query.BoundingBox)))
				&& StreetNumber == query.StreetNumber
				&& MileMarkerDistance == query.MileMarkerDistance
				&& Name.Equals(query.Name)
				&& ArrayUtils.Equals(Subregions, query.Subregions)
				&& ArrayUtils.Equals(Regions, query.Regions)
				&& Country == query.Country)
			{
				return true;
			}
			return false;
		}

		public override int GetHashCode()
		{
			// Adds the hash of the formatted address text to the bounding box hash, so every call
			// builds Address and runs the formatter.
			return ToString().GetHashCode()
				+ (BoundingBox != null ? BoundingBox.GetHashCode() : 0);
		
		}

		public IAddressData Address
		{
			get
			{
				var subregions = Subregions;
				var regions = Regions;
				if (ResultType == AutocompleteGeocoder.ResultType.Region)
				{
					// A negative RegionLevel makes Name the only subregion and drops the stored
					// subregions. Otherwise Name is put in front of Regions: Name "Adelaide" with
					// Regions {"SA"} becomes {"Adelaide", "SA"}.
					if (RegionLevel < 0) subregions = new[] { Name };
					else regions = ArrayUtils.Concat(new[] { Name }, regions);
				}

				// Region results keep this empty street list.
				var streetNames = new String[0];

				if (ResultType == AutocompleteGeocoder.ResultType.Street)
					streetNames = new[] { Name };

				else if (ResultType == AutocompleteGeocoder.ResultType.MileMarker)
					streetNames = new[] { String.Format("(MileMarker:{0:0.##}) ", MileMarkerDistance) + Name };

				return new StructuredAddressData
				{
					StreetNumber = (StreetNumber == InvalidStreetNumber) ? string.Empty : StreetNumber.ToString(),
					StreetNames = streetNames,

					Subregions = subregions,
					Regions = regions,

					City = RegionLevel <= 0 && regions != null && regions.Length > 0 && ResultType != AutocompleteGeocoder.ResultType.MileMarker ? regions[0] : String.Empty,
					PostCode = PostCode,

					Country = Country,
					Location = Location
				};
			}
		}

		public override string ToString()
		{
			// Formats Address as one long line that includes the country, using the default
			// formatter and an empty string as the second argument.
			return AddressFormatter.Default.GetLongLineFormWithCountry(Address, string.Empty);
		}
	}
}
