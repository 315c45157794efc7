/*
 * Carries optional extra data for a mark: XY curve data, its diagram settings and a function that
 * produces details.
 */
using System;
using System.Collections.Generic;

namespace LanraVia.Db
{
    public class MoreData
    {
        public List<LanraVia.Xy.CurveData> XYData { get; set; }
        public LanraVia.Xy.DiagranSettings XYSettings { get; set; }
        public Func<object, object> DetailsMoreDataFunc { get; set; }
    }
}
