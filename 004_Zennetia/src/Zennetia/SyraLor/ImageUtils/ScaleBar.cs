using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Web;
using Support;

namespace Zennetia.SyraLor.ImageUtils
{
	#region Scale Bar

	///  <summary> 
	///  ScaleBar generates an image of a scale bar that can be plotted on a map.
	///  By using a white font and setting the color of the white pixels in the map
	///  image to transparent, you can overlay the scale bar any where on the map.
	///  </summary>
	public class ScaleBar
	{
		///  <summary>
		///  Initializes a new instance of the ScaleBar class that draws its text with the given font.
		///  </summary>
		///  <param name="font">A Font to use when drawing the text on the image.</param>
		public ScaleBar(Font font)
		{
			// Init runs in both constructors so the near and far units looked up in GetImage
			// always have an abbreviation in _abbrev.
			_font = font;
			Init();
		}
		public ScaleBar()
		{
			_font = new Font("Arial", 7.0F, FontStyle.Regular);
			Init();
		}

		private Font _font = new Font("Arial", 7.0F, FontStyle.Regular);

		private Dictionary<DistanceUnit, string> _abbrev = new Dictionary<DistanceUnit,string>();

		/*-------------------*/
		///  <summary> 
		///  Set up the default abbreviations of the distance units.
		///  </summary>
		/*-------------------*/
		private void Init()
		{
			_abbrev[DistanceUnit.DEGREES] = "deg";
			_abbrev[DistanceUnit.FEET] = "ft";
			_abbrev[DistanceUnit.KILOMETERS] = "km";
			_abbrev[DistanceUnit.METERS] = "m";
			_abbrev[DistanceUnit.MILES] = "mi";
			_abbrev[DistanceUnit.NAUTICAL_MILES] = "nm";
			_abbrev[DistanceUnit.RADIANS] = "rad";
			_abbrev[DistanceUnit.YARDS] = "yrd";
		}

		/*-------------------*/
		///  <summary> 
		///  Set the distance unit abbreviation to be used.
		///  </summary>
		///  <param name="unit">A DistanceUnit.</param>
		///  <param name="abbreviation">A string containing the new abbreviation for the distance unit.</param>
		/*-------------------*/
		public void SetUnitAbbreviation (DistanceUnit unit,  string abbreviation)
		{
			_abbrev[unit] = abbreviation;
		}

		/// <summary>
		/// Every GetImage call overwrites these, choosing yards and meters or miles and kilometers
		/// from the span shown. Concurrent calls on one instance share these fields and _fontBrush.
		/// </summary>
		private DistanceUnit _nearUnit = DistanceUnit.MILES;
	    private DistanceUnit _farUnit = DistanceUnit.KILOMETERS;

		/*-------------------*/
		///  <summary> 
		///  Draw a scale for a range of image pixels.
		///  </summary>
		///  <param name="unitsPerPixel">A double corresponding to distance/image pixel.</param>
		///  <param name="g">A Graphics object.</param>
		///  <param name="startPixelX">An int corresponding to start pixel X value.</param>
		///  <param name="startPixelY">An int corresponding to start pixel Y value.</param>
		///  <param name="pixelLength">An int corresponding to length of range in pixels.</param>
		///  <param name="lineHeight">altitude of thick vertical line objects.</param>
		///  <param name="isAbove">Whether to draw the text above.</param>
		/*-------------------*/
		private void drawRange (
            double                       unitsPerPixel,
            System.Drawing.Graphics      g,
            int                          startPixelX,
            int                          startPixelY,
            int                          pixelLength,
            int                          lineHeight,
            bool                         isAbove
            )
		{
			double imageDistance = unitsPerPixel * pixelLength;

			//check to see if we can make a single scale using nice numbers

			Array scales = new double[] {
			                            	0.3, 0.1,
			                            	0.5, 0.2,
			                            	0.51, 0.5,
			                            	0.7, 0.2,
			                            	0.9, 0.4,
			                            	2.0, 0.5,
			                            	5.0, 1.0,
			                            	8.0, 2.0,
			                            	15.0, 4.0,
			                            	20.0, 5.0,
			                            	50.0, 10.0,
			                            	80.0, 20.0,
			                            	100.0, 25.0,
			                            	200.0, 50.0,
			                            	500.0, 100.0,
			                            	1000.0, 200.0,
			                            	1500.0, 500.0,
			                            	3000.0, 1000.0,
			                            	5000.0, 2000.0,
			                            	20000.0, 4000.0
			                            };

			double nextUnit = (double) scales.GetValue(1);
			// The array is walked one element at a time. nextUnit ends as the element just after
			// the first entry greater than imageDistance, or 4000 when none is. Example: an
			// imageDistance of 3.0 first falls below 5.0, giving steps of 1.0.
			for (int i = 0; i < (scales.Length - 1); i++) {
				nextUnit = (double) scales.GetValue(i + 1);
				if (imageDistance < (double) scales.GetValue(i)) {
					break;
				}
			}

			// scaleUnits is how many label steps span the bar, and unitPixels is the pixels per
			// step. Example: pixelLength 150 with imageDistance 3.0 gives three steps of 50
			// pixels.
			double scaleUnits = imageDistance / nextUnit;
			double unitPixels = pixelLength / scaleUnits;
			double labelValue = nextUnit;
			// The first tick sits one step in from the start, so no zero label is drawn.
			double startOffset = startPixelX + unitPixels;

			System.Globalization.NumberFormatInfo localeFormat = new System.Globalization.NumberFormatInfo();
			// Steps below one get one decimal place, so labels such as 0.1 do not round to 0.
			if (nextUnit < 1.0) {
				localeFormat.NumberDecimalDigits = 1;
			} else {
				localeFormat.NumberDecimalDigits = 0;
			}

			// Go by the code, not the name. With isAbove false the tick rises from the line and
			// the label sits above it; with isAbove true both hang just below the line.
			int lineTop = startPixelY + 1;
			if (!isAbove) {
				lineTop = startPixelY - lineHeight;
			}
			// The cast drops a partial last step, so no tick passes the end of the bar. A span
			// under one step draws nothing.
			for (int i = 0; i < (int) scaleUnits; i++) {
				string labelText = labelValue.ToString(localeFormat);
				SizeF labelStringSize = g.MeasureString(labelText, _font);
				int above = (int) labelStringSize.Height + 1;
				if (isAbove) {
					above = -1;
				}
				// Shifting left by the text width right-aligns each label so it ends at its tick.
				g.DrawString(labelText, _font, _fontBrush, (float) startOffset - (labelStringSize.Width - 1.0F), startPixelY - (float) above);
				g.FillRectangle(_fontBrush, (int) startOffset, lineTop, 1, lineHeight);
				startOffset = startOffset + unitPixels;
				labelValue = labelValue + nextUnit;
			}
		}

		private Brush _fontBrush;
		/*-------------------*/
		///  <summary> 
		///  Get an image that contains a scale bar preconfigured with the current colors and scale in miles and kilometers.
		///  </summary>
		///  <param name="pixelsize">A double corresponding to size of image pixels in miles.</param>
		///  <param name="width">An int corresponding to width of image to generate.</param>
		///  <param name="height">An int corresponding to height of image to generate.</param>
		///  <param name="bground">A Color corresponding to background image color.</param>
		///  <param name="text">A Color corresponding to color for scale bar lines and text.</param>
		///  <returns>A System.Drawing.Image object containing the generated image.</returns>
		/*-------------------*/
		public System.Drawing.Image GetImage(double pixelsize, int width, int height, System.Drawing.Color bground, System.Drawing.Color text)
		{
			// A new brush is made on each call and kept in a field because drawRange paints with
			// it. The previous one is released first.
			if (_fontBrush != null) {
				_fontBrush.Dispose();
			}
			_fontBrush = new SolidBrush(text);
			Brush textBrush = _fontBrush;
			Bitmap bm = BitmapFactory.CreateBitmap(width, height);

			using (Graphics g = Graphics.FromImage(bm)) {
				g.FillRectangle(new SolidBrush(bground), 0, 0, width, height);
				int lineMidpointY = height / 2;
				// These are measured with the units left by the previous call (miles and
				// kilometers on the first), before the units are chosen below.
				SizeF labelNearStringSize = g.MeasureString(_abbrev[_nearUnit], _font);
				SizeF labelFarStringSize = g.MeasureString(_abbrev[_farUnit], _font);
				int labelWidth = Math.Max((int) labelNearStringSize.Width, (int) labelFarStringSize.Width);
				// Labels start at x 3, and the bar runs from labelWidth + 6 to 3 pixels short of
				// the right edge. Example: width 200 and labelWidth 12 give a bar from 18 to 197
				// and an effectiveWidth of 179.
				int effectiveWidth = width - (labelWidth + 9);

				// pixelsize is in miles, so a span under 0.12 miles (about 211 yards) switches to
				// yards and meters.
				double rangeMiles = pixelsize * effectiveWidth;
				if (rangeMiles < 0.12) {
					_nearUnit = DistanceUnit.YARDS;
					_farUnit = DistanceUnit.METERS;
				}
				else {
					_nearUnit = DistanceUnit.MILES;
					_farUnit = DistanceUnit.KILOMETERS;
				}
				string nearLabel = _abbrev[_nearUnit];
				string farLabel = _abbrev[_farUnit];

				int fontHeight = _font.Height;
				g.DrawString(nearLabel, _font, textBrush, 3, lineMidpointY - fontHeight);
				g.DrawString(farLabel, _font, textBrush, 3, lineMidpointY);
				g.FillRectangle(textBrush, labelWidth + 6, lineMidpointY, width - (labelWidth + 9), 1);
				// This is the start tick, 12 pixels tall and centred on the line.
				g.FillRectangle(textBrush, labelWidth + 6, lineMidpointY - 6, 1, 12);
				// Each range gets the pixel size converted into its own unit. The near unit is
				// labelled above the line and the far unit below it.
				drawRange(MathUtil.ConvertUnits(pixelsize, DistanceUnit.MILES, _nearUnit), g, (labelWidth + 6), lineMidpointY, effectiveWidth, 5, /*isAbove*/ false);
				drawRange(MathUtil.ConvertUnits(pixelsize, DistanceUnit.MILES, _farUnit), g, (labelWidth + 6), lineMidpointY, effectiveWidth, 5, /*isAbove*/ true);
			}
			return bm;
		}
		#endregion
	}
}
