namespace Zennetia.SyraLor.Addresses
{
    /// <summary>
    /// Holds the embedded default address-format configuration (AddressFormatResources.resx,
    /// entry "AddressFormats") that AddressFormatter loads through a ComponentResourceManager.
    /// </summary>
    internal class AddressFormatResources
    {
    }
}
