/*
 * Reads and writes a time cost as a 4-byte float, marked 'T' in headers.
 */
using System;
using System.IO;

using Support;

namespace Zennetia.SyraLor.InternalAPI.Routing
{
    /// <summary>
    /// A CostType that holds the time in seconds.
    /// </summary>
    [Serializable]
    public class CostTypeTime : CostType
    {
        internal CostTypeTime()
        { }     
        
        internal override int BinarySize
        {
            get { return 4; }
        }

        internal override char HeaderFlag
        {
            get { return 'T'; }
        }

        unsafe internal override void ReadValue(BinaryReader stream, ref CostProfile cost)
        {            
            // Convert.ToUInt64 rounds to the nearest integer with halves going to even, so 12.5
            // becomes 12 and 13.5 becomes 14. Negative values that round below zero throw
            // OverflowException.
            cost.TimeSeconds = Convert.ToUInt64(stream.ReadSingle ());          
        }

        unsafe internal override void WriteValue<T>(BinaryWriter stream, T value)
        {
            stream.Write(Convert.ToSingle(value));
        }
    }
}
