/*
 * Links segments to styles: GetColor1 gives a color per position, and LegendValueColors pairs
 * float values with colors.
 */
using LanraVia.Geo;
using LanraVia.Cyterix;
using System.Collections.Generic;

namespace LanraVia.Db.Style
{
    public interface ISegmentColors
    {
        Segments Segments { get;  }
        List<SingleStyle> Styles { get;  }

        int GetColor1(int pos);

        List<System.Tuple<float, int>> LegendValueColors { get; }

    }
}
