/*
 * Holds the four values of a symbol dot and turns them into a createSymbolDot instruction, passing
 * Value as its float bit pattern and Flagged as 1 or 0; ToString lists the same values.
 */
namespace Support
{
    using System;

    using Zennetia.SyraLor.Compiler.Assembler;

    internal class SymbolDotItem : CamElement
    {
        public float Value;
        public int Row;
        public int Column;
        public bool Flagged;

        public SymbolDotItem()
        {
        }

        public override String ToString()
        {
            return String.Format("SYMBOL:DOT:{0},{1},{2},{3}", Value, Row, Column, Flagged);
        }

        public override CamStatement ToInstruction()
        {
            return new ArgumentInstruction(OpCodes.createSymbolDot, new[] { CamElement.FloatToIntBits(Value), Row, Column, Flagged ? 1 : 0 });
        }
    }
}
