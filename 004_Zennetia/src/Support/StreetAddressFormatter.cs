/*
 * Formats street-address data into lines of text. It uses a table of address fields and a
 * configuration loaded from a default, a format string or an XML document. Each constructor fills
 * the field table before loading any configuration. GetFieldValue casts the address to
 * IStreetAddressData and turns the requested property into a string. The two line methods differ
 * only in the format type they pass to FormatMultiLine.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Addresses;

// ReSharper disable once CheckNamespace
namespace Support
{
    class StreetAddressFormatter : AddressFormatterBase
    {
        public StreetAddressFormatter()
        {
            PopulateWords();
            LoadConfiguration(AddressFormatter.DefaultConfiguration);
        }

        public StreetAddressFormatter(string format)
        {
            PopulateWords();
            LoadConfiguration(format);
        }

        public StreetAddressFormatter(XmlDocument format)
        {
            PopulateWords();
            LoadAllSections(format);
        }

        /// <summary>
        /// Builds fieldDefinitions keyed by AddressField, with a name and a number from 0 to 6 for
        /// each entry; the Region key holds the State field and name with number 1.
        /// </summary>
        private void PopulateWords()
        {
            fieldDefinitions = new Dictionary<AddressField, AddressFieldInfo>
                        {
                            {AddressField.PostCode, new AddressFieldInfo(AddressField.PostCode, "PostCode", 0)},
                            {AddressField.Region, new AddressFieldInfo(AddressField.State, "State", 1)},
                            {AddressField.State, new AddressFieldInfo(AddressField.State, "State", 2)},
                            {AddressField.City, new AddressFieldInfo(AddressField.City, "City", 3)},
                            {AddressField.StreetAddress, new AddressFieldInfo(AddressField.StreetAddress, "StreetAddress", 4)},
                            {AddressField.Country, new AddressFieldInfo(AddressField.Country, "Country", 5)},
                            {AddressField.Location, new AddressFieldInfo(AddressField.Location, "Location", 6)},
                        };
        }

        /// <summary>
        /// Returns the same six labels for every culture, each mapped to itself; cultureName is not
        /// read.
        /// </summary>
        public override IDictionary<string, string> GetLabelNames(string cultureName)
        {
            return new Dictionary<string, string>
            {
                {"StreetAddress", "StreetAddress"},
                {"City", "City"},
                {"State", "State"},
                {"PostCode", "PostCode"},
                {"Location", "Location"},
                {"Country", "Country"}
            };
        }

        protected override string GetFieldValue(IAddressData address, AddressField field)
        {
            // The cast runs before the switch, so an address of the wrong type throws whatever
            // field is asked for.
            var locationData = GetStreetAddressData(address);

            switch (field)
            {
                case AddressField.StreetAddress:
                    return locationData.StreetAddress ?? string.Empty;

                case AddressField.State:
                    return locationData.State ?? string.Empty;

                case AddressField.PostCode:
                    return locationData.PostCode ?? string.Empty;

                case AddressField.Location:
                    // Location is formatted with ToString rather than mapped to an empty string
                    // like the text fields.
                    return locationData.Location.ToString();

                case AddressField.City:
                    return locationData.City ?? string.Empty;

                case AddressField.Country:
                    // Country.Unknown yields an empty string, so an unknown country adds no text;
                    // other values go through CountryToString.
                    return locationData.Country == Country.Unknown
                               ? string.Empty
                               : CountryToString.ToString(locationData.Country);

                default:
                    // Any field without a case, Region included, ends here and is reported as a
                    // configuration error.
                    throw new ArgumentException(string.Format("Invalid field, {0}, in configuration file.", field));
            }
        }

        private IStreetAddressData GetStreetAddressData(IAddressData address)
        {
            // The as cast gives null both for a null address and for one of another type, so both
            // throw the same ArgumentException.
            var locationData = address as IStreetAddressData;
            if (locationData == null)
                throw new ArgumentException("StreetAddressFormatter requires an IStreetAddressData object.");
            else
                return locationData;
        }

        protected override void LoadFormatGroups(XmlDocument document)
        {
            // Both loaders pass the text-line-street section name to the base overloads.
            LoadFormatGroups(document, "text-line-street");
        }

        protected override void LoadCountries(XmlDocument document)
        {
            LoadCountries(document, "text-line-street");
        }

        public override IEnumerable<string> GetLines(IAddressData address, string cultureName)
        {
            return FormatMultiLine(address, cultureName, AddressFormatType.Lines);
        }

        public override IEnumerable<string> GetLinesWithCountry(IAddressData address, string cultureName)
        {
            return FormatMultiLine(address, cultureName, AddressFormatType.LinesWithCountry);
        }
    }
}
