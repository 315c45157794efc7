namespace Support
{
	using System.Collections;

	/// <summary>
	///     Statement holding a single tagged integer value.
	/// </summary>
	internal class TaggedIntegerElement : CamStatement
	{
		/// <summary>
		///     The integer value written after the tag.
		/// </summary>
		public int Value;

		/// <summary>
		///     Gets the number of entries this statement emits.
		/// </summary>
		public override int EncodedLength
		{
			// Always two entries, matching the tag and the value added by Emit.
			get { return 2; }
		}

		/// <summary>
		///     Emits the tag and the value.
		/// </summary>
		/// <param name="buffer">The buffer.</param>
		public override void Emit(ArrayList buffer)
		{
			// The tag goes first, so a reader sees it before the value.
			buffer.Add(70);
			buffer.Add(Value);
		}
	}
}
