using System.Collections.Generic;

namespace Zennetia.SyraLor.Addresses
{
    /// <summary>
    /// Formats addresses for a culture.
    /// </summary>
    public interface IAddressFormatter
    {
        /// <summary>
        /// Gets the long line form of an address.
        /// </summary>
        string GetLongLineForm(IAddressData address, string cultureName);

        /// <summary>
        /// Gets the long line form of an address, including the country.
        /// </summary>
        string GetLongLineFormWithCountry(IAddressData address, string cultureName);

        /// <summary>
        /// Gets the short line form of an address.
        /// </summary>
        string GetShortLineForm(IAddressData address, string cultureName);

        /// <summary>
        /// Gets the short line form of an address, including the city.
        /// </summary>
        string GetShortLineFormWithCity(IAddressData address, string cultureName);

        /// <summary>
        /// Gets the lines of an address.
        /// </summary>
        IEnumerable<string> GetLines(IAddressData address, string cultureName);

        /// <summary>
        /// Gets the lines of an address, including the country.
        /// </summary>
        IEnumerable<string> GetLinesWithCountry(IAddressData address, string cultureName);

        /// <summary>
        /// Gets the name of a country.
        /// </summary>
        string GetCountryString(Country country, string cultureName);

        /// <summary>
        /// Gets the label names of the address components.
        /// </summary>
        IDictionary<string, string> GetLabelNames(string cultureName);

        /// <summary>
        /// Gets the address components in display order.
        /// </summary>
        IEnumerable<string> GetOrderedComponents(string cultureName);
    }
}
