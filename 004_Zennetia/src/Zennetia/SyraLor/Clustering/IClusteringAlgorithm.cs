using System.Collections.Generic;
using Zennetia.SyraLor.DataSources;

namespace Zennetia.SyraLor.Clustering
{
    /// <summary>
    /// Algorithms for taking a collection of points and a set of visualisation information and clustering the points into useful groups.
    /// </summary>
    public interface IClusteringAlgorithm
    {
        /// <summary>
        /// Calculate which points cluster together.
        /// </summary>
        /// <param name="map">The map that will render the clusters.</param>
        /// <param name="features">The data to be clustered.</param>
        /// <param name="visualization">The visualization for the clusters.</param>
        IEnumerable<Cluster> CalculateClusters(IMap map, IEnumerable<IPointFeature> features, IClusterVisualization visualization);

        /// <summary>
        /// Calculate the bounding box of data that should be used to initialize the cluster algorithm.
        /// </summary>
        /// <param name="map">The map metadata (such as scale and projection).</param>
        /// <param name="viewport">The bounding box of the viewport.</param>
        /// <param name="visualization">The visualization.</param>
        BoundingBox GetQueryBounds(IMap map, BoundingBox viewport, IClusterVisualization visualization);
    }
}
