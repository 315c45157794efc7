/*
 * Cost type marked with header flag 'A' that stores a cost in 4 bytes. Reading widens an unsigned
 * 32-bit value into the profile's AbstractValue.
 */
using System;
using System.IO;
using Support;

namespace Zennetia.SyraLor.InternalAPI.Routing
{
    [Serializable]
    public class CostTypeAbstract : CostType
    {
        internal CostTypeAbstract()
        {
        }

        internal override int BinarySize { get { return 4; } }

        internal override char HeaderFlag { get { return 'A'; } }

        internal override void ReadFromBinary(BinaryReader reader, 
            ref CostProfile costProfile)
        {
            costProfile.AbstractValue = Convert.ToUInt64 (reader.ReadUInt32());
        }
        
        internal override void WriteToBinary<T>(BinaryWriter writer, 
            T value)
        {
            // Convert.ToUInt32 throws OverflowException for negative values and for values above
            // uint.MaxValue.
            writer.Write (Convert.ToUInt32 (value));
        }
    }
}
