// Stand-in for Itinero's routing exceptions (Itinero is not served).
using System;

namespace Itinero.Exceptions
{
    /// <summary>
    /// No path joins two router points for the profile.
    /// </summary>
    public class RouteNotFoundException : Exception
    {
        public RouteNotFoundException(string message) : base(message) { }
    }
}
