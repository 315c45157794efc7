using System.Collections.Generic;
using Zennetia.SyraLor.Serialization;

namespace Zennetia.SyraLor.Addresses
{
    /// <summary>
    /// Represents the data of an address.
    /// </summary>
    public interface IAddressData : IJSONSerializable
    {
        /// <summary>
        /// Gets the country of the address.
        /// </summary>
        Country Country { get; }

        /// <summary>
        /// Gets the location of the address.
        /// </summary>
        LatLon Location { get; }

        /// <summary>
        /// Gets the value of the named field.
        /// </summary>
        /// <typeparam name="T">The type of the value.</typeparam>
        /// <param name="fieldName">The name of the field.</param>
        /// <returns>The value of the field.</returns>
        T Get<T>(string fieldName);

        /// <summary>
        /// Gets the names of the fields of the address.
        /// </summary>
        IEnumerable<string> Fields { get; }
    }
}
