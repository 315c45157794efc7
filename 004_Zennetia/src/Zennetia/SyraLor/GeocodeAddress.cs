using System;
using System.Collections.Generic;

using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Addresses;

namespace Zennetia.SyraLor {
	/// <summary>
	/// This class represents an address that has been resolved from its search string by a Geocoder.
	/// </summary>
	[JSONSerializable(), Unobfuscated()]
	public abstract class GeocodeAddress {

		/// <summary>
		/// Returns the street of this geocode address. Be aware that the street returned may not be the exact street
		/// provided in the search string. This is because the geocoder recognizes certain abbreviations and values from
		/// the search string are un-abbreviated by the geocoder facilities.
		/// </summary>
		public abstract string Street { get; }

		/// <summary>
		/// Returns the city of this geocode address.
		/// </summary>
		public abstract string City { get; }

		/// <summary>
		/// Returns the region (also known as the state or province) of this geocode address.
		/// </summary>
		public abstract string Region { get; }

		/// <summary>
		/// Returns a description of any subregions of this geocode address.
		/// </summary>
		public abstract string[] Subregions { get; }

		/// <summary>
		/// Returns the postal code of this geocode address.
		/// </summary>
		public abstract string PostalCode { get; internal set; }

		/// <summary>
		/// Returns the array of all field names for this GeocodeAddress type for the given language.
		/// End users should use GetFields(), rather than this method. 
		/// </summary>
		public abstract string[] GetFields(string lang);

		#region Internal Fields
		internal int ResultIndex;
		[Serialize]
		protected string[] m_values;
		[OptionalMember]
		internal CountryFileStructure FileType;
		#endregion

		#region Exposed Fields
		[Serialize] public int Number;
		[Serialize] public int MinNumber;
		[Serialize] public int MaxNumber;
		[Serialize] public float Confidence;
		[Serialize] public Country Country;
		[Serialize] public LatLon Location; //the point at which this address resides
		[Serialize, OptionalMember] public LatLon Intersection;
		[Serialize] public bool HasBoundingBox;
		[Serialize] public BoundingBox BoundingBox;
		[Serialize] public GeoCodeMatch MatchType;
		internal Confidence ConfidenceData; //not marsheled like the others
		internal List<FeatureInfo> StreetOffsets;
		// from US maps data, the LOW and HIGH street address number ranges for the chosen street, and the one hit
		internal StreetData.AddressRange[] _addressRanges;
		#endregion
		
		#region Constructors
		/// <summary>
		/// numVals sets the size of m_values. Keep it no smaller than the field list, or the name
		/// indexers return null for the extra fields.
		/// </summary>
		protected GeocodeAddress(int numVals) {
			m_values = new string[numVals];
		}

		protected GeocodeAddress() {
		}
		#endregion

		protected virtual string defaultLang {
			get { return "ENG"; }
		}

		/// <summary>
		/// Returns the array of all field names for this GeocodeAddress type for the english language.
		/// </summary>
		public string[] GetFields() {
			return GetFields(defaultLang);
		}

		/// <summary>
		/// Returns the ordinal for the field passed in. A field is identified by its name. Defaults to English language.
		/// </summary>
		public int GetOrdinal(string field) {
			return GetOrdinal(field, defaultLang);
		}
		/// <summary>
		/// Returns the ordinal for the field passed in. A field is identified by its name and the language is specified
		///</summary>
		public int GetOrdinal(string field, string lang) {
			// Ordinals follow the position in GetFields(lang); a field name not in that list gives
			// -1. The search name is lower-cased but the stored names are not, so this only
			// matches when the field names are stored in lower case.
			int i = 0;
			string[] fields = GetFields(lang);
			foreach (string s in fields) {
				if (s == field.ToLower()) {
					return i;
				}
				i++;
			}
			return -1;
		}

		/// <summary>
		/// Allows user to retrieve address field's value by giving the name of the desired field.
		/// </summary>
		public string this[string field] {
			get {
				int ord = GetOrdinal(field);
				// An ordinal that is negative, or that GetFields lists but m_values has no slot
				// for, reads as null rather than throwing.
				if (ord < 0 || ord >= m_values.Length) {
					return null;
				}
				return this[ord];
			}
			set {
				int ord = GetOrdinal(field);
				// An unknown field name is dropped without any error, so a mistyped name never
				// changes a value.
				if (ord < 0 || ord >= m_values.Length ){
					return;
				}
				this[ord] = value;
			}
		}
		/// <summary>
		/// Allows user to retrieve address field's value by giving the name of the desired field and the language
		/// </summary>
		public string this[string field, string lang] {
			get {
				int ord = GetOrdinal(field, lang);
				if (ord < 0 || ord >= m_values.Length) {
					return null;
				}
				return this[ord];
			}
			set {
				int ord = GetOrdinal(field, lang);
				if (ord < 0 || ord >= m_values.Length ){
					return;
				}
				this[ord] = value;
			}
		}

		/// <summary>
		/// Allows user to retrieve address field value by giving ordinal of the desired field. To be quickly retrieve
		/// multiple fields, user can store the ordinals of the fields and use this function to retrieve values.
		/// </summary>
		public string this[int ord] {
			// Unlike the name indexers, there is no range check here, so an ordinal outside
			// m_values throws.
			get { return m_values[ord]; }
			set { m_values[ord] = value; }
		}
		
		protected string MarshalString(IntPtr ptr, int len) {
			// A null native pointer becomes an empty string, never null, so callers can
			// concatenate the result without checking.
			if (ptr == IntPtr.Zero) {
				return string.Empty;
			} else {
				return StringUtil.ResolveSyraLorString(new GBMarshalHelper.gb_string { stringId = ptr }, len);
			}
		}

		protected string MarshalString(IntPtr ptr) {
			if (ptr == IntPtr.Zero) {
				return string.Empty;
			} else {
				return StringUtil.ResolveSyraLorString(new GBMarshalHelper.gb_string { stringId = ptr });
			}
		}

		#region Internal Post Initialization Methods
		internal void PostInit(gb_geocode_addr result) {
			FileType = result.file_type;
		}
		
		internal double ConfidenceIgnoringAbsentParts {
			get { return ConfidenceData.confidence; }
		}
		#endregion

		/// <summary>
		/// Returns a string representing the first line of this address.
		/// This function is obsolete, please use AddressFormatter instead
		/// </summary>
		[Obsolete("Use AddressFormatter instead")]
		public virtual string Line1 {
			get {
				string first = String.Empty;
				// When Number is set it takes priority. A range such as "[100-198] " is shown only
				// if no single number is known and the range is not empty (Min < Max).
				if (Number > 0)
					first += Number.ToString() + " ";
				else if (MinNumber < MaxNumber)
					first += String.Format("[{0}-{1}] ", MinNumber, MaxNumber);
				first += Street;
				return first;
			}
		}
		
		#region Address formatting methods
		/// <summary>
		/// Gets a formatted address string using the full address data, including subregions
		/// </summary>
		[OptionalMember, Serialize]
		public string FormattedAddress {
			get
			{
				// The formatted text is rebuilt on every read and not cached, so it always matches
				// the current field values.
				StructuredAddressData address = GetStructuredAddress();
				return AddressFormatter.Default.GetLongLineForm(address, string.Empty);
			}
		}

		private StructuredAddressData GetStructuredAddress()
		{
			StructuredAddressData address = new StructuredAddressData
												{
													Building = string.Empty,
													Unit = string.Empty,
													StreetNumber = Number.ToString(),
													MinStreetNumber = MinNumber.ToString(),
													MaxStreetNumber = MaxNumber.ToString(),
													StreetNames = new[] { Street },
													Subregions = Subregions,
													City = City,
													Regions = new[] { Region },
													PostCode = PostalCode,
													Country = Country,
													Location = Location
												};
			
			return address;
		}

		#endregion

		/// <summary>
		/// Returns more details about this geocode address's score in the Geocoder.
		/// </summary>
		[Serialize(SerializeAs = "m_confidenceScores")]
		public ConfidenceScores ConfidenceScores { get; internal set; }

		public override string ToString() {
			string result = FormattedAddress;
			// The country is appended only when it differs from the enum default value.
			if (Country != default(Country)) {
				result += ", " + CountryToString.ToString(Country);
			}
			return result;
		}

		internal IAddressData RawAddress { get; set; }
		
		/// <summary>
		/// Converts this GeocodeAddress object to an IGeocodeResult object in order to keep compatible with the new
		/// geocode result structures in Syralor .net v3.10.0
		/// </summary>
		/// <returns>The equivalent converted geocode result.</returns>
		public virtual IGeocodeResult ToGeocodeResult()
		{
			return new GeocodeResult(RawAddress, GetStructuredAddress());
		}
		#region Adding Additional Streeet offsets
		internal void AddStreetOffsets(List<FeatureInfo> offsets)
		{
			// iterate through the list of offsets to add to this GeocodeAddress
			foreach (FeatureInfo fileOffset in offsets)
			{
				// determine if the list of Street Offsets already contains the combination of offset and file
				FeatureInfo index = StreetOffsets.Find(info => info == fileOffset);
				// if it doesnt exist then add it to the list
				if (index == FeatureInfo.Empty)
				{
					StreetOffsets.Add(fileOffset);
				}
			}
		}
		#endregion

		/// <summary>
		/// Compares address ranges in the specified order by the min number in the range
		/// </summary>
		/// <param name="x">An address range</param>
		/// <param name="y">An address range</param>
		/// <returns>-1, 0 or 1 depending on whether the given address range is before, in same place, or after the other range</returns>
		internal int CompareAddressRanges(StreetData.AddressRange x, StreetData.AddressRange y)
		{
			return x.Min.CompareTo(y.Min);
		}
		#region Property for getting or setting AddressRanges
		[Serialize( StartAtVersion = "3.6.0.0" )]
		public StreetData.AddressRange[] AddressRanges
		{
			get
			{
				// if this method has already been called just return the cached value
				if (_addressRanges != null || StreetOffsets == null || this.Number != 0)
				{
					return _addressRanges;
				}
				List<StreetData.AddressRange> ranges = new List<StreetData.AddressRange>();
				foreach (FeatureInfo offset in StreetOffsets)
				{
					// Offsets equal to FeatureInfo.Empty are placeholders with no street to load.
					if (offset == FeatureInfo.Empty) continue;
					StreetData streetData = new StreetData(Country, null, null);
					streetData.FileId = offset.file;
					streetData.FindStreet( offset.offset );
					StreetData.AddressRange[] addressRanges = streetData.GetAddressRanges(  );
					foreach (StreetData.AddressRange addressRange in addressRanges)
					{
						// The same range can come from more than one street segment. Only the
						// first copy is kept, so the merge step sees it once.
						if (!ranges.Contains(addressRange))
						{
							ranges.Add(addressRange);
						}
					}
				}
				// Merge first, then sort. Merging adds combined ranges to the front of the list,
				// so the order is only fixed by the sort that follows.
				CombineRanges( ref ranges );
				ranges.Sort(CompareAddressRanges);
				_addressRanges = ranges.ToArray();
				return _addressRanges;
			}
			private set { _addressRanges = value; }
		}

		/// <summary>
		/// Looks through the ranges list for ranges that overlap, and combines or sorts them
		/// </summary>
		private void CombineRanges(ref List<StreetData.AddressRange> ranges)
		{
			// Each pass pairs every range with at most one neighbour. Merged pairs are marked
			// Empty instead of being removed, which keeps the indices stable while the loop runs.
			bool somethingChanged = false;
			List<StreetData.AddressRange> oddNumbers = new List<StreetData.AddressRange>();
			for (int i = 0; i < ranges.Count; i++)
			{
				for (int j = i + 1; j < ranges.Count; j++)
				{
					StreetData.AddressRange currentRange = ranges[i];
					StreetData.AddressRange secondRange = ranges[j];
					// If the array ranges are empty the ranges have been combined and removed.
					if (currentRange.Equals(StreetData.AddressRange.Empty)) break;
					StreetData.AddressRange combinedRange;
					// don't bother checking empty ranges
					if (secondRange.Equals(StreetData.AddressRange.Empty)) continue;
					if (CombineTwo(currentRange, secondRange, out combinedRange))
					{
						// store the new combined ranges
						oddNumbers.Add(combinedRange);
						// remove the old ranges
						ranges[i] = StreetData.AddressRange.Empty;
						// Both inputs are replaced by the single combined range held in
						// oddNumbers.
						ranges[j] = StreetData.AddressRange.Empty;
						// set the Changed flag so that the algorithm knows to re orchestrate the overlapping
						// ranges
						somethingChanged = true;
						// move on to the next inner loop
						break;
					}
				}
			}
			// if anything has changed then add the remaining ranges from the list and combine them recursively
			if (somethingChanged)
			{
				// add all the other numbers
				oddNumbers.AddRange(ranges.FindAll(addr => !addr.Equals(StreetData.AddressRange.Empty)));
				// set the original list as the new combined list
				ranges = oddNumbers;
				// combine the new list recursively until no changes occur
				CombineRanges(ref ranges);
			}
		}

		private bool CombineTwo(StreetData.AddressRange first, StreetData.AddressRange second, out StreetData.AddressRange combined)
		{
			// need to different between the streets that are odd or even at the end and those that are mixed
			if (first.Type != StreetData.NumberType.Straight &&
			    second.Type != StreetData.NumberType.Straight &&
			    first.Type != second.Type &&
			    Math.Abs(first.Min - second.Min) == 1 &&
			    Math.Abs(first.Max - second.Max) == 1)
			{
				// for the mixed odd / even ranges just return 
				combined = new StreetData.AddressRange(Math.Min(first.Min, second.Min), Math.Max(first.Max, second.Max),
				                                       StreetData.NumberType.Straight);
				return true;
			}
			if (first.Type == second.Type && first.Type == StreetData.NumberType.Straight)
			{
				// 300, 301, 302, 303
				if (Math.Abs(first.Min - second.Max) == 1 ||
				    Math.Abs(first.Max - second.Min) == 1)
				{
					combined = new StreetData.AddressRange(Math.Min(first.Min, second.Min), Math.Max(first.Max, second.Max),
					                                       first.Type);
					return true;
				}
			}
			if (first.Type == second.Type && first.Type != StreetData.NumberType.Straight)
			{
				// 300 302, 301, 303, 305, or 302...304
				if (Math.Abs(first.Min - second.Max) == 2 ||
				    Math.Abs(first.Max - second.Min) == 2)
				{
					combined = new StreetData.AddressRange(Math.Min(first.Min, second.Min), Math.Max(first.Max, second.Max),
					                                       first.Type);
					return true;
				}
			}
			combined = new StreetData.AddressRange();
			return false;
		}

		#endregion
		#region Collation Key Methods
		internal string StreetCollationKey {
			get {
				// Create a list of all the data for this particular address. 
				List<string> data = new List<string>();
				data.AddRange(Subregions);
				data.Add(City);
				data.Add(Region);

				// Only certain matches include a street name. Route matches return the location
				// of the best matching street, which may not exactly be the exact street name
				// supplied yby the customer. Therefore route matches are distinguished using a 
				// location, rather than a street address.
				List<string> nameData = new List<string>();
				if (Number > 0)
					nameData.Add(Number.ToString());
				nameData.Add(Street);
				// Subregions, city and region often repeat. Consecutive duplicates are dropped so
				// the key does not contain "X, X". Null or empty parts are removed by the filter
				// below.
				nameData.AddRange(StringUtil.ConsecutiveDistinct(data));
				nameData.Add(PostalCode);
				nameData.Add(CountryToString.ToString(Country));

				return string.Join(", ", ArrayUtils.FindAll(
					nameData.ToArray(), x => !string.IsNullOrEmpty(x)));
			}
		}

		internal string CollationKey {
			get {
				string finalString = string.Empty;
				// Postcode matches are keyed only by postcode and country, so results that share a
				// postcode collapse together. Non-street matches, which have no reliable street
				// name, are prefixed with the location.
				switch (MatchType) {
					case GeoCodeMatch.MATCH_STREET:
						finalString = StreetCollationKey;
						break;
					case GeoCodeMatch.MATCH_ZIP:
						finalString = string.Join(", ", new[] { PostalCode, CountryToString.ToString(Country) });
						break;
					case GeoCodeMatch.MATCH_FULL_POSTCODE:
						finalString = string.Join(", ", new[] { PostalCode, CountryToString.ToString(Country) });
						break;
					default:
						finalString = string.Join(", ", new[] { Location.ToString(), StreetCollationKey });
						break;
				}
				return finalString;
			}
		}
		#endregion
	}
}
