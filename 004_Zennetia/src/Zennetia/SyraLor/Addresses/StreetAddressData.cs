using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Zennetia.SyraLor.Serialization;
using Support;

namespace Zennetia.SyraLor.Addresses
{
	/// <summary>
	/// Represents an address that is denoted as a street address, for instance 123 Pecos St.
	/// </summary>
	public class StreetAddressData : IStreetAddressData, IAddressData, IJSONSerializable
	{
		private Country country;
		private LatLon location;
		/// <summary>
		/// Street, city, state and postcode live in this dictionary, keyed by property name, so
		/// Get&lt;T&gt; and Fields can reach them by name. Country and location are kept outside it
		/// and are not listed in Fields.
		/// </summary>
		private Dictionary<string, string> fields = new Dictionary<string, string>();

		/// <summary>
		/// Creates a new instance, initializing it to represent an empty address.
		/// </summary>
		public StreetAddressData()
		{
			// All four keys are set at construction, so the string getters never hit a missing
			// key.
			StreetAddress = string.Empty;
			City = string.Empty;
			PostCode = string.Empty;
			State = string.Empty;
			Country = Country.Unknown;
			Location = LatLon.Empty;
		}

		/// <summary>
		/// Creates a new instance, initializing it to represent the specified address.
		/// </summary>
		/// <param name="streetAddress">The street address. Eg. "181 Pecos St".</param>
		/// <param name="city">The city. Eg. "San Francisco".</param>
		/// <param name="postcode">The zip code or post code. Eg. "94110".</param>
		/// <param name="state">The state. Eg. "CA".</param>
		/// <param name="country">The country.</param>
		public StreetAddressData(
			string streetAddress, 
			string city, 
			string postcode, 
			string state, 
			Country country)
		{
			StreetAddress = streetAddress;
			City = city;
			PostCode = postcode;
			State = state;
			Country = country;
			Location = LatLon.Empty;
		}

		/// <summary>
		/// Creates a new instance, initializing it to represent the specified address.
		/// </summary>
		/// <param name="streetAddress">The street address. Eg. "181 Pecos St".</param>
		/// <param name="city">The city. Eg. "San Francisco".</param>
		/// <param name="postcode">The zip code or post code. Eg. "94110".</param>
		/// <param name="state">The state. Eg. "CA".</param>
		/// <param name="country">The country.</param>
		/// <param name="location">The optional location.</param>
		public StreetAddressData(
			string streetAddress,
			string city,
			string postcode,
			string state,
			Country country,
			LatLon location)
		{
			StreetAddress = streetAddress;
			City = city;
			PostCode = postcode;
			State = state;
			Country = country;
			Location = location;
		}

		#region IStreetAddressData Members

		/// <summary>
		/// The country, such as Unite States, Canada, etc...
		/// This should be fetched from <see cref="IGeoContext.Country"/> or
		/// <see cref="IGeoContext.GetCountryForPostCode"/> or 
		/// <see cref="IGeoContext.GetCountryForState"/>.
		/// </summary>
		public Country Country
		{
			get { return country; }
			set { country = value; }
		}

		/// <summary>
		/// The location. Can be <see cref="Zennetia.SyraLor.LatLon.Empty"/> if
		/// unknown. This should be fetched from <see cref="IGeoContext.GetGeocode"/>.
		/// </summary>
		public LatLon Location
		{
			get { return location; }
			set { location = value; }
		}

		/// <summary>
		/// Gets the <typeparamref name="T"/> value of the Field named by <paramref name="fieldName"/>.
		/// </summary>
		/// <typeparam name="T">The type to return, should be int, string, or double.</typeparam>
		/// <param name="fieldName">The name of the field. Eg. <see cref="StreetAddress"/></param>
		/// <returns>The value for <paramref name="fieldName"/>.</returns>
		public T Get<T>(string fieldName)
		{
			// An unknown field name throws KeyNotFoundException. The invariant culture makes "1.5"
			// convert the same way whatever the thread culture is.
			return (T)Convert.ChangeType(fields[fieldName], typeof(T), CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Gets a enumerable containing the field names for this list of address properties.
		/// </summary>
		public IEnumerable<string> Fields { get { return fields.Keys; } }

		#endregion

		#region IStreetAddressData Members

		/// <summary>
		/// Gets or sets the street address represented by this instance.
		/// </summary>
		public string StreetAddress
		{
			get { return fields["StreetAddress"]; }
			set { fields["StreetAddress"] = value; }
		}

		/// <summary>
		/// Gets or sets the name of the city where the address is located.
		/// </summary>
		public string City
		{
			get { return fields["City"]; }
			set { fields["City"] = value; }
		}

		/// <summary>
		/// Gets or sets the name of the state (or other country subdivision) where the
		/// address is located.
		/// </summary>
		public string State
		{
			get { return fields["State"]; }
			set { fields["State"] = value; }
		}

		/// <summary>
		/// Gets or sets the name of the postcode containing the address.
		/// </summary>
		public string PostCode
		{
			get { return fields["PostCode"]; }
			set { fields["PostCode"] = value; }
		}

		#endregion

		/// <summary>
		/// Returns true if both objects are equal.
		/// </summary>
		/// <param name="obj">The object to compare. Returns false if obj
		/// is null or not the correct type.</param>
		/// <returns>True if both objects are equal, false otherwise.</returns>
		/// <seealso cref="GetHashCode" />
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "getting rid of null is fine")]
		public override bool Equals(object obj)
		{
			// The type check also turns null into false, so the cast below cannot yield null.
			if (obj == null || !(obj is StreetAddressData))
				return false;

			StreetAddressData s = obj as StreetAddressData;
			// Equality covers all six values, and ToString includes exactly these six, so
			// GetHashCode stays consistent with Equals.
			return Country == s.Country && Location == s.Location &&
				StreetAddress == s.StreetAddress && State == s.State &&
				PostCode == s.PostCode && City == s.City;
		}

		/// <see href="Object.GetHashCode" />
		/// <returns>A has for thia instance.</returns>
		/// <seealso cref="Equals" />
		public override int GetHashCode()
		{
			// Equal instances produce the same formatted string, so their hashes match.
			return ToString().GetHashCode();
		}

		/// <summary>
		/// Returns a string representation of the current instance.
		/// The string will contain the name of each street address property along with
		/// its value.
		/// </summary>
		/// <returns>A string representation of the current instance.</returns>
		public override string ToString()
		{
			return string.Format("{0},{1},{2},{3},{4},{5}",
				StreetAddress, State, PostCode, City, Country, Location);
		}

		#region IJSONSerializable Members

		/// <summary>
		/// Name of this serializer
		/// </summary>
		public string JSONName { get { return "__StreetAddressData"; } }

		/// <summary>
		/// Create a JSON object from this instance.
		/// </summary>
		public JSONObject ToJSON()
		{
			// These short keys must stay in step with the keys read in FromJSON, or a round trip
			// will lose fields.
			var json = new JSONObject
			{
				{ "s", StreetAddress },
				{ "c", City },
				{ "r", State },
				{ "p", PostCode },
				{ "co", Country.ToString() },
				{ "lat", Location.Lat },
				{ "lon", Location.Lon },

			};
			return json;
		}

		/// <summary>
		/// Sets this instance from JSON object
		/// </summary>
		public void FromJSON(JSONObject source)
		{
			StreetAddress = source.Get("s", string.Empty);
			City = source.Get("c", string.Empty);
			State = source.Get("r", string.Empty);
			PostCode = source.Get("p", string.Empty);
			// A missing latitude or longitude falls back to the matching component of
			// LatLon.Empty, so absent coordinates restore an empty location.
			var lat = source.Get("lat", LatLon.Empty.Lat);
			var lon = source.Get("lon", LatLon.Empty.Lon);
			Location = new LatLon(lat, lon);
			Country c;
			// Country is stored by its enum name. Missing or unrecognized text ends up as
			// Country.Unknown instead of throwing.
			var tryCountry = source.Get("co", Country.Unknown.ToString());
			if (EnumHelper<Enum>.TryParse<Country>(tryCountry, out c))
				Country = c;
			else
				Country = Country.Unknown;
		}

		#endregion
	}
}
