/*
 * Builds a per-country table of localized country spellings from the CountrySpelling section under
 * the AddressFormats root of an XML document. Each element under CountrySpelling names a Country
 * in its enum attribute, and each of its children adds one culture and spelling pair. Callers
 * check ContainsCountry before using the indexer. AddressFormat only holds single-line and
 * multi-line format lists.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Zennetia.SyraLor;

namespace Support
{
	using Zennetia.SyraLor.Exceptions;

	internal class CountryNameRegistry
	{
		private Dictionary<Country, LocalizedNames> names;

		public CountryNameRegistry(XmlDocument doc)
		{
			names = new Dictionary<Country, LocalizedNames>();
			// A missing root or section leaves the registry empty rather than throwing.
			XmlNode spellingsNode = doc["AddressFormats"];
			if (spellingsNode == null)
				return;

			spellingsNode = spellingsNode["CountrySpelling"];
			if (spellingsNode == null)
				return;

			try
			{
				foreach (XmlNode nodeClass in spellingsNode.ChildNodes)
				{
					foreach (XmlNode child in nodeClass.ChildNodes)
					{
						Country country;
						// The enum attribute is parsed once per child, so a country element with
						// no children adds no entry.
						if (EnumHelper<Enum>.TryParse<Country>(nodeClass.Attributes["enum"].Value, out country))
						{
							if (!names.ContainsKey(country))
								names[country] = new LocalizedNames();
							string culture = child.Attributes["culture"].Value;
							string spelling = child.Attributes["spelling"].Value;
							names[country].SetName(culture, spelling);
						}
						else
						{
							throw new ConfigurationException("Invalid country enum value in address formatter configuration.");
						}
					}
				}
			}
			catch (ConfigurationException e)
			{
				throw e;
			}
			catch (Exception)
			{
				// Any other error, such as a missing culture or spelling attribute, becomes a
				// generic ConfigurationException.
				throw new ConfigurationException("The Address Formatter configuration is invalid.");
			}
		}

		public bool ContainsCountry(Country country)
		{
			return names.ContainsKey(country);
		}

		public LocalizedNames this[Country country]
		{
			get
			{
				return names[country];
			}
		}
	}

	internal class AddressFormat
	{
		List<String> singleLineFormat;
		List<List<String>> multiLineFormat;

		public AddressFormat()
		{
		}

		public List<String> LongLineFormat
		{
			get { return singleLineFormat; }
			set { singleLineFormat = value; }
		}

		public List<List<String>> MultiLineFormat
		{
			get { return multiLineFormat; }
			set { multiLineFormat = value; }
		}
	}
}
