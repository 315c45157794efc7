using System.Collections.Generic;
using System.Linq;
using Zennetia.SyraLor.Serialization;

namespace Zennetia.SyraLor.Internal
{
	[JSONSerializable]
	public class HMMGeocodeAddress : GeocodeAddress
	{
		[OptionalMember]
		[Serialize]
        string[] subregions = new string[0];

		/// <summary>
		/// The four values are stored in the order street, city, region, postcode, which GetFields
		/// and the indexer names must match.
		/// </summary>
		public HMMGeocodeAddress(gb_geocode_addr address)
			: base(4)
		{
			m_values[0] = MarshalString(address.street);
			m_values[1] = MarshalString(address.city);
			m_values[2] = MarshalString(address.state);
			m_values[3] = MarshalString(address.post_code);
			Country = (Country)address.country;
            // The native subregion pointer holds subregion_count strings laid out one after
            // another.
            subregions = GBMarshalHelper.gb_address.ExtractConsecutiveNativeStrings((uint)address.subregion_count, address.subregions);

			// Street offsets are only recorded when the native offset is not the empty marker, so
			// StreetOffsets can stay unset.
			if (address.street_offset != FeatureInfo.Empty)
			{
				StreetOffsets = new System.Collections.Generic.List<FeatureInfo>();
				StreetOffsets.Add(address.street_offset);
			}
		}

		/// <summary>
		/// Builds an address from managed strings; no native memory is read or kept.
		/// </summary>
		public HMMGeocodeAddress(string street, string city, string region, string postcode, Country country, LatLon location)
			: base(4)
		{
			m_values[0] = street;
			m_values[1] = city;
			m_values[2] = region;
			m_values[3] = postcode;
			Country = country;
			Location = location;
		}

        protected HMMGeocodeAddress() { }

		public override string[] GetFields(string lang)
		{
			// Field names line up by position with m_values, so reordering either breaks the named
			// lookups.
			return new[] { "street", "city", "region", "postcode" };
		}

		/// <summary>
		/// The street that the GeocodeAddress was found on - returns an empty string if there was no 
		/// matching street, for example if you have a GeocodeAddress that refers to a city center.
		/// </summary>
		public override string Street { get { return this["street"]; } }

		/// <summary>
		/// The city that the GeocodeAddress was found on - returns an empty string if there was no 
		/// matching city, for example if you have a GeocodeAddress that refers to a country center.
		/// </summary>
		public override string City { get { return this["city"]; } }

        public override string[] Subregions { get { return subregions; } }

		/// <summary>
		/// The state/province/region that the GeocodeAddress was found on - returns an empty string if there was no 
		/// matching region, for example if you have a GeocodeAddress that refers to a country center.
		/// </summary>
		public override string Region { get { return this["region"]; } }

		/// <summary>
		/// The postcode matching the found GeocodeAddress. 
		/// Note that this can be different from requested address postcode - for example if the requested address's postcode is inconsistent with other aspects of the GeocodeAddress. 
		/// </summary>
		public override string PostalCode { get { return this["postcode"]; } internal set { this["postcode"] = value; } }
	}
}
