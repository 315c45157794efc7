/*
 * Holds font settings and turns them into a text line or a createFont instruction with five
 * integer arguments.
 */
using System;

using System.Text;
using Zennetia.SyraLor.Compiler.Assembler;

namespace Support
{
	class FontInstruction:CamElement
	{
		public int FontId;
		public bool IsBold;
		public bool IsItalic;
		public float Size;
		public int OffsetX;
		public int OffsetY;

		public override string ToString()
		{
			
			return "FONT:" + FontId + "," + IsItalic + "," + IsBold + "," + Size + "," + OffsetX + "," + OffsetY;  
		}

		public override CamStatement ToInstruction()
		{
            // Style is a bit set: bold adds 1 and italic adds 2, so bold italic gives 3.
            int fontStyle = 0;
            if (IsBold == true)
                fontStyle |= 1;
            if (IsItalic == true)
                fontStyle |= 2;
            // Reinterprets the float's bytes as an int, keeping its exact bit pattern instead of
            // rounding.
            int size = BitConverter.ToInt32(BitConverter.GetBytes(Size), 0);
            return new ArgumentInstruction(OpCodes.createFont, new int[] { FontId, fontStyle, size, OffsetX, OffsetY });
           
		}
	}
}
