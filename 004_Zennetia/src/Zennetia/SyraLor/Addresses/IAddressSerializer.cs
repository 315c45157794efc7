namespace Zennetia.SyraLor.Addresses
{
    /// <summary>
    /// Converts structured addresses to and from their database form.
    /// </summary>
    public interface IAddressSerializer
    {
        /// <summary>
        /// Converts an address to its database form.
        /// </summary>
        string ToDataBaseString(IStructuredAddressData address);

        /// <summary>
        /// Reads an address from its database form.
        /// </summary>
        IStructuredAddressData FromDatabaseString(string address);
    }
}
