/*
 * Holds the built-in look (colors, sizes, symbols, flags) for each kind of map mark and lets user
 * settings override it per style type. InitDefaultStyles must run first: it stores the caller's
 * override dictionary and rebuilds the default table, some of whose values depend on the platform.
 * Reads go through GetDefaultStyle, which prefers a user override and falls back to the default.
 * ChangeDefaultStyle and SetDefaultStyle write overrides, while ApplyDefaultStyle and CreateMark
 * push the resolved style onto marks. Drawing entity kinds and mark datatypes are translated to
 * style types by switch mappings.
 */
using System.Collections.Generic;
using System.Drawing;
using LanraVia.Localization;

namespace LanraVia.Db.Style
{
    public static class DefaultStyles
    {
        /// <summary>
        /// Per-type overrides consulted before _defaults; null after ResetUserStyles and recreated
        /// by the next ChangeDefaultStyle.
        /// </summary>
        public static Dictionary<StyleTypes, IMarkStyle> UserStyles { get; private set; }
        /// <summary>
        /// Values are explicit and not in declaration order (PhotoStyle is 21, the drawing kinds
        /// start at 100). None and DrawngBase get no entry in _defaults.
        /// </summary>
        public enum StyleTypes
        {
            None = 0,
            WaypointStyle = 1,
            PoiStyle = 2,
            PhotoStyle = 21,
            SharedIconStyle = 3, SharedTracklogStyle = 4,
            TracklogStyle = 5,
            MobStyle = 6,
            MyLocationStyle = 7,
            RouteStyle = 8,
            ActiveRouteStyle = 9,
            RouteStartWpStyle = 10,
            RouteWpStyle = 11,
            RouteWpStyleGarminShp = 20,
            RouteDestinationWpStyle = 12,
            TrackStyle = 13,
            CursorStyle = 14,
            CalpointStyle = 15,
            HighlightStyle = 16,
            ER_Route = 17,
            ER_RouteStartpoint = 18,
            WeatherIcon = 19,

            DrawngBase = 100,
            DrawingLine = 102,
            DrawingArea = 101,
            DrawHighlight = 103,
            DrawingSymbol = 105,
            DrawingLabel = 104
        }
        /// <summary>
        /// Built-in table filled by InitDefaultStyles and null until then, so GetDefaultStyle
        /// throws NullReferenceException if called earlier, and ApplyDefaultStyle does nothing.
        /// </summary>
        private static Dictionary<StyleTypes, IMarkStyle> _defaults;


        /// <summary>
        /// Starts with an empty override table, so every lookup returns built-in styles until
        /// ChangeDefaultStyle adds one.
        /// </summary>
        public static void InitDefaultStyles()
        {
            InitDefaultStyles(new Dictionary<StyleTypes, IMarkStyle>());
        }
        public static void InitDefaultStyles(Dictionary<StyleTypes, IMarkStyle> usersettings)
        {
            // The dictionary is kept by reference, so later ChangeDefaultStyle calls write into
            // the caller's dictionary as well.
            UserStyles = usersettings;
            // Several symbol sizes are divided by this factor and truncated by the int cast: 300
            // gives 225, 200 gives 150, 50 gives 37 (from 37.5), 600 gives 450 and 500 gives 375.
            float density = 4.0f / 3f;

            // A fresh dictionary on each call keeps Add from throwing on duplicate keys when
            // initialisation runs again.
            _defaults = new Dictionary<StyleTypes, IMarkStyle>();

            _defaults.Add(StyleTypes.WaypointStyle, new MarkStyle()
            {
                Color1 = HelperX.Argb2Color(255, 255, 0, 0),
                Color2 = HelperX.Argb2Color(255, 255, 255, 255),
                Symbol = "g16a_square",
            });
            _defaults.Add(StyleTypes.PoiStyle, new MarkStyle()
            {
                Color1 = HelperX.Argb2Color(255, 100, 100, 255),
                Symbol = "g16a_flag"
            });
            _defaults.Add(StyleTypes.RouteWpStyleGarminShp, new MarkStyle()
            {
                Color1 = HelperX.Argb2Color(255, 128, 128, 128),
                Symbol = "g16a_circle"
            });
            _defaults.Add(StyleTypes.RouteDestinationWpStyle, new MarkStyle()
            {
                Flagstyle = 1,
                Size1 = (int)(300f / density),
                Symbol = "fahne_ziel",
            });
            _defaults.Add(StyleTypes.RouteStyle, new MarkStyle()
            {
                Color1 = HelperX.Argb2Color(255, 0, 128, 0),
                Color2 = HelperX.Argb2Color(255, 255, 255, 255),
                Flagstyle = 16
            });

            _defaults.Add(StyleTypes.ER_Route, new MarkStyle()
            {
                Color1 = HelperX.Argb2Color(255, 0, 160, 0),
                Color2 = HelperX.Argb2Color(255, 255, 255, 255),
                Size1 = 80,
                Size2 = 80,
                Flagstyle = 16
            });

            _defaults.Add(StyleTypes.TrackStyle, new MarkStyle()
            {
                Color1 = HelperX.Argb2Color(127, 0, 0, 255),
                Color2 = HelperX.Argb2Color(255, 255, 255, 255),
                Flagstyle = 50
            });

            // Both branches add the same four keys (ActiveRouteStyle, TracklogStyle,
            // RouteStartWpStyle, RouteWpStyle) with different values, so the key set of _defaults
            // is the same on every platform.
            if (PlatformDependant.IsQVM)
            {
                _defaults.Add(StyleTypes.ActiveRouteStyle, new MarkStyle()
                {
                    Color1 = HelperX.Argb2Color(106, 255, 25, 25),
                    Size1 = 200,
                    Flagstyle = 18
                });
                _defaults.Add(StyleTypes.TracklogStyle, new MarkStyle()
                {
                    Color1 = HelperX.Argb2Color(106, 130, 130, 130),
                    Color2 = 0,
                    Size1 = 150,
                    Flagstyle = 18
                });
                _defaults.Add(StyleTypes.RouteStartWpStyle, new MarkStyle()
                {
                    Flagstyle = 1,
                    Size1 = (int)(300f / density),
                    Symbol = "navdir_straight",
                });
                _defaults.Add(StyleTypes.RouteWpStyle, new MarkStyle()
                {
                    Color1 = HelperX.Argb2Color(255, 255, 0, 0),
                    Size1 = (int)(50f / density),
                    Symbol = "navdir_straight"
                });
            }
            else
            {
                _defaults.Add(StyleTypes.ActiveRouteStyle, new MarkStyle()
                {
                    Color1 = HelperX.Argb2Color(60, 0, 0, 255),
                    Size1 = 400,
                    Flagstyle = 18
                });
                _defaults.Add(StyleTypes.TracklogStyle, new MarkStyle()
                {
                    Color1 = HelperX.Argb2Color(255, 0, 0, 255),
                    Color2 = HelperX.Argb2Color(255, 255, 255, 255),
                    Flagstyle = 18
                });
                _defaults.Add(StyleTypes.RouteStartWpStyle, new MarkStyle()
                {
                    Flagstyle = 1,
                    Size1 = (int)(300f / density),
                    Symbol = "fahne_gruen",
                });
                _defaults.Add(StyleTypes.RouteWpStyle, new MarkStyle()
                {
                    Color1 = HelperX.Argb2Color(255, 255, 0, 0),
                    Size1 = (int)(50f / density),
                    Symbol = "g16a_circle",
                });
            }

            _defaults.Add(StyleTypes.MobStyle, new MarkStyle()
            {
                Color1 = HelperX.Argb2Color(255, 255, 0, 0),
                Color2 = HelperX.Argb2Color(255, 250, 210, 0),
                Symbol = "g16a_square",
            });
            _defaults.Add(StyleTypes.MyLocationStyle, new MarkStyle()
            {
                Size1 = (int)(600f / density),
                Symbol = "arrow64_orange",
                Flagstyle = 3
            });

            _defaults.Add(StyleTypes.PhotoStyle, new MarkStyle()
            {
                Color1 = HelperX.Argb2Color(255, 0, 0, 0),
                Color2 = HelperX.Argb2Color(255, 255, 255, 255),
                Size1 = 100,
                Size2 = 100,
                Flagstyle = 3
            });

            _defaults.Add(StyleTypes.ER_RouteStartpoint, new MarkStyle()
            {
                Size1 = 130,
                Symbol = "ermicon64",
                Flagstyle = 1,
            });


            _defaults.Add(StyleTypes.CursorStyle, new MarkStyle()
            {
                Size1 = (int)(200f / density),
                Symbol = "cursor",
                Flagstyle = 3
            });
            _defaults.Add(StyleTypes.CalpointStyle, new MarkStyle()
            {
                Size1 = (int)(200f / density),
                Symbol = "calpoint",
                Flagstyle = 1
            });
            _defaults.Add(StyleTypes.HighlightStyle, new MarkStyle()
            {
                Size1 = (int)(300f / density),
                Symbol = "highlight",
                Flagstyle = 3
            });

            _defaults.Add(StyleTypes.SharedIconStyle, new MarkStyle()
            {
                Color1 = HelperX.Argb2Color(255, 255, 0, 0),
                Size1 = (int)(200f / density),
                Symbol = "g64_arrow2",
            });
            _defaults.Add(StyleTypes.SharedTracklogStyle, new MarkStyle()
            {
                Color1 = HelperX.Argb2Color(255, 255, 0, 0),
                Color2 = HelperX.Argb2Color(255, 255, 255, 255),
                Flagstyle = 18
            });

            _defaults.Add(StyleTypes.WeatherIcon, new MarkStyle()
            {
                Color1 = HelperX.Argb2Color(255, 0, 0, 0),
                Color2 = HelperX.Argb2Color(255, 255, 255, 255),

                Size1 = (int)(500f / density),
                Size2 = (120),
                Flagstyle = 1
            });

            // Drawing entries take colors from Color.ToArgb(), a packed 32-bit ARGB int, instead
            // of HelperX.Argb2Color.
            _defaults.Add(StyleTypes.DrawingLine, new MarkStyle()
            {
                Color1 = Color.LightBlue.ToArgb(),
                Color2 = Color.White.ToArgb(), // deco because of polyline decoration
                Size1 = 100,
            });

            _defaults.Add(StyleTypes.DrawHighlight, new MarkStyle()
            {
                Color1 = HelperX.Argb2Color(128, 255, 128, 200), // fill
                Size1 = 400,
            });

            _defaults.Add(StyleTypes.DrawingArea, new MarkStyle()
            {
                Color1 = Color.LightGreen.ToArgb(),
                Color2 = HelperX.Argb2Color(128, 200, 200, 200),  // fill
                Size1 = 100,
            });

            _defaults.Add(StyleTypes.DrawingSymbol, new MarkStyle()
            {
                Color1 = Color.Orange.ToArgb(),
                Color2 = Color.White.ToArgb(),
                Size1 = 100,
                Flagstyle = 1
            });

            // The label entry sets Size2 and leaves Size1 unset.
            _defaults.Add(StyleTypes.DrawingLabel, new MarkStyle()
            {
                Color1 = Color.Black.ToArgb(),
                Color2 = Color.White.ToArgb(),
                Size2 = 100,
            });

        }
        /// <summary>
        /// Drops every override at once; GetDefaultStyle then falls back to _defaults alone.
        /// </summary>
        public static void ResetUserStyles()
        {
            UserStyles = null;
        }


        /// <summary>
        /// A user override wins; otherwise the built-in entry is returned. The indexer throws
        /// KeyNotFoundException for a type found in neither table, for example None or DrawngBase.
        /// The stored instance itself is returned, so changing it changes what every later caller
        /// gets.
        /// </summary>
        public static IMarkStyle GetDefaultStyle(StyleTypes defaultstyletype)
        {
            if (UserStyles != null && UserStyles.ContainsKey(defaultstyletype))
                return UserStyles[defaultstyletype];
            return _defaults[defaultstyletype];
        }
        /// <summary>
        /// Casts the style to IMark, so a style object that does not implement IMark throws
        /// InvalidCastException. Polyline and any unlisted kind map to DrawingLine, and the four
        /// area shapes share DrawingArea.
        /// </summary>
        public static void SetDefaultStyle(DrawingEntityType drawingentitytype, IMarkStyle style)
        {
            var mark = (IMark)style;
            switch (drawingentitytype)
            {
                case DrawingEntityType.Polyline:
                    ChangeDefaultStyle(StyleTypes.DrawingLine, mark);
                    break;
                case DrawingEntityType.Polygon:
                case DrawingEntityType.Rectangle:
                case DrawingEntityType.Circle:
                case DrawingEntityType.Ellipse:
                    ChangeDefaultStyle(StyleTypes.DrawingArea, mark);
                    break;
                // MarkY maps to DrawHighlight and Symbol maps to DrawingSymbol. The getter below
                // maps them the same way, so setting and reading stay consistent.
                case DrawingEntityType.MarkY:
                    ChangeDefaultStyle(StyleTypes.DrawHighlight, mark);
                    break;
                case DrawingEntityType.Symbol:
                    ChangeDefaultStyle(StyleTypes.DrawingSymbol, mark);
                    break;
                case DrawingEntityType.Text:
                    ChangeDefaultStyle(StyleTypes.DrawingLabel, mark);
                    break;
                default:
                    ChangeDefaultStyle(StyleTypes.DrawingLine, mark);
                    break;
            }
        }
        /// <summary>
        /// Uses the same kind-to-type mapping as SetDefaultStyle, so an unlisted kind reads the
        /// DrawingLine style.
        /// </summary>
        public static IMarkStyle GetDefaultStyle(DrawingEntityType drawingentitytype)
        {
            switch (drawingentitytype)
            {
                case DrawingEntityType.Polyline:
                    return GetDefaultStyle(StyleTypes.DrawingLine);
                case DrawingEntityType.Polygon:
                case DrawingEntityType.Rectangle:
                case DrawingEntityType.Circle:
                case DrawingEntityType.Ellipse:
                    return GetDefaultStyle(StyleTypes.DrawingArea);
                case DrawingEntityType.MarkY:
                    return GetDefaultStyle(StyleTypes.DrawHighlight);
                case DrawingEntityType.Symbol:
                    return GetDefaultStyle(StyleTypes.DrawingSymbol);
                case DrawingEntityType.Text:
                    return GetDefaultStyle(StyleTypes.DrawingLabel);
                default:
                    return GetDefaultStyle(StyleTypes.DrawingLine);
            }
        }
        /// <summary>
        /// Checks only _defaults, so a type that exists only as a user override is never applied,
        /// and nothing happens before InitDefaultStyles. When the type is present, the override (if
        /// any) is what CopyStyleToMark writes onto the mark.
        /// </summary>
        public static void ApplyDefaultStyle(StyleTypes defaultstyletype, IMark mark)
        {
            if (_defaults == null || !_defaults.ContainsKey(defaultstyletype))
                return;
            var ms = GetDefaultStyle(defaultstyletype);
            ms.CopyStyleToMark(mark);
        }
        /// <summary>
        /// Picks the type from the mark's datatype via FromDatatype: a Track mark gets TrackStyle,
        /// and an unmapped datatype gets WaypointStyle.
        /// </summary>
        public static void ApplyDefaultStyle(IMark mark)
        {
            ApplyDefaultStyle(FromDatatype(mark.Datatype()), mark);
        }

        /// <summary>
        /// Follows any RouteWpStyle override; without one, the symbol differs between the IsQVM
        /// branch of InitDefaultStyles and the other branch.
        /// </summary>
        public static string DefaultRwpSymbol
        {
            get { return DefaultStyles.GetDefaultStyle(DefaultStyles.StyleTypes.RouteWpStyle).Symbol; }
        }

        /// <summary>
        /// Stores a new MarkStyle built from the mark, not the mark itself. With None, the type
        /// comes from the mark's datatype, which FromDatatype turns into one of five types or
        /// WaypointStyle. The cast to IMarkStyle throws InvalidCastException if the mark does not
        /// implement it.
        /// </summary>
        public static void ChangeDefaultStyle(StyleTypes defaultstyletype, IMark markstyle)
        {
            if (UserStyles == null)
                UserStyles = new Dictionary<StyleTypes, IMarkStyle>();
            if (defaultstyletype == StyleTypes.None)
                defaultstyletype = FromDatatype(markstyle.Datatype());
            UserStyles[defaultstyletype] = new MarkStyle((IMarkStyle)markstyle);
        }

        /// <summary>
        /// Same as passing None: the mark's datatype picks the style type.
        /// </summary>
        public static void ChangeDefaultStyle(IMark mark)
        {
            ChangeDefaultStyle(StyleTypes.None, mark);
        }

        /// <summary>
        /// Only waypoint, route-waypoint, route and track style types produce a mark. Any other
        /// type, such as CursorStyle or a drawing type, returns null before any style is applied.
        /// </summary>
        public static IMark CreateMark(DefaultStyles.StyleTypes styletype)
        {
            IMark m;
            switch (styletype)
            {
                case StyleTypes.WaypointStyle:
                case StyleTypes.PoiStyle:
                case StyleTypes.SharedIconStyle:
                case StyleTypes.MobStyle:
                    m = new Waypoint();
                    break;
                case StyleTypes.RouteStartWpStyle:
                case StyleTypes.RouteWpStyle:
                case StyleTypes.RouteDestinationWpStyle:
                case StyleTypes.RouteWpStyleGarminShp:
                    m = new RouteWaypoint();
                    break;
                case StyleTypes.RouteStyle:
                case StyleTypes.ActiveRouteStyle:
                    m = new Route();
                    break;
                case StyleTypes.SharedTracklogStyle:
                case StyleTypes.TracklogStyle:
                case StyleTypes.TrackStyle:
                    m = new Track();
                    break;
                default:
                    return null;
            }
            // Styles the new object with the resolved style, override included.
            ApplyDefaultStyle(styletype, m);
            return m;
        }

        /// <summary>
        /// Only five datatypes have their own style type; every other datatype, including Map or
        /// Database, falls back to WaypointStyle.
        /// </summary>
        private static StyleTypes FromDatatype(EnumsConsts.eDatatypes datatype)
        {
            switch (datatype)
            {
                case EnumsConsts.eDatatypes.Poi:
                    return StyleTypes.PoiStyle;
                case EnumsConsts.eDatatypes.Waypoint:
                    return StyleTypes.WaypointStyle;
                case EnumsConsts.eDatatypes.RouteWP:
                    return StyleTypes.RouteWpStyle;
                case EnumsConsts.eDatatypes.Track:
                    return StyleTypes.TrackStyle;
                case EnumsConsts.eDatatypes.Route:
                    return StyleTypes.RouteStyle;

                default:
                    return StyleTypes.WaypointStyle;
            }
        }
    }
}
