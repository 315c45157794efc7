/*
 * Holds a geocoded address: street names with a primary flag, street number, city, region list,
 * subregions, postal code and country. The internal constructor fills these from a native
 * gb_address. It picks the primary street name, folds highway names into a combined name, and
 * reads region, city and postal code according to the file_type bit flags. City, Region and
 * Regions fall back on one another, and PostalCode may fetch a suffix lazily on first read.
 * GetStructuredAddress gathers the properties into the structure that FormattedAddress, ToString
 * and ToGeocodeResult pass on.
 */
using System;
using System.Text.RegularExpressions;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Util;
using Zennetia.SyraLor.Addresses;
using Support;

namespace Zennetia.SyraLor
{
	[JSONSerializable()]
	public class Address
	{
		/// <summary>
		/// Bit flags tested against gb_address.file_type in the constructor.
		/// </summary>
		const uint RFT_PTKEY2 = 1;
		const uint RFT_POSTCODE = 2;
		const uint RFT_ZIPCODE2 = 8;
		const uint RFT_REGION_UNAVAILABLE = 16;
		const uint RFT_REVERSE_MATCH = 32;
		const uint RFT_HAS_SUFFIX = 1024;
		const uint RFT_SUBREGION = 2048;

		[Serialize, OptionalMember]
		private int number;

		[OptionalMember, Serialize]
		internal NameInfo[] m_nameInfos;

		[Serialize]
		private string city;

		[OptionalMember, Serialize]
		private string[] m_subRegions;

		[Serialize]
		private string[] regions;

		[Serialize]
		private string region;

		public int Number
		{
			get { return number; }
			set { number = value; }
		}

		/// <summary>
		/// Serialized only up to the given version. The setter fills m_nameInfos from plain strings
		/// only when it is still null, so it never replaces existing NameInfo entries.
		/// </summary>
		[OptionalMember, Serialize(StopAtVersion = "3.7.0.0")]
		string[] names
		{
			get
			{
				return ArrayUtils.ConvertAll(m_nameInfos, x => x.Name);
			}
			set
			{
				if (m_nameInfos == null)
					m_nameInfos = ArrayUtils.ConvertAll(value, name => new NameInfo(name));
			}
		}

		[Serialize, OptionalMember, Unobfuscated]
		internal IAddressData RawAddress
		{
			get;
			set;
		}

		[Serialize, OptionalMember]
		public string FormattedAddress
		{
			get
			{
				var sn = GetStructuredAddress();
				return AddressFormatter.Default.GetLongLineForm(sn, string.Empty);
			}
		}

		public IGeocodeResult ToGeocodeResult()
		{
			var sn = GetStructuredAddress();
			return new GeocodeResult(RawAddress, sn);
		}

		//This method does a best-effort, always synchronous lookup
		//of more details; It's not guaranteed to find anything.
		internal StructuredAddressData GetStructuredAddress()
		{
			// StreetNumber is Number as text, so an address without a number gives "0". Reading
			// PostalCode here may run the suffix lookup.
			return new StructuredAddressData
			{
				Building = string.Empty,
				Unit = string.Empty,
				StreetNumber = Number.ToString(),
				MinStreetNumber = string.Empty,
				MaxStreetNumber = string.Empty,
				StreetNames = Names,
				Subregions = SubRegions,
				City = City,
				Regions = Regions,
				PostCode = PostalCode,
				Country = Country,
				Location = RawAddress != null ? RawAddress.Location : LatLon.Empty
			};
		}

		public string[] Names
		{
			get { return ArrayUtils.ConvertAll(m_nameInfos, x => x.Name); }
		}

		/// <summary>
		/// A number of 0 or less is left out: 12 with "Main St" gives "12 Main St", while 0 gives
		/// just "Main St".
		/// </summary>
		internal string PrimaryNameWithNumber
		{
			get
			{
				return (Number > 0 ? Number + " " : string.Empty) + PrimaryName;
			}
		}

		//Will say nothing if there are none
		public string PrimaryName
		{
			get
			{
				if (m_nameInfos != null && m_nameInfos.Length > 0)
				{
					var nameInfo = ArrayUtils.Find(m_nameInfos, x => x.IsPrimaryName);
					return nameInfo != null ? nameInfo.Name : m_nameInfos[0].Name;
				}
				return string.Empty;
			}
		}

		public NameInfo[] ExtendedNameInfo
		{
			get { return m_nameInfos; }
			internal set { m_nameInfos = value; }
		}

		public string City
		{
			// Without an explicit city, the first entry of regions stands in.
			get { return city ?? (regions != null && regions.Length > 0 ? regions[0] : null); }
			set { city = value; }
		}

		public string County
		{
			// Only with three or more regions, and then the second-to-last entry, so ["A","B","C"]
			// gives "B".
			get { return regions != null && regions.Length > 2 ? regions[regions.Length - 2] : null; }
		}

		public string[] SubRegions
		{
			get { return m_subRegions; }
			internal set { m_subRegions = value; }
		}
    
		/// <summary>
		/// Gets any available region names including the city
		/// </summary>
		public string[] Regions
		{
			// When only city, and perhaps region, were set, returns the pair city, region, whose
			// second value may be null.
			get
			{
				if (regions == null && city != null)
				{
					return new[] { city, region };
				}
				else
				{
					return regions;
				}
			}
			set { regions = value; }
		}

		public string Region
		{
			get { return region ?? (regions != null && regions.Length > 0 ? regions[regions.Length - 1] : null); }
			set { region = value; }
		}

		
		/// <summary>
		/// _needsSuffix comes from RFT_HAS_SUFFIX, _readSuffix limits the lookup to one run, and
		/// _gbfsFileNo is the file number passed to the lookup.
		/// </summary>
		string _postalcode;
		bool _readSuffix;
		bool _needsSuffix;
		uint _gbfsFileNo;

		[Serialize("postalcode")]
		public string PostalCode
		{
			get
			{
				// Assigning a found suffix through the setter also clears _needsSuffix; an empty
				// lookup leaves the stored code as it was.
				if (_needsSuffix && _readSuffix == false)
				{
					var suffix = PostcodeLookup.LookupFieldAt(_gbfsFileNo, Country, _postalcode, Number, Names);
					if (!string.IsNullOrEmpty(suffix))
						PostalCode = suffix;
					_readSuffix = true;
				}
				return _postalcode;
			}
			set
			{
				_needsSuffix = false;
				_postalcode = value;
			}
		}

		[Serialize]
		private Country country;

		public Country Country
		{
			get { return country; }
			set { country = value; }
		}

		public override string ToString()
		{
			string address = FormattedAddress;
			if (Country != Country.Unknown)
				address += ", " + CountryToString.ToString(Country);
			return address;
		}
        
		[Obsolete("Use AddressFormatter instead")]
		public string Line1
		{
			get
			{
				string line = string.Empty;

				if (Number > 0)
					line = Number + " ";
				// Uses the first name in order, not PrimaryName.
				if (Names.Length > 0 && Names[0].Length > 0)
					line += Names[0];

				return line;
			}
		}

		internal Address(GBMarshalHelper.gb_address gba)
		{
			// Without a street name only an empty name list is set; number, places and country
			// stay at their defaults.
			if (gba.street_name == null)
			{
				ExtendedNameInfo = new NameInfo[]{};
				return;
			}

			var names = gba.NameInfos;
			if (names.Length > 0)
			{
				// The first non-highway name becomes primary, or the first name if every name is a
				// highway.
				var primaryName = ArrayUtils.Find(names, x => !x.IsHighwayName)  ?? names[0];
				primaryName.IsPrimaryName = true;
			}

			// When a highway name leads, a copy of the primary name carrying all highway names is
			// added, e.g. "Main St" with highways "A1" and "B2" becomes "Main St [A1/B2]". The
			// copy is not flagged primary.
			if (names.Length >= 2 && names[0].IsHighwayName)
			{
				var primaryName = ArrayUtils.Find(names, x => !x.IsHighwayName) ??
				                  names[0];
				var newPrimaryName = primaryName.Clone();

				var highways = ArrayUtils.FindAll(names, x => x.IsHighwayName);
				if (highways.Length > 0)
				{
					var extraNames = ArrayUtils.ConvertAll(highways, x => x.Name);
					newPrimaryName.Name = newPrimaryName.Name + " [" + string.Join("/", extraNames) + "]";
				}
				newPrimaryName.IsHighwayName = false;
				
				names = ArrayUtils.Insert(newPrimaryName, names);
			}

			//Setup really special case...
			if (names.Length == 1 && names[0].IsNumber)
				names[0].Name = "Ramp " + names[0].Name;

			ExtendedNameInfo = names;
			Number = gba.street_number;

			// Without reverse match, the region is the two low bytes of gba.region read as ASCII,
			// or empty when unavailable, and the city is read directly; with it, the whole region
			// list is taken instead.
			if ((gba.file_type & RFT_REVERSE_MATCH) == 0)
			{
				if ((gba.file_type & RFT_REGION_UNAVAILABLE) != 0)
					Region = String.Empty;
				else
				{
					var region = new byte[2];
					var intRegion = gba.region.ToInt64();
					region[0] = (byte)(intRegion & 0xFF);
					region[1] = (byte)((intRegion >> 8) & 0xFF);
					Region = System.Text.Encoding.ASCII.GetString(region, 0, 2);
				}
				City = gba.City;
			}
			else
			{
				Regions = gba.Regions;
			}

			if ((gba.file_type & RFT_SUBREGION) != 0)
				SubRegions = gba.SubRegions;
			else
				SubRegions = new string[] {};

			Country = (Country)gba.country;

			// Later flags override earlier values: PTKEY2 replaces the region, and RFT_POSTCODE
			// replaces a ZIPCODE2 code when both are set. ZIPCODE2 pads to five digits, so 501
			// gives "00501".
			if ((gba.file_type & RFT_PTKEY2) != 0)
				Region = StringUtil.ResolveSyraLorString(gba.region);
			if ((gba.file_type & RFT_ZIPCODE2) != 0)
				PostalCode = gba.zip_code.ToString("00000");
			if ((gba.file_type & RFT_POSTCODE) != 0)
				PostalCode = StringUtil.ResolveSyraLorString(gba.post_code);

			// For Mexico without reverse match, the numeric zip replaces any earlier code: 0 or
			// any value of 100000 and above gives an empty code.
			if (Country == Country.Mexico && (gba.file_type & RFT_REVERSE_MATCH) == 0)
			{
				if (gba.zip_code >= 100000 || gba.zip_code == 0)
					PostalCode = String.Empty;
				else
					PostalCode = gba.zip_code.ToString("00000");
			}

			// Set after every PostalCode assignment, because the setter clears _needsSuffix.
			_needsSuffix = (gba.file_type & RFT_HAS_SUFFIX) != 0;
			_gbfsFileNo = gba.offset.file;
		}

		public Address()
		{
			_needsSuffix = false;
		}

		public enum DirectionOnSign
		{
			None,
			North,
			South,
			West,
			East
		}

		[JSONSerializable]
		public class NameInfo
		{
			public NameInfo(string name)
			{
				Name = name;
				IsPrimaryName = false;
			}

			internal NameInfo()
			{
			}

			[Serialize]
			public string Name
			{
				get;
				internal set;
			}

			[Serialize]
			public DirectionOnSign DirectionOnSign
			{
				get;
				internal set;
			}

			[Serialize]
			public bool IsHighwayName
			{
				get;
				internal set;
			}

			[Serialize, OptionalMember]
			public bool IsPrimaryName
			{
				get;
				set;
			}

			public bool IsNumber
			{
				// True only for names made entirely of ASCII digits: "12" matches, but "12A" and
				// an empty name do not.
				get { return Regex.IsMatch(Name, "^[0-9]+$"); }
			}

			/// <summary>
			/// Copies the name, sign direction and highway flag; IsPrimaryName comes back false
			/// from the constructor.
			/// </summary>
			internal NameInfo Clone()
			{
				return new NameInfo(Name) { DirectionOnSign = DirectionOnSign, IsHighwayName = IsHighwayName };
			}
		}
	}
}
