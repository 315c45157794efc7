/*
 * Holds two sizes and picks one from how many features are drawn.
 */
using System.Drawing;

namespace Support {
internal class FeatureSizeSet {
internal FeatureSizeSet( Size featureGroupSize, Size singleFeatureSize )
    {
        FeatureGroupSize = featureGroupSize;
        SingleFeatureSize = singleFeatureSize;
    }

internal Size FeatureGroupSize
{ get;
    set; }

internal Size SingleFeatureSize
{ get;
    set; }

internal Size GetSizeForCount( int count )
    {
        // Only a count of exactly one uses SingleFeatureSize; zero, negative counts and counts
        // above one all get FeatureGroupSize.
        if( count == 1 )
        {
            return SingleFeatureSize;
        }
        return FeatureGroupSize;
    }
}
}
