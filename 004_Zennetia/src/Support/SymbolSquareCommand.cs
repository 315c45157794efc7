/*
 * Collects float and int point pairs for a square symbol and emits them as invariant-culture text
 * or as a createSymbolSquare instruction.
 */
using System;
using Zennetia.SyraLor;
using System.Text;
using System.Globalization;

namespace Support
{
	internal class SymbolSquareCommand : CamElement
	{
		private System.Collections.Generic.List<Zennetia.SyraLor.Pair<float, int>> points
			= new System.Collections.Generic.List<Zennetia.SyraLor.Pair<float, int>>();
		
		public SymbolSquareCommand()
		{
			
		}
		
		public void AddPoint(float first, int second)
		{
			points.Add(new Pair<float, int>(first, second));
		}
		
		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			builder.Append("SYMBOL:SQUARE:");
			points.ForEach(delegate(Pair<float, int> point)
			  {
				  // Invariant culture keeps the decimal separator a period whatever the current
				  // locale is.
				  builder.AppendFormat(CultureInfo.InvariantCulture, "{0},{1},", point.first, point.second);
			  });
			return builder.ToString();
		}
		
		public override CamStatement ToInstruction()
		{
			System.Collections.Generic.List<int> values = new System.Collections.Generic.List<int>();
			// Before the reversal, the list holds the point count and then each point's float bits
			// and int.
			values.Add(points.Count);
			points.ForEach(delegate(Pair<float, int> point)
			  {
				  values.Add(CamElement.FloatToIntBits(point.first));
				  values.Add(point.second);
			  });
			// Reversing flips the entire sequence. One point (1.5, 7) becomes 7, bits(1.5), 1,
			// which puts the count last.
			values.Reverse();
			return new ArgumentInstruction(Zennetia.SyraLor.Compiler.Assembler.OpCodes.createSymbolSquare, values.ToArray());
		}
	}
}
