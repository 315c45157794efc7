/*
 * Cam elements carry an enabled flag and can turn themselves into an instruction; the base returns
 * none. CircleSymbol collects radius and colour pairs and encodes them as a createSymbolCircle
 * instruction.
 */
using System;
using Zennetia.SyraLor.Compiler.Assembler;

namespace Support
{
	class CamElement
	{
		public bool IsEnabled;

		public CamElement()
		{}

		public CamElement( bool enabled )
		{
			IsEnabled = enabled;
		}

		public virtual CamStatement ToInstruction()
		{
			return null;
		}

		public static int FloatToIntBits(float value)
		{
			return BitConverter.ToInt32(BitConverter.GetBytes(value), 0);
		}
	}

	class CircleSymbol : CamElement
	{
		System.Collections.Generic.List<Zennetia.SyraLor.Pair<float, int>> points = new System.Collections.Generic.List<Zennetia.SyraLor.Pair<float, int>>();
		
		public CircleSymbol()
		{
		}

		public void AddPoint( float radius, int color )
		{
			points.Add(new Zennetia.SyraLor.Pair<float, int>(radius,color));
		}

		public override string ToString()
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			builder.Append("SYMBOL:CIRCLE:");
			// Invariant culture keeps '.' as the radius decimal separator.
			points.ForEach(delegate(Zennetia.SyraLor.Pair<float, int> point) { builder.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "{0},{1},",point.first, point.second);} );
			return builder.ToString();
		}

		public override CamStatement ToInstruction()
		{
			System.Collections.Generic.List<int> values = new System.Collections.Generic.List<int>();
			values.Add( points.Count );
			// Radii are stored as raw float bits next to their colours.
			points.ForEach(delegate(Zennetia.SyraLor.Pair<float, int> point) { values.Add(CamElement.FloatToIntBits(point.first)); values.Add(point.second); } );
			// After reversal the count comes last: two points give c2, r2, c1, r1, 2.
			values.Reverse();
			return new ArgumentInstruction(OpCodes.createSymbolCircle, values.ToArray());
		}
	}
}
