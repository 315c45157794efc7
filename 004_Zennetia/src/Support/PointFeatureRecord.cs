/*
 * Pairs a point feature with a Point location in two mutable fields.
 */
namespace Support {
using Point = System.Drawing.Point;
using IPointFeature = Zennetia.SyraLor.DataSources.IPointFeature;

internal class PointFeatureRecord {
internal Point Location;

internal IPointFeature Feature;
}
}
