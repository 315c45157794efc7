/*
 * Contract for custom JSON serializers that read and write through SerializationInfo and declare a
 * minimum version, plus the Quick and Full deserialize stages.
 */
using System;
using System.Runtime.Serialization;

namespace Zennetia.SyraLor.Internal
{
    public interface IJSONSerializationSurrogate
    {
        void Serialize(object obj, SerializationInfo info);
        object Deserialize(SerializationInfo info, Type expectedType);
        Version MinVersion { get; }
    }

    public enum JSONDeserializeStage
    {
        Quick = 0,
        Full = 1,
    }
}
