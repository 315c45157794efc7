using Newtonsoft.Json;

namespace LanraVia.Db
{
    /// <summary>
    /// Repräsentiert ein Grafiksymbol, welches auf der Karte entsprechend positioniert wird. 
    /// gilt für Wegpunkt, Track, Route als Glyphen und Draufsicht. Wird an diese Schnittstelle von verschiedenen
    /// ViewModels gebunden.
    /// </summary>
    public class MarkStyle : IMarkStyle
    {
        /// <summary>
        /// Die Größe des Symbols in %: Norm ist 100
        /// </summary>
        public int Size1 { get; set; } = 100;
        /// <summary>
        /// Die aktuelle Größe des Symbols in %: Norm ist 100
        /// </summary>
        public int Size2 { get; set; } = 100;

        /// <summary>
        /// Der Ressourcenname des Symbols.
        /// </summary>
        public string Symbol { get; set; } = string.Empty;

        /// <summary>
        /// Piggyback-Stylings für andere Elemente.
        /// </summary>
        public MarkStyleEx MarkStyleEx { get; set; } = new MarkStyleEx();

        public MarkStyle()
        {
        }

        public MarkStyle(string symbol)
        {
            this.Symbol = symbol;
        }

        /// <summary>
        /// Copies an IMarkStyle field by field; MarkStyleEx is a shallow clone and becomes null
        /// when the source has none.
        /// </summary>
        public MarkStyle(IMarkStyle style)
        {
            this.Color1 = style.Color1;
            this.Color2 = style.Color2;
            this.Size1 = style.Size1;
            this.Size2 = style.Size2;
            this.Symbol = style.Symbol;
            this.Flagstyle = style.Flagstyle;
            this.MarkStyleEx = style.MarkStyleEx?.Clone;
        }

        /// <summary>
        /// Die erste Farbe des Symbols. Gewöhnlich der innere Kern.
        /// </summary>
        public int Color1 { get; set; }
        /// <summary>
        /// Die zweite Farbe des Symbols. Gewöhnlich der äußere Rand.
        /// </summary>
        public int Color2 { get; set; }
        /// <summary>
        /// Eine frei verwendbare Ganzzahl spezifisch für die Glyphe.
        /// </summary>
        public int Flagstyle { get; set; }

        public MarkStyle Clone()
        {
            // The clone is shallow and shares the MarkStyleEx instance with the original.
            return this.MemberwiseClone() as MarkStyle;
        }

        /// <summary>
        /// Each access returns a new instance, so a caller may change it without affecting other
        /// users.
        /// </summary>
        public static MarkStyle Default => new MarkStyle()
        {
            Color1 = HelperX.ColorBlack,
            Color2 = HelperX.ColorWhite,
            Size1 = 100,
            Size2 = 100
        };

        /// <summary>
        /// Break markers start with Size1 at 200, twice the normal 100.
        /// </summary>
        public static MarkStyle DefaultBreaks => new MarkStyle()
        {
            Color1 = HelperX.ColorGreen,
            Color2 = HelperX.ColorBlack,
            Size1 = 200,
            Size2 = 100
        };
    }
}
