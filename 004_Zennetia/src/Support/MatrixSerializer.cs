/*
 * Rebuilds CostProfile arrays and square matrices from serialized data, either base64 text inside
 * XML or a binary ResultReader stream. XML data holds fixed-size records read with an empty cost
 * mask, while each stream row starts with a four-character cost mask, an entry count and the row
 * index it fills. ReadMatrix calls ReadEntries once per row, ReadMatrixFromXml splits one flat
 * array row by row, and the XmlReader methods decode base64 into a buffer sized for one row of
 * records.
 */
using System;
using System.IO;
using Zennetia.SyraLor.InternalAPI.Routing;

namespace Support
{
    internal static class MatrixSerializer
    {
        #region Encoding CostProfile

        internal static CostProfile[] ReadEntriesFromXml(System.Xml.XmlElement element)
        {
            byte[] bytes = Convert.FromBase64String(element.InnerText);

            int itemSize = CostProfile.TotalBinarySize;

            // Integer division drops a trailing partial record; with a record size of 30, 100
            // bytes give 3 entries and the last 10 bytes are ignored.
            int arraySize = bytes.Length / itemSize;
            var array = new CostProfile[arraySize];

            using (var stream = new MemoryStream(bytes, false))
            {
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    for (int i = 0; i < arraySize; i++)
                    {
                        array[i] = CostProfile.ReadCostProfile(reader, new CostType[] { });
                    }
                }
            }

            return array;
        }

        internal static CostProfile[] ReadEntries(ResultReader stream, out int level)
        {
            // The BinaryReader is never disposed, so the underlying stream stays open for the next
            // row.
            var reader = new BinaryReader(stream);

            // Header order is fixed: four mask characters, then entry count, then row level.
            CostType[] costMask = CostType.FromFlags(reader.ReadChars(4));

            int arraySize = reader.ReadInt32();
            level = reader.ReadInt32();

            var result = new CostProfile[arraySize];

            for (int i = 0; i < arraySize; i++)
            {
                result[i] = CostProfile.ReadCostProfile(reader, costMask);
            }

            return result;
        }

        internal static CostProfile[,] ReadMatrix(ResultReader stream, int size)
        {
            var array = new CostProfile[size, size];

            for (int i = 0; i < size; i++)
            {
                int innerLevel;
                // Each row carries its own target index, so rows may arrive in any order.
                CostProfile[] line = ReadEntries(stream, out innerLevel);
                for (int j = 0; j < line.Length; j++)
                {
                    // Columns past the row's length keep their default values, and a level outside
                    // 0 to size-1 throws IndexOutOfRangeException.
                    array[innerLevel, j] = line[j];
                }
            }
            return array;
        }

        internal static CostProfile[,] ReadMatrixFromXml(System.Xml.XmlElement element, int size)
        {
            var LinesIndicies1d = ReadEntriesFromXml(element);
            var LinesIndicies2d = new CostProfile[size, size];

            for (int j = 0; j < size; j++)
            {
                for (int i = 0; i < size; i++)
                {
                    // Row-major layout: with size 3, entry (1, 2) comes from flat index 3*1+2 = 5;
                    // fewer than size*size entries throws.
                    LinesIndicies2d[j, i] = LinesIndicies1d[(size * j) + i];
                }
            }
            return LinesIndicies2d;
        }

        internal static CostProfile[,] ReadMatrixFromXmlReader(System.Xml.XmlReader reader, int size)
        {
            CostProfile[,] array = new CostProfile[size, size];

            int count = 0;
            // One buffer holds exactly one row of size records.
            byte[] buffer = new byte[CostProfile.TotalBinarySize*size];

            // Each successful read fills row count; the loop ends when the element content returns
            // zero bytes, and more rows than size throws.
            while (reader.ReadElementContentAsBase64(buffer, 0, buffer.Length) > 0)
            {
                using (var stream = new MemoryStream(buffer, false))
                {
                    using (BinaryReader binaryReader = new BinaryReader(stream))
                    {
                        for (int i = 0; i < size; i++)
                        {
                            array[count, i] = CostProfile.ReadCostProfile(binaryReader, new CostType[] {});
                        }
                    }
                }
                count++;
            }

            return array;
        }

        internal static CostProfile[] ReadArrayFromXmlReader(System.Xml.XmlReader reader, int size)
        {
            CostProfile[] array = new CostProfile[size];
            byte[] buffer = new byte[CostProfile.TotalBinarySize * size];

            // Only one read is made; if it returns nothing, every entry stays at its default
            // value.
            if (reader.ReadElementContentAsBase64(buffer, 0, buffer.Length) > 0)
            {
                using (var stream = new MemoryStream(buffer, false))
                {
                    using (BinaryReader binaryReader = new BinaryReader(stream))
                    {
                        for (int i = 0; i < size; i++)
                        {
                            array[i] = CostProfile.ReadCostProfile(binaryReader, new CostType[] {});
                        }
                    }
                }
            }

            return array;
        }
        #endregion
    }
}
