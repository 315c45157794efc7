/*
 * Serializes objects to a stream as JSON through InternalJSONFormatter and reads them back with a
 * type check. It also pins byte arrays in memory so their address can be handed to native code.
 * Serialization stamps the output with the executing assembly's version. Deserialization accepts
 * only a result of the requested type. A PinnedBuffer holds a pinned GCHandle from construction
 * until Dispose or its finalizer frees it.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Runtime.Serialization;

using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Exceptions;

namespace Support
{
    internal class JsonSerialization
    {
        public static void SerializeJson(Stream stream, Object value)
        {
            // A null or read-only stream is rejected with SerializationException before any
            // formatter is created.
            if (stream == null || !stream.CanWrite)
                throw new SerializationException("Stream is null or cannot be written to");

            var version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            new InternalJSONFormatter() { ClientVersion = version }
                .Serialize(stream, value, InternalJSONFormatter.JSONFormat.StandardJSON);
        }

        public static T DeserializeJson<T>(Stream stream)
        {
            if (stream == null || !stream.CanRead)
                throw new SerializationException("Stream is null or cannot be read from");

            InternalJSONFormatter formatter = new InternalJSONFormatter();
            Object value = formatter.Deserialize(stream);

            // The `is T` test is false for a null result, so null throws even when T is a
            // reference type.
            if (!(value is T))
                throw new SerializationException("Stream did not contain an object of the correct type.");
            return (T)value;
        }
    }

    /// <summary>
    /// Class that allows the pinning of byte arrays to acommodate marshalling byte[] to native
    /// C/C++ buffers.
    /// </summary>
    internal class PinnedBuffer : IDisposable
    {
        GCHandle handle;
        Boolean disposed;

        public PinnedBuffer(byte[] buffer)
        {
            // Pinning stops the garbage collector from moving the array, so the address from
            // Address stays fixed until the handle is freed.
            handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
        }

        public IntPtr Address
        {
            get
            {
                return handle.AddrOfPinnedObject();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // After an explicit Dispose the finalizer has nothing left to do, so it is suppressed.
            GC.SuppressFinalize(this);
        }

        private void Dispose(Boolean disposing)
        {
            // The disposed flag makes repeated Dispose calls and a later finalizer run no-ops, so
            // the handle is freed exactly once.
            if (!disposed)
            {
                handle.Free();
                disposed = true;
            }
        }

        ~PinnedBuffer()
        {
            Dispose(false);
        }
    }
}
