using System.Collections.Generic;
using Zennetia.SyraLor.DataSources;
using Zennetia.SyraLor.Serialization;

namespace Zennetia.SyraLor.Clustering
{
    /// <summary>
    /// Calculates the summary for a cluster.
    /// </summary>
    /// <param name="features">The features in the cluster.</param>
    /// <returns>A summary of the cluster.</returns>
    public delegate JSONObject ClusterSummaryDelegate(IList<IPointFeature> features);
}
