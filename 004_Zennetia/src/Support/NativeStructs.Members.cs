using System;
using System.Runtime.InteropServices;

namespace Support
{
    /// <summary>The eight words of a native SYSTEMTIME: year, month, day of week, day, hour, minute, second, milliseconds.</summary>
    internal partial struct UShortBlock
    {
        public int Year { get { return Value1; } }
        public int Month { get { return Value2; } }
        public int Day { get { return Value4; } }
        public int Hour { get { return Value5; } }
        public int Minute { get { return Value6; } }
        public int Second { get { return Value7; } }
        public int Milliseconds { get { return Value8; } }
    }

    internal partial struct NativeHeaderBlock
    {
        /// <summary>Reads the block at p: the 32-bit Count followed by the 12 inline bytes of Data.</summary>
        public static NativeHeaderBlock FromPointer(IntPtr p)
        {
            var block = new NativeHeaderBlock { Count = (uint)Marshal.ReadInt32(p), Data = new byte[12] };
            Marshal.Copy(p + 4, block.Data, 0, 12);
            return block;
        }
    }

    /// <summary>A render context that draws with System.Drawing on a Graphics surface.</summary>
    internal abstract class GraphicsRenderContext : Zennetia.SyraLor.RenderContext
    {
    }
}
