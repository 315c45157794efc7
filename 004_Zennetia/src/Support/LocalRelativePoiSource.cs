/*
 * Answers relative location searches about points of interest. An outer query is accepted only if
 * PoiSearchHelper finds at least one POI type for it, and each search runs as a
 * PoiRelativeSearchOperation.
 */
using Zennetia.SyraLor.Geocoding;
using Zennetia.SyraLor.Util;

namespace Support
{
    internal class LocalRelativePoiSource : RelativeSource
    {
        public override LocationSearchOperation CreateSearchOperation(LocationSearchArgs args)
        {
            return new PoiRelativeSearchOperation(args);
        }

        public override bool IsValidOuterQuery(string outerQuery, RelativeQueryType relativeType, LocationSearchArgs args)
        {
            return PoiSearchHelper.FindPoiTypes(outerQuery, null, false).Length > 0;
        }

        public override string Name
        {
            get { return "LocalRelativePOI"; }
        }
    }
}
