/*
 * A CAM statement made of an opcode and an argument list, given either as boxed numbers or as
 * ints. EncodedLength counts one slot for the opcode plus the argument slots. Emit writes the
 * opcode, then the arguments in reverse order.
 */
using System;
using Zennetia.SyraLor.Compiler.Assembler;
using System.Collections;

namespace Support
{
	class ArgumentInstruction : CamStatement
	{
		readonly object[] objectArguments;
		readonly int[] intArguments;

		public ArgumentInstruction(OpCodes opCode, object[] arguments)
		{
			this.OpCode = opCode;
			objectArguments = arguments;
		}
		
		public ArgumentInstruction(OpCodes opCode, params int[] arguments)
		{
			this.OpCode = opCode;
			intArguments = arguments;
		}

		/// <summary>
		/// Ints and floats count one slot each and doubles two, so the arguments {1, 2.0} give 1 +
		/// 1 + 2 = 4. Any other argument type throws.
		/// </summary>
		public override int EncodedLength
		{
			get
			{
				if (objectArguments != null)
				{
					int length = 1;
					foreach (Object argument in objectArguments)
					{
						if (argument is int || argument is float)
						{
							length++;
						}
						else if (argument is double)
						{
							length += 2;
						}
						else
						{
							throw new Exception("cam file parsing is broken");
						}
					}
					return length;
				}
				
				return intArguments.Length + 1;
			}
		}

		public override void Emit(ArrayList output)
		{
			output.Add((int)OpCode);
			
			if (objectArguments != null)
			{
				for (int i = objectArguments.Length; i > 0; i-- )
				{
					output.Add(objectArguments[i-1]);
				}
			}
			else
			{
				for (int i = intArguments.Length; i > 0; i--)
				{
					output.Add(intArguments[i - 1]);
				}
			}
		}
	}
}
