namespace Zennetia.SyraLor
{
    /// <summary>
    /// Determines which layer of the canvas an element should be placed
    /// </summary>
    public enum RenderMask : int
    {
        /// <summary>
        /// No layer, not rendered?
        /// </summary>
        None = 0x0,
        /// <summary>
        /// Primary map layer
        /// </summary>
        Primary = 0x1,
        /// <summary>
        /// Overlay map layer
        /// </summary>
        Overlay = 0x2,
        /// <summary>
        /// Both primary and overlay layers
        /// </summary>
        Both = 0x3
    }
}
