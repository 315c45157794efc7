/*
 * Holds a tile's expiry time and converts it to and from a JSON object under the key "exp",
 * storing only DateTime.Ticks.
 */
using System;
using Zennetia.SyraLor.Serialization;

namespace Zennetia.SyraLor.GeoStream.Server
{
    public class TileMetaData : IJSONSerializable
    {
        private const string EXPIRY = "exp";

        private DateTime m_expiry;

        public DateTime Expiry
        {
            get
            {
                return m_expiry;
            }
            set
            {
                m_expiry = value;
            }
        }

        #region IJSONSerializable Members

        public string JSONName
        {
            get
            {
                return "__TileMetaData";
            }
        }

        public JSONObject ToJSON()
        {
            return new JSONObject
            {
                {EXPIRY, Expiry.Ticks}
            };
        }

        public void FromJSON(JSONObject source)
        {
            // DateTime.MaxValue is the value used when Get falls back to its default argument.
            // Only ticks round-trip, so the restored value has DateTimeKind.Unspecified whatever
            // kind was written.
            Expiry = new DateTime(source.Get(EXPIRY, DateTime.MaxValue.Ticks));
        }

        #endregion
    }
}
