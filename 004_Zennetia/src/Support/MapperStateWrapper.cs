/*
 * Wraps a native mapper pointer given as an IntPtr and exposes its isUsed flag as a property that
 * reads and writes the native memory directly.
 */
using System;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Mapping;

namespace Support
{
    using Zennetia.SyraLor.Mapping;
    using Zennetia.SyraLor;

    internal class MapperStateWrapper : NativeMapperHandle
    {
        public unsafe MapperStateWrapper(IntPtr mapper)
        {
            mapperPointer = (NativeMapper*)mapper.ToPointer();
        }

        public unsafe bool IsUsed
        {
            get { return mapperPointer->isUsed; }
            set { mapperPointer->isUsed = value; }
        }
    }
}
