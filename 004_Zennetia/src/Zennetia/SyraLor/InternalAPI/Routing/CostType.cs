using System;
using System.Collections.Generic;
using System.IO;
using Support;

namespace Zennetia.SyraLor.InternalAPI.Routing
{
    /// <summary>
    /// A kind of cost a route matrix or a routing request carries (distance, time, abstract cost).
    /// Each kind knows its one-letter header flag and how its value is stored in the binary
    /// matrix form; its number (the explicit int conversion) is its place in
    /// Distance, Time, Abstract.
    /// </summary>
    [Serializable]
    public abstract class CostType
    {
        /// <summary>Distance in metres.</summary>
        public static readonly CostType Distance = new CostTypeDistance();

        /// <summary>Time in seconds.</summary>
        public static readonly CostType Time = new CostTypeTime();

        /// <summary>The abstract cost the router minimises.</summary>
        public static readonly CostType Abstract = new CostTypeAbstract();

        static readonly CostType[] all = { Distance, Time, Abstract };

        internal CostType()
        {
        }

        /// <summary>Bytes one value takes in the binary form.</summary>
        internal abstract int BinarySize { get; }

        /// <summary>The letter that names this cost type in headers and requests.</summary>
        internal abstract char HeaderFlag { get; }

        /// <summary>Reads one value of this type into the cost profile.</summary>
        internal virtual void ReadValue(BinaryReader reader, ref CostProfile cost)
        {
            reader.ReadBytes(BinarySize);
        }

        /// <summary>Writes one value of this type.</summary>
        internal virtual void WriteValue<T>(BinaryWriter writer, T value)
        {
            writer.Write(new byte[BinarySize]);
        }

        /// <summary>Reads one value from the binary form; by default through ReadValue.</summary>
        internal virtual void ReadFromBinary(BinaryReader reader, ref CostProfile cost)
        {
            ReadValue(reader, ref cost);
        }

        /// <summary>Writes one value to the binary form; by default through WriteValue.</summary>
        internal virtual void WriteToBinary<T>(BinaryWriter writer, T value)
        {
            WriteValue(writer, value);
        }

        /// <summary>Reads this type's value from a stream of cost profiles.</summary>
        internal void ReadFromStream(BinaryReader reader, ref CostProfile cost)
        {
            ReadFromBinary(reader, ref cost);
        }

        /// <summary>
        /// The cost types named by header flags, in the order given. Characters that name no
        /// type (such as '\0' padding) are skipped.
        /// </summary>
        internal static CostType[] FromFlags(char[] flags)
        {
            List<CostType> types = new List<CostType>();
            foreach (char flag in flags)
            {
                foreach (CostType type in all)
                {
                    if (type.HeaderFlag == flag)
                    {
                        types.Add(type);
                        break;
                    }
                }
            }
            return types.ToArray();
        }

        public static explicit operator int(CostType type)
        {
            return Array.IndexOf(all, type);
        }

        public static explicit operator CostType(int value)
        {
            if (value < 0 || value >= all.Length)
            {
                throw new ArgumentOutOfRangeException("value", "No cost type has number " + value);
            }
            return all[value];
        }

        public override string ToString()
        {
            return GetType().Name.Substring("CostType".Length);
        }
    }
}
