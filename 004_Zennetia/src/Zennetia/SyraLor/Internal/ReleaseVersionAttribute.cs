namespace Zennetia.SyraLor.Internal {
    using System;
    
    /// <summary>
    /// Marker attribute with no members; applying it only tags the target.
    /// </summary>
    internal class ReleaseVersionAttribute : Attribute {
    }
}
