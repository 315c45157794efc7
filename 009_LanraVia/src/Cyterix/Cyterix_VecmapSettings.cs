/*
 * Holds the options for drawing vector maps: scale factors for lines, icons and fonts,
 * transparency and colour replacement, zoom offsets, POI display choices, the theme name and
 * hill-shade values. RenderTheme pairs a name with icon bytes and XML text.
 */
using System.Collections.Generic;

namespace LanraVia.Cyterix
{
    public class RenderTheme
    {
        public string Name { get; set; }

        public byte[] Icons { get; set; }

        public string Xml { get; set; }
    }

    public class VecmapSettings
    {
        public float LineFactor { get; set; }
        public float IconFactor { get; set; }
        public float FontFactor { get; set; }
        public float AreaTransparency { get; set; }

        /// <summary>
        /// True when either transparency source is on: a nonzero AreaTransparency or
        /// DoReplaceColorTransparent set. ReplaceColorTransparent itself is not checked, so a
        /// colour with the flag off counts as no transparency.
        /// </summary>
        public bool HasAnyTransparency
        {
            get
            {
                return this.AreaTransparency != 0 || DoReplaceColorTransparent;
            }
        }

        public int ReplaceColorTransparent { get; set; }
        public bool DoReplaceColorTransparent { get; set; }
        public int ZoomOffset { get; set; }
        public int ZoomOffsetPois { get; set; }
        public bool RenderMapsforgeInternalPois { get; set; } = true;
        public bool RenderPoisAsMapmarks { get; set; } = true;

        [System.Obsolete("use VisiblePoiCategories from now on")]
        public int PoiGroupsVisible { get; set; }
        public bool RenderAreasWhenOverlay { get; set; }
        public List<string> VisiblePoiCategories { get; set; }
        public string RenderTheme { get; set; }
        public float HillShadeSunAngle { get; set; } = 337;
        public float HillShadeZFactor { get; set; } = 2;
        public int DemShaderType { get; set; }

        /// <summary>
        /// Starts all three scale factors at 1.0 and both zoom offsets at 0, so a new instance
        /// draws unscaled, with an empty theme name and no category list.
        /// </summary>
        public VecmapSettings()
        {
            this.LineFactor = 1.0f;
            this.IconFactor = 1.0f;
            this.FontFactor = 1.0f;
            this.ZoomOffset = 0;
            this.ZoomOffsetPois = 0;
            this.RenderTheme = string.Empty;
            this.AreaTransparency = 0f;
            this.VisiblePoiCategories = null; 
            this.PoiGroupsVisible = 1;
        }
    }
}
