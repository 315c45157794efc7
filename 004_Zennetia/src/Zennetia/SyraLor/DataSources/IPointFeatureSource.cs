using System;
using System.Collections.Generic;

namespace Zennetia.SyraLor.DataSources
{
    /// <summary>
    /// Represents a data source that provides its data in the form of point features.
    /// </summary>
    /// <remarks>
    /// Conforming classes should be thread safe.
    /// </remarks>
    public interface IPointFeatureSource
    {
        /// <summary>
        /// Query this data source asynchronously.
        /// </summary>
        /// <param name="queryBounds">The bounding box of the region to query.</param>
        /// <param name="callback">The function to call when the query has completed.</param>
        /// <param name="state">User state to pass to your callback function.</param>
        /// <returns>An IAsyncResult for use when ending the async operation.</returns>
        IAsyncResult BeginQuery(BoundingBox queryBounds, AsyncCallback callback, object state);

        /// <summary>
        /// Ends an asynchronous query.
        /// </summary>
        /// <param name="asyncResult">An IAsyncResult that contains the results of the query.</param>
        /// <returns>The features included in the query.</returns>
        IEnumerable<IPointFeature> EndQuery(IAsyncResult asyncResult);

        /// <summary>
        /// The maximum rate that this feature source should be queried.
        /// </summary>
        TimeSpan RefreshRate { get; }
    }
}
