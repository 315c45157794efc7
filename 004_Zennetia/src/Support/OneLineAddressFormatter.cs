/*
 * Formats address data exposing a full address, a country and a location, using the
 * "text-line-single" sections of an address format configuration. Each constructor builds the
 * table of those three fields before it loads a configuration, either the default, a given string
 * or an XML document. Values are read through GetFieldValue, and the lines that FormatMultiLine
 * builds are split at commas into separate trimmed entries.
 */
using System;

namespace Support
{
    internal class OneLineAddressFormatter : AddressFormatterBase
    {
        public OneLineAddressFormatter()
            : this(Zennetia.SyraLor.Addresses.AddressFormatter.DefaultConfiguration)
        {
        }

        public OneLineAddressFormatter(string configuration)
        {
            InitializeFieldDefinitions();
            LoadConfiguration(configuration);
        }

        public OneLineAddressFormatter(System.Xml.XmlDocument document)
        {
            InitializeFieldDefinitions();
            LoadAllSections(document);
        }

        private void InitializeFieldDefinitions()
        {
            fieldDefinitions = new System.Collections.Generic.Dictionary<Zennetia.SyraLor.Addresses.AddressField, AddressFieldInfo>
            {
                {
                    Zennetia.SyraLor.Addresses.AddressField.FullAddress,
                    new AddressFieldInfo(
                        Zennetia.SyraLor.Addresses.AddressField.FullAddress,
                        "FullAddress", 0)
                },
                {
                    Zennetia.SyraLor.Addresses.AddressField.Country,
                    new AddressFieldInfo(
                        Zennetia.SyraLor.Addresses.AddressField.Country, "Country", 1)
                },
                {
                    Zennetia.SyraLor.Addresses.AddressField.Location,
                    new AddressFieldInfo(
                        Zennetia.SyraLor.Addresses.AddressField.Location,
                        "Location", 2)
                }
            };
        }

        /// <summary>
        /// Any other address type, null included, is rejected with an ArgumentException.
        /// </summary>
        private Zennetia.SyraLor.Addresses.IOneLineAddressData AsOneLineAddressData(
            Zennetia.SyraLor.Addresses.IAddressData address)
        {
            if (address is Zennetia.SyraLor.Addresses.IOneLineAddressData)
            {
                return (Zennetia.SyraLor.Addresses.IOneLineAddressData) address;
            }
            throw new ArgumentException("OneLineAddressFormatter requires an IOneLineAddressData object.");
        }

        protected override string GetFieldValue(
            Zennetia.SyraLor.Addresses.IAddressData address,
            Zennetia.SyraLor.Addresses.AddressField field)
        {
            var oneLine = AsOneLineAddressData(address);
            switch (field)
            {
                case Zennetia.SyraLor.Addresses.AddressField.FullAddress:
                    // A missing full address or an unknown country becomes an empty string rather
                    // than null.
                    return oneLine.FullAddress ?? string.Empty;

                case Zennetia.SyraLor.Addresses.AddressField.Country:
                    return oneLine.Country == Zennetia.SyraLor.Country.Unknown
                               ? string.Empty
                               : Zennetia.SyraLor.CountryToString.ToString(oneLine.Country);

                case Zennetia.SyraLor.Addresses.AddressField.Location:
                    return oneLine.Location.ToString();

                default:
                    // Fields come from the loaded configuration, so a field outside the three
                    // defined ones is reported as a configuration error.
                    throw new ArgumentException(
                        $"Invalid field, {field}, in configuration file.");
            }
        }

        /// <summary>
        /// The culture is ignored; every culture gets the same labels, each equal to its field
        /// name.
        /// </summary>
        public override System.Collections.Generic.IDictionary<string, string> GetLabelNames(
            string cultureName)
        {
            return new System.Collections.Generic.Dictionary<string, string>
            {
                {"FullAddress", "FullAddress"},
                {"Country", "Country"},
                {"Location", "Location"}
            };
        }

        /// <summary>
        /// Both overrides direct the shared loading code to the "text-line-single" sections.
        /// </summary>
        protected override void LoadFormatGroups(
            System.Xml.XmlDocument document)
        {
            LoadFormatGroups(document, "text-line-single");
        }

        protected override void LoadCountries(
            System.Xml.XmlDocument document)
        {
            LoadCountries(document, "text-line-single");
        }

        /// <summary>
        /// Each line is split at every comma and each part trimmed, so "a , b" gives "a" and "b",
        /// and "a,,b" keeps an empty middle entry.
        /// </summary>
        private System.Collections.Generic.List<string> SplitLines(
            System.Collections.Generic.List<string> lines)
        {
            var list = new System.Collections.Generic.List<string>();

            foreach (var text in lines)
            {
                var array = text.Split(',');
                for (int i = 0; i < array.Length; i++)
                {
                    array[i] = array[i].Trim();
                }
                list.AddRange(array);
            }
            return list;
        }

        public override System.Collections.Generic.IEnumerable<string> GetLines(
            Zennetia.SyraLor.Addresses.IAddressData address, string cultureName)
        {
            return SplitLines(
                FormatMultiLine(address, cultureName, Zennetia.SyraLor.Addresses.AddressFormatType.Lines));
        }

        public override System.Collections.Generic.IEnumerable<string> GetLinesWithCountry(
            Zennetia.SyraLor.Addresses.IAddressData address, string cultureName)
        {
            return SplitLines(
                FormatMultiLine(address, cultureName,
                    Zennetia.SyraLor.Addresses.AddressFormatType.LinesWithCountry));
        }
    }
}
