/*
 * Holds a color as either an index or ARGB components, and emits it as text or as a one-argument
 * assembler instruction.
 */
using Zennetia.SyraLor;

namespace Support
{
	internal class ColorCommand : CamElement
	{
		public int Red;
		
		public int Blue;
		
		public int Green;
		
		public int ColorIndex = -1;
		
		public int Alpha = 255;
		
		public ColorCommand()
		{
			
		}
		
		public override string ToString()
		{
			if (ColorIndex != -1) {
				return string.Format("COLOR:{0}", ColorIndex);
			}
			return string.Format("COLOR:{0},{1},{2},{3}", new object[]{Red, Blue, Green, Alpha});
		}
		
		public override CamStatement ToInstruction()
		{
			if (ColorIndex == -1) {
				int argb = 0;
				try {
					// Without an index, the components pack one byte each as alpha, red, green,
					// blue; for example Alpha 255, Red 1, Green 2, Blue 3 gives 0xFF010203.
					argb = (Alpha << 24) + (Red << 16) + (Green << 8) + Blue;
				} catch {
				}
				return new ArgumentInstruction(Zennetia.SyraLor.Compiler.Assembler.OpCodes.createColor, new int[]{argb});
			}
			return new ArgumentInstruction(Zennetia.SyraLor.Compiler.Assembler.OpCodes.createColorParam, new int[]{ColorIndex});
		}
	}
}
