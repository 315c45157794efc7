using System;
using Support;
using Zennetia.SyraLor.Diagnostics;
using Zennetia.SyraLor.Exceptions;
using System.Collections.Generic;
using System.Reflection;


namespace Zennetia.SyraLor.Serialization
{
    /// <summary>Provides methods to serialize and deserialize IJSONSerializable objects.</summary>
    /// <remarks>Note all JSON names beginning with a prefix of "__" are reserved for internal use.
    /// All derived classes will be serialized and deserialized using this class, these classes must
    /// have an empty constructor accessible through reflection or be static.
    /// All classes extending IJSONSerializable will also be registered during static construction
    /// of this class.</remarks>
    public static class JSONFormatter
    {
        /// <summary>
        /// Runs once, before the first use of this class, so only assemblies already loaded at that
        /// moment are scanned. Assemblies loaded later are picked up only by the single retry in
        /// ResolveFromJSON.
        /// </summary>
        static JSONFormatter()
        {
            RegisterAssemblyIJSONSerializableTypes();
        }

        static void RegisterAssemblyIJSONSerializableTypes()
        {
            // Cleared on every pass so that a later pass which loads this assembly cleanly drops
            // an earlier failure.
            errorLoadingAssembly = false;
            Log.Info("Registering IJSONSerializable types.");
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                RegisterAssemblyTypes(assembly);
            }

            var typeNames = new List<string>();
            foreach (var type in IJSONSerializableTypes.Values)
            {
                typeNames.Add(type.Name);
            }
            Log.Info("IJSONSerialiazable types registered: {0}.", String.Join(", ", typeNames.ToArray()));
        }

        internal static void RegisterAssemblyTypes(Assembly assembly)
        {
            Type[] types;

            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                Log.Info("Failed to load assembly {0}, when registering IJSONSerializble types.\nError message: {1}",
                         assembly.FullName, ex.Message);

                if (assembly == Assembly.GetExecutingAssembly())
                {
                    // Ensure if we load syralor when the app pool is loaded on the wrong
                    // .NET version we don't cause serialization issues.
                    errorLoadingAssembly = true;
                    Log.Info("Ensure the IIS app pool is running with the correct .NET framework version.");
                }

                foreach (var e in ex.LoaderExceptions)
                {
                    Log.Info("Loader Exception {0}", e.Message);
                }

                // ex.Types keeps the types that did load and holds null in place of each one that
                // failed, so the loop below must skip nulls.
                types = ex.Types;
            }

            foreach (var type in types)
            {
                // GetConstructor(Type.EmptyTypes) finds only a public parameterless constructor.
                // Types without one are silently left unregistered.
                if (type != null &&
                    ArrayUtils.Contains(type.GetInterfaces(), typeof(IJSONSerializable)) &&
                    type.GetConstructor(Type.EmptyTypes) != null)
                {
                    // An instance is built only to read its JSONName, so every registered type's
                    // constructor runs during registration.
                    var ijsonSerializableType = (IJSONSerializable) Activator.CreateInstance(type);

                    // Serializes writes to the shared map, because registration can run again from
                    // ResolveFromJSON as well as from the static constructor.
                    lock (registerTypeLocker)
                    {
                        // A duplicate JSONName replaces the earlier entry, so the last assembly
                        // scanned wins.
                        if (IJSONSerializableTypes.ContainsKey(ijsonSerializableType.JSONName))
                        {
                            Log.Info("Overridden existing IJSONSerializable type with JSON name: {0}",
                                     ijsonSerializableType.JSONName);
                        }

                        // Only this assembly may register names that start with the reserved
                        // prefix.
                        if (assembly == Assembly.GetExecutingAssembly()) // Register types from syralor.net.
                        {
                            IJSONSerializableTypes[ijsonSerializableType.JSONName] = type;
                        }
                        else if (!ijsonSerializableType.JSONName.StartsWith(jsonNamePrefix)) // Restrict all other assemblies.
                        {
                            IJSONSerializableTypes[ijsonSerializableType.JSONName] = type;
                        }
                        else
                        {
                            // Thrown from the static constructor, this surfaces as a
                            // TypeInitializationException, and the class stays unusable for the
                            // rest of the process.
                            throw new InvalidOperationException(
                                "Cannot register a JSONName beginning with the reserved prefix \"" +
                                jsonNamePrefix + "\".");
                        }
                    }
                }
            }
        }

        /// <summary>Deserializes a given JSONObject into an object implementing IJSONSerializable.</summary>
        /// <exception cref="SyraLorException">If the string JSONExtension.JSONNameString is missing.
        /// If jsonObject does not implement JSONObject.
        /// or if the type of the deserialized object cannot be determined.</exception>
        public static T Deserialize<T>(string jsonString)
            where T : IJSONSerializable
        {
            var jsonStringObject = new JsonDocument(jsonString);
            var jsonObject = new JSONObject(jsonStringObject);
            return ResolveFromJSON<T>(jsonObject);
        }

        /// <summary>
        /// Serializes a JSONObject to a JSON string.
        /// </summary>
        /// <param name="jsonObject">The JSONObject to serialize.</param>
        /// <returns>A JSON string of the JSONObject given.</returns>
        public static String Serialize(JSONObject jsonObject)
        {
            var jsonString = ParseJSONObject(jsonObject);
            return jsonString.ToString();
        }

        /// <summary>Serializes an IJSONSerializble to a JSON string.
        /// <para>It will add an extra element to the JSON representation
        /// that contains the typename.</para></summary>
        /// <param name="serializableObject">IJSONSerializable object to serialize.</param>
        /// <returns>A JSON string of the IJSONSerializable object given.</returns>
        /// <exception cref="SyraLorException">If the object serialized has a key
        /// prefixed with "__".</exception>
        public static String Serialize(IJSONSerializable serializableObject)
        {
            // Add a type name tag to the JSON object.
            var jsonObject = serializableObject.ToJSON();
            // The check must come before the tag is added, or the "__n" key it writes would be
            // rejected.
            CheckJSONObject(jsonObject);
            // For example, an object whose JSONName is "Pin" gains the key "__n" with the value
            // "Pin".
            jsonObject[JSONTypeNameString] = serializableObject.JSONName;

            var jsonString = ParseJSONObject(jsonObject);
            return jsonString.ToString();
        }

        // Deserializes a given JSONObject into a IJSONSerializable object.
        internal static T ResolveFromJSON<T>(JSONObject jsonObject)
            where T : IJSONSerializable
        {
            T serializableObject;
            if (TryToCreateInstanceFromJSON(jsonObject, out serializableObject))
            {
                return serializableObject;
            }

            // Try registering types again, if an assembly has not yet been loaded.
            if (!reRegisteredTypes)
            {
                reRegisteredTypes = true;
                Log.Info("Re-Registering IJSONSerializableTypes");
                RegisterAssemblyIJSONSerializableTypes();
                if (TryToCreateInstanceFromJSON(jsonObject, out serializableObject))
                {
                    return serializableObject;
                }
            }

            var typeName = jsonObject.Get(JSONTypeNameString, "TypeNameTagNotFound");
            // A load failure of this assembly takes precedence over the unknown-name message,
            // since it explains why names are missing.
            if (errorLoadingAssembly)
            {
                throw new UnknownJSONTypeException("The syralor.net assembly was not correctly loaded, " +
                                                   "ensure IIS is using the correct .NET Framework version.");
            }

            throw new UnknownJSONTypeException("The typename " + typeName + " is not IJSONSerializable.");
        }

        static bool TryToCreateInstanceFromJSON<T>(JSONObject jsonObject, out T serializableObject)
            where T : IJSONSerializable
        {

            // A missing or empty tag gives false rather than an exception.
            string typeName = jsonObject.Get(JSONTypeNameString, String.Empty);
            Type type;

            if (!String.IsNullOrEmpty(typeName) && IJSONSerializableTypes.TryGetValue(typeName, out type))
            {
                // If the registered type is not assignable to T, this cast throws
                // InvalidCastException.
                var newObject = (T) Activator.CreateInstance(type);
                ((IJSONSerializable) newObject).FromJSON(jsonObject);
                serializableObject = newObject;
                return true;
            }

            serializableObject = default(T);
            return false;
        }

        // Perform a shallow check the JSONObject is safe to serialize.
        static void CheckJSONObject(JSONObject jsonObject)
        {
            // Only top-level keys are checked, and nested objects are not.
            foreach (var key in jsonObject.Keys)
            {
                if (key.StartsWith(jsonNamePrefix))
                {
                    throw new InvalidJSONNameException(
                        "JSON names starting with \"" + jsonNamePrefix + "\" are reserved.");
                }
            }
        }

        // Serializes any IJSONSerializable objects found in the given JSONObject.
        static JsonDocument ParseJSONObject(JSONObject jsonObject)
        {
            var referenceList = new Set<object>();
            return ParseJSONObject(referenceList, jsonObject);
        }

        static JsonDocument ParseJSONObject(Set<object> referenceList, JSONObject jsonObject)
        {
            var parsedJSONObject = new JSONObject();

            foreach (var key in jsonObject.Keys)
            {
                var jsonValue = jsonObject[key];

                // The set holds the values on the current path only. An object that appears under
                // two sibling keys is accepted, but one that reappears inside itself throws.
                if (jsonValue != null && referenceList.Contains(jsonValue))
                {
                    throw new CircularReferenceException("JSONObject contains circular references. This is not allowed.");
                }
                // Copied per key, so one sibling's references never leak into the next.
                var newReferenceList = new Set<object>(referenceList);
                if (jsonValue != null)
                {
                    newReferenceList.Add(jsonValue);
                }

                // Calculate the new JSONValue.
                if (jsonValue is IJSONSerializable)
                {
                    var jsonSerializableValue = jsonValue as IJSONSerializable;
                    var serializableObjectJSON = jsonSerializableValue.ToJSON();
                    CheckJSONObject(serializableObjectJSON);
                    serializableObjectJSON[JSONTypeNameString] = jsonSerializableValue.JSONName;
                    jsonValue = ParseJSONObject(newReferenceList, serializableObjectJSON);
                }
                else if (jsonValue is JSONObject)
                {
                    // Plain JSONObject and JSONArray children recurse with the unchanged set, so
                    // only IJSONSerializable values extend the path.
                    jsonValue = ParseJSONObject(referenceList, jsonValue as JSONObject);
                }
                else if (jsonValue is JSONArray)
                {
                    jsonValue = ParseJSONArray(referenceList, jsonValue as JSONArray);
                }

                // Set the new JSONValue.
                parsedJSONObject[key] = jsonValue;
            }
            // The result is rebuilt from its string form rather than returned as the JSONObject.
            return new JsonDocument(parsedJSONObject.ToString());
        }

        // Serializes any IJSONSerializable objects found in the given JSONArray.
        static ArrayNode ParseJSONArray(Set<object> referenceList, JSONArray jsonArray)
        {
            var parsedJSONArray = new ArrayNode();

            foreach (var jsonValue in jsonArray)
            {
                // Calculate the new JSONValue.
                var newjsonValue = jsonValue;
                // Other element values are copied unchanged.
                if (newjsonValue is IJSONSerializable)
                {
                    var jsonSerializableValue = newjsonValue as IJSONSerializable;
                    var serializableObjectJSON = jsonSerializableValue.ToJSON();
                    CheckJSONObject(serializableObjectJSON);
                    serializableObjectJSON[JSONTypeNameString] = jsonSerializableValue.JSONName;
                    newjsonValue = ParseJSONObject(referenceList, serializableObjectJSON);
                }
                else if (newjsonValue is JSONObject)
                {
                    newjsonValue = ParseJSONObject(referenceList, newjsonValue as JSONObject);
                }
                else if (newjsonValue is JSONArray)
                {
                    newjsonValue = ParseJSONArray(referenceList, newjsonValue as JSONArray);
                }

                // Set the new JSONArray value.
                parsedJSONArray.Add(newjsonValue);
            }
            return parsedJSONArray;
        }

        // An set containing types implementing IJSONSerializable, indexed on the JSONName.
        static Dictionary<String, Type> IJSONSerializableTypes =
            new Dictionary<string, Type>();

        // Prefix for reserved fields and keys.
        static readonly string jsonNamePrefix = "__";
        // JSON key containing the type name.
        static readonly string JSONTypeNameString = jsonNamePrefix + "n";
        /// <summary>
        /// Set by the first retry in ResolveFromJSON.
        /// </summary>
        static bool reRegisteredTypes = false;
        static object registerTypeLocker = new Object();
        /// <summary>
        /// Set only when GetTypes fails for this assembly itself.
        /// </summary>
        static bool errorLoadingAssembly = false;
    }
}
