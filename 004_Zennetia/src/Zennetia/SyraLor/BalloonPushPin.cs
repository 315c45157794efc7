/*
 * Draws a map pushpin with a callout balloon that shows its name and, optionally, a multi-line
 * address or other information text, and detects clicks on the icon or the balloon. The address
 * comes either from a reverse geocode of the pin's location or from a supplied geocode result, and
 * is formatted into the Information text. Rendering happens in two steps that share state through
 * fields. DisplayName measures the text, picks a free corner around the icon through the
 * RenderContext's Test and Place calls, and computes the anchor triangle; DisplayBalloon then
 * paints from those fields, so it must run after DisplayName in the same render. When a balloon
 * with information does not fit, the information is dropped or the balloon is forced into the
 * north-east corner, and HitTest checks the icon rectangle and the last painted balloon box.
 */
using System.Windows.Forms;
using Zennetia.SyraLor.Addresses;
using Zennetia.SyraLor.ImageUtils;

namespace Zennetia.SyraLor
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;

    /// <summary>
    /// A pushpin that displays a balloon with it's name and address.
    /// </summary>
    [Serializable]
    public class BalloonPushPin : DirectionalPushPin, IMapMouseHandler
    {
        const int BaseRadius = 5;
        const int InformationOffset = 5;

        /// <summary>
        /// Pixel gap between the end of the anchor and the near edge of the balloon, used as the
        /// offset in every corner position.
        /// </summary>
        const int AnchorGap = 10;

        /// <summary>
        /// Gates reverse geocoding: when false, LoadAddressAtLocation only records the location and
        /// leaves the address and Information untouched.
        /// </summary>
        bool _loadAddress;

        /// <summary>
        /// The location of the balloon that is tried first.
        /// </summary>
        public BalloonLocation PreferredLocation;

        string _name;

        /// <summary>
        /// The additional information shown in the balloon.
        /// </summary>
        public string Information;

        /// <summary>
        /// Top-left pixel position of the balloon as chosen by TryBalloonLocation; reset to 0,0
        /// when no corner is found.
        /// </summary>
        int _balloonLeft;
        int _balloonTop;
        /// <summary>
        /// Measured size of the full balloon text, rounded up to whole pixels; _namesize holds the
        /// name alone and sets the height of the title band.
        /// </summary>
        SizeF _size;
        System.Drawing.Rectangle _rect;
        /// <summary>
        /// Text actually drawn, built by DisplayName; it stays null until the first layout, which
        /// makes DisplayBalloon draw nothing.
        /// </summary>
        System.Text.StringBuilder _txt;
        /// <summary>
        /// The ShowInformation value saved before DisplayName may switch it off to shorten the
        /// balloon; both drawing methods restore it in their finally blocks.
        /// </summary>
        bool _former;
        SizeF _namesize;
        /// <summary>
        /// Three corners of the anchor triangle: the anchor point on the icon and two points on the
        /// balloon edge.
        /// </summary>
        Point[] _pts;
        /// <summary>
        /// Rectangle of the last painted balloon, used by HitTest when DetectBalloonClick is set;
        /// it is empty until the balloon has been painted, so it matches no click before then.
        /// </summary>
        internal System.Drawing.Rectangle BalloonBox;

        bool _showBalloon = true;
        bool _showInformation = true;
        Point _anchorPoint = new Point(0, 0);
        Font _font = new Font("Arial", 8f, FontStyle.Regular);
        Color _informationBlockColor = Color.White;
        Color _titleBlockColor = Color.LightGray;
        Color _textStringColor = Color.Black;
        Color _borderColor = Color.Black;
        bool _autoAbbreviate = true;

        /// <summary>
        /// BinaryFormatter does not run field initializers, so after deserialization this handler
        /// is null until the MapMouseEventsHandler getter makes a new one.
        /// </summary>
        [NonSerialized]
        MapMouseEventsHandler _mouseHandler = new MapMouseEventsHandler();

        /// <summary>
        /// Leaves location, name and address unset; only the field initializers run.
        /// </summary>
        internal BalloonPushPin()
        {
        }

        /// <summary>
        /// Constructs a balloon pushpin and optionally loads the address at the location.
        /// </summary>
        /// <param name="location">The location of the pushpin.</param>
        /// <param name="loadAddress">If true the address at the location will be loaded.</param>
        public BalloonPushPin(LatLon location, bool loadAddress) : base(location)
        {
            _loadAddress = loadAddress;

            // The lookup runs here in the constructor rather than on first use of Address.
            if (loadAddress)
                LoadAddressAtLocation();

        }

        /// <summary>
        /// Constructs the pushpin and automatically calls GeoCoder.ReverseGeoCodeFull() on the location.
        /// </summary>
        /// <param name="location">The location of the pushpin.</param>
        public BalloonPushPin(LatLon location) : this (location, true)
        {
        }

        /// <summary>
        /// Constructs the pushpin by using the already existing name and location.
        /// </summary>
        /// <param name="name">The name of the pushpin.</param>
        /// <param name="location">The location of the pushpin.</param>
        public BalloonPushPin(string name, LatLon location) : this(location)
        {
            // The chain through this(location) has already set _loadAddress to true, so the reload
            // below reverse-geocodes the Location assigned here; the name is set last and is not
            // derived from the address.
            Location = new LatLon(location);
            LoadAddressAtLocation();
            _name = name;
        }
        /// <summary>
        /// Constructs the pushpin by using the already existing name and address.
        /// </summary>
        /// <param name="name">The name of the pushpin.</param>
        /// <param name="address">The location of the pushpin.</param>
        public BalloonPushPin(string name, GeocodeAddress address)
            : base(address.Location)
        {
            Location = new LatLon(address.Location);
            _loadAddress = true;

            // The street becomes the single name entry of the Address; the remaining fields are
            // copied across one to one.
            _addr = new Address
                    {
                        Country = address.Country,
                        City = address.City,
                        ExtendedNameInfo = new[] {new Address.NameInfo(address.Street)},
                        Number = address.Number,
                        PostalCode = address.PostalCode,
                        Region = address.Region,
                        SubRegions = address.Subregions,
                    };

            LoadAddress(_addr);
            // Recording the location the address belongs to stops the Address getter from
            // geocoding over the supplied address until Location changes; because _loadAddress is
            // true, a later move does trigger a lookup.
            _addressLocation = Location;
            _name = name;
        }

        /// <summary>
        /// Specifies that we need PreLabelling, Labelling and PostLabelling stages during rendering
        /// </summary>
        public override RenderMode RequiredRendermodes
        {
            // Render uses all three stages: layout in PreLabelling and painting in PostLabelling
            // for AlwaysOnTop pins, and both in Labelling otherwise.
            get { return RenderMode.PreLabelling | RenderMode.Labelling | RenderMode.PostLabelling; }
        }

        /// <summary>
        /// Gets or sets the name of the pushpin.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        /// <summary>
        /// Whether the balloon part of the pushpin is shown (just the Icon)
        /// </summary>
        public bool ShowBalloon
        {
            get { return _showBalloon; }
            set { _showBalloon = value; }
        }
        /// <summary>
        /// Whether additional information is shown in the balloon
        /// </summary>
        public bool ShowInformation
        {
            get { return _showInformation; }
            set { _showInformation = value; }
        }

        /// <summary>
        /// Returns the anchor point ("drop point") of the balloon.
        /// </summary>
        public Point AnchorPoint
        {
            // Set by DisplayName; stays 0,0 until the first layout.
            get { return _anchorPoint; }
        }

        LatLon _addressLocation;
        Address _addr;

        /// <summary>
        /// Returns the address of the balloon pushpin.
        /// </summary>
        public Address Address
        {
            get
            {
                // Reloads lazily when Location no longer matches the location the address was
                // loaded for; with _loadAddress false the reload only records the location and the
                // old address is returned.
                if (Location != _addressLocation) LoadAddressAtLocation();
                return _addr;
            }
        }

        /// <summary>
        /// Loads the address of the current location.
        /// </summary>
        private void LoadAddressAtLocation()
        {
            // Recorded before the gate below so that, even with loading disabled, the getter does
            // not retry on every call for the same location.
            _addressLocation = Location;

            if (!_loadAddress) 
                return;

            var geocode = GeoCoder.ReverseGeoCodeFull(Location);

            // A null geocode result clears the address, but LoadAddress then leaves Information as
            // it was.
            _addr = geocode != null ? geocode.Address : null;

            LoadAddress(_addr);
        }

        private void LoadAddress(Address address)
        {
            if (address != null)
            {
                StructuredAddressData structuredAddress = address.GetStructuredAddress();
                System.Collections.Generic.IEnumerable<string> lines = AddressFormatter.Default.GetLines(structuredAddress, string.Empty);
                // The formatter's lines are joined with newlines, so each address line becomes one
                // line of balloon text.
                Information = string.Join("\n", new System.Collections.Generic.List<string>(lines).ToArray());
            }
        }

        /// <summary>
        /// The font to use for the text of the balloon
        /// </summary>
        public Font RenderFont
        {
            // Used both to measure and to draw, so a change takes effect at the next layout.
            get { return _font; }
            set { _font = value; }
        }
        /// <summary>
        /// The color of the top background part
        /// </summary>
        public Color InformationBackgroundColor
        {
            get { return _informationBlockColor; }
            set { _informationBlockColor = value; }
        }
        /// <summary>
        /// The color of the bottom background part
        /// </summary>
        public Color TitleBackgroundColor
        {
            get { return _titleBlockColor; }
            set { _titleBlockColor = value; }
        }
        /// <summary>
        /// The text color
        /// </summary>
        public Color TextColor
        {
            get { return _textStringColor; }
            set { _textStringColor = value; }
        }
        /// <summary>
        /// The color of the border and the anchor
        /// </summary>
        public Color BorderColor
        {
            get { return _borderColor; }
            set { _borderColor = value; }
        }

        /// <summary>
        /// Whether the name will automatically be shortened to fit in with the rest of the balloon
        /// </summary>
        public bool AutoAbbreviate
        {
            get { return _autoAbbreviate; }
            set { _autoAbbreviate = value;}
        }

        /// <summary>
        /// Fallback icon rectangle used when IconCache.Rectangle returns an empty one: the icon
        /// image is centred on px, py, so a 20x30 icon at 100,100 yields 90,85,20,30; the image is
        /// disposed once its size is read.
        /// </summary>
        static System.Drawing.Rectangle CreateRectangle(int icon, int px, int py)
        {
            Image im = IconCache.GetIcon(icon);
            var rc = new
                     System.Drawing.Rectangle(px - im.Width/2, py - im.Height/2, im.Width, im.Height);
            im.Dispose();
            return rc;
        }


        /// <summary>
        /// Finds a corner around the icon rectangle for a balloon of the given size, reserves it in
        /// the RenderContext and stores its top-left in _balloonLeft and _balloonTop; it returns
        /// the corner, or the -1 sentinel with 0,0 when nothing fits. North positions put the
        /// balloon's bottom anchorLength plus AnchorGap above the icon top: for rect.Top 100,
        /// anchorLength 12 and height 40 the top is 100-12-10-40 = 38. East positions start at
        /// rect.Right; west ones end at rect.Left.
        /// </summary>
        private BalloonLocation TryBalloonLocation(IMap map, RenderContext rc, SizeF balloonSize, System.Drawing.Rectangle rect, int anchorLength, bool forcedPlace)
        {
            BalloonLocation autoLocation = (BalloonLocation) (-1);
            const int offset = AnchorGap;

            // A map smaller than the balloon plus its margins cannot hold it anywhere; without
            // forcing the method gives up at once, while a forced call carries on to the tests.
            if (map.Size.Width < balloonSize.Width + 5 || map.Size.Height < balloonSize.Height + offset + anchorLength)
            {
                if (!forcedPlace)
                {
                    _balloonLeft = _balloonTop = 0;
                    return autoLocation;
                }
            }


            // The preferred corner is tried first; AlwaysOnTop skips the overlap test there, so
            // that corner is taken even if it covers other labels.
            switch (PreferredLocation)
            {
                case BalloonLocation.NorthEast:
                    if (AlwaysOnTop ||
                        rc.Test(rect.Right, rect.Top - anchorLength - offset - (int) balloonSize.Height,
                                (int) balloonSize.Width, (int) balloonSize.Height, 0))
                    {
                        rc.Place(rect.Right, rect.Top  - anchorLength - offset - (int) balloonSize.Height,
                                 (int) balloonSize.Width, (int) balloonSize.Height, 0);
                        _balloonTop = rect.Top  - anchorLength - offset - (int) balloonSize.Height;
                        _balloonLeft = rect.Right;
                        return BalloonLocation.NorthEast;
                    }
                    break;
                case BalloonLocation.NorthWest:
                    if (AlwaysOnTop ||
                        rc.Test(rect.Left - (int) balloonSize.Width, rect.Top - anchorLength - offset - (int) balloonSize.Height,
                                (int) balloonSize.Width, (int) balloonSize.Height, 0))
                    {
                        rc.Place(rect.Left - (int) balloonSize.Width, rect.Top - anchorLength - offset - (int) balloonSize.Height,
                                 (int) balloonSize.Width, (int) balloonSize.Height, 0);
                        _balloonTop = rect.Top - anchorLength - offset - (int) balloonSize.Height;
                        _balloonLeft = rect.Left - (int) balloonSize.Width;
                        return BalloonLocation.NorthWest;
                    }
                    break;
                case BalloonLocation.SouthEast:
                    if (AlwaysOnTop ||
                        rc.Test(rect.Right, rect.Bottom + anchorLength + offset, (int) balloonSize.Width, (int) balloonSize.Height, 0))
                    {
                        rc.Place(rect.Right, rect.Bottom + anchorLength + offset, (int) balloonSize.Width,
                                 (int) balloonSize.Height, 0);
                        _balloonTop = rect.Bottom + anchorLength + offset;
                        _balloonLeft = rect.Right;
                        return BalloonLocation.SouthEast;
                    }
                    break;
                case BalloonLocation.SouthWest:
                    if (AlwaysOnTop ||
                        rc.Test(rect.Left - (int) balloonSize.Width, rect.Bottom + anchorLength + offset,
                                (int) balloonSize.Width, (int) balloonSize.Height, 0))
                    {
                        rc.Place(rect.Left - (int) balloonSize.Width, rect.Bottom + anchorLength + offset, (int) balloonSize.Width,
                                 (int) balloonSize.Height, 0);
                        _balloonTop = rect.Bottom + anchorLength + offset;
                        _balloonLeft = rect.Left - (int) balloonSize.Width;
                        return BalloonLocation.SouthWest;
                    }
                    break;
            }

            // Fallback order is NorthEast, NorthWest, SouthEast, SouthWest, each taken only if
            // Test finds it free.
            if (rc.Test(rect.Right, rect.Top - anchorLength - offset - (int) balloonSize.Height, (int) balloonSize.Width,
                        (int) balloonSize.Height, 0))
            {
                rc.Place(rect.Right, rect.Top  - anchorLength - offset - (int) balloonSize.Height, (int) balloonSize.Width,
                         (int) balloonSize.Height, 0);
                _balloonTop = rect.Top - anchorLength - offset - (int) balloonSize.Height;
                _balloonLeft = rect.Right;
                return BalloonLocation.NorthEast;
            }
            if (rc.Test(rect.Left - (int) balloonSize.Width, rect.Top - anchorLength - offset - (int) balloonSize.Height,
                        (int) balloonSize.Width, (int) balloonSize.Height, 0))
            {
                rc.Place(rect.Left - (int) balloonSize.Width, rect.Top - anchorLength - offset - (int) balloonSize.Height,
                         (int) balloonSize.Width, (int) balloonSize.Height, 0);
                _balloonTop = rect.Top - anchorLength - offset - (int) balloonSize.Height;
                _balloonLeft = rect.Left - (int) balloonSize.Width;
                return BalloonLocation.NorthWest;
            }
            if (rc.Test(rect.Right, rect.Bottom + anchorLength + offset, (int) balloonSize.Width,
                        (int) balloonSize.Height, 0))
            {
                rc.Place(rect.Right, rect.Bottom + anchorLength + offset, (int) balloonSize.Width, (int) balloonSize.Height,
                         0);
                _balloonTop = rect.Bottom + anchorLength + offset;
                _balloonLeft = rect.Right;
                return BalloonLocation.SouthEast;
            }
            if (rc.Test(rect.Left - (int) balloonSize.Width, rect.Bottom + anchorLength + offset, (int) balloonSize.Width,
                        (int) balloonSize.Height, 0))
            {
                rc.Place(rect.Left - (int) balloonSize.Width, rect.Bottom + anchorLength + offset, (int) balloonSize.Width,
                         (int) balloonSize.Height, 0);
                _balloonTop = rect.Bottom + anchorLength + offset;
                _balloonLeft = rect.Left - (int) balloonSize.Width;
                return BalloonLocation.SouthWest;
            }


            // A forced call puts the balloon at NorthEast even when it overlaps, so it never
            // returns the sentinel.
            if (forcedPlace)
            {
                rc.Place(rect.Right, rect.Top - anchorLength - offset - (int)balloonSize.Height,
                         (int)balloonSize.Width, (int)balloonSize.Height, 0);
                _balloonTop = rect.Top - anchorLength - offset - (int) balloonSize.Height;
                _balloonLeft = rect.Right;
                return BalloonLocation.NorthEast;
            }
            
            _balloonTop = _balloonLeft = 0;
            return autoLocation;
        }

        /// <summary>
        /// Corner picked by the last DisplayName, or the -1 sentinel while no corner has been
        /// found.
        /// </summary>
        BalloonLocation _displayLocation;

        /// <summary>
        /// Where was the balloon rendered
        /// </summary>
        public BalloonLocation DisplayLocation
        {
            get { return _displayLocation; }
        }


        /// <summary>
        /// Lays out the balloon without drawing it: builds the text, measures it, picks and
        /// reserves a corner, and computes the anchor triangle into the fields that DisplayBalloon
        /// paints from.
        /// </summary>
        void DisplayName(Graphics graphics, IMap map, RenderContext rc)
        {
            // Maximum text width before wrapping: half the map width, but 150 pixels on maps
            // narrower than 300; an 800-pixel map allows 400.
            int halfBalloonWidth = map.Size.Width < 300 ? 150 : (map.Size.Width/2);

            if(!ShowBalloon)
                return;

            _rect = IconCache.Rectangle(Icon, px, py);
            if (_rect.Width == 0 || _rect.Height == 0)
                _rect = CreateRectangle(Icon, px, py);

            // Distance from the pin point to the centre of the icon rectangle: for py 200, a
            // rectangle top of 170 and a height of 40 it is 200-170-20 = 10, and 0 for a rectangle
            // centred on the pin.
            int anchorLength = py - _rect.Y - _rect.Height/2;
            var autoLocation = (BalloonLocation) (-1);

            // Resetting these fields keeps text and sizes from an earlier render out of this
            // layout.
            _txt = new System.Text.StringBuilder();
            _size = new SizeF();
            _namesize = new SizeF();
            _displayLocation = autoLocation;

            _former = _showInformation;

            try
            {
                // Up to two passes: the first includes the information and, if it finds no corner
                // while AutoAbbreviate is on, the second uses the name only; with information off
                // there is a single pass.
                for (var i = 0; i < (_former ? 2 : 1); i++)
                {
                    _txt = new System.Text.StringBuilder(Name); 

                    using (StringFormat stringFormat = MakeStringFormat())
                    {
                        _namesize = graphics.MeasureString(_txt.ToString(), _font, halfBalloonWidth, stringFormat);

                        if (_showInformation && Information != null && Information.Trim().Length > 0)
                        {
                            _txt.Append("\n");
                            _txt.Append(Information);
                        }

                        _size = graphics.MeasureString(_txt.ToString(), _font, halfBalloonWidth, stringFormat);
                        // Rounding up means the integer casts used for placing and drawing do not
                        // cut off the last partial row or column of text.
                        _size.Width = (float)Math.Ceiling(_size.Width);
                        _size.Height = (float)Math.Ceiling(_size.Height);
                    }
                        

                    // Addresses and extra information is not displayed if it does not fit on the map
                    _displayLocation = TryBalloonLocation(map, rc, _size, _rect,
                                         (_showInformation ? (20 + anchorLength) : anchorLength), false);

                    if (DisplayLocation != autoLocation || !_autoAbbreviate)
                        break; // Success, dont need to try again

                    _showInformation = false;
                    // Try to display again without the information, this time.
                }

                
                if(DisplayLocation == autoLocation)
                    // Was not displayed, so we try to display it aggregated
                {
                    // Restores the caller's setting. With AutoAbbreviate on, only the name goes
                    // into the forced balloon; with it off, the full text is forced in.
                    _showInformation = _former; // Try with extended information

                    _txt = new System.Text.StringBuilder(Name); 

                    using (StringFormat stringFormat = MakeStringFormat())
                    {
                        _namesize = graphics.MeasureString(Name, _font, halfBalloonWidth, stringFormat);

                        if (_showInformation && !_autoAbbreviate && Information != null && Information.Trim().Length > 0)
                        {
                            _txt.Append("\n");
                            _txt.Append(Information);
                        }

                        _size = graphics.MeasureString(_txt.ToString(), _font, halfBalloonWidth, stringFormat);
                        _size.Width = (float)Math.Ceiling(_size.Width);
                        _size.Height = (float)Math.Ceiling(_size.Height);
                    }

                    // Simply put in place
                    _displayLocation = TryBalloonLocation(map, rc, _size, _rect,
                                         (_showInformation ? (20 + anchorLength) : anchorLength), true);
                        // We now because we forced it, it will not come up -1, as it should always succeed.
                }

                #region Force to top
                    
                if(DisplayLocation == autoLocation)
                    _size.Width = Screen.PrimaryScreen.Bounds.Width;

                #endregion

                #region Determine Anchor Point

                // The icon cache gives where on the icon the anchor attaches for the chosen
                // corner, relative to the icon's top-left.
                Point anchor = IconCache.GetBalloonAnchor(Icon, DisplayLocation);
                _anchorPoint.X = _rect.Left + anchor.X;
                _anchorPoint.Y = _rect.Top + anchor.Y;

                int pt2x, pt2y;
                int pt3x, pt3y;

                #endregion

                #region Determine Point2 and Point3 for anchor
                // Smoothness around pin

                if (_balloonTop > _rect.Bottom || _balloonTop + _size.Height < _rect.Top)
                {
                    // Up/Down

                    if (_balloonLeft > _rect.Left)
                    {
                        // Balloon entirely above or below the icon: the triangle's base lies on
                        // the balloon's horizontal edge. On the right, it runs 15 to 30 pixels in
                        // from the left edge; a 120-wide balloon gives 15..30, and a 20-wide one
                        // gives 5..20.
                        pt3x = _size.Width > 30 ? 30 : (int) _size.Width;
                        pt2x = pt3x > 15 ? pt3x - 15 : 0;
                    } else
                    {
                        // On the left, the base sits near the right edge: a 120-wide balloon gives
                        // 90..105.
                        pt3x = _size.Width > 30 ? (int) _size.Width - 15 : (int) _size.Width;
                        pt2x = pt3x > 15 ? pt3x - 15 : 0;
                    }

                    // The offsets were relative to the balloon; adding its left edge makes them
                    // absolute.
                    pt3x += _balloonLeft;
                    pt2x += _balloonLeft;

                    // The base goes on the bottom edge when the balloon is above the icon, and on
                    // the top edge when it is below.
                    if (_balloonTop < _rect.Top)
                    {
                        pt2y = pt3y = _balloonTop + (int) _size.Height;
                    }
                    else
                    {
                        pt2y = pt3y = _balloonTop;
                    }
                }
                else
                {
                    // Left/Right

                    if (_balloonLeft < _rect.Left)
                    {
                        // Balloon beside the icon: the base is a 5-pixel segment on the near
                        // vertical edge, starting at the balloon top.
                        pt2x = pt3x = _balloonLeft + (int) _size.Width; 
                    }
                    else
                    {
                        pt2x = pt3x = _balloonLeft;
                    }

                    pt2y = pt3y = _balloonTop;

                    pt3y += 5;
                }

                #endregion

                #region Set Points

                _pts = new Point[3];

                _pts[0] = _anchorPoint;
                _pts[1] = new Point(pt2x, pt2y);
                _pts[2] = new Point(pt3x, pt3y);
                
                #endregion

                #region Calculate Bounding Box
                
                // Bounding box of the triangle only; the balloon rectangle itself was already
                // reserved by TryBalloonLocation.
                int minX, minY, maxX, maxY;

                minX = _pts[0].X;
                minY = _pts[0].Y;
                maxX = _pts[0].X;
                maxY = _pts[0].Y;

                for (int i = 1; i < 3; i++)
                {
                    minX = minX < _pts[i].X ? minX : _pts[i].X;
                    minY = minY < _pts[i].Y ? minY : _pts[i].Y;
                    maxX = maxX > _pts[i].X ? maxX : _pts[i].X;
                    maxY = maxY > _pts[i].Y ? maxY : _pts[i].Y;
                }

                // Add to the RenderContext the bounding box of the balloon and the anchor, so that
                // later rendering wont overlap this path.

                rc.Place(minX, minY, maxX - minX, maxY - minY);

                #endregion
            }
            finally
            {
                // Undoes any abbreviation so the user's ShowInformation survives the layout, even
                // if measuring or placing throws.
                _showInformation = _former;
            }
        }

        /// <summary>
        /// The same format serves measuring and drawing, which keeps the drawn text within the
        /// measured size.
        /// </summary>
        static StringFormat MakeStringFormat()
        {
            return new StringFormat
                   {
                       Trimming = StringTrimming.None,
                       Alignment = StringAlignment.Near,
                       LineAlignment = StringAlignment.Near,
                   };
        }

        /// <summary>
        /// Called only to display the balloon, derived classes can override this method to display the balloon themselves.
        /// </summary>
        protected virtual void DisplayBalloon(Graphics graphics, IMap map, RenderContext rc)
        {
            #region Do not show balloon if we dont want to.

            // Nothing to paint when the balloon is hidden or no layout has produced text yet.
            if (!ShowBalloon || _txt == null || _txt.Length == 0)
                return;

            #endregion

            const int opacity = 0xFF;
            // Suppress being able to change value.
            
            try
            {
                // OR-ing 0xFF into the alpha byte makes both backgrounds fully opaque, whatever
                // alpha the chosen colors carry.
                using (Brush infoBack = new SolidBrush(Color.FromArgb((opacity << 24) | (_informationBlockColor.ToArgb()))))
                using (Brush titleBack = new SolidBrush(Color.FromArgb((opacity << 24) | (_titleBlockColor.ToArgb() & 0xFFFFFF))))
                {
                    if (_showInformation) // Draw extra background so we can render address info.
                    {
                        BalloonBox = new System.Drawing.Rectangle(_balloonLeft, _balloonTop, (int) _size.Width, (int) _size.Height);
                        graphics.FillRectangle(infoBack, BalloonBox);
                        // The height expression reduces to the name's measured height, so the
                        // title band covers only the name, above the information area.
                        graphics.FillRectangle(titleBack, _balloonLeft, _balloonTop, (int) _size.Width,
                                               (int) (_size.Height*_namesize.Height/_size.Height));
                    }
                    else
                    {
                        BalloonBox = new System.Drawing.Rectangle(_balloonLeft, _balloonTop, (int) _size.Width, (int) _size.Height);
                        graphics.FillRectangle(titleBack, BalloonBox);
                    }
                }
                using (
                        // Draw left+underside anchor part of balloon
                        GraphicsPath path = new GraphicsPath(_pts, new[] {(byte) PathPointType.Line, (byte) PathPointType.Line, (byte) PathPointType.Line}))
                {
                    // The triangle is filled with the information color before the border and text
                    // are drawn over it.
                    graphics.FillPath(new SolidBrush(_informationBlockColor), path);


                    using (Pen pen = new Pen(_borderColor), hiddenPen = new Pen(_informationBlockColor))
                    {
                        using (Brush textBrush = new SolidBrush(_textStringColor))
                        {
                            using (StringFormat stringFormat = MakeStringFormat())
                            {
                                var rect = new System.Drawing.Rectangle(_balloonLeft, _balloonTop, (int) _size.Width, (int) _size.Height);
                                graphics.DrawRectangle(pen, rect);
                                // Drawing the triangle's base in the background color erases the
                                // border segment where the anchor meets the balloon, so the two
                                // read as one shape; the two sides then get the border color.
                                graphics.DrawLine(hiddenPen, _pts[1].X, _pts[1].Y, _pts[2].X, _pts[2].Y);
                                graphics.DrawLine(pen, _pts[0].X, _pts[0].Y, _pts[1].X, _pts[1].Y);
                                graphics.DrawLine(pen, _pts[0].X, _pts[0].Y, _pts[2].X, _pts[2].Y);
                                graphics.DrawString(_txt.ToString(), _font, textBrush, rect, stringFormat);
                            }
                        }
                    }
                }
            }
            finally
            {
                // Restores the value saved by DisplayName, as that method does.
                _showInformation = _former;
            }
        }

        /// <summary>
        /// Determines how the pushpin will be rendered.
        /// </summary>
        /// <param name="graphics">The current graphics context.</param>
        /// <param name="rc">The current rendercontext context information</param>
        public override void Render(Graphics graphics, RenderContext rc)
        {
            base.Render(graphics, rc);


            // Layout must come before painting. AlwaysOnTop pins reserve their space in
            // PreLabelling, before other labels, and paint in PostLabelling over them; other pins
            // do both in the Labelling pass. Pins outside the visible map are skipped.
            if ((AlwaysOnTop && rc.Mode == RenderMode.PreLabelling) || (!AlwaysOnTop && rc.Mode == RenderMode.Labelling))
                if (rc.Map.Contains(Location))
                    DisplayName(graphics, rc.Map, rc);

            if ((AlwaysOnTop && rc.Mode == RenderMode.PostLabelling) || (!AlwaysOnTop && rc.Mode == RenderMode.Labelling))
                if (rc.Map.Contains(Location))
                    DisplayBalloon(graphics, rc.Map, rc);

        }

      #region IMapMouseHandler Members

      /// <summary>
      /// Test whether the balloon pushpin is clicked on
      /// </summary>
      public bool DetectBalloonClick
      {
         // Defaults to false, so only the icon is hit-tested unless this is set.
         get;
         set;
      }

      /// <summary>
      /// Test whether the push pin is clicked on
      /// </summary>
      public IMapMouseHandler HitTest(int x, int y, IMap aMap)
      {
         if (aMap == null)
         {
            throw new ArgumentNullException("aMap");
         }
         int left, top;
         // Converts the pin location to pixels so the icon rectangle is tested at its current
         // screen position.
         aMap.LatLontoXY(out left, out top, Location);
         // The icon is checked first; the balloon box counts only when DetectBalloonClick is set,
         // and it is the box from the last paint.
         if (IconCache.Rectangle(Icon, left, top).Contains(x, y))
         {
            return this;
         }
         else if (DetectBalloonClick && BalloonBox.Contains(new Point(x, y)))
         {
            return this;
         }
         else
         {
            return null;
         }
      }

      public MapMouseEventsHandler MapMouseEventsHandler
      {
         get { return _mouseHandler ?? (_mouseHandler = new MapMouseEventsHandler()); }
      }

      #endregion
   }
}
