/*
 * Serves as the shared base for map implementations. Subclasses supply the projection, rendering,
 * zoom and coordinate conversion through abstract members, and this class derives the map scale,
 * bounding boxes and zoom limits from them and draws overlay text onto rendered bitmaps.
 * DisplayScale reads and writes displayEngine, so a subclass must assign that field before the
 * property is used. MinZoom and MaxZoom go through ZoomEngine. The static drawing helpers share
 * one lock, so text measurement and drawing run one call at a time across all map instances.
 */
using System;
using System.Drawing;

using Zennetia.SyraLor;
using Zennetia.SyraLor.Repositories;
using Zennetia.SyraLor.Internal;

namespace Support
{
	internal abstract class MapBase : IMap, IDisposable
	{
		private const int MinCopyrightArea = 90000;
		/// <summary>
		/// Holds the DisplayScale value that MapScale and the label font size depend on.
		/// </summary>
		protected MapViewState displayEngine;
		protected MapViewState zoomEngine;
		
		public abstract double Heading { get; set; }
		public abstract bool Satellite { get; set; }
		public abstract string SatelliteLayerName { get; set; }
		public abstract string[] Layers { get; set; }
		
		internal abstract BasemapLayer BasemapLayer { get; set; }
		internal abstract ILocationGrid Projection { get; }
		
		public abstract MapPerspective Perspective { get; set; }
		
		public abstract Image GetMap();
		public abstract Image GetMap(bool isAsync, MapProgress progressDelegate, out bool done);
		public abstract bool Busy { get; }
		public abstract void CancelAsync();
		public abstract void LatLontoXY(out int x, out int y, LatLon loc);
		public abstract LatLon XYtoLatLon(int x, int y);
		public abstract LatLon Center { get; set; }
		internal abstract bool IsReady { get; set; }
		public abstract Size Size { get; set; }
		public abstract bool Projected { get; set; }
		public abstract bool Contains(LatLon aPoint);

		public abstract void ZoomToBoundingBox(BoundingBox abox, int buffer);
		internal abstract void FitBoundingBox(BoundingBox box, int buffer, ref LatLon center, ref double zoom);

		public abstract double Zoom { get; set; }
		public abstract double PixelSizeMiles { get; }
		public abstract double PixelSizeMeters { get; }
		public abstract bool SetProperty(string name, object prop_value);

		public abstract IMapRenderer Renderer { get; set; }
		public abstract MapQuality MapQuality { get; set; }
		public abstract MapStyle Style { get; set; }
		public abstract string StyleName { get; set; }
		public abstract bool RenderLabels { get; set; }
		public abstract bool IsTiled { get; set; }
		
		internal abstract void Invalidate();
		
		public abstract MapViewState ZoomEngine { get; }
		
		public abstract string[] AvailableLayers { get; }
		
		protected object SyncRoot = new object();
		protected Font LabelFont = new Font("Arial", 9, FontStyle.Bold, GraphicsUnit.Pixel);
		protected string LicenseText = SyraLorLicense.BrandingText;
		
		/// <summary>
		/// Static, so it serializes GDI+ text calls across every MapBase instance, not just one
		/// map.
		/// </summary>
		private static readonly object drawLock = new object();
		/// <summary>
		/// The integer literal supplies the alpha bits, and the mask keeps only Navy's RGB bits, so
		/// the background is a translucent navy.
		/// </summary>
		private static readonly Brush copyrightBackgroundBrush = new SolidBrush(Color.FromArgb(1677721600 | Color.Navy.ToArgb() & 0xffffff));
		private static readonly Font buildBannerFont = new Font("Arial", 8, FontStyle.Regular);
		private static readonly Font trialFontLarge = new Font("Arial", 25, FontStyle.Bold);
		private static readonly Font trialFontSmall = new Font("Arial", 12, FontStyle.Bold);
		private static readonly Font betaFont = new Font("Arial", 40, FontStyle.Bold);
		private static readonly Font unreleasedFont = new Font("Arial", 32, FontStyle.Bold);
		private static readonly SolidBrush betaBrush = new SolidBrush(Color.FromArgb(64, Color.Black));
		private static readonly SolidBrush unreleasedBrush = new SolidBrush(Color.FromArgb(32, Color.Black));
		private static readonly SolidBrush unreleasedLightBrush = new SolidBrush(Color.FromArgb(32, Color.WhiteSmoke));
		
		internal bool IsEnabled = true;
		
		public double MapScale {
			get {
				// The result is the view width divided by the pixel width, divided by 1.113 for a
				// MercatorMap projection, then multiplied by DisplayScale. With a double width of
				// zero the division yields infinity rather than throwing.
				double circumference = 40075000 * Math.Cos(Zennetia.SyraLor.MathUtil.ToRadians(34.0));
				double baseWidth = circumference / 18000;
				double viewWidth = baseWidth * Zoom;
				double pixels = Size.Width;
				double scale = viewWidth / pixels;
				if (Projection is MercatorMap)
				{
					scale /= 1.113;
				}
				return scale * DisplayScale;
			}
		}
		
		public int DisplayScale {
			get {
				return displayEngine.DisplayScale;
			}
			set {
				// Values below 1 are rejected before any state changes, so the label font is never
				// rebuilt at size zero.
				if (value < 1)
				{
					throw new ArgumentException("Invalid value for DisplayScale. DisplayScale should be greater than 0.");
				}
				displayEngine.DisplayScale = value;
				// The label font is rebuilt to scale with DisplayScale. For example, a scale of 2
				// gives an 18-pixel font.
				LabelFont = new Font("Arial", 9 * displayEngine.DisplayScale, FontStyle.Bold, GraphicsUnit.Pixel);
			}
		}

		public BoundingBox GetBoundingBox() 
		{
			return XYtoBoundingBox(0, 0, Size.Width, Size.Height);
		}

		public BoundingBox XYtoBoundingBox(int x1, int y1, int x2, int y2) 
		{
			return ComputeBoundingBox(x1, y1, x2, y2, Projection);
		}

		/// <summary>
		/// Converts the four corners of a pixel rectangle to locations and adds each valid one to
		/// the box, so corners outside the grid are skipped. The midpoint is checked last, and if
		/// it falls outside the box built from the corners, P1 and P2 are swapped. For example,
		/// (0,0,800,600) adds four corners and then tests (400,300).
		/// </summary>
		internal static BoundingBox ComputeBoundingBox(int x1, int y1, int x2, int y2, ILocationGrid grid) 
		{
			double cos = Math.Cos(grid.MinLatitude * Math.PI / 180.0);
			double sin = Math.Sin(grid.MinLatitude * Math.PI / 180.0);
			int left = Math.Min(x1, x2);
			int top = Math.Min(y1, y2);
			int right = Math.Max(x1, x2);
			int bottom = Math.Max(y1, y2);
			Point[] points = new Point[] {
				new Point(left, top),
				new Point(left, bottom),
				new Point(right, top),
				new Point(right, bottom),
				new Point((left + right) / 2, (top + bottom) / 2)
			};
			BoundingBox box = new BoundingBox();
			bool centerInside = false;
			for (int index = 0; index < points.Length; index++) 
			{
				int x = points[index].X;
				int y = points[index].Y;
				points[index].X = (int)(cos * x - sin * y);
				points[index].Y = (int)(sin * x + cos * y);
				// The lookup uses x and y as read before the rotation above.
				LatLon location = grid.GetCellCenter(x, y);
				// The midpoint is the last entry. It is only tested against the box and never
				// added, and the loop ends here.
				if (index == points.Length - 1) 
				{
					centerInside = box.Contains(location);
					break;
				} 
				else if (location.IsValid) 
				{
					box.Add(location);
				}
			}
			if (!centerInside) 
			{
				LatLon swap = box.P1;
				box.P1 = box.P2;
				box.P2 = swap;
			}
			return box;
		}

		public virtual double MinZoom {
			get {
				return ZoomEngine.MinZoom;
			}
			set {
				// Values outside the range are silently ignored rather than rejected, so MinZoom
				// always stays below MaxZoom.
				if (value >= 0.001 && value < MaxZoom) 
				{
					ZoomEngine.MinZoom = value;
				}
			}
		}

		public virtual double MaxZoom {
			get {
				return ZoomEngine.MaxZoom;
			}
			set {
				// MaxZoom is capped at 18000 and must stay above MinZoom. An out-of-range value
				// leaves the current limit unchanged.
				if (value <= 18000.0 && value > MinZoom) 
				{
					ZoomEngine.MaxZoom = value;
				}
			}
		}
		
		private static void DrawCenteredString(string text, RectangleF bounds, Graphics graphics, Font font, Brush brush) 
		{
			using (StringFormat format = new StringFormat()) 
			{
				format.FormatFlags = 0;
				format.Alignment = StringAlignment.Center;
				format.LineAlignment = StringAlignment.Center;
				format.Trimming = StringTrimming.Character;
				format.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None;
				// Centers the text both ways and disables hotkey-prefix processing, so an
				// ampersand in the text is drawn literally.
				format.SetDigitSubstitution(0, StringDigitSubstitute.User);
				lock (drawLock) 
				{
					graphics.DrawString(text, font, brush, bounds, format);
				}
			}
		}
		
		internal static void DrawWatermark(Size size, Graphics graphics) 
		{
			if (Settings.WatermarksEnabled) 
			{
				bool drawn = false;
				RectangleF bounds = new RectangleF(0.0f, 0.0f, size.Width, size.Height);
				string betaText;
				// The beta and trial texts can both be drawn onto the same image. The later checks
				// run only when neither was drawn.
				if (Settings.IsBeta && !SyraLorLicense.IsBeta) 
				{
					betaText = string.Format("Beta\n{0}", Settings.Version);
					DrawCenteredString(betaText, bounds, graphics, betaFont, betaBrush);
					drawn = true;
				}
				if (SyraLorLicense.IsTrial) 
				{
					// Truncates the remaining days and adds one, so 0.5 days left shows 1.
					int daysLeft = (int)SyraLorLicense.TrialTimeRemaining.TotalDays + 1;
					string trialText = string.Format("SYRALOR TRIAL\r\n{0} DAYS REMAIN\r\nNO COMMERICAL USE\r\nwww.zennetia.com", daysLeft);
					// The watermark grows more opaque as the trial ends. With 30 days left, alpha
					// is 30 + 7 = 37, and with 1 day left it is 30 + 225 = 255.
					int alpha = 30 + (int)(7.5 * (31 - daysLeft));
					Color color = Color.FromArgb(alpha << 24 | Color.Blue.ToArgb() & 0xffffff);
					Brush trialBrush = new SolidBrush(color);
					try {
						// A large font is used only when the image is wider than 300 pixels.
						DrawCenteredString(trialText, bounds, graphics, size.Width > 300 ? trialFontLarge : trialFontSmall, trialBrush);
					} finally {
						// This per-call brush is disposed here, unlike the shared static brushes.
						if (trialBrush != null) trialBrush.Dispose();
					}
					drawn = true;
				}
				if (!drawn && !Settings.IsRelease) 
				{
					string unreleasedText = "Unreleased GB";
					Brush watermarkBrush = unreleasedBrush;
					// A lighter brush is used when the current thread's repository is a
					// GeoStreamRepository.
					if (Repository.CurrentThreadRepository is GeoStreamRepository) 
					{
						watermarkBrush = unreleasedLightBrush;
					}
					DrawCenteredString(unreleasedText, bounds, graphics, unreleasedFont, watermarkBrush);
					drawn = true;
				}
				// Reached only when no beta, trial or unreleased text was drawn, because the
				// unreleased branch sets drawn.
				if (!drawn && !Settings.IsObfuscated) 
				{
					string obfuscationText = "GB not obfuscated";
					DrawCenteredString(obfuscationText, bounds, graphics, unreleasedFont, unreleasedBrush);
				}
			}
		}
		
		internal static void DrawCopyright(string copyrightFormat, Bitmap bitmap, Graphics graphics, string attribution, Font font) 
		{
			Size size = bitmap.Size;
			// Drawn only when the area exceeds 90000 pixels. For example, 300×300 is skipped and
			// 301×300 is drawn.
			if (size.Width * bitmap.Size.Height > 90000) 
			{
				string yearText = "© " + DateTime.Now.Year;
				string text = string.Format(copyrightFormat ?? SyraLorLicense.BrandingText, yearText, attribution);
				lock (drawLock) 
				{
					SizeF textSize = graphics.MeasureString(text, font);
					// The background rectangle is anchored to the bottom-right corner and padded 6
					// pixels past the measured text. The text itself sits 3 pixels in from the
					// right edge.
					graphics.FillRectangle(copyrightBackgroundBrush, (int)(bitmap.Width - (textSize.Width + 6.0f)), (int)(bitmap.Height - (textSize.Height + 3.0f)), (int)(textSize.Width + 6.0f), (int)(textSize.Height + 6.0f));
					graphics.DrawString(text, font, Brushes.White, bitmap.Width - (textSize.Width + 3.0f), bitmap.Height - (textSize.Height + 2.0f));
				}
			}
		}
		
		internal static void DrawBuildBanner(Bitmap bitmap, Graphics graphics) 
		{
			string text;
			// Test builds take precedence over SDK builds. For any other build, no banner is
			// drawn.
			if (SyraLorLicense.IsTest)
			{
				text = "For testing only.";
			}
			else if (SyraLorLicense.IsSdk)
			{
				text = "For development only.";
			}
			else
			{
				text = null;
			}
			
			if (text != null)
			{
				lock (drawLock)
				{
					SizeF textSize = graphics.MeasureString(text, buildBannerFont);
					// The banner is drawn at the left edge, 2 pixels above the bottom of the
					// bitmap.
					graphics.DrawString(text, buildBannerFont, Brushes.Black, 0f, (bitmap.Size.Height - (textSize.Height + 2f)));
				}
			}
		}
		
		public void Dispose()
		{
			DisposeResources(true);
			// Releases through DisposeResources first, then tells the garbage collector not to run
			// a finalizer for this object.
			GC.SuppressFinalize(this);
		}
		
		/// <summary>
		/// Subclasses override this to release their own resources. The base version does nothing.
		/// </summary>
		protected virtual void DisposeResources(bool disposing) {}
	}
}
