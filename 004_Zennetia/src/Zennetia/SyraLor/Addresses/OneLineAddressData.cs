/*
 * Holds a one-line address with its country and coordinates, keeping the address text in a field
 * dictionary under the key FullAddress so that Fields and Get<T> can reach it by name. Equals
 * compares country, location and address, and the hash is taken from ToString of those same three
 * values. ToJSON writes them under short keys and FromJSON reads the same keys back.
 */
using System;
using System.Collections.Generic;
using Zennetia.SyraLor.Serialization;
using Support;

namespace Zennetia.SyraLor.Addresses
{
	#region Using Directives

	using Zennetia.SyraLor.Exceptions;

	#endregion

	public class OneLineAddressData :
		IOneLineAddressData,
		IJSONSerializable
	{
		private Country _country;
		/// <summary>
		/// Every constructor sets FullAddress, so that key is present from construction on.
		/// </summary>
		private Dictionary<string, string> _fields = new Dictionary<string, string>();
		private LatLon _latLon;

		public OneLineAddressData() : this(string.Empty, Country.Unknown, LatLon.Empty)
		{
		}

		public OneLineAddressData(string address, Country country) : this(address, country, LatLon.Empty)
		{
		}

		public OneLineAddressData(string address, Country country, LatLon location)
		{
			this.FullAddress = address;
			this.Country = country;
			this.Location = location;
		}

		public Country Country
		{
			get { return _country; }
			set { _country = value; }
		}

		public LatLon Location
		{
			get { return _latLon; }
			set { _latLon = value; }
		}

		public T Get<T>(string fieldName)
		{
			// Throws KeyNotFoundException for an unknown name; conversion uses the invariant
			// culture, so "12.5" becomes 12.5 as a double under any current culture.
			return (T) Convert.ChangeType(this._fields[fieldName], typeof (T), System.Globalization.CultureInfo.InvariantCulture);
		}

		public IEnumerable<string> Fields
		{
			get { return this._fields.Keys; }
		}

		public override bool Equals(object obj)
		{
			if (obj == null || !(obj is OneLineAddressData) )
				return false;

			OneLineAddressData address = obj as OneLineAddressData;
			return (this.Country == address.Country)
				&& (this.Location == address.Location)
				&& (FullAddress == address.FullAddress);
		}

		public override int GetHashCode()
		{
			return ToString().GetHashCode();
		}

		public override string ToString()
		{
			return string.Format("{0},{1},{2}", FullAddress, Country, Location);
		}

		#region IOneLineAddressData Members

		public string FullAddress
		{
			get { return this._fields["FullAddress"]; }
			set { this._fields["FullAddress"] = value; }
		}
		#endregion

		#region IJSONSerializable Members

		public string JSONName
		{
			get { return "__OneLineAddressData"; }
		}

		public JSONObject ToJSON()
		{
			return new JSONObject {
				{ "f", FullAddress }, // 0
				{ "c", Country.ToString() }, // 1
				{ "lat", Location.Lat }, // 2
				{ "lon", Location.Lon }, // 3
            };
		}

		public void FromJSON(JSONObject source)
		{
			// Missing keys fall back to an empty address, the LatLon.Empty coordinates and
			// Unknown.
			FullAddress = source.Get<string>("f", string.Empty);
			double lat = source.Get<double>("lat", LatLon.Empty.Lat);
			double lon = source.Get<double>("lon", LatLon.Empty.Lon);
			Location = new LatLon(lat, lon);
			Country country;
			string countryStr = source.Get<string>("c", Country.Unknown.ToString());
			// A country string that is not a Country name also yields Unknown.
			if (EnumHelper<Enum>.TryParse<Country>(countryStr, out country))
				Country = country;
			else
				Country = Country.Unknown;
		}
		#endregion
	}
}
