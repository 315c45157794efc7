/*
 * Each Match method fills a fresh ScanState with start, end and step values, a current position
 * and a threshold, then returns what Scan reports for the bitmap. The methods differ only in those
 * numbers. ColorOverlay lets one 32-bit pixel be read either as an int or as its four bytes.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Support
{
	internal class ScanState
	{
		public int StartX;
		public int StartY;
		public int StartZ;
		public int EndX;
		public int CurrentX = 1;
		public int EndY;
		public int CurrentY = 1;
		public int StepX;
		public int StepY;
		public int StepZ;
		public int Threshold;

		/// <summary>
		/// CurrentY and Threshold are left unchanged, so callers run this first and then overwrite
		/// CurrentX.
		/// </summary>
		public void SetAll (int value) {
			this.StartX = this.StartY = this.StartZ = this.EndX = this.CurrentX = this.EndY = this.StepX = this.StepY = this.StepZ = value;
		}
	}

	internal partial class PatternScanner
	{
		public static Boolean MatchStartBlock (Bitmap bitmap, int offset) {
			ScanState model = new ScanState();
			model.SetAll(1);
			model.CurrentX = offset;
			// For offset 10, this gives CurrentX 10 and CurrentY 18, with every other field at 1.
			model.CurrentY = offset + 8;
			return Scan(bitmap, model);
		}
		public static Boolean MatchEndBlock (Bitmap bitmap, int offset) {
			ScanState model = new ScanState();
			model.SetAll(1);
			model.CurrentX = offset;
			model.StartY = model.EndX = model.EndY = model.StepY = 2;
			model.CurrentY = offset + 12;
			return Scan(bitmap, model);
		}
		public static Boolean MatchReverseBlock (Bitmap bitmap, int offset) {
			ScanState model = new ScanState();
			model.SetAll(-1);
			model.CurrentX = offset;
			model.CurrentY = offset - 8;
			return Scan(bitmap, model);
		}
		public static Boolean MatchSolidBlock (Bitmap bitmap) {
			ScanState model = new ScanState();
			model.SetAll(-1);
			model.StartY = model.EndX = model.EndY = model.StepY = 0;
			model.CurrentX = 4;
			model.Threshold = 127;
			return Scan(bitmap, model);
		}
		public static Boolean MatchFullFrame (Bitmap bitmap) {
			ScanState model = new ScanState();
			// SetAll is not called here, so CurrentY keeps its default of 1.
			model.StartX = model.StartY = model.StartZ = -1;
			model.EndX = model.CurrentX = model.EndY = 0;
			model.StepX = model.StepY = model.StepZ = 1;
			model.Threshold = 127;
			return Scan(bitmap, model);
		}
		
		
		/// <summary>
		/// Blue is byte 0 and Alpha is byte 3, so on a little-endian machine Argb reads 0xAARRGGBB.
		/// </summary>
		[StructLayout(LayoutKind.Explicit)]
		internal struct ColorOverlay
		{
			[FieldOffset(0)]
			public Byte Blue;
			[FieldOffset(1)]
			public Byte Green;
			[FieldOffset(2)]
			public Byte Red;
			[FieldOffset(3)]
			public Byte Alpha;
			[FieldOffset(0)]
			public int Argb;
			
			/*-------------------*/
			public Color AsColor {
				get {
					// Alpha is dropped, so the result is always opaque.
					return Color.FromArgb((int) Red, (int) Green, (int) Blue);
				}
			}
		}
	}
}
