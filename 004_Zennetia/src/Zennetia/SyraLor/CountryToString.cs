/*
 * Turns a Country value into display text by putting a space before each character below 'a'; a
 * name such as "TrinidadAndTobago" becomes "Trinidad and Tobago".
 */
using System;
using System.Runtime.InteropServices;

namespace Zennetia.SyraLor
{
	[ComVisible(false)]
	public class CountryToString
	{
        internal CountryToString()
		{
		}

		public static string ToString(Country country)
		{
			// Checked first, because splitting would turn these into "U S A" and "U K".
			if (country == Country.USA || country == Country.UK)
				return country.ToString();

			char[] name = country.ToString().ToCharArray();
			string result = "";
			for (int i = 0; i < name.Length; i++)
			{
				if (name[i] < 'a')
					result += " ";
				result += name[i];
			}
			result = result.Replace(" And ", " and ");
            result = result.Trim();

            return result;
		}
	}
}
