/*
 * Builds a conditional jump instruction from a field name, a compare value and an operator string,
 * then emits it. EmitJump picks the opcode from Operator and IsForward, so set both before calling
 * it.
 */
using Zennetia.SyraLor.Compiler.Assembler;

namespace Support
{
	internal class ConditionEmitter : JumpInstruction
	{
		public bool IsNegated;
		JumpInstruction m_operandJump;
		public bool IsForward;
		public string CompareValue;
		public string FieldName;
		public string Operator = "!=";

		public ConditionEmitter ( string FieldName, string CompareValue )
		{
			FieldContext.Operand = FieldName;
			this.FieldName = FieldName;
			this.CompareValue = CompareValue;
		}

		/// <summary>
		/// Copies only CompareValue from Other, so Operator falls back to its default of "!=".
		/// </summary>
		public ConditionEmitter ( string FieldName, ConditionEmitter Other )
		{
			FieldContext.Operand = FieldName;
			CompareValue = Other.CompareValue;
			this.FieldName = FieldName;
		}

		public CamStatement CreateValueOperand ()
		{
			// Each call replaces m_operandJump, so only the latest operand is kept.
			m_operandJump = new JumpInstruction ();
			m_operandJump.FieldContext.Operand = CompareValue;
			return m_operandJump;
		}

		public CamStatement ToValueOperand ()
		{
			return new CommentInstruction ( CompareValue );
		}

		public CamStatement ToFieldOperand ()
		{
			return new CommentInstruction ( FieldName );
		}

		public CamStatement CreateValueOperand ( string Value )
		{
			m_operandJump = new JumpInstruction ();
			m_operandJump.FieldContext.Operand = Value;
			return m_operandJump;
		}

		public void EmitJump ()
		{
			int index = 1;

			// Forward jumps use the opcode for the condition itself. The other branch uses the
			// inverse opcode, so ">" maps to jumple_f.
			if ( IsForward )
			{
				switch ( Operator )
				{
				// This is the only operator that passes 2 instead of 1 to EmitToRegister.
				case "<=<":
					OpCode = OpCodes.jumpb_f;
					index = 2;
					break;

				case ">":
					OpCode = OpCodes.jumpg_f;
					break;

				case "<":
					OpCode = OpCodes.jumpl_f;
					break;

				case "<=":
					OpCode = OpCodes.jumple_f;
					break;

				case ">=":
					OpCode = OpCodes.jumpge_f;
					break;

				case "==":
					OpCode = OpCodes.jumpe_f;
					break;

				case "!=":
					OpCode = OpCodes.jumpne_f;
					break;
				}
			}
			else
			{
				switch ( Operator )
				{
				case "<=<":
					OpCode = OpCodes.jumpnb_f;
					index = 2;
					break;

				case ">":
					OpCode = OpCodes.jumple_f;
					break;

				case "<":
					OpCode = OpCodes.jumpge_f;
					break;

				case "<=":
					OpCode = OpCodes.jumpg_f;
					break;

				case ">=":
					OpCode = OpCodes.jumpl_f;
					break;

				case "==":
					OpCode = OpCodes.jumpne_f;
					break;

				case "!=":
					OpCode = OpCodes.jumpe_f;
					break;
				}
			}

			// An operator that matches no case leaves OpCode as it was.
			EmitToRegister ( OpCode, index );
		}
	}
}
