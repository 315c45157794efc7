// Stand-in for the native syralor engine: the hook through which the engine asks the managed side to split a
// postcode into prefix and suffix (registered by PostcodeLookup.RegisterCallback during GbInit.Initialize).
using System;
using Support;
using Zennetia.SyraLor.Internal;

namespace SyraLor.StandIn
{
    internal static partial class Exports
    {
        private static PostcodeLookup.NativeLookupDelegate postcodeSplitter;

        internal static void _interop_SetGetPostcodeSplitterFunction(PostcodeLookup.NativeLookupDelegate splitter, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            postcodeSplitter = splitter;
        }
    }
}
