using System;
using Zennetia.SyraLor;

namespace Support
{
	/// <summary>
	/// Packs style parameter values: the program reads every parameter slot as the bit pattern of
	/// a float, so values are stored as the int with the same bits.
	/// </summary>
	internal class ParameterEncoder
	{
		private readonly MapStyle style;

		public ParameterEncoder(MapStyle style)
		{
			this.style = style;
		}

		public static int f2i(float value)
		{
			return BitConverter.ToInt32(BitConverter.GetBytes(value), 0);
		}

		public static float i2f(int value)
		{
			return BitConverter.ToSingle(BitConverter.GetBytes(value), 0);
		}
	}
}
