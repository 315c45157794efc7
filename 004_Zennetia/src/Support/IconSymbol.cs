/*
 * Holds an icon symbol's drawing data and turns it into a string key and one of three statements
 * for the cam output.
 */
using System;
using Zennetia.SyraLor.Compiler.Assembler;

namespace Support
{
	internal class IconSymbol : CamElement
	{
		public int SymbolId;
		public byte[] ImageData;
		public int ResourceId;
		public float Width;
		public float Height;
		public bool IsHidden;
		public int Layer = -1;
		public float Scale = 1f;

		string CalcHash(byte[] data)
		{
			// Lowercase hex MD5 of the bytes, so identical images give identical keys.
			return BitConverter.ToString(new System.Security.Cryptography.MD5CryptoServiceProvider().ComputeHash(data)).Replace("-", String.Empty).ToLower();
		}

		public override string ToString()
		{
			if (ImageData != null)
			{
				// With image data the key uses size, scale and the hash instead of the ids.
				return string.Format("SYMBOL:ICON:{0},{1},{2},{3}", Width, Height, Scale, CalcHash(ImageData));
			}
			else
			{
				return string.Format("SYMBOL:ICON:{0},{1},{2},{3},{4},{5},{6}", SymbolId, ImageData, ResourceId, Layer, Width, Height, Scale);
			}
		}

		/// <summary>
		/// Layer wins first, then a nonzero ResourceId, else a plain icon statement.
		/// </summary>
		public override CamStatement ToInstruction()
		{
			if (Layer != -1)
			{
				return new LayerStatement(this);
			}

			if (ResourceId != 0)
			{
				return new ArgumentInstruction(OpCodes.createSymbolResource, new int[] { ResourceId });
			}

			return new IconStatement(this);
		}
	}
}
