/*
 * Turns addresses whose parts are kept as separate fields (street number, street names, city,
 * state and so on) into text lines, building on AddressFormatterBase. Each constructor first fills
 * the table that links every AddressField to a name and a position, and then reads configuration:
 * the default text held by AddressFormatter, a caller's string, or an XmlDocument that is already
 * parsed. The overrides of LoadFormatGroups and LoadCountries point the base loaders at the
 * "text-line-structured" sections, and GetLines and GetLinesWithCountry pass work on to the base's
 * FormatMultiLine. GetFieldValue turns one field of an address into text and rejects any address
 * that is not IStructuredAddressData.
 */
namespace Support
{
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using Zennetia.SyraLor;
    using Zennetia.SyraLor.Addresses;
    
    
    /// <summary>
    /// Format an IStructuredAddressData object into text.
    /// </summary>
    internal class StructuredAddressFormatter : AddressFormatterBase
    {
        /// <summary>
        /// Initialize a StructuredAddressFormatter using the default configuration.
        /// </summary>
        public StructuredAddressFormatter()
        {
            // The field table is built before any configuration is read.
            this.InitializeFieldDefinitions();
            // DefaultConfiguration is the configuration text that AddressFormatter loads from its
            // resources.
            this.LoadConfiguration(Zennetia.SyraLor.Addresses.AddressFormatter.DefaultConfiguration);
        }
        
        /// <summary>
        /// Initialize a StructuredAddressFormatter using the specified configuration.
        /// </summary>
        public StructuredAddressFormatter(string s)
        {
            this.InitializeFieldDefinitions();
            // The caller's configuration text is passed as given to LoadConfiguration.
            this.LoadConfiguration(s);
        }
        
        /// <summary>
        /// Initialize a StructuredAddressFormatter using the specified configuration.
        /// </summary>
        public StructuredAddressFormatter(XmlDocument doc)
        {
            this.InitializeFieldDefinitions();
            // AddressFormatter uses this path: it parses one document, passes it to each of its
            // formatters, and here every section is loaded from it through LoadAllSections.
            this.LoadAllSections(doc);
        }
        
        private void InitializeFieldDefinitions()
        {
            // Each entry pairs a field with a name and a position number. Region reuses the State
            // entry, so both resolve to the name "State" and position 1, and the positions in use
            // are 0, 1 and 3 through 11.
            this.fieldDefinitions = new System.Collections.Generic.Dictionary<Zennetia.SyraLor.Addresses.AddressField, AddressFieldInfo>() {
                        {
                            Zennetia.SyraLor.Addresses.AddressField.PostCode,
                            new AddressFieldInfo(Zennetia.SyraLor.Addresses.AddressField.PostCode, "PostCode", 0)},
                        {
                            Zennetia.SyraLor.Addresses.AddressField.State,
                            new AddressFieldInfo(Zennetia.SyraLor.Addresses.AddressField.State, "State", 1)},
                        {
                            Zennetia.SyraLor.Addresses.AddressField.Region,
                            new AddressFieldInfo(Zennetia.SyraLor.Addresses.AddressField.State, "State", 1)},
                        {
                            Zennetia.SyraLor.Addresses.AddressField.County,
                            new AddressFieldInfo(Zennetia.SyraLor.Addresses.AddressField.County, "County", 3)},
                        {
                            Zennetia.SyraLor.Addresses.AddressField.City,
                            new AddressFieldInfo(Zennetia.SyraLor.Addresses.AddressField.City, "City", 4)},
                        {
                            Zennetia.SyraLor.Addresses.AddressField.Suburb,
                            new AddressFieldInfo(Zennetia.SyraLor.Addresses.AddressField.Suburb, "Suburb", 5)},
                        {
                            Zennetia.SyraLor.Addresses.AddressField.Building,
                            new AddressFieldInfo(Zennetia.SyraLor.Addresses.AddressField.Building, "Building", 6)},
                        {
                            Zennetia.SyraLor.Addresses.AddressField.Name,
                            new AddressFieldInfo(Zennetia.SyraLor.Addresses.AddressField.Name, "Name", 7)},
                        {
                            Zennetia.SyraLor.Addresses.AddressField.Number,
                            new AddressFieldInfo(Zennetia.SyraLor.Addresses.AddressField.Number, "Number", 8)},
                        {
                            Zennetia.SyraLor.Addresses.AddressField.Unit,
                            new AddressFieldInfo(Zennetia.SyraLor.Addresses.AddressField.Unit, "Unit", 9)},
                        {
                            Zennetia.SyraLor.Addresses.AddressField.Country,
                            new AddressFieldInfo(Zennetia.SyraLor.Addresses.AddressField.Country, "Country", 10)},
                        {
                            Zennetia.SyraLor.Addresses.AddressField.Location,
                            new AddressFieldInfo(Zennetia.SyraLor.Addresses.AddressField.Location, "Location", 11)}};
        }
        
        /// <summary>
        /// Returns a new dictionary in which each label maps to itself. cultureName is not
        /// consulted, so every culture gets the same thirteen entries.
        /// AddressFormatter.GetLabelNames builds its own table and does not call this method.
        /// </summary>
        public override System.Collections.Generic.IDictionary<string, string> GetLabelNames(string cultureName)
        {
            return new System.Collections.Generic.Dictionary<string, string>() {
                        {
                            "Building", 
                            "Building"},
                        {
                            "Unit", 
                            "Unit"},
                        {
                            "StreetNumber", 
                            "StreetNumber"},
                        {
                            "MinStreetNumber", 
                            "MinStreetNumber"},
                        {
                            "MaxStreetNumber", 
                            "MaxStreetNumber"},
                        {
                            "StreetNames", 
                            "StreetNames"},
                        {
                            "Subregions", 
                            "Subregions"},
                        {
                            "City", 
                            "City"},
                        {
                            "Regions", 
                            "Regions"},
                        {
                            "PostCode", 
                            "PostCode"},
                        {
                            "County", 
                            "County"},
                        {
                            "State", 
                            "State"},
                        {
                            "Suburb", 
                            "Suburb"}};
        }
        
        private Zennetia.SyraLor.Addresses.IStructuredAddressData ToStructuredAddress(Zennetia.SyraLor.Addresses.IAddressData address)
        {
            // A null address fails the is test, so it also ends in the exception below.
            if ((address is IStructuredAddressData))
            {
                return (address as IStructuredAddressData);
            }
            // Any other kind of IAddressData, such as a one-line or street address, is rejected
            // here. AddressFormatter sends those to its other formatters before they reach this
            // class.
            throw new ArgumentException("StructuredAddressFormatter requires an IStructuredAddressData object.");
        }
        
        protected override string GetFieldValue(Zennetia.SyraLor.Addresses.IAddressData address, Zennetia.SyraLor.Addresses.AddressField field)
        {
            // Because the conversion comes first, a wrong address type raises its error before the
            // field is looked at, whatever the field is.
            Zennetia.SyraLor.Addresses.IStructuredAddressData structured = this.ToStructuredAddress(address);
            Zennetia.SyraLor.Addresses.AddressField selectedField = field;
            switch (selectedField)
            {
                // Each text field falls back to an empty string when null, so none of these cases
                // returns null.
                case Zennetia.SyraLor.Addresses.AddressField.Number:
                    return structured.StreetNumber ?? string.Empty;
                case Zennetia.SyraLor.Addresses.AddressField.Name:
                    // Only the first street name is used. For example, StreetNames {"Main St",
                    // "High St"} gives "Main St", and a null or empty array gives "".
                    if (structured.StreetNames != null && structured.StreetNames.Length > 0)
                    {
                        return structured.StreetNames[0];
                    }
                    return string.Empty;
                case Zennetia.SyraLor.Addresses.AddressField.State:
                    return structured.State ?? string.Empty;
                case Zennetia.SyraLor.Addresses.AddressField.PostCode:
                    return structured.PostCode ?? string.Empty;
                case Zennetia.SyraLor.Addresses.AddressField.Location:
                    // Location is written through the location value's own ToString, not through a
                    // stored text field.
                    return structured.Location.ToString();
                case Zennetia.SyraLor.Addresses.AddressField.City:
                    return structured.City ?? string.Empty;
                case Zennetia.SyraLor.Addresses.AddressField.Country:
                    // The default Country value stands for no country and yields an empty string.
                    // Any other value is turned into its name by CountryToString, without the
                    // per-culture names that AddressFormatter.GetCountryString looks up.
                    if (structured.Country == default(Country))
                    {
                        return string.Empty;
                    }
                    return CountryToString.ToString(structured.Country);
                case Zennetia.SyraLor.Addresses.AddressField.County:
                    return structured.County ?? string.Empty;
                case Zennetia.SyraLor.Addresses.AddressField.Unit:
                    return structured.Unit ?? string.Empty;
                case Zennetia.SyraLor.Addresses.AddressField.Building:
                    return structured.Building ?? string.Empty;
                case Zennetia.SyraLor.Addresses.AddressField.Suburb:
                    return structured.Suburb ?? string.Empty;
                // A field with no case here ends in an ArgumentException whose message names the
                // field. Region is one such field, even though it has an entry in the table.
                default:
                    throw new System.ArgumentException(string.Format("Invalid field, {0}, in configuration file.", field));
            }
        }
        
        protected override void LoadFormatGroups(XmlDocument doc)
        {
            // Reads format groups from the "text-line-structured" sections, the section name
            // passed to the base loader.
            this.LoadFormatGroups(doc, "text-line-structured");
        }
        
        protected override void LoadCountries(XmlDocument doc)
        {
            // Countries come from the same "text-line-structured" sections as the format groups.
            this.LoadCountries(doc, "text-line-structured");
        }
        
        public override System.Collections.Generic.IEnumerable<string> GetLines(Zennetia.SyraLor.Addresses.IAddressData address, string cultureName)
        {
            // Produces the lines without the country; the format type is the only difference from
            // GetLinesWithCountry.
            return this.FormatMultiLine(address, cultureName, AddressFormatType.Lines);
        }
        
        public override System.Collections.Generic.IEnumerable<string> GetLinesWithCountry(Zennetia.SyraLor.Addresses.IAddressData address, string cultureName)
        {
            // Follows the same path as GetLines but asks for LinesWithCountry, which adds the
            // country.
            return this.FormatMultiLine(address, cultureName, AddressFormatType.LinesWithCountry);
        }
    }
}
