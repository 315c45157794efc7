/*
 * Pairs the address as given with the structured address found for it; the constructor sets both,
 * and both stay publicly writable.
 */
namespace Zennetia.SyraLor.Addresses
{
    public class GeocodeResult : IGeocodeResult
    {
        public GeocodeResult(IAddressData rawAddress, IStructuredAddressData foundAddress)
        {
            RawAddress = rawAddress;
            FoundAddress = foundAddress;
        }

        public IAddressData RawAddress
        {
            get;
            set;
        }

        public IStructuredAddressData FoundAddress
        {
            get;
            set;
        }

    }
}
