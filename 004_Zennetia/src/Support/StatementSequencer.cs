/*
 * Emits statements into one code list and checks that overlay layer statements come before end,
 * and that nothing else comes after them.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Zennetia.SyraLor.Compiler.Assembler;

namespace Support
{
	/// <summary>
	/// Validates ordering of code ling statements
	/// </summary>
	internal class StatementSequencer
	{
		private ArrayList _code;
		private CamStatement _lastByType;

		private int _lastTypeIndex = -1;

		public StatementSequencer(ArrayList code)
		{
			this._code = code;
		}

		/// <summary>
		/// Rank of each opcode: overlayLayer 0, end 1, any other -1.
		/// </summary>
		static List<OpCodes> types = new List<OpCodes>(new OpCodes[] { OpCodes.overlayLayer, OpCodes.end });

		public void Append(CamStatement line)
		{
			int origSize = _code.Count;
			line.Emit(this._code);

			// Statements that emit nothing leave the tracked state unchanged.
			if (this._code.Count > origSize)
			{
				OpCodes code = (OpCodes)this._code[origSize];

				int lastType = types.IndexOf(code);
				// For example, an unranked opcode after an overlay layer gives -1 < 0, so the
				// earlier overlay statement's ValidateOrder runs, and it throws.
				if (lastType < this._lastTypeIndex)
				{
					if (lastType >= 0)
					{
						line.ValidateOrder();
					}
					else
					{
						this._lastByType.ValidateOrder();
					}
				}

				this._lastTypeIndex = lastType;

				this._lastByType = line;
			}
		}
	}
}
