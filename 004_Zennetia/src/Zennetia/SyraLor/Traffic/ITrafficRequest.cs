/*
 * Collection of traffic items that can be counted, indexed and enumerated, passed to batch traffic
 * sources.
 */
using System.Collections.Generic;

namespace Zennetia.SyraLor.Traffic
{
    public interface ITrafficRequest : IEnumerable<ITrafficItem>
    {
        int           Count { get; }
        ITrafficItem  this[int idx] { get; }
    }  
}
