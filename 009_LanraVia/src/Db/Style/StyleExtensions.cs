/*
 * Converts integer style sizes, given as percentages, into symbol, line and font sizes and back,
 * and builds Cyterix.SingleStyle drawing styles from marks that also implement IMarkStyle. Whether
 * a color is drawn depends on two things: a non-zero alpha and the matching Hide flag in
 * MarkStyleEx. Further helpers read and write those color/use pairs. Others copy, clear, compare
 * and key a style, or fill in default sizes, colors and symbols.
 */
using LanraVia.Db.Style;
using System;

namespace LanraVia.Db.Style
{
    public static class StyleExtensions
    {
        public static float SYMBOL100 { get; } = 24;
        static float LINE100 { get; } = 6;
        static float FONT100 { get; } = 12;

        //---- style-size (a integer percent) -> drawingpixels float ----

        public static float StyleSizeToSymbolPixel(this int percent)
            => percent.SurePercent() * SYMBOL100 / 100;
        /// <summary>
        /// The cast truncates, so 30.5 pixels gives 127 rather than 127.08. Anything under 0.24
        /// pixels gives 0, which SurePercent later reads as 100 percent.
        /// </summary>
        public static int SymbolPixelToStyleSize(this float pixel)
            =>  (int) (pixel * 100 / SYMBOL100);

        public static float StyleSizeToLinePixel(this int percent)
            => percent.SurePercent() * LINE100 / 100;
        public static int LinePixelToStyleSize(this float pixel)
            =>  (int) (pixel * 100 / LINE100);

        public static float StyleSizeToFont(this int percent)
            => percent.SurePercent() * FONT100 / 100;
        public static int FontToStyleSize(this float fontsize)
            => (int)(fontsize * 100 / FONT100);

        /// <summary>
        /// A size of 0 counts as unset and is drawn at full 100 percent size, so percent 0 gives a
        /// 24 pixel symbol.
        /// </summary>
        private static int SurePercent(this int percent)
            => percent == 0 ? 100 : percent;


        //---- the Cyterix style ----



        public static Cyterix.SingleStyle ToInnerLineStyle(this IMark mark, float factor = 1.0f)
        {
            // Returns null when Color1 is transparent or hidden, so callers must handle a missing
            // inner line.
            var style = mark as IMarkStyle;

            if (!style.RenderInnerColor())
                return null;

            return new Cyterix.SingleStyle()
            {
                Color = style.Color1,
                Size = StyleSizeToLinePixel(style.Size1) * factor,
                Flagstyle = 0,
                Draworder = 100,
            };
        }

        /// <summary>
        /// Color2's visibility is not checked here. The outline is twice the inner width, so with
        /// Size1 100 and factor 1 it is 12 pixels against the inner 6, and it can show as a border
        /// around the inner line.
        /// </summary>
        public static Cyterix.SingleStyle ToOutlineLineStyle(this IMark mark, float factor = 1.0f)
        {
            var style = mark as IMarkStyle;

            return new Cyterix.SingleStyle()
            {
                Color = style.Color2,
                Size = StyleSizeToLinePixel(style.Size1) * 2 * factor,
                Flagstyle = 0,
                Draworder = 99,
            };
        }

        /// <summary>
        /// Label colors are fixed black with white Color2, so the mark's own colors do not affect
        /// line labels. The text size comes from Size2, and no Draworder is set.
        /// </summary>
        public static Cyterix.SingleStyle ToLineLabelStyle(this IMark mark, float factor = 1.0f)
        {
            var style = mark as IMarkStyle;

            return new Cyterix.SingleStyle()
            {
                Color = HelperX.Rgb2Color(0, 0, 0),
                Color2 = HelperX.Rgb2Color(255, 255, 255),
                Size = StyleSizeToFont(style.Size2) * factor,
                Size2 = 2 * factor,
                Flagstyle = 4, // flagstyle | 4==symbol is True Type font, Style.Symbol is the font name
            };
        }


        public static Cyterix.SingleStyle ToLabelStyleExtra(this IMark mark, int draworder, float factor = 1.0f)
        {
            var style = (mark as IMarkStyle);
            // The label takes its colors and sizes from the Font extra style, not from the mark
            // itself. Its size comes from Size1, unlike the other label styles, which use Size2.
            style = style.MarkStyleEx.GetExtraStyle(mark as IMarkStyle, MarkStyleEx.WhichExtra.Font);

            // A color that must not be rendered is passed as 0.
            return new Cyterix.SingleStyle()
            {
                Color = style.RenderInnerColor() ? style.Color1 : 0,
                Color2 = style.RenderOuterColor() ? style.Color2 : 0,
                Size = StyleSizeToFont(style.Size1) * factor,
                Size2 = 2 * factor,
                Flagstyle = 2,
                Draworder = draworder,
                MinZoom = 0,
                MaxZoom = 32.0f,
            };
        }

        /// <summary>
        /// Differs from the line label style only in Flagstyle 2 and the caller's draw order.
        /// </summary>
        public static Cyterix.SingleStyle ToLabelStyle(this IMark mark, int draworder, float factor = 1.0f)
        {
            var style = mark as IMarkStyle;

            return new Cyterix.SingleStyle()
            {
                Color = HelperX.Rgb2Color(0, 0, 0),
                Color2 = HelperX.Rgb2Color(255, 255, 255),
                Size = StyleSizeToFont(style.Size2) * factor,
                Size2 = 2 * factor,
                Flagstyle = 2,
                Draworder = draworder,
            };
        }


        /// <summary>
        /// Both icon overloads build the same style and differ only in carrying PNG bytes or an
        /// image-data object. ImageSrc holds a key of the style's look.
        /// </summary>
        public static Cyterix.SingleStyle ToIconStyle(this IMark mark, int draworder, byte[] png_image, float factor = 1.0f)
        {
            var style = mark as IMarkStyle;

            return new Cyterix.SingleStyle()
            {
                Size = StyleSizeToSymbolPixel(style.Size1) * factor,
                Image = png_image,
                ImageSrc = GetStyleToString(style),
                Flagstyle = 3,
                Draworder = draworder
            };
        }

        public static Cyterix.SingleStyle ToIconStyle(this IMark mark, int draworder, object imagedata, float factor = 1.0f)
        {
            var style = mark as IMarkStyle;

            return new Cyterix.SingleStyle()
            {
                Size = StyleSizeToSymbolPixel(style.Size1) * factor,
                ImageData = imagedata,
                ImageSrc = GetStyleToString(style),
                Flagstyle = 3,
                Draworder = draworder
            };
        }


        /// <summary>
        /// Builds a key from the symbol, the visible colors, both Hide flags, both sizes and
        /// Flagstyle, joined by HelperX.AddToString with "_". Equal looks yield the same key within
        /// one run.
        /// </summary>
        public static string GetStyleToString(this IMarkStyle mark)
        {
            var n = "";

            if (!string.IsNullOrEmpty(mark.Symbol))
            {
                // The symbol goes in as a string hash code, not as its text. On .NET Core string
                // hashes differ between processes, so keys made in one run should not be stored
                // for another.
                var symbol = mark.Symbol.GetHashCode().ToString();
                HelperX.AddToString(ref n, "_", symbol);
            }

            if (mark.Color1.IsNotInvisible())
                HelperX.AddToString(ref n, "_", mark.Color1.ToString("X4"));

            HelperX.AddToString(ref n, "_", mark.MarkStyleEx.HideColor1.ToString());

            if (mark.Color2.IsNotInvisible())
                HelperX.AddToString(ref n, "_", mark.Color2.ToString("X4"));

            HelperX.AddToString(ref n, "_", mark.MarkStyleEx.HideColor2.ToString());

            HelperX.AddToString(ref n, "_", mark.Size1.ToString("X2"));
            HelperX.AddToString(ref n, "_", mark.Size2.ToString("X2"));
            HelperX.AddToString(ref n, "_", mark.Flagstyle.ToString("X2"));

            return n;
        }

        public static bool IsNotInvisible(this int color)
                => HelperX.Color2Alpha(color) != 0;

        public static bool RenderInnerColor(this IMarkStyle style)
            => style.Color1.IsNotInvisible() && style.GetColorAndUse(1).Item1;
        public static bool RenderInnerColor(this IMark style)
            => (style as IMarkStyle).RenderInnerColor();

        public static bool RenderOuterColor(this IMarkStyle style)
            => style.Color2.IsNotInvisible() && style.GetColorAndUse(2).Item1;
        public static bool RenderOuterColor(this IMark style)
            => (style as IMarkStyle).RenderOuterColor();

        /// <summary>
        /// Item1 means "use the color", the inverse of the Hide flag. Any colidx other than 1
        /// returns Color2.
        /// </summary>
        public static Tuple<bool, int> GetColorAndUse(this IMarkStyle style, int colidx)
        {
            if (colidx == 1)
                return new Tuple<bool, int>(!style.MarkStyleEx.HideColor1, style.Color1);

            return new Tuple<bool, int>(!style.MarkStyleEx.HideColor2, style.Color2);
        }

        /// <summary>
        /// A colidx other than 1 or 2 changes no color or flag.
        /// </summary>
        public static void SetColorAndUSe(this IMarkStyle style, int colidx, Tuple<bool, int> usecolor)
        {
            var (usem, color) = usecolor;
            var sext = style.MarkStyleEx;

            if (colidx == 1)
            {
                style.Color1 = color;
                sext.HideColor1 = !usem;
            }

            if (colidx == 2)
            {
                style.Color2 = color;
                sext.HideColor2 = !usem;
            }

            // The extra style is assigned back so the change holds whether MarkStyleEx returns a
            // shared object or a copy.
            style.MarkStyleEx = sext;
        }

        public static void CopyStyleToMark(this IMarkStyle source, IMark destmark)
            => source.CopyStyleToStyle(destmark as IMarkStyle);

        public static void CopyStyleToStyle(this IMarkStyle source, IMarkStyle deststyle)
        {
            if (deststyle == null)
                return;

            deststyle.Color1 = source.Color1;
            deststyle.Color2 = source.Color2;
            deststyle.Size1 = source.Size1;
            deststyle.Size2 = source.Size2;
            deststyle.Symbol = source.Symbol;
            deststyle.Flagstyle = source.Flagstyle;
            // Cloning keeps the source and destination from sharing one extra-style object, and a
            // null source stays null.
            deststyle.MarkStyleEx = source.MarkStyleEx?.Clone;
        }

        public static void ClearStyle(this IMarkStyle source)
            => new MarkStyle().CopyStyleToStyle(source);

        public static bool IsEmpty(this IMarkStyle style)
            => string.IsNullOrEmpty(style.Symbol) || style.Size1 == 0;

        public static bool IsSame(this IMarkStyle style, IMarkStyle otherstyle)
            => otherstyle != null &&
                style.Color1 == otherstyle.Color1 &&
                style.Color2 == otherstyle.Color2 &&
                style.Size1 == otherstyle.Size1 &&
                style.Symbol == otherstyle.Symbol &&
                style.Flagstyle == otherstyle.Flagstyle;


        public static void SetDefaultStyle(this IMarkStyle markstyle, bool black_if_new = false)
        {
            if (markstyle == null)
                return;

            // Sizes are filled in before the flag check, so zero sizes become 100 even on marks
            // whose Flagstyle bit 1 is already set.
            if (markstyle.Size1 == 0)
                markstyle.Size1 = 100;

            if (markstyle.Size2 == 0)
                markstyle.Size2 = 100;

            // When Flagstyle bit 1 is set, the colors are left as they are. The method sets that
            // bit itself further down, so a later call stops here.
            if (HelperX.IsFlagSet(markstyle.Flagstyle, 1))
                return;

            var black = HelperX.Argb2Color(255, 10, 10, 10);
            var gray = HelperX.Argb2Color(255, 250, 250, 250);
            var yellow = HelperX.Argb2Color(255, 250, 210, 00);

            // A new mark (Id 0) gets black and yellow only when the caller asks for it, and
            // nothing else is applied.
            if (black_if_new && (markstyle as IMark).Id == 0)
            {
                markstyle.Color1 = black;
                markstyle.Color2 = yellow;
                return;
            }

            // if currently set up, with new color (not black) or transparent: don't set up standard
            if (markstyle.Color1 == 0 || markstyle.Color1 == black || HelperX.Color2Alpha(markstyle.Color1) == 0)
            {
                if (markstyle as Waypoint is Waypoint || markstyle as RouteWaypoint is RouteWaypoint)
                {
                    // A waypoint or route waypoint that already has a symbol keeps it. Setting bit
                    // 1 stops later calls from overriding it.
                    if (!string.IsNullOrEmpty(markstyle.Symbol))
                    {
                        markstyle.Flagstyle = markstyle.Flagstyle | 1;
                        return;
                    }
                }

                // All other marks whose Color1 is unset, black or transparent get the shared
                // default style.
                DefaultStyles.ApplyDefaultStyle(markstyle as IMark);
                return;
            }
        }

        public static void SetDefaultStyle_old(this IMarkStyle mark, bool black_if_new)
        {
            if (mark == null)
                return;

            if (HelperX.IsFlagSet(mark.Flagstyle, 1))
                return;

            var datatype = DbHelper.Datatype(mark as IMark);

            var black = HelperX.Argb2Color(255, 10, 10, 10);
            var gray = HelperX.Argb2Color(255, 250, 250, 250);
            var yellow = HelperX.Argb2Color(255, 250, 210, 00);

            // This branch does not return, so sizes and a default symbol are still filled in after
            // black and yellow are set.
            if (black_if_new && (mark as IMark).Id == 0)
            {
                mark.Color1 = black;
                mark.Color2 = yellow;
            }
            else
                // if currently set up, with new color (not black) or transparent; don't set up standard
                if (mark.Color1 == 0 || mark.Color1 == black || HelperX.Color2Alpha(mark.Color1) == 0)
            {
                // Datatypes not listed keep their current Color1.
                switch (datatype)
                {
                    case EnumsConsts.eDatatypes.Poi:
                        mark.Color1 = HelperX.Argb2Color(255, 100, 100, 255);
                        break;
                    case EnumsConsts.eDatatypes.Waypoint:
                    case EnumsConsts.eDatatypes.RouteWP:
                        mark.Color1 = HelperX.Argb2Color(255, 255, 0, 0);
                        break;
                    case EnumsConsts.eDatatypes.Route:
                        mark.Color1 = HelperX.Argb2Color(255, 0, 255, 0);
                        break;
                    case EnumsConsts.eDatatypes.Track:
                        mark.Color1 = HelperX.Argb2Color(255, 0, 0, 255);
                        break;
                }

                // if currently set up, with new color (not black) or transparent, or gray (this last seems to allways be used); don't set up standard
                if (mark.Color2 == 0 || mark.Color2 == gray || mark.Color2 == yellow || HelperX.Color2Alpha(mark.Color2) == 0)
                {
                    // Route waypoints and POIs get a fully transparent Color2, and every other
                    // datatype gets opaque white.
                    if (datatype == EnumsConsts.eDatatypes.RouteWP
                        || datatype == EnumsConsts.eDatatypes.Poi)
                        mark.Color2 = HelperX.Argb2Color(0, 0, 0, 0); else    // will be used by labels only
                        mark.Color2 = HelperX.Argb2Color(255, 255, 255, 255); // will be used by sym+labels
                }
            }


            if (mark.Size1 == 0)
                mark.Size1 = 100;

            if (mark.Size2 == 0)
                mark.Size2 = 100;

            // A default symbol name is set only for waypoints, route waypoints and POIs. Other
            // datatypes may stay without a symbol.
            if (string.IsNullOrEmpty(mark.Symbol))
                switch (datatype)
                {
                    case EnumsConsts.eDatatypes.Waypoint:
                        mark.Symbol = "g16a_square";
                        break;
                    case EnumsConsts.eDatatypes.RouteWP:
                        mark.Symbol = "g16a_circle";
                        break;
                    case EnumsConsts.eDatatypes.Poi:
                        mark.Symbol = "g16a_flag";
                        break;
                }
        }
    }
}
