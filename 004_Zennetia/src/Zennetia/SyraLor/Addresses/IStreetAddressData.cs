using Zennetia.SyraLor.Serialization;

namespace Zennetia.SyraLor.Addresses
{
    /// <summary>
    /// An address made of a street address, city, state and post code.
    /// </summary>
    public interface IStreetAddressData : IAddressData, IJSONSerializable
    {
        /// <summary>
        /// Gets the street address.
        /// </summary>
        string StreetAddress { get; }

        /// <summary>
        /// Gets the city.
        /// </summary>
        string City { get; }

        /// <summary>
        /// Gets the state.
        /// </summary>
        string State { get; }

        /// <summary>
        /// Gets the post code.
        /// </summary>
        string PostCode { get; }
    }
}
