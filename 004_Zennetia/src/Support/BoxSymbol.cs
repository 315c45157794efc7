using System;
using Zennetia.SyraLor.Compiler.Assembler;

namespace Support
{
	/// <summary>
	/// A box symbol.
	/// </summary>
	internal class BoxSymbol:CamElement{
		/// <summary>
		/// The left edge of the box.
		/// </summary>
		public int Left;
		/// <summary>
		/// The top edge of the box.
		/// </summary>
		public int Top;
		/// <summary>
		/// The width of the box.
		/// </summary>
		public float Width;
		/// <summary>
		/// The height of the box.
		/// </summary>
		public float Height;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="BoxSymbol"/> class.
		/// </summary>
		public BoxSymbol(){
		}
		#region Overridden methods
		/// <summary>
		/// Returns a <see cref="System.String"/> that represents the current <see cref="BoxSymbol"/>.
		/// </summary>
		/// <returns>A <see cref="System.String"/> that represents the current <see cref="BoxSymbol"/>.</returns>
		public override string ToString()
		{
			// The float sizes use the current culture when turned into text, so the decimal
			// separator can vary.
			return "SYMBOL:BOX:"+this.Left+","+this.Top+","+this.Width+","+this.Height;
		}
		#endregion
		/// <summary>
		/// Creates the instruction for this symbol.
		/// </summary>
		public override CamStatement ToInstruction(){
			// The instruction takes only ints, so width and height are passed as their float bit
			// patterns rather than rounded values.
			return new ArgumentInstruction(OpCodes.createShieldBox,this.Left,this.Top,CamElement.FloatToIntBits(this.Width),CamElement.FloatToIntBits(this.Height));
		}
	}
}
