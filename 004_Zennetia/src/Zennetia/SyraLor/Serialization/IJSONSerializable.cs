using System;

namespace Zennetia.SyraLor.Serialization
{
    /// <summary>
    /// Deals with Creating and reading JSON.
    /// </summary>
    public interface IJSONSerializable
    {
        /// <summary>
        /// The name of the Object in JSON. 'Name': [...]
        /// </summary>
        string JSONName
        {
            get;
        }

        /// <summary>
        /// ToJSON and FromJSON are expected to round-trip the same fields under JSONName.
        /// </summary>
        JSONObject ToJSON();
        void       FromJSON(JSONObject source);
    }
}
