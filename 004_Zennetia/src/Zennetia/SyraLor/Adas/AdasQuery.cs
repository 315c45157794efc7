/*
 * Queries the adas.gbd B-tree for a link id and decodes each matching raw value into one AdasInfo,
 * returning all of them as an array.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Zennetia.SyraLor.Indexes;

namespace Zennetia.SyraLor.Adas
{
    public static class AdasQuery
    {
        public static AdasInfo[] QueryLink(ulong linkid)
        {
            var results = new List<AdasInfo>();
            var result = new BTreeResult(delegate(IntPtr key, IntPtr value, object tag)
                                         {
                                             // The value is a 2-byte count followed by count
                                             // records of 12 bytes each: an 8-byte packed
                                             // coordinate at offset 2 + 12i and a 4-byte slope at
                                             // offset 10 + 12i.
                                             ushort count = (ushort)Marshal.ReadInt16(value);

                                             var ll = new ulong[count];
                                             var slopes = new float[count];
                                             for (int i = 0; i < count; ++i)
                                             {
                                                 ll[i] = (ulong)Marshal.ReadInt64(value, 2 + 12 * i);
                                                 int slope = Marshal.ReadInt32(value, 10 + 12 * i);
                                                 // A stored 181500 becomes 181.5 - 180 = 1.5.
                                                 slopes[i] = (slope / 1000.0f) - 180.0f;
                                             }

                                             results.Add(new AdasInfo(linkid, ll, slopes));
                                         });
            var tree = new BTree("adas.gbd");
            tree.Query(linkid, result, null);
            return results.ToArray();
        }
    }
}
