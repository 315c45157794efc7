/*
 * Defines a parameter attribute that records an unmanaged marshalling type, plus an optional
 * element subtype and fixed size, and converts it into a System.Reflection.Emit UnmanagedMarshal
 * descriptor.
 */
using System;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Reflection.Emit;

namespace Support
{
    [AttributeUsage(AttributeTargets.Parameter, Inherited = false, AllowMultiple = false)]
    internal class MarshalHintAttribute : Attribute
    {
        private UnmanagedType m_Value;
        public int SizeConst;
        public UnmanagedType ArraySubType = (UnmanagedType)80;

        public MarshalHintAttribute(UnmanagedType unmanagedType)
        {
            m_Value = unmanagedType;
        }

        public UnmanagedType Value
        {
            get
            {
                return m_Value;
            }
        }

        /// <summary>
        /// Safe arrays and pointer arrays take ArraySubType, and by-value arrays and strings take
        /// SizeConst; every other type maps directly from the stored value.
        /// </summary>
        internal UnmanagedMarshal ToUnmanagedMarshal()
        {
            switch (m_Value)
            {
                case UnmanagedType.SafeArray:
                    return UnmanagedMarshal.DefineSafeArray(ArraySubType);
                case UnmanagedType.ByValArray:
                    return UnmanagedMarshal.DefineByValArray(SizeConst);
                case UnmanagedType.ByValTStr:
                    return UnmanagedMarshal.DefineByValTStr(SizeConst);
                case UnmanagedType.LPArray:
                    return UnmanagedMarshal.DefineLPArray(ArraySubType);
            }
            return UnmanagedMarshal.DefineUnmanagedMarshal(m_Value);
        }
    }
}
