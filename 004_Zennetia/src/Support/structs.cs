/*
 * Declares two small value types: three public uints and two private ints.
 */
namespace Support
{
	internal struct UIntTriple
	{
		public uint First;
		public uint Second;
		public uint Third;
	}

	internal struct IntPair
	{
		private int _first;
		private int _second;
	}
}
