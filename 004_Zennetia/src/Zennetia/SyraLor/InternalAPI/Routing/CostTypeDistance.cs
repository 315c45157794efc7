/*
 * Distance cost stored in binary cost profiles as a four-byte unsigned value, identified by header
 * flag 'D'.
 */
using System;
using System.IO;
using Support;

namespace Zennetia.SyraLor.InternalAPI.Routing
{
    /// <summary>
    /// Distance in metres.
    /// </summary>
    [Serializable]
    public class CostTypeDistance : CostType
    {
        internal CostTypeDistance(){}

        internal override int BinarySize
        {
            get{ return 4; }
        }

        internal override char HeaderFlag
        {
            get { return 'D'; }
        }

        internal override void ReadValue(BinaryReader reader, ref CostProfile result)
        {
            // The 32-bit stored value is widened into the 64-bit DistanceMeters field.
            result.DistanceMeters = Convert.ToUInt64( reader.ReadUInt32() );
        }

        internal override void WriteValue<T>(BinaryWriter writer, T value)
        {
            // Convert.ToUInt32 throws OverflowException for negative values or values above
            // uint.MaxValue, so distances of 5,000,000,000 metres cannot be written.
            writer.Write( Convert.ToUInt32( value ) );
        }
    }
}
