using System;
using System.Drawing;

using System.Drawing.Drawing2D;

namespace Zennetia.SyraLor.ImageUtils
{
    using Rectangle = System.Drawing.Rectangle;
	/// <summary>
	/// Caches the icons used for drawing on the map.
	/// </summary>
    /// <remarks>Thread-safe.</remarks>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class IconCache
	{
		/// <summary>
		/// The number of pre-defined syralor icons.
		/// </summary>
		private const int last_icon = 259;
        /// <summary>
        /// Guards the lazy loading of built-in icons so that each resource is decoded only once,
        /// even when several threads ask for the same number.
        /// </summary>
        private static object sync_root = new object();
        /// <summary>
        /// Slots 0 through last_icon are reserved for built-in icons. Custom icons are appended
        /// from icon_count onward, and the array doubles in size when it fills.
        /// </summary>
        private static CachedIcon[] icons = new CachedIcon[512];
		private static int icon_count = last_icon + 1;
		/// <summary>
		/// This static method will ensure that an icon is loaded and that it is loaded only once.
		/// </summary>
		/// <param name="number">An Icon number referring to a pre-defined syralor icon.</param>
		/// <returns>A CachedIcon structure for the icon.</returns>
		private static CachedIcon LoadIcon( int number )
		{
			lock( sync_root )
			{
				// Custom icons are never loaded here, so a number above last_icon just returns
				// whatever is stored in its slot, which may be null.
				if (number<=last_icon && icons[number]==null) 
				{
					// Resource names are zero-padded to three digits, so icon 7 loads
					// "Zennetia.SyraLor.icons.007.bmp".
					string name="Zennetia.SyraLor.icons."+number.ToString("000")+".bmp";
					Bitmap b = new System.Drawing.Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(name));
					// MakeTransparent with no argument treats the colour of the bitmap's
					// lower-left pixel as transparent. The anchor scan depends on this, because it
					// looks for alpha above zero.
					b.MakeTransparent();
                    CachedIcon cd = new CachedIcon();
					cd.Picture=b;
                    // This is just an ugly workaround for crap icons ;-( 
                    if (number < 8)
                    {
                        // Icons 0 to 7 share a hotspot of (7,14), icons 8 to 15 share (2,12), and
                        // all other built-in icons use (8,8).
                        cd.HotspotX = 7;
                        cd.HotspotY = 14;
                    }
                    else if (number < 16)
                    {
                        cd.HotspotX = 2;
                        cd.HotspotY = 12;
                    }
                    else
                        cd.HotspotX = cd.HotspotY = 8;

                    // The anchors have to be computed before the icon is published into the array,
                    // so that other readers never see an icon without anchors.
                    SetIconBalloonAnchors(cd, cd.Picture, new Size(0,0));
					icons[number]=cd;
					icons[number].Width=b.Width;
					icons[number].Height=b.Height;
				}
				return icons[number];
			}  
		}
		
		/// <summary>
		/// Works out the anchor points that a balloon should start and finish at
		/// </summary>
        private static void SetIconBalloonAnchors(CachedIcon iconData, Bitmap anIcon, Size anOffset)
		{
			// Use colour to find the first visible pixel from each corner, moving diagonally inwards.
			// If they go out of bounds use an exception to exit the loop.

			// This is in the top-right
			try 
			{
                // Each corner walks diagonally inward until it reaches a non-transparent pixel,
                // and it also checks the pixel one step toward the centre horizontally. If the
                // walk runs off the bitmap, GetPixel throws and the anchor falls back to the
                // corner itself.
                iconData.NorthEastAnchor = new System.Drawing.Point(anIcon.Width-1, 0);
				Point movement = new Point(-1,1);
				while(true)
				{
					if ( anIcon.GetPixel(iconData.NorthEastAnchor.X, iconData.NorthEastAnchor.Y).A>0)
					{
						break;
					}
					// Checking the horizontal neighbour lets the walk stop on edges that the
					// diagonal step would otherwise skip over.
					if ( anIcon.GetPixel(iconData.NorthEastAnchor.X-1, iconData.NorthEastAnchor.Y).A>0)
					{
                        iconData.NorthEastAnchor.X--;
						break;
					}
                    iconData.NorthEastAnchor.Offset(movement);
				}
			}
			catch 
			{
                iconData.NorthEastAnchor = new System.Drawing.Point(anIcon.Width-1, 0);
			}
			// This is in the top-left

			try 
			{
                iconData.NorthWestAnchor = new System.Drawing.Point(0, 0);
				Point movement = new Point(1,1);
				while(true)
				{
					if ( anIcon.GetPixel(iconData.NorthWestAnchor.X, iconData.NorthWestAnchor.Y).A>0)
					{
						break;
					}
					if ( anIcon.GetPixel(iconData.NorthWestAnchor.X+1, iconData.NorthWestAnchor.Y).A>0)
					{
                        iconData.NorthWestAnchor.X++;
						break;
					}
                    iconData.NorthWestAnchor.Offset(movement);
				}
			}
			catch 
			{
				iconData.NorthWestAnchor = new System.Drawing.Point(0,0);
			}
			// This is in the bottom-right
			try 
			{
                iconData.SouthEastAnchor = new System.Drawing.Point(anIcon.Width-1, anIcon.Height-1);
				Point movement = new Point(-1,-1);
				while(true)
				{
					if ( anIcon.GetPixel(iconData.SouthEastAnchor.X, iconData.SouthEastAnchor.Y).A>0)
					{
						break;
					}
					if ( anIcon.GetPixel(iconData.SouthEastAnchor.X-1, iconData.SouthEastAnchor.Y).A>0)
					{
						iconData.SouthEastAnchor.X--;
						break;
					}
                    iconData.SouthEastAnchor.Offset(movement);
				}
			}
			catch 
			{
                iconData.SouthEastAnchor = new System.Drawing.Point(anIcon.Width-1, anIcon.Height-1);
			}
			// This is in the bottom-left
			try 
			{
                iconData.SouthWestAnchor = new System.Drawing.Point(0, anIcon.Height-1);
				Point movement = new Point(1,-1);
				while(true)
				{
					if ( anIcon.GetPixel(iconData.SouthWestAnchor.X, iconData.SouthWestAnchor.Y).A>0)
					{
						break;
					}
					if ( anIcon.GetPixel(iconData.SouthWestAnchor.X+1, iconData.SouthWestAnchor.Y).A>0)
					{
						iconData.SouthWestAnchor.X++;
						break;
					}
                    iconData.SouthWestAnchor.Offset(movement);
				}
			}
			catch
			{
                iconData.SouthWestAnchor = new System.Drawing.Point(0, anIcon.Height-1);
			}

            // The offset moves anchors that were found on a rotated copy back into the hotspot
            // frame of the unrotated icon. A zero offset leaves them unchanged.
            iconData.NorthEastAnchor = iconData.NorthEastAnchor + anOffset;
            iconData.NorthWestAnchor = iconData.NorthWestAnchor + anOffset;
            iconData.SouthEastAnchor = iconData.SouthEastAnchor + anOffset;
            iconData.SouthWestAnchor = iconData.SouthWestAnchor + anOffset;
		}

		public static void DrawIcon( Graphics g, int x, int y, int number, bool selection )
		{
			CachedIcon icon = LoadIcon(number);
			// Callers lock on the individual icon rather than sync_root, so drawing different
			// icons does not serialise. Anchor updates elsewhere do not take this lock.
			lock (icon)
			{
				g.DrawImage(icon.Picture, x-icon.HotspotX, y-icon.HotspotY);
				if (selection)
				{
					// The white frame is drawn on the icon's bounds and the black frame one pixel
					// outside it, so the selection stays visible on both light and dark maps.
					Rectangle r = Rectangle(number, x, y);
					g.DrawRectangle(Pens.White, r);
					r.Inflate(1,1);
					g.DrawRectangle(Pens.Black, r);
				}
			}
		}

		public static void DrawIcon(Graphics g, int x, int y, int number, float angle, bool selection)
		{
            Matrix m1 = new Matrix();
            // The rotation is about the map point, which is where the hotspot is drawn, so the
            // icon pivots around its hotspot.
            m1.RotateAt(angle, new System.Drawing.PointF(x, y));
            Matrix original = g.Transform;
            g.Transform = m1;
            DrawIcon(g, x, y, number, selection);
            // The caller's transform is restored so that later drawing on g is not rotated.
            g.Transform = original;
            original.Dispose();
            m1.Dispose();

            CachedIcon icon = LoadIcon(number);

            // At zero degrees the anchors are recomputed from the unrotated picture. This undoes
            // any offset left by an earlier rotated draw.
            if (angle == 0)
            {
                SetIconBalloonAnchors(icon, icon.Picture, new Size(0,0));
                return;
            }
            
            // The rotated copy keeps the original size, so any corners rotated outside that area
            // are clipped before the anchors are searched for.
            lock (icon)
            {
            Bitmap rotatedImage = new Bitmap(icon.Picture.Width, icon.Picture.Height);
            Graphics rotatedImageGraphics = Graphics.FromImage(rotatedImage);
            Matrix m2 = new Matrix();
            // Integer halves are used here, so for a 17x17 icon the pivot is (8,8).
            m2.RotateAt(angle, new System.Drawing.PointF((icon.Picture.Width/2), (icon.Picture.Height/2)));
            rotatedImageGraphics.Transform = m2;
            rotatedImageGraphics.DrawImage(icon.Picture, new PointF(0,0));

            // This changes the hotspot to the hotspot of the rotated icon. 
            //
            // If we were to draw this transformed icon rotated onto the original untransformed icon,
            // the hotspot will no longer be aligned to the corner. When the icon moves in the future,
            // the rotated icon will also move relative to the centre but that causes a bug where the 
            // arrow will not stay pointing in the same direction

            Point[] translatedHotSpot = { new Point(icon.HotspotX, icon.HotspotY) };
            m2.TransformPoints(translatedHotSpot);
            // Example: with the hotspot at (8,8) on a 16x16 icon the pivot equals the hotspot, so
            // the offset is zero.
            SetIconBalloonAnchors(icon, rotatedImage, new Size(icon.HotspotX-translatedHotSpot[0].X, icon.HotspotY-translatedHotSpot[0].Y));
            m2.Dispose();
            rotatedImageGraphics.Dispose();
            rotatedImage.Dispose();
            }
        }

		/// <summary>
		/// This method returns a copy of the image for the referenced icon.
		/// </summary>
		/// <param name="number">An Icon number referring to a pre-defined syralor or custom icon.</param>
		/// <returns>A System.Drawing.Image for the icon</returns>
		public static Image GetIcon(int number)
		{
			CachedIcon cd = LoadIcon(number);
			lock(cd)
			{
				// A clone is returned so the caller can dispose or modify it without affecting the
				// cached bitmap.
				return (Image)cd.Picture.Clone();
			}
		}

		/// <summary>
		/// This method returns a rectangle which represents the dimensions of the icon with the specified number.
		/// </summary>
		/// <param name="Icon">An Icon number referring to a pre-defined syralor or custom icon.</param>
        /// <param name="x">The x coordinate of the hotspot.</param>
        /// <param name="y">The y coordinate of the hotspot.</param>
		/// <returns>A System.Drawing.Rectangle representing the dimensions of the icon.</returns>
		public static Rectangle Rectangle( int Icon, int x, int y )
		{
			CachedIcon icon = LoadIcon(Icon);
			return new Rectangle(x-icon.HotspotX, y-icon.HotspotY, icon.Width, icon.Height);
		}

		/// <summary>
		/// This method loads an icon from a file into memory and then returns its index 
        /// for use by other members of the IconCache class.
		/// </summary>
		/// <param name="filename">The path to the icon on the hard drive.</param>
        /// <returns>An index for the icon in the icon cache</returns>
        /// <remarks>This method automatically sets the hotspot to be the center of the icon.</remarks>
		public static int LoadIcon(string filename)
		{
            using (Image anIcon = Image.FromFile(filename))
                return LoadIcon(new Bitmap(anIcon));
		}

        public static int LoadIcon(string filename, int hotspot_x, int hotspot_y)
        {
            using (Image anIcon = Image.FromFile(filename))
                return LoadIcon(new Bitmap(anIcon), hotspot_x, hotspot_y);
        }

        public static int LoadIcon(Image anIcon, int hotspot_x, int hotspot_y)
        {
            // This locks sync_root, the same lock used for built-in icons, because the array is replaced when it grows.
            lock (sync_root)
            {
                if (icon_count == icons.Length)
                {
                    // Doubling the capacity means 512 becomes 1024, keeping appends amortised.
                    CachedIcon[] icons_new = new CachedIcon[icons.Length * 2];
                    Array.Copy(icons, 0, icons_new, 0, icons.Length);
                    icons = icons_new;
                }   
                
                CachedIcon cd = new CachedIcon();
                cd.Picture = new Bitmap(anIcon);
                cd.Width = anIcon.Width;
                cd.Height = anIcon.Height;
                cd.HotspotX = hotspot_x;
                cd.HotspotY = hotspot_y;
                SetIconBalloonAnchors(cd, cd.Picture, new Size(0,0));
                icons[icon_count] = cd;
                // Returns the slot that was just filled, then advances the counter for the next
                // icon.
                return icon_count++;
            }	
        }

		public static int LoadIcon(Image anIcon)
		{
            // Integer division is used, so a 15x15 image gets its hotspot at (7,7).
            return LoadIcon(anIcon, anIcon.Width / 2, anIcon.Height / 2);
        }

        public static void ResetBalloonAnchors(int number)
        {
            CachedIcon icon = LoadIcon(number);
            // This discards anchors set with SetBalloonAnchor and any offset left by rotation.
            SetIconBalloonAnchors(icon, icon.Picture, new Size(0,0));
        }

        /// <summary>
        /// The coordinates are stored exactly as given, in the same frame as the automatically
        /// computed anchors.
        /// </summary>
        public static void SetBalloonAnchor(int number, int x, int y, BalloonLocation location)
        {
            CachedIcon icon = LoadIcon(number);

            switch(location)
            {
                case BalloonLocation.NorthEast:
                    icon.NorthEastAnchor.X = x;
                    icon.NorthEastAnchor.Y = y;
                    break;
                case BalloonLocation.NorthWest:
                    icon.NorthWestAnchor.X = x;
                    icon.NorthWestAnchor.Y = y;
                    break;
                case BalloonLocation.SouthEast:
                    icon.SouthEastAnchor.X = x;
                    icon.SouthEastAnchor.Y = y;
                    break;
                case BalloonLocation.SouthWest:
                    icon.SouthWestAnchor.X = x;
                    icon.SouthWestAnchor.Y = y;
                    break;
            }
        }

        public static System.Drawing.Point GetBalloonAnchor(int number, BalloonLocation location)
        {
            CachedIcon icon = LoadIcon(number);

            switch(location)
            {
                case BalloonLocation.NorthEast:
                    return icon.NorthEastAnchor;
                case BalloonLocation.NorthWest:
                    return icon.NorthWestAnchor;
                case BalloonLocation.SouthEast:
                    return icon.SouthEastAnchor;
                case BalloonLocation.SouthWest:
                    return icon.SouthWestAnchor;
            }
            // Any BalloonLocation value not matched above falls back to the north-west anchor.
            return icon.NorthWestAnchor;
        }

        class CachedIcon
        {
            public Bitmap Picture;
            public int Width;
            public int Height;
            public int HotspotX;
            public int HotspotY;

            public System.Drawing.Point NorthEastAnchor;
            public System.Drawing.Point NorthWestAnchor;
            public System.Drawing.Point SouthEastAnchor;
            public System.Drawing.Point SouthWestAnchor;
        }   
    }
}
