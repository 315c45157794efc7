/*
 * Mirrors the native TableQuery struct, packed to 8, which holds an allocator, a table name
 * pointer, a feature type mask and an array of feature pointers with its count.
 */
using System;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Addresses;
using Zennetia.SyraLor.Indexes;
using Zennetia.SyraLor.Routing;

namespace Zennetia.SyraLor.Repositories
{
    [MakeNativeStruct("tablequery_gen.h", "TableQuery", pack = 8)]
    internal unsafe struct NativeTableQuery
    {
        [Support.NativeType("Allocator*")]
        internal IntPtr m_alloc;

        [Support.NativeType("const char*")]
        internal IntPtr m_tableName;

        internal FeatureType m_featureMask;
        /// <summary>
        /// A pointer to pointers, so each element has to be dereferenced again to reach a
        /// NativeFeature; m_numFeatures sits beside it as the count.
        /// </summary>
        [Support.NativeType("NativeFeature**")]
        internal GBMarshalHelper.NativeFeature** m_features;
        internal int m_numFeatures;
    }
}
