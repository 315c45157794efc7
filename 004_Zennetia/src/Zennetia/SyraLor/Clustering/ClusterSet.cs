/*
 * Holds a set of clusters, an expiry interval and a free-form JSON user object. The
 * JSONSerializable attribute marks the type, and the Serialize attribute marks each of its three
 * properties, for the library's JSON serialization.
 */
using System;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Serialization;

namespace Zennetia.SyraLor.Clustering
{
    [JSONSerializable]
    public class ClusterSet
    {
        #region Serialized Properties
        [Serialize]
        public Cluster[] Clusters
        {
            get;
            set;
        }

        [Serialize]
        public TimeSpan ExpiresAfter
        {
            get;
            set;
        }

        [Serialize]
        public JSONObject UserObject
        {
            get;
            set;
        }
        #endregion
    }
}
