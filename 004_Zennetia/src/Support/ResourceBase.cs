using System.Collections;
using System;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Compiler.Assembler;

namespace Support
{
	internal class CamStatement
	{
		/// <summary>
		/// The location where the resource was written in the file.
		/// </summary>
		public int Position;

		/// <summary>
		/// The OpCode associated with the cube code.
		/// </summary>
		public OpCodes OpCode;

		/// <summary>
		/// Gets the number of code entries the statement emits
		/// </summary>
		public virtual int EncodedLength { get { throw new NotSupportedException(); } }

		/// <summary>
		/// The base class supports no emission; statements that can be sequenced override Emit and
		/// ValidateOrder.
		/// </summary>
		public virtual void Emit(ArrayList output) { throw new NotSupportedException(); }
		public virtual bool IsTerminal() { return false; }
		public virtual void ValidateOrder() { throw new NotSupportedException(); }
	}


	internal class OverlayLayerStatement : CamStatement
	{
		public int Source;
		public int Target;
		public int Flags;
		public RenderMode Mode;
		/// <summary>
		/// Per thread, and reset when a statement emits into another output list, so order is
		/// tracked within each compiled cam file alone.
		/// </summary>
		[ThreadStatic] private static RenderMode lastRenderMode;
		[ThreadStatic] private static ArrayList lastCode;

		/// <summary>
		/// Matches the five entries Emit adds: the opcode, source, target, flags and mode.
		/// </summary>
		public override int EncodedLength { get { return 5; } }

		public override void Emit(ArrayList code)
		{
			if (code != lastCode) { lastCode = code; lastRenderMode = 0; }
			// Equal modes are allowed; only a lower mode after a higher one fails.
			if (lastRenderMode > this.Mode)
				throw new InvalidCamFileException("OVERLAY LAYER statements must appear in RenderMode order");

			lastRenderMode = this.Mode;

			code.Add((int)OpCodes.overlayLayer);
			code.Add(Source);
			code.Add(Target);
			code.Add(Flags);

			code.Add((int)Mode);
		}

		/// <summary>
		/// Called by the sequencer when a layer statement falls out of place, and always fails.
		/// </summary>
		public override void ValidateOrder()
		{
			// Tracking which layer statements appear after the first 'non' layer statement...
			throw new InvalidCamFileException("OVERLAY LAYER statements must appear at the end of the cam file");
		}
	}
}
