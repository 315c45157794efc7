using System;
using System.Xml;

namespace Zennetia.SyraLor.Traffic
{
    /// <summary>
    /// This class is not used, please see
    /// <see cref="HERERealTimeTrafficSource"/>
    /// </summary>
    [Obsolete( "NavteqRealTimeTrafficSource is not used, please use Zennetia." + 
        "SyraLor.Traffic.HERERealTimeTrafficSource" )]
    public class NavteqRealTimeTrafficSource : HERERealTimeTrafficSource
    {
        /// <summary>
        /// DO NOT USE
        /// </summary>
        public NavteqRealTimeTrafficSource( XmlReader reader )
            : base( reader )
        {
        }
    }
}
