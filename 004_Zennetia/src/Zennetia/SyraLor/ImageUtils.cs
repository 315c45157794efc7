/*
 * Map markers that draw an icon at a geographic position using the shared ImageUtils.IconCache. In
 * the pre-labelling pass, a pin whose location lies inside the map converts that location to pixel
 * coordinates in px and py and reserves its icon rectangle with rc.Place. It then draws the icon
 * in the same pass, or in the post-labelling pass when AlwaysOnTop is set. DirectionalPushPin adds
 * a heading that rotates both the reserved rectangle and the drawn icon.
 */
using System;
using System.Drawing;

namespace Zennetia.SyraLor
{
    using Rectangle = System.Drawing.Rectangle;
    [Serializable]
    public class PushPin : IMapRenderer
    {
	    public object Tag;
        private LatLon _location;
        /// <summary>
        /// Pixel position written during the pre-labelling pass; a post-labelling draw reads these
        /// values, so it relies on the earlier pass having set them for the current location.
        /// </summary>
        protected int px;
        protected int py;
        private int _icon;
        protected bool _alwaysOnTop;

        internal PushPin()
        {}

        public PushPin(LatLon location)
        {
            // Stores a new LatLon built from the argument, whereas the Location setter keeps the
            // caller's instance.
            _location = new LatLon(location);
        }

        public PushPin(LatLon location, int icon)
        {
            _location = new LatLon(location);
            _icon = icon;
        }

        public LatLon Location
        {
            get { return _location; }
            set { _location = value; }
        }

        public int Icon
        {
            get { return _icon; }
            set { _icon = value; }
        }

        public bool AlwaysOnTop
        {
            get{return _alwaysOnTop;}
            set{_alwaysOnTop = value;}
        }

                #region IMapRenderer Members

                public virtual RenderMode RequiredRendermodes
                {
	                get
	                {
		                // Both passes are requested: placement always happens before labelling,
		                // and the draw happens in whichever pass AlwaysOnTop selects.
		                return RenderMode.PreLabelling | RenderMode.PostLabelling;
	                }
                }

                public virtual void Render(Graphics graphics, RenderContext rc)
                {
                    if (rc.Mode == RenderMode.PreLabelling && rc.Map.Contains(Location))
                    {
                            rc.Map.LatLontoXY(out px, out py, _location);
                            rc.Place(ImageUtils.IconCache.Rectangle(Icon, px, py), 0, 0);
                    }
		            
		            // Exactly one of the two passes draws the icon: the post-labelling pass when
		            // AlwaysOnTop is true, the pre-labelling pass otherwise.
		            if((AlwaysOnTop && rc.Mode == RenderMode.PostLabelling) || (!AlwaysOnTop && rc.Mode == RenderMode.PreLabelling))
		            {
			            if(rc.Map.Contains(Location))
			            {
				            ImageUtils.IconCache.DrawIcon(graphics,px,py,Icon,false); 
			            }
		            }
                }
		        #endregion
    }

    [Serializable]
    public class DirectionalPushPin : PushPin
    {
        private float _heading;

        public DirectionalPushPin(LatLon location, float heading, int icon) : base(location)
        {
            Heading = heading;
            Icon = icon;
        }

        internal DirectionalPushPin()
        {}

        public DirectionalPushPin(LatLon location) : base(location)
        {
            _heading = 0.0f;
        }

        public float Heading
        {
            get { return _heading; }
            // C# remainder keeps the sign, so 450 becomes 90 and -30 stays -30.
            set { _heading = value % 360; }
        }

        public override void Render(Graphics graphics, RenderContext rc)
        {
            // A heading of exactly zero uses the unrotated PushPin path, including placement at
            // angle 0.
            if (_heading == 0)
            {
                base.Render(graphics, rc);
                return;
            }
            
            if (rc.Mode == RenderMode.PreLabelling)
                if (rc.Map.Contains(Location))
                {
                    rc.Map.LatLontoXY(out px, out py, Location);
                    // The placement angle is 90 minus the heading, so a heading of 30 reserves the
                    // rectangle at 60.
                    rc.Place(ImageUtils.IconCache.Rectangle(Icon, px, py), 0, 90 - _heading);
                }

            if ((AlwaysOnTop && rc.Mode == RenderMode.PostLabelling) || (!AlwaysOnTop && rc.Mode == RenderMode.PreLabelling))
            {
                if(rc.Map.Contains(Location))
                    ImageUtils.IconCache.DrawIcon(graphics,px,py,Icon,_heading, false);
            }

        }

    }
}
