namespace Zennetia.SyraLor.Clustering
{
    /// <summary>
    /// Fired when the clusters for the layer have been updated.
    /// </summary>
    public delegate void ClustersUpdatedDelegate();
}
