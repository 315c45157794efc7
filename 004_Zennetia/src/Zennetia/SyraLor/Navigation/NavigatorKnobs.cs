using System;
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.Navigation
{
    /// <summary>
    /// Kept for compatibility.
    /// </summary>
    [Obsolete]
    public class NavigatorKnobs
    {
        /// <summary>
        /// Defaults to 2. The enclosing type is obsolete.
        /// </summary>
        public double sideStreetWarning = 2;
    }
}
