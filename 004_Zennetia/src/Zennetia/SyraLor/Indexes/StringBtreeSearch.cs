/*
 * Mirrors two native structures used in string B-tree searches: a row that holds a single offset,
 * and search metadata that records where a scan goes next and where it ends.
 */
using Zennetia.SyraLor.Addresses;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Internationalization;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Repositories;

namespace Zennetia.SyraLor.Indexes
{
    [MakeNativeStruct("string_b_tree/string_b_tree_search_row.h", "StringBTreeSearchRow")]
    internal struct StringBTreeSearchRow
    {
        internal uint Offset;
    }

    [MakeNativeStruct("string_b_tree/string_b_tree_search_meta.h", "StringBTreeSearchMeta")]
    internal struct StringBTreeSearchMeta
    {
        /// <summary>
        /// Each position is stored as a pair: a B-leaf offset plus a string index.
        /// </summary>
        internal uint NextBLeafOffset;
        internal uint NextStringIndex;
        internal uint EndBLeafOffset;
        internal uint EndStringIndex;
    }
}
