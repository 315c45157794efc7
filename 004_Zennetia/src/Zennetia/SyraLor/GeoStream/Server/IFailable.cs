using System;

namespace Zennetia.SyraLor.GeoStream.Server
{
    /// <summary>
    /// Represents a task that can be failed.
    /// </summary>
    public interface IFailable
    {
        /// <summary>
        /// Fails the specified message.
        /// </summary>
        /// <param name="message">The message.</param>
        void Fail(String message);

        /// <summary>
        /// Fails the specified message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="errorCode">The error code.</param>
        void Fail(String message, int errorCode);
    }
}
