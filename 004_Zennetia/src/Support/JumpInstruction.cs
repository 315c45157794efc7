using System;
using System.Collections;
using Zennetia.SyraLor.Compiler.Assembler;

namespace Support
{
	/// <summary>
	/// Where a jump goes: a label name (the text of a CommentInstruction further on) or, when
	/// Distance is positive, the n-th comment marker after the jump. Address is filled in by
	/// CamCompilerBase.ResolveInstructions.
	/// </summary>
	internal class JumpTarget
	{
		public string LabelName;
		public int Distance;
		public int Address = -1;
	}

	/// <summary>
	/// The operand a conditional jump compares: its source text and the values the compiler
	/// resolved it to (parameter index first, then the compared value(s)).
	/// </summary>
	internal class OperandContext
	{
		public string Operand;
		public int[] Values = new int[0];
	}

	/// <summary>
	/// A jump in the style program. Encoded as the opcode, the compared operands (for conditional
	/// jumps) and the target address.
	/// </summary>
	internal class JumpInstruction : CamStatement
	{
		public JumpTarget Target = new JumpTarget();
		public OperandContext FieldContext = new OperandContext();
		private int operandCount;

		public JumpInstruction()
		{
			OpCode = OpCodes.jump;
		}

		public JumpInstruction(string labelName) : this()
		{
			Target.LabelName = labelName;
		}

		/// <summary>
		/// Sets the jump opcode and how many compared values follow the operand register.
		/// </summary>
		protected void EmitToRegister(OpCodes opCode, int index)
		{
			OpCode = opCode;
			operandCount = OpCode == OpCodes.jump ? 0 : index + 1;
		}

		public override int EncodedLength
		{
			get { return 2 + operandCount; }
		}

		public override void Emit(ArrayList output)
		{
			output.Add((int)OpCode);
			for (int i = 0; i < operandCount; i++)
			{
				output.Add(i < FieldContext.Values.Length ? FieldContext.Values[i] : 0);
			}
			output.Add(Target.Address);
		}
	}

	/// <summary>
	/// An icon taken from an image layer of the map instead of a file or resource.
	/// </summary>
	internal class LayerStatement : CamStatement
	{
		private readonly IconSymbol icon;

		public LayerStatement(IconSymbol icon)
		{
			this.icon = icon;
			OpCode = OpCodes.createSymbolFile;
		}

		public override int EncodedLength { get { return 6; } }

		public override void Emit(ArrayList output)
		{
			output.Add((int)OpCode);
			output.Add(icon.Layer);
			output.Add(icon.SymbolId);
			output.Add(CamElement.FloatToIntBits(icon.Width));
			output.Add(CamElement.FloatToIntBits(icon.Height));
			output.Add(CamElement.FloatToIntBits(icon.Scale));
		}
	}

	/// <summary>
	/// Writes a byte block as its length followed by the bytes packed four to an int.
	/// </summary>
	internal abstract class DataStatement : CamStatement
	{
		protected static int PackedLength(byte[] data)
		{
			return 1 + (data.Length + 3) / 4;
		}

		protected static void EmitBytes(ArrayList output, byte[] data)
		{
			output.Add(data.Length);
			for (int i = 0; i < data.Length; i += 4)
			{
				int value = 0;
				for (int j = 0; j < 4 && i + j < data.Length; j++)
				{
					value |= data[i + j] << (8 * j);
				}
				output.Add(value);
			}
		}
	}

	/// <summary>
	/// An icon from a file named in the string table (SymbolId) or from embedded image data.
	/// </summary>
	internal class IconStatement : DataStatement
	{
		private readonly IconSymbol icon;

		public IconStatement(IconSymbol icon)
		{
			this.icon = icon;
			OpCode = icon.ImageData != null ? OpCodes.createSymbolData : OpCodes.createSymbolFile;
		}

		public override int EncodedLength
		{
			get { return 6 + (icon.ImageData != null ? PackedLength(icon.ImageData) : 1); }
		}

		public override void Emit(ArrayList output)
		{
			output.Add((int)OpCode);
			output.Add(-1);
			output.Add(CamElement.FloatToIntBits(icon.Width));
			output.Add(CamElement.FloatToIntBits(icon.Height));
			output.Add(CamElement.FloatToIntBits(icon.Scale));
			output.Add(icon.IsHidden ? 1 : 0);
			if (icon.ImageData != null)
				EmitBytes(output, icon.ImageData);
			else
				output.Add(icon.SymbolId);
		}
	}

	/// <summary>
	/// A pattern brush made from embedded image data.
	/// </summary>
	internal class BrushHashInstruction : DataStatement
	{
		private readonly BrushElement brush;

		public BrushHashInstruction(BrushElement brush)
		{
			this.brush = brush;
			OpCode = OpCodes.createPatternBrush;
		}

		public override int EncodedLength { get { return 1 + PackedLength(brush.brushData); } }

		public override void Emit(ArrayList output)
		{
			output.Add((int)OpCode);
			EmitBytes(output, brush.brushData);
		}
	}

	/// <summary>
	/// A pattern brush read from a file named in the string table.
	/// </summary>
	internal class BrushIndexInstruction : CamStatement
	{
		private readonly BrushElement brush;

		public BrushIndexInstruction(BrushElement brush)
		{
			this.brush = brush;
			OpCode = OpCodes.createFilePatternBrush;
		}

		public override int EncodedLength { get { return 2; } }

		public override void Emit(ArrayList output)
		{
			output.Add((int)OpCode);
			output.Add(brush.brushIndex);
		}
	}
}
