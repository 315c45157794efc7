using System;
using Support;
using Zennetia.SyraLor;
using System.Collections.Generic;
using System.Xml;
using System.ComponentModel;
using System.Globalization;
using Zennetia.SyraLor.Exceptions;

namespace Zennetia.SyraLor.Addresses
{
	/// <summary>
	/// Format addresses into strings for display to an end user.
	/// </summary>
	public class AddressFormatter: IAddressFormatter
	{
        private readonly OneLineAddressFormatter oneLineFormatter;
        private readonly StructuredAddressFormatter structuredFormatter;
        private readonly StreetAddressFormatter streetFormatter;
        private readonly CountryNameRegistry countryLocalization;
        private readonly AddressLabelTable componentNameLocalization;
		
        private readonly Dictionary<string,string> defaultTranslations = new Dictionary<string, string>()
        {
            {"Building", "Building"},
            {"Unit", "Unit"},
            {"StreetNumber", "StreetNumber"},
            {"MinStreetNumber", "MinStreetNumber"},
            {"MaxStreetNumber", "MaxStreetNumber"},
            {"FullAddress", "FullAddress"},
            {"StreetAddress", "StreetAddress"},
            {"StreetNames", "StreetNames"},
            {"Subregions", "Subregions"},
            {"City", "City"},
            {"Regions", "Regions"},
            {"PostCode", "PostCode"},
            {"County", "County"},
            {"State", "State"},
            {"Suburb", "Suburb"},
            {"Country", "Country"},
            {"Location", "Location"}
        };


        /// <summary>
        /// An <see cref="IAddressFormatter"/> using the default address formatting.
        /// </summary>
        public AddressFormatter()
        {
            // Any failure, including a missing resource, surfaces as ConfigurationException and
            // the original exception is dropped.
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(DefaultConfiguration);
                oneLineFormatter = new OneLineAddressFormatter(doc);
                structuredFormatter = new StructuredAddressFormatter(doc);
                streetFormatter = new StreetAddressFormatter(doc);
                countryLocalization = new CountryNameRegistry(doc);
                componentNameLocalization = new AddressLabelTable(doc);
            }
            catch
            {
                throw new ConfigurationException("The Address Formatter configuration is invalid.");
            }
        }

        /// <summary>
        /// An <see cref="IAddressFormatter"/> using the configuration specified in the string argument.
        /// </summary>
        /// <param name="configurationString">An <see cref="String"/> containing a valid AddressFormatter configuration.</param>
        public AddressFormatter(string configurationString)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                // The resolver is turned off for the caller's XML, so external entities and DTDs
                // are not fetched while loading.
                doc.XmlResolver = null;
                doc.LoadXml(configurationString);
                oneLineFormatter = new OneLineAddressFormatter(doc);
                structuredFormatter = new StructuredAddressFormatter(doc);
                streetFormatter = new StreetAddressFormatter(doc);
                countryLocalization = new CountryNameRegistry(doc);
                componentNameLocalization = new AddressLabelTable(doc);
            }
            catch
            {
                throw new ConfigurationException("The Address Formatter configuration is invalid.");
            }
        }

        /// <summary>
        /// This must stay declared above defaultFormatter: static fields initialize in textual
        /// order, and that instance's constructor reads this value.
        /// </summary>
        internal static readonly string DefaultConfiguration = GetDefaultConfiguration();

        private static readonly IAddressFormatter defaultFormatter = new AddressFormatter();
        /// <summary>
        /// A static, read-only IAddressFormatter instance that uses the default configuration.
        /// </summary>
        public static IAddressFormatter Default
        {
            get { return defaultFormatter; }
        }

        /// <summary>
        /// Creates an AddressFormatter using the given configuration string.
        /// </summary>
        /// <param name="configString">An <see cref="System.String"/> containing the configuration.</param>
        /// <returns>An <see cref="IAddressFormatter"/> instance using the configuration in the <i>configString</i>.</returns>
        public static IAddressFormatter CreateFromConfig(string configString)
        {
            return new AddressFormatter(configString);
        }

        private static string GetDefaultConfiguration()
        {
            ComponentResourceManager rm = new ComponentResourceManager(typeof(AddressFormatResources));
            // Reads the resource with the invariant culture, so the default configuration does not
            // change with the thread culture.
            return ((string)(rm.GetObject("AddressFormats", System.Globalization.CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// A method to get the <see cref="IAddressFormatter"/> required for a given <see cref="IAddressData"/>
        /// implementation.
        /// </summary>
        /// <param name="address">An class implementing the <see cref="IAddressData"/> interface.</param>
        /// <returns>A subclass of <see cref="IAddressFormatter"/></returns>
        private IAddressFormatter getFormatter(IAddressData address)
        {
            // Order matters: an object that implements several address interfaces gets the first
            // match, structured before street before one-line.
            if (address is IStructuredAddressData)
            {
                return structuredFormatter;
            }
            else if (address is IStreetAddressData)
            {
                return streetFormatter;
            }
            else if (address is IOneLineAddressData)
            {
                return oneLineFormatter;
            }
            throw new System.ArgumentException("Unexpected IAddressData type, needs to be one of IStructuredAddress, IStreetAddress or IOneLineAddressData.");
        }
      

        /// <summary>
        /// Obtains two string containing the long form of the address, without country.
        /// StreetNumber + StreetNames + Subregion + Region + PostCode
        /// </summary>
        public string GetLongLineForm(IAddressData address, string cultureName)
        {
            return getFormatter(address).GetLongLineForm(address, cultureName);
        }

        /// <summary>
        /// Obtains two string containing the long form of the address, including country.
        /// StreetNumber + StreetNames + PostCode + Regions + Subregions + Country
        /// </summary>
        public string GetLongLineFormWithCountry(IAddressData address, string cultureName)
        {
            return getFormatter(address).GetLongLineFormWithCountry(address, cultureName);
        }

        /// <summary>
        /// Obtains two string containing the short form of the address.
        /// StreetNumber + StreetNames + Subregion
        /// </summary>
        public string GetShortLineForm(IAddressData address, string cultureName)
        {
            return getFormatter(address).GetShortLineForm(address, cultureName);
        }

        /// <summary>
        /// Obtains a string containing the short form of the address with the city instead of the subregion.
        /// StreetNumber + StreetNames + City
        /// </summary>
        public string GetShortLineFormWithCity(IAddressData address, string cultureName)
        {
            return getFormatter(address).GetShortLineFormWithCity(address, cultureName);
        }

        /// <summary>
        /// Obtains an array of strings containing the lines that could be displayed in an address
        /// <example>Example of returned data
        /// <code>
        /// 111 E Street
        /// Regional Cty, State 67000
        /// </code>
        /// </example>
        /// </summary>
        public IEnumerable<string> GetLines(IAddressData address, string cultureName)
        {
            return getFormatter(address).GetLines(address, cultureName);
        }

        /// <summary>
        /// Obtains an array of strings containing the lines that could be displayed in an address, including
        /// the country.
        /// <example>Example of returned data
        /// <code>
        /// 111 E Street
        /// Regional Cty, State 67000
        /// United Kingdom
        /// </code>
        /// </example>
        /// </summary>
        public IEnumerable<string> GetLinesWithCountry(IAddressData address, string cultureName)
        {
            return getFormatter(address).GetLinesWithCountry(address, cultureName);
        }

        /// <summary>
        /// Obtains the name of a country in the given culture.
        /// </summary>
        /// <param name="country">A <see cref="Country"/> object.</param>
        /// <param name="cultureName">The culture name by which to return the string.</param>
        public string GetCountryString(Country country, string cultureName)
        {
            // Falls back to the plain country name when there is no label for the country or no
            // entry for the culture.
            if(countryLocalization.ContainsCountry(country))
            {
                LocalizedNames names = countryLocalization[country];
                if (names.ContainsCulture(cultureName))
                {
                    return countryLocalization[country].GetName(cultureName);
                }
            }
            return Zennetia.SyraLor.CountryToString.ToString(country);
        }

        /// <summary>
        /// Obtains all the names that are locally used to describe the components
        /// of an address. E.g. Country might be described as Pais in Spanish.
        /// These names can be used to prompt end users for input.
        /// </summary>
        /// <param name="cultureName">The culture name to output the response in.</param>
        public IDictionary<string, string> GetLabelNames(string cultureName)
        {
            Dictionary<string, string> toReturn = new Dictionary<string,string>();

            // The keys always come from defaultTranslations, so every default label appears in the
            // result. Localized labels under other keys are ignored.
            foreach(string key in defaultTranslations.Keys)
            {
                bool placed = false;
                if (componentNameLocalization.ContainsLabel(key))
                {
                    LocalizedNames names = componentNameLocalization[key];
                    if (names.ContainsCulture(cultureName))
                    {
                        placed = true;
                        toReturn[key] = componentNameLocalization[key].GetName(cultureName);
                    }
                }
                if (!placed)
                {
                    toReturn[key] = defaultTranslations[key];
                }
            }

            return toReturn;
        }

        /// <summary>
        /// Gets the components that make up an address, ordered according to the address format, with the
        /// ability to select answers in another language.
        /// </summary>
        /// <param name="cultureName">The culture name to output the response in.</param>
        public IEnumerable<string> GetOrderedComponents(string cultureName)
        {
            // The component order always comes from the structured formatter, whatever the address
            // type.
            return structuredFormatter.GetOrderedComponents(cultureName);
        }
    }
}
