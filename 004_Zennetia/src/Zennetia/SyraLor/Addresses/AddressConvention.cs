using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.Addresses
{
    /// <summary>
    /// Specifies where the street number is within the address
    /// </summary>
    public enum AddressConvention
    {
        /// <summary>
        /// The street number appears first in the raw street datata
        /// </summary>
        StreetNumFirst = 0,
        /// <summary>
        /// The street number appears last in the raw street data
        /// </summary>
        StreetNumLast,
        /// <summary>
        /// The format of the street data is unknown
        /// </summary>
        Unknown
    }

}
