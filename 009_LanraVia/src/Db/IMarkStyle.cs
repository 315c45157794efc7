/*
 * Holds a mark's drawing style: two integer colors, two sizes, a symbol name, a flag style and an
 * extended MarkStyleEx.
 */
using LanraVia.Geo;

namespace LanraVia.Db
{
    public interface IMarkStyle
    {
        int Color1 { get; set; }
        int Color2 { get; set; }
        int Size1 { get; set; }
        int Size2 { get; set; }
        string Symbol { get; set; }
        int Flagstyle { get; set; }

        MarkStyleEx MarkStyleEx { get; set; }

    }




}
