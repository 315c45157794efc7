/*
 * Statement that only carries comment text: it has zero encoded length and Emit writes nothing.
 */
using System.Collections;
using Zennetia.SyraLor.Compiler.Assembler;

namespace Support
{
	class CommentInstruction : CamStatement
	{
		public string comment;

		public override int EncodedLength
		{
			get
			{
				return 0;
			}
		}

		public override void Emit(ArrayList output)
		{
		}

		public CommentInstruction(string text)
		{
			comment = text;
		}
	}
}
