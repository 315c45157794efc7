using System.Runtime.InteropServices;

namespace Zennetia.SyraLor
{
    /// <summary>
    /// The arrow settings the native line renderer takes: the colour as ARGB, the arrow length,
    /// the spacing between arrows and their width, in pixels.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct NativeArrowProperties
    {
        public int Color;
        public int Length;
        public int Spacing;
        public int Width;
    }
}
