using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Repositories;

namespace Zennetia.SyraLor.GeoStream.Authentication
{
    /// <summary>
    /// Repository name and corresponding bounding box data
    /// </summary>
    [JSONSerializable]
    public struct NameBoundingBoxPair
    {
        /// <summary>
        /// The name of the repository (including its version number) that will be returned
        /// in the http headers of each texture requested to the Geostream server.
        /// </summary>
        [Serialize]
        public string DataSetName;
        /// <summary>
        /// A set of bounding box/min/max zoom level pairs.
        /// </summary>
        [Serialize]
        public RepositoryBoundingBoxData[] BoundingBoxData;
    }
}
