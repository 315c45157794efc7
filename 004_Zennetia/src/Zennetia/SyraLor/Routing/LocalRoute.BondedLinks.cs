using System.Collections.Generic;
using Support;

namespace Zennetia.SyraLor.Routing
{
    internal partial class LocalRoute
    {
        /// <summary>
        /// Links the route is bonded to (kept on when it can); handed straight to the router.
        /// </summary>
        internal unsafe IList<ulong> BondedLinks
        {
            set
            {
                ulong[] links = value == null ? new ulong[0] : new List<ulong>(value).ToArray();
                fixed (ulong* first = links)
                {
                    RoutingNativeMethods.SetBondedLinks(routing.Handle, first, links.Length);
                }
            }
        }
    }
}
