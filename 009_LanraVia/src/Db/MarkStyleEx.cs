using Newtonsoft.Json;
using LanraVia.Geo;

namespace LanraVia.Db
{
    /// <summary>
    /// Zusätzliche Stylings für verschiedene Elemente in der Map:
    /// - Breaks
    /// - Arrows
    /// - Dots
    /// - Font
    /// Die Werte werden in der Datenbank als Json gespeichert. 
    /// </summary>
    public class MarkStyleEx
    {
        /// <summary>
        /// Selects one of the four piggyback styles returned by GetExtraStyle.
        /// </summary>
        public enum WhichExtra { Arrows, Dots, Font, Breaks }

        public int LabelAnchor { get; set; }
        public int LabelOffsetX { get; set; }
        public int LabelOffsetY { get; set; }
        public bool HideColor1 { get; set; }
        public bool HideColor2 { get; set; }
        public EnumsConsts.eStatisticFlags LabelStatsFlags { get; set; }
        public bool LabelStatsShow { get; set; }

        public ExtraStyle ArrowsStyle { get; set; }
        public ExtraStyle DotsStyle { get; set; }
        public ExtraStyle FontStyle { get; set; }
        public BreaksStyle BreakStyle { get; set; }

        /// <summary>
        /// Creates the requested style on first access and stores it, so later calls and JSON
        /// serialization see the same object.
        /// </summary>
        public ExtraStyle GetExtraStyle(WhichExtra whichextra)
        {
            if(whichextra==WhichExtra.Breaks)
            {
                if (BreakStyle == null)
                    BreakStyle = new BreaksStyle() { OverrideStyle = true, MarkStyle = MarkStyle.DefaultBreaks, Duration=6,Unit=1};
                return BreakStyle;
            }
            else if(whichextra==WhichExtra.Arrows)
            {
                if (ArrowsStyle == null)
                    ArrowsStyle = new ExtraStyle() { OverrideStyle = true, MarkStyle = MarkStyle.Default };
                return ArrowsStyle;
            }
            else if (whichextra == WhichExtra.Dots)
            {
                if (DotsStyle == null)
                    DotsStyle = new ExtraStyle() { OverrideStyle = true, MarkStyle = MarkStyle.Default };
                return DotsStyle;
            }
            else if (whichextra == WhichExtra.Font)
            {
                if (FontStyle == null)
                    FontStyle = new ExtraStyle() { OverrideStyle = true, MarkStyle = MarkStyle.Default };
                return FontStyle;
            }
            return null;

        }

        public IMarkStyle GetExtraStyle(IMarkStyle parentstyle,WhichExtra whichextra)
        {
            var es = GetExtraStyle(whichextra);
            // Without an override the caller's parent style is used unchanged.
            if (!es.OverrideStyle) return parentstyle;
            return es.MarkStyle;
        }

        /// <summary>
        /// Piggyback-Style für verschiedene Zwecke:
        /// - Breaks: Ein Route-Punkt hat Zeiten
        /// - Arrows: Ein Trackpoint zeigt einen Pfeil
        /// - Dots: Ein Wp ist auf der Strecke von Start zum Endpunkt einer roten Strecke
        /// </summary>
        public class ExtraStyle
        {
            public bool OverrideStyle { get; set; }

            /// <summary>
            /// Hier wird nur Color1 und Color2 gebraucht.
            /// Symbol, Sizes werden von der darunterliegenden Glyphe benutzt
            /// </summary>
            public MarkStyle MarkStyle { get; set; }
        }

        /// <summary>
        /// Stylingattribut für Breaks. 
        /// Ein Routenpunkt enthält Informationen über Zeiten, die dort verbracht worden sind. 
        /// </summary>
        public class BreaksStyle : ExtraStyle
        {
            /// <summary>
            /// Die kürzeste Zeit für einen Stop in Minuten.
            /// </summary>
            public int DurationMinutesMin
            {
                get
                {
                    // Unit 0 means minutes, 1 hours, 2 days; for example Duration 2 with Unit 2
                    // gives 2880 minutes. Any other unit gives 0.
                    switch (Unit)
                    {
                        case 0: //minutes
                            return Duration;
                        case 1: //hours
                            return Duration * 60;
                        case 2: //days
                            return Duration * 60 * 24;
                    }
                    return 0;
                }
            }
            /// <summary>
            /// Die längste Zeit für einen Stop in Minuten.
            /// </summary>
            public int DurationMinutesMax
            {
                get
                {
                    switch (Unit)
                    {
                        case 0: //minutes
                            return DurationMax;
                        case 1: //hours
                            return DurationMax * 60;
                        case 2: //days
                            return DurationMax * 60 * 24;
                    }
                    return 0;
                }
            }
            /// <summary>
            /// Zeiteinheit: 0-Minuten, 1-Stunden, 2-Tage
            /// </summary>
            public int Unit { get; set; }
            /// <summary>
            /// Die kürzeste Zeit für einen Stop.
            /// </summary>
            public int Duration { get; set; }
            /// <summary>
            /// Die längste Zeit für einen Stop.
            /// </summary>
            public int DurationMax { get; set; }

            /// <summary>
            /// ExtraStyle-Objekte sind verschieden, wenn sie unterschiedlich aussehen.
            /// </summary>
            public override int GetHashCode()
            {
                // Because + binds tighter than ^, this computes Unit ^ (Duration + DurationMax).
                return this.Unit ^ this.Duration + this.DurationMax;
            }

            /// <summary>
            /// ExtraStyle-Objekte sind verschieden, wenn sie unterschiedlich aussehen.
            /// </summary>
            public override bool Equals(object obj)
            {
                // Equality compares the durations, the unit, the override flag and the mark style.
                var other = obj as BreaksStyle;
                return other != null && this.Unit == other.Unit && this.Duration == other.Duration
                    && this.DurationMax == other.DurationMax && this.OverrideStyle == other.OverrideStyle
                    && Equals(this.MarkStyle, other.MarkStyle);
            }

            public BreaksStyle Clone()
            {
                // The clone is shallow; the MarkStyle reference is shared with the original.
                return this.MemberwiseClone() as BreaksStyle;
            }
        }

        /// <summary>
        /// Clone is a property, so it is kept out of the JSON output.
        /// </summary>
        [JsonIgnore]
        public MarkStyleEx Clone
        {
            // The clone is shallow; the ExtraStyle and BreaksStyle objects are shared with the
            // original.
            get { return this.MemberwiseClone() as MarkStyleEx; }
        }
    }
}
