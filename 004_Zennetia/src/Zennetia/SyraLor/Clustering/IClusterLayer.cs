using System;
using System.Drawing;

namespace Zennetia.SyraLor.Clustering
{
    /// <summary>
    /// Handles determining the clusters for a map and turning those into map features.
    /// </summary>
    /// <remarks>
    /// To get the map features they must be added to a layer of the map.
    /// </remarks>
    public interface IClusterLayer : IDisposable
    {
        /// <summary>
        /// Start an async call to get the clusters for the specified viewport.
        /// </summary>
        /// <param name="worldWidthPx">The zoom factor of the map.</param>
        /// <param name="bbox">The bounding box of the viewport.</param>
        /// <param name="callback">The function to call when it has completed.</param>
        /// <param name="state">User state to pass to your callback function.</param>
        /// <returns>An IAsyncResult for use when ending the async operation.</returns>
        IAsyncResult BeginGetClusters(int worldWidthPx, BoundingBox bbox, AsyncCallback callback, object state);

        /// <summary>
        /// Ends an async call to get the clusters for the specified viewport.
        /// </summary>
        /// <param name="result">A IAsyncResult that contains information about the asynchronous operation.</param>
        /// <returns>The clusters for that map.</returns>
        ClusterSet EndGetClusters(IAsyncResult result);

        /// <summary>
        /// Start an async call to get an image for the specified visualization.
        /// </summary>
        /// <param name="visual">The image to get.</param>
        /// <param name="callback">The function to call when it has completed.</param>
        /// <param name="state">User state to pass to your callback function.</param>
        /// <returns>An IAsyncResult for use when ending the async operation.</returns>
        IAsyncResult BeginGetImage(string visual, AsyncCallback callback, object state);

        /// <summary>
        /// Ends an async call to get an image for the specified visualization.
        /// </summary>
        /// <param name="result">A IAsyncResult that contains information about the asynchronous operation.</param>
        /// <returns>The image.</returns>
        Image EndGetImage(IAsyncResult result);

        /// <summary>
        /// Start an async call to fetch data for all active requests.
        /// </summary>
        /// <param name="callback">The function to call when it has completed.</param>
        /// <param name="state">User state to pass to your callback function.</param>
        /// <returns>An IAsyncResult for use when ending the async operation.</returns>
        IAsyncResult BeginRefresh(AsyncCallback callback, object state);

        /// <summary>
        /// Ends an async call to fetch data for all active requests.
        /// </summary>
        /// <param name="result">A IAsyncResult that contains information about the asynchronous operation.</param>
        void EndRefresh(IAsyncResult result);

        /// <summary>
        /// Fires when the clusters for the layer have been updated.
        /// </summary>
        event ClustersUpdatedDelegate OnClustersChanged;
    }
}
