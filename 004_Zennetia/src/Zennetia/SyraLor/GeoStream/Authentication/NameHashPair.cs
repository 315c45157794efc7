using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.GeoStream.Authentication
{
    /// <summary>
    /// Repository name and hash pair
    /// </summary>
    [JSONSerializable]
    public struct NameHashPair
    {
        /// <summary>
        /// The name of the repository, including version numbers but not including the file extension
        /// and without including the dataset path prefix.
        /// </summary>
        [Serialize]
        public string Name;
        /// <summary>
        /// The hash of the file at time of checksumming.
        /// </summary>
        [Serialize]
        public string Hash;
    }
}
