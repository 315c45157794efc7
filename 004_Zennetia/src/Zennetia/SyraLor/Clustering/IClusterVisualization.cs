using System.Drawing;

namespace Zennetia.SyraLor.Clustering
{
    /// <summary>
    /// Encapsulates all of the visual data for a cluster algorithm.
    /// </summary>
    public interface IClusterVisualization
    {
        /// <summary>
        /// Get the image id for a specified cluster.
        /// </summary>
        /// <param name="cluster">The cluster to get an image id for.</param>
        string GetImageId(Cluster cluster);

        /// <summary>
        /// Get the bitmap for a given image id.
        /// </summary>
        /// <param name="imageId">The image to return.</param>
        /// <returns>The specified image.</returns>
        Image GetImage(string imageId);

        /// <summary>
        /// The size of the smallest possible cluster. This is used as an upper bound to determine the smallest resolution required for clustering.
        /// </summary>
        Size MinimumClusterSize { get; }

        /// <summary>
        /// The size of a rendered point feature. Used to calculate the size of a cluster, and when creating IParameterised visualisations.
        /// </summary>
        Size FeatureSize { get; }
    }
}
