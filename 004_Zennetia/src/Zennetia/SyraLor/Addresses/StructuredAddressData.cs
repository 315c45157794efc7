using System;
using System.Collections.Generic;
using System.Globalization;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Serialization;
using Support;

namespace Zennetia.SyraLor.Addresses
{
	/// <summary>
	/// An address split into its parts (building, number, streets, regions, postcode), as the
	/// geocoders build it and the structured formatter lays it out. Text fields live in a
	/// dictionary keyed by property name so Get&lt;T&gt; and Fields reach them by name; country and
	/// location are kept outside it, as in StreetAddressData. Its parts are also the members GeoStream's JSON
	/// formatter reads and writes.
	/// </summary>
	[JSONSerializable]
	public class StructuredAddressData : IStructuredAddressData, IAddressData, IJSONSerializable
	{
		private Dictionary<string, string> fields = new Dictionary<string, string>();
		private string[] streetNames = new string[0];
		private string[] subregions = new string[0];
		private string[] regions = new string[0];

		public StructuredAddressData()
		{
			Country = Country.Unknown;
			Location = LatLon.Empty;
		}

		[Serialize]
		public Country Country { get; set; }

		public LatLon Location { get; set; }

		private string Field(string name)
		{
			string v;
			return fields.TryGetValue(name, out v) ? v : null;
		}

		[Serialize] public string Building { get { return Field("Building"); } set { fields["Building"] = value; } }
		[Serialize] public string Unit { get { return Field("Unit"); } set { fields["Unit"] = value; } }
		[Serialize] public string StreetNumber { get { return Field("StreetNumber"); } set { fields["StreetNumber"] = value; } }
		[Serialize] public string MinStreetNumber { get { return Field("MinStreetNumber"); } set { fields["MinStreetNumber"] = value; } }
		[Serialize] public string MaxStreetNumber { get { return Field("MaxStreetNumber"); } set { fields["MaxStreetNumber"] = value; } }
		[Serialize] public string City { get { return Field("City"); } set { fields["City"] = value; } }
		[Serialize] public string PostCode { get { return Field("PostCode"); } set { fields["PostCode"] = value; } }
		[Serialize] public string County { get { return Field("County"); } set { fields["County"] = value; } }
		[Serialize] public string State { get { return Field("State"); } set { fields["State"] = value; } }
		[Serialize] public string Suburb { get { return Field("Suburb"); } set { fields["Suburb"] = value; } }

		[Serialize]
		public string[] StreetNames
		{
			get { return streetNames; }
			set { streetNames = value ?? new string[0]; fields["Name"] = string.Join(" ", streetNames); }
		}

		[Serialize]
		public string[] Subregions
		{
			get { return subregions; }
			set { subregions = value ?? new string[0]; }
		}

		/// <summary>
		/// The first region names the state when no State has been given.
		/// </summary>
		[Serialize]
		public string[] Regions
		{
			get { return regions; }
			set { regions = value ?? new string[0]; }
		}

		public T Get<T>(string fieldName)
		{
			string value;
			if (fieldName == "State" && !fields.ContainsKey("State") && regions.Length > 0)
				value = regions[0];
			else if (fieldName == "Suburb" && !fields.ContainsKey("Suburb") && subregions.Length > 0)
				value = subregions[0];
			else
				value = fields[fieldName];
			return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
		}

		public IEnumerable<string> Fields { get { return fields.Keys; } }

		/// <summary>
		/// Only one culture is held, so the same address is returned for every culture.
		/// </summary>
		public IStructuredAddressData GetOtherCulture(string cultureName)
		{
			return this;
		}

		public override string ToString()
		{
			return string.Format("{0} {1}, {2}, {3} {4}, {5}", StreetNumber, string.Join(" ", StreetNames), City,
				State ?? (regions.Length > 0 ? regions[0] : string.Empty), PostCode, Country);
		}

		#region IJSONSerializable Members

		public string JSONName { get { return "__StructuredAddressData"; } }

		public JSONObject ToJSON()
		{
			var json = new JSONObject();
			foreach (var pair in fields)
				if (pair.Key != "Name")
					json[pair.Key] = pair.Value;
			json["StreetNames"] = string.Join("\n", streetNames);
			json["Subregions"] = string.Join("\n", subregions);
			json["Regions"] = string.Join("\n", regions);
			json["co"] = Country.ToString();
			json["lat"] = Location.Lat;
			json["lon"] = Location.Lon;
			return json;
		}

		public void FromJSON(JSONObject source)
		{
			foreach (var name in new[] { "Building", "Unit", "StreetNumber", "MinStreetNumber", "MaxStreetNumber", "City", "PostCode", "County", "State", "Suburb" })
			{
				var v = source.Get(name, (string)null);
				if (v != null) fields[name] = v;
			}
			StreetNames = Split(source.Get("StreetNames", string.Empty));
			Subregions = Split(source.Get("Subregions", string.Empty));
			Regions = Split(source.Get("Regions", string.Empty));
			Location = new LatLon(source.Get("lat", LatLon.Empty.Lat), source.Get("lon", LatLon.Empty.Lon));
			Country c;
			Country = EnumHelper<Enum>.TryParse<Country>(source.Get("co", Country.Unknown.ToString()), out c) ? c : Country.Unknown;
		}

		private static string[] Split(string joined)
		{
			return string.IsNullOrEmpty(joined) ? new string[0] : joined.Split('\n');
		}

		#endregion
	}
}
