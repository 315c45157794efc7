/*
 * Models geocoded address results and a small generic pair value. Each address subclass copies its
 * fields from a native geocode record, or from separate strings, into the base value array. The
 * order of names that GetFields returns matches the order the constructor stores values, and the
 * named properties read those same slots back through the base indexer. The three address
 * subclasses differ in how many fields they keep, in how the region and postal code are decoded
 * from the record's file_type flags, and in whether a street offset is attached.
 */
using System.Collections.Generic;
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor
{
    /// <summary>
    /// Mutable pair whose equality compares both members. A null member only matches a null member
    /// on the other pair.
    /// </summary>
    public class Pair<T1, T2> : System.IEquatable<Pair<T1, T2>>
    {
        public T1 first;
        public T2 second;

        public Pair(T1 a, T2 b)
        {
            this.first = a;
            this.second = b;
        }

        public bool Equals(Pair<T1, T2> other)
        {
            if (other == null)
                return false;
            // If this side's member is null and the other side's is not, the pairs differ. When
            // this side is non-null, the member's own Equals decides the result.
            if ((first == null && other.first != null) || (second == null && other.second != null))
                return false;

            return (first == null || first.Equals(other.first)) && (second == null || second.Equals(other.second));
        }

        public override int GetHashCode()
        {
            // XOR of the member hashes, with a null member counting as 0. Swapping two equal-hash
            // members gives the same hash.
            return (first == null ? 0 : first.GetHashCode()) ^ (second == null ? 0 : second.GetHashCode());
        }
    }

    [JSONSerializable]
    public class UnknownGeocodeAddress : GeocodeAddress
    {
        UnknownGeocodeAddress() : base()
        {
        }

        /// <summary>
        /// Stores four plain strings in the same order that GetFields lists them: street, city,
        /// region, postcode.
        /// </summary>
        internal UnknownGeocodeAddress(string street, string city, string region, string postcode) : base(4)
        {
            m_values[0] = street;
            m_values[1] = city;
            m_values[2] = region;
            m_values[3] = postcode;
        }

        public override string[] GetFields(string lang)
        {
            return new string[] { "street", "city", "region", "postcode" };
        }

        public override string Street
        {
            get { return this["street"]; }
        }

        public override string City
        {
            get { return this["city"]; }
        }

        public override string[] Subregions
        {
            // This address kind keeps no subregions, so the getter always returns a new empty
            // array.
            get { return new string[0]; }
        }

        public override string Region
        {
            get { return this["region"]; }
        }

        public override string PostalCode
        {
            get { return this["postcode"]; }
            internal set { this["postcode"] = value; }
        }
    }

    [JSONSerializable]
    public class USGeocodeAddress : GeocodeAddress
    {
        /// <summary>
        /// Decodes a native record into four slots: street, city, state and zipcode. The street
        /// goes through ResolveSyraLorString, while the other text fields go through MarshalString.
        /// </summary>
        internal USGeocodeAddress(gb_geocode_addr address) : base(4)
        {
    	    m_values[0] = StringUtil.ResolveSyraLorString(address.street);
            m_values[1] = StringUtil.ResolveSyraLorString(address.city);
            // With either the HasRegionCount or the FullStateNames flag set, the whole state
            // string is marshalled. Otherwise MarshalString is called with a second argument of 2.
            if ((address.file_type & CountryFileStructure.HasRegionCount) != 0
                || (address.file_type & CountryFileStructure.FullStateNames) != 0)
                m_values[2] = MarshalString(address.state);
            else
                m_values[2] = MarshalString(address.state, 2);
            // The postal code is read as a string only when the PCStringFollow flag is set.
            // Otherwise the numeric zip is zero-padded to five digits, so 2134 becomes "02134".
            if ((address.file_type & CountryFileStructure.PCStringFollow) != 0)
                m_values[3] = MarshalString(address.post_code);
            else
                m_values[3] = address.zip.ToString("00000");
            // A street offset equal to FeatureInfo.Empty leaves StreetOffsets untouched. Any other
            // value becomes the single entry of a new list.
            if (address.street_offset != FeatureInfo.Empty)
            {
                StreetOffsets = new List<FeatureInfo>();
                StreetOffsets.Add(address.street_offset);
            }
        }

        USGeocodeAddress()
            : base()
        {
        }

        public override string[] GetFields(string lang)
        {
            return new string[] { "street", "city", "state", "zipcode" };
        }

        public override string Street
        {
            get { return this["street"]; }
        }

        public override string City
        {
            get { return this["city"]; }
        }

        public override string[] Subregions
        {
            get { return new string[0]; }
        }

        public override string Region
        {
            get { return this["state"]; }
        }

        public override string PostalCode
        {
            get { return this["zipcode"]; }
            internal set { this["zipcode"] = value; }
        }
    }

    [JSONSerializable]
    public class NoPostcodeGeocodeAddress : GeocodeAddress
    {
        internal NoPostcodeGeocodeAddress()
            : base()
        {
        }

        /// <summary>
        /// Keeps three slots only, so there is no postal code value. The state decoding uses the
        /// same flag test as the US variant.
        /// </summary>
        internal NoPostcodeGeocodeAddress(gb_geocode_addr address)
            : base(3)
        {
            m_values[0] = MarshalString(address.street);
            m_values[1] = MarshalString(address.city);
            if ((address.file_type & CountryFileStructure.HasRegionCount) != 0
                || (address.file_type & CountryFileStructure.FullStateNames) != 0)
                m_values[2] = MarshalString(address.state);
            else
                m_values[2] = MarshalString(address.state, 2);
        }

        public override string[] GetFields(string lang)
        {
            return new string[] { "street", "city", "region"};
        }

        public override string Street
        {
            get { return this["street"]; }
        }

        public override string City
        {
            get { return this["city"]; }
        }

        public override string[] Subregions
        {
            get { return new string[0]; }
        }

        public override string Region
        {
            get { return this["region"]; }
        }

        public override string PostalCode
        {
            // No postal code is stored. The getter returns an empty string, and the setter
            // discards its value.
            get { return string.Empty; }
            internal set { }
        }
    }
}
