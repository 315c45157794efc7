/*
 * Describes one rendering style. A numeric Flagstyle selects whether it draws a line, area, label,
 * POI, polyline text or tile, and the other properties carry colours, sizes, dash pattern, image
 * and zoom range. Equality, hashing and ToString all go through the composite Key string, so
 * styles with the same Key collapse to one entry in hashed collections even when fields outside
 * Key differ.
 */
using LanraVia.Db;
using System.Collections.Generic;

namespace LanraVia.Cyterix
{
    public class SingleStyle
    {
        /// <summary>
        /// Only readable inside the assembly, so outside callers set it and query it through the
        /// Is* properties below.
        /// </summary>
        public int       Flagstyle       { internal get; set; }
        public float MinZoom { get; set; } = 1f;
        public float MaxZoom { get; set; } = 32f;
        public TextAlign TextAlign       { get; set; }
        public int       Draworder       { get; set; }
        public int       Color           { get; set; }
        public float     Size            { get; set; }
        public int?      Color2          { get; set; }
        public float?    Size2           { get; set; }
        public eLabelBackground LabelBackground { get; set; }
        public bool      Bold            { get; set; }
        public int       Dx              { get; set; }
        public int       Dy              { get; set; }
        public string    K               { get; set; }
        public int[]     Dashes          { get; set; }
        public int       Linecap         { get; set; }

        public object    ImageData       { get; set; }
        public byte[]    Image           { get; set; }
        public string    ImageSrc        { get; set; }


        /// <summary>
        /// Built from the colours, sizes, bold, image source, line cap and dashes. Zoom range,
        /// offsets, alignment, draw order, background and image bytes are not part of it. A null
        /// Color2 or Size2 yields the same text as 0.
        /// </summary>
        public string Key => $"{Color}_{Color2.GetValueOrDefault()}_{Size}_{Size2.GetValueOrDefault()}_{Bold}_{ImageSrc}_{Linecap}_{(Dashes != null ? Dashes.GetHashCode().ToString() : "")}";

        public bool IsLine => Flagstyle == 0;
        public bool IsArea => IsFilledArea || IsOutlinedArea;
        public bool IsFilledArea => Flagstyle == 1;
        public bool IsOutlinedArea => Flagstyle == 11;

        public bool IsLabel => Flagstyle == 2 || Flagstyle == 5;
        public bool IsLabelNoRtreeCheck => Flagstyle == 5;
        public bool IsPoi => Flagstyle == 3;
        public bool IsPoiOk => IsPoi && (!string.IsNullOrEmpty(ImageSrc) || Image != null);
        public bool IsPolylineText => Flagstyle == 4;
        public bool IsTile => Flagstyle == 20;


        public string TempLabel { get; set; }

        /// <summary>
        /// One shared mutable instance, a label style of size 0, so any change to its properties is
        /// seen by every user.
        /// </summary>
        public static SingleStyle LabelDontRender { get; } = new SingleStyle { Flagstyle = 2, Size = 0 };

        public enum eLabelBackground
        {
            TextOutline,
            None,
            Box,
            FilledBox
        }

        /// <summary>
        /// Example: MinZoom 0 and MaxZoom 10 becomes MinZoom 12, and then 10 &lt; 12 resets MaxZoom
        /// to 32.
        /// </summary>
        public void CheckMinMaxZoom()
        {
            if (MinZoom == 0)
                MinZoom = 12;
            if (MaxZoom < MinZoom)
                MaxZoom = 32;
        }

        /// <summary>
        /// Each scaled entry is truncated to int. If every entry truncates to 0, the unscaled array
        /// itself is returned instead. Factor 0.3 on {2,3} gives {0,0}, sum 0, so {2,3} comes back;
        /// factor 2 gives {4,6}.
        /// </summary>
        public int[] DashesScaled(float factor)
        {
            if (Dashes == null)
                return Dashes;
            float sum = 0;
            var dash = new int[Dashes.Length];
            for (var i = 0; i < Dashes.Length; i++)
            {
                dash[i] = (int)(Dashes[i] * factor);
                sum += dash[i];
            }

            if (sum == 0)
                return Dashes;
            return dash;
        }

        public float[] DashesFloat(float factor)
        {
            var dash = DashesScaled(factor);
            var floatDash = new float[dash.Length];
            for (var i = 0; i < dash.Length; i++)
                floatDash[i] = dash[i];
            return floatDash;
        }

        #region overrides

        /// <summary>
        /// Shallow copy, so the Dashes and Image arrays are shared with the original.
        /// </summary>
        public SingleStyle Clone()
        {
            return (SingleStyle)MemberwiseClone();
        }

        public override int GetHashCode()
        {
            return Key.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return obj is SingleStyle other && Key == other.Key;
        }

        public override string ToString()
        {
            return Key;
        }

        #endregion
    }
}
