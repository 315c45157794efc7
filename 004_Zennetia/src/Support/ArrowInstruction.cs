/*
 * Turns an arrow's style, length and width into a text line or a createArrow instruction.
 */
using System;

using Zennetia.SyraLor.Compiler.Assembler;

namespace Support
{
	class ArrowInstruction:CamElement
	{
		public int Style;
		public float Length;
		public float Width;
		
		public override string ToString()
		{
			return String.Format("ARROW:{0},{1},{2}",Style,Length,Width);  
		}

		public override CamStatement ToInstruction()
		{
            // Length and width go through FloatToIntBits so they fit the int argument array.
            return new ArgumentInstruction(OpCodes.createArrow, new int[] { Style, CamElement.FloatToIntBits(Length), CamElement.FloatToIntBits(Width) });
            
		}
	}
}
