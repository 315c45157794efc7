/*
 * Describes a pen by style, width and color, and renders it as text or as a createPen instruction.
 */
using Zennetia.SyraLor;

namespace Support
{
	internal class PenCommand : CamElement
	{
		public int PenStyle;
		
		public float Width;
		
		public int Color;
		
		public PenCommand()
		{
			
		}
		
		public override string ToString()
		{
			return string.Format("PEN:{0},{1},{2}", PenStyle, Width, Color);
		}
		
		public override CamStatement ToInstruction()
		{
			// Width goes in as its float bit pattern, so all three arguments fit one int array.
			return new ArgumentInstruction(Zennetia.SyraLor.Compiler.Assembler.OpCodes.createPen, new int[]{PenStyle, CamElement.FloatToIntBits(Width), Color});
		}
	}
}
