using System;

namespace Zennetia.SyraLor
{
    /// <summary>Raised when the map view changes.</summary>
    public class MapChangedEventArgs : EventArgs
    {
    }
}
