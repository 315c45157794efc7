namespace Support
{
    using Zennetia.SyraLor;

    /// <summary>
    /// Fields are readonly, so a command cannot change after it is constructed.
    /// </summary>
    internal class RenderCommand
    {
        public readonly int X;
        public readonly int Y;
        public readonly int Zoom;
        public readonly RenderMode Mode;

        public RenderCommand(int x, int y, int zoom, RenderMode mode)
        {
            X = x;
            Y = y;
            Zoom = zoom;
            Mode = mode;
        }
    }
}
