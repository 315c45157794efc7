/*
 * Holds a street parse result: the street address matches and the part of the address that follows
 * the street.
 */
using Zennetia.SyraLor.InternalAPI.Routing;
using Zennetia.SyraLor.Routing;
using Zennetia.SyraLor;

namespace Zennetia.SyraLor.Internal
{
    [Unobfuscated]
    internal class StreetParseResult
    {
        public string AddressPartFollowingStreet { get; set; }
        public StreetAddressMatch[] StreetAddressMatches { get; set; }
    }
}
