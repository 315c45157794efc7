using Zennetia.SyraLor.Serialization;

namespace Zennetia.SyraLor.Addresses
{
    /// <summary>
    /// An address split into its components.
    /// </summary>
    public interface IStructuredAddressData : IAddressData, IJSONSerializable
    {
        /// <summary>
        /// Gets the building.
        /// </summary>
        string Building { get; }

        /// <summary>
        /// Gets the unit.
        /// </summary>
        string Unit { get; }

        /// <summary>
        /// Gets the street number.
        /// </summary>
        string StreetNumber { get; }

        /// <summary>
        /// Gets the lowest street number.
        /// </summary>
        string MinStreetNumber { get; }

        /// <summary>
        /// Gets the highest street number.
        /// </summary>
        string MaxStreetNumber { get; }

        /// <summary>
        /// Gets the street names.
        /// </summary>
        string[] StreetNames { get; }

        /// <summary>
        /// Gets the subregions.
        /// </summary>
        string[] Subregions { get; }

        /// <summary>
        /// Gets the city.
        /// </summary>
        string City { get; }

        /// <summary>
        /// Gets the regions.
        /// </summary>
        string[] Regions { get; }

        /// <summary>
        /// Gets the post code.
        /// </summary>
        string PostCode { get; }

        /// <summary>
        /// Gets the county.
        /// </summary>
        string County { get; }

        /// <summary>
        /// Gets the state.
        /// </summary>
        string State { get; }

        /// <summary>
        /// Gets the suburb.
        /// </summary>
        string Suburb { get; }

        /// <summary>
        /// Gets this address in another culture.
        /// </summary>
        IStructuredAddressData GetOtherCulture(string cultureName);
    }
}
