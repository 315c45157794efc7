/*
 * Holds four 32-bit unsigned words, A, B, C and D, as one mutable value type.
 */
namespace LanraVia.Crypt.MD5
{
    #region private helper-structure

    internal struct ABCDStruct
    {
        public uint A;
        public uint B;
        public uint C;
        public uint D;
    }

    #endregion
}
