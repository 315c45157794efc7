using Zennetia.SyraLor.Serialization;

namespace Zennetia.SyraLor.Clustering
{
    /// <summary>
    /// Creates a PieChart from the summary of the cluster.
    /// </summary>
    /// <param name="summary">The cluster summary.</param>
    /// <param name="clusterCount">The number of points in the cluster.</param>
    /// <returns>A new pie chart.</returns>
    public delegate PieChart PieChartDelegate(JSONObject summary, int clusterCount);
}
