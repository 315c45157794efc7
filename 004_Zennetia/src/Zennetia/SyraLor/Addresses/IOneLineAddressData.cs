using Zennetia.SyraLor.Serialization;

namespace Zennetia.SyraLor.Addresses
{
    /// <summary>
    /// An address given on a single line.
    /// </summary>
    public interface IOneLineAddressData : IAddressData, IJSONSerializable
    {
        /// <summary>
        /// Gets the full address.
        /// </summary>
        string FullAddress { get; }
    }
}
