using System;
using System.Collections.Generic;
using System.Globalization;

namespace Zennetia.SyraLor.Internal
{
	/// <summary>
	/// State names between their short (postal) and full forms, for the countries whose address
	/// files store either form (the USA). A name the table does not hold, or a country without a
	/// table, comes back unchanged.
	/// </summary>
	internal static class GeoCoderInt
	{
		private static readonly string[,] usStates =
		{
			{ "AL", "Alabama" }, { "AK", "Alaska" }, { "AZ", "Arizona" }, { "AR", "Arkansas" }, { "CA", "California" },
			{ "CO", "Colorado" }, { "CT", "Connecticut" }, { "DE", "Delaware" }, { "DC", "District of Columbia" },
			{ "FL", "Florida" }, { "GA", "Georgia" }, { "HI", "Hawaii" }, { "ID", "Idaho" }, { "IL", "Illinois" },
			{ "IN", "Indiana" }, { "IA", "Iowa" }, { "KS", "Kansas" }, { "KY", "Kentucky" }, { "LA", "Louisiana" },
			{ "ME", "Maine" }, { "MD", "Maryland" }, { "MA", "Massachusetts" }, { "MI", "Michigan" }, { "MN", "Minnesota" },
			{ "MS", "Mississippi" }, { "MO", "Missouri" }, { "MT", "Montana" }, { "NE", "Nebraska" }, { "NV", "Nevada" },
			{ "NH", "New Hampshire" }, { "NJ", "New Jersey" }, { "NM", "New Mexico" }, { "NY", "New York" },
			{ "NC", "North Carolina" }, { "ND", "North Dakota" }, { "OH", "Ohio" }, { "OK", "Oklahoma" }, { "OR", "Oregon" },
			{ "PA", "Pennsylvania" }, { "PR", "Puerto Rico" }, { "RI", "Rhode Island" }, { "SC", "South Carolina" },
			{ "SD", "South Dakota" }, { "TN", "Tennessee" }, { "TX", "Texas" }, { "UT", "Utah" }, { "VT", "Vermont" },
			{ "VA", "Virginia" }, { "WA", "Washington" }, { "WV", "West Virginia" }, { "WI", "Wisconsin" }, { "WY", "Wyoming" },
		};

		private static readonly Dictionary<string, string> shortToLong = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		private static readonly Dictionary<string, string> longToShort = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		static GeoCoderInt()
		{
			for (int i = 0; i < usStates.GetLength(0); i++)
			{
				shortToLong[usStates[i, 0]] = usStates[i, 1];
				longToShort[usStates[i, 1]] = usStates[i, 0];
			}
		}

		/// <summary>"California" or "california" gives "CA" for the USA.</summary>
		internal static string ShortenState(string state, Country country)
		{
			string result;
			if (state != null && country == Country.USA && longToShort.TryGetValue(state.Trim(), out result))
				return result;
			return state;
		}

		/// <summary>"CA" or "ca" gives "California" for the USA.</summary>
		internal static string LengthenState(string state, Country country)
		{
			string result;
			if (state != null && country == Country.USA && shortToLong.TryGetValue(state.Trim(), out result))
				return result;
			return state;
		}
	}
}
