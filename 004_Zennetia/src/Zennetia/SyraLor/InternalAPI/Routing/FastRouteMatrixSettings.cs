/*
 * Converts these settings to and from a flat JSON object. Serialize writes one name-value pair per
 * read-write property found by reflection. Deserialize adds a _class type hint and passes the text
 * to JsonSerialization as ASCII bytes.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using Support;
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.InternalAPI.Routing
{
    [JSONSerializable]
    public class FastRouteMatrixSettings
    {
        public FastRouteMatrixSettings()
        { }

        [Serialize]
        public bool HasAvoidResidentialStreets { get; set; }

        public String Serialize()
        {
            var json = new StringBuilder("{");
            var i = 0;

            var properties = GetType().GetProperties();
            foreach (var prop in properties)
            {
                // Only properties with both a getter and a setter are written, and i counts the
                // written pairs so that a comma goes between pairs but never before the first one.
                if (!prop.CanRead || !prop.CanWrite) continue;

                if (i != 0)
                    json.Append(",");

                // Values are written unquoted and lowercased, so a bool gives
                // {"HasAvoidResidentialStreets":true} instead of True.
                json.AppendFormat("\"{0}\":{1}", prop.Name, prop.GetValue(this, null).ToString().ToLower());

                ++i;
            }

            json.Append("}");
            
            return json.ToString();
        }

        public static FastRouteMatrixSettings Deserialize(String settings)
        {
            const string _class = "_class";

            var assembly = Assembly.GetExecutingAssembly().GetName();
            var type = typeof(FastRouteMatrixSettings);

            var fullAssemblyName = assembly.Name;
            var typeName = type.FullName;

            // Substring(1, ...) drops only the leading brace of settings, so the members of
            // settings follow the type hint inside one object.
            var json = "{" + _class + ":[\"" + typeName + "\",\"" + fullAssemblyName + "\"]," + settings.Substring(1, settings.Length - 1);
            var jsonBytes = Encoding.ASCII.GetBytes(json);

            using (var serializedStream = new MemoryStream(jsonBytes))
            {
                var fmSettings = JsonSerialization.DeserializeJson<FastRouteMatrixSettings>(serializedStream);

                return fmSettings;
            }
        }
    }
}
