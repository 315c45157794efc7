namespace Zennetia.SyraLor.Addresses
{
    /// <summary>
    /// The result of geocoding an address.
    /// </summary>
    public interface IGeocodeResult
    {
        /// <summary>
        /// Gets the address as it was given.
        /// </summary>
        IAddressData RawAddress { get; }

        /// <summary>
        /// Gets the address that was found.
        /// </summary>
        IStructuredAddressData FoundAddress { get; }
    }
}
