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

        // An overlay command: the aux layer X is drawn onto layer Y with alpha Zoom.
        public int Source { get { return X; } }
        public int Target { get { return Y; } }
        public int Alpha { get { return Zoom; } }

        public RenderCommand(int x, int y, int zoom, RenderMode mode)
        {
            X = x;
            Y = y;
            Zoom = zoom;
            Mode = mode;
        }
    }
}
