using System;
using System.IO;
using System.Runtime.InteropServices;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor
{
    /// <summary>
    /// Turns the error code and message a native call returns into the matching managed
    /// exception. GBError.None returns quietly.
    /// </summary>
    internal static class NativeErrorChecker
    {
        public static void Check(GBError error, IntPtr message)
        {
            if (error == GBError.None)
                return;
            // A null message pointer passes a null text, and CreateException replaces it with the
            // error name.
            throw CreateException(error, message == IntPtr.Zero ? null : Marshal.PtrToStringAnsi(message));
        }

        /// <summary>
        /// All of these names forward to Check and behave the same way. None of them throws for
        /// GBError.None.
        /// </summary>
        public static void CheckError(GBError error, IntPtr message) { Check(error, message); }
        public static void CheckErrors(GBError error, IntPtr message) { Check(error, message); }
        public static void ThrowIfError(GBError error, IntPtr message) { Check(error, message); }
        public static void HandleError(GBError error, IntPtr message) { Check(error, message); }
        public static void HandleGBError(GBError error, IntPtr message) { Check(error, message); }

        /// <summary>
        /// This overload is for messages that are already managed strings. A null or empty message
        /// also falls back to the error name.
        /// </summary>
        public static void Check(GBError error, string message)
        {
            if (error != GBError.None)
                throw CreateException(error, message);
        }

        internal static Exception CreateException(GBError error, string message)
        {
            // With no message, the text is the enum name, so GBError.FileNotFound gives the
            // message "FileNotFound".
            string text = string.IsNullOrEmpty(message) ? error.ToString() : message;
            switch (error)
            {
                case GBError.OutOfMemory:
                // Both memory codes become the framework OutOfMemoryException. Only
                // RoutingOutOfMemory gets the library's own type.
                case GBError.RouterExceededMemoryLimit:
                    return new OutOfMemoryException(text);
                case GBError.RoutingOutOfMemory:
                    return new RoutingOutOfMemoryException(text);
                case GBError.FileNotFound:
                    return new FileNotFoundException(text);
                case GBError.PathNotFound:
                    return new DirectoryNotFoundException(text);
                case GBError.InsufficientFilePermissions:
                    return new UnauthorizedAccessException(text);
                case GBError.CouldNotOpenFile:
                case GBError.CouldNotMapFile:
                case GBError.MaxOpenGBFSFilesExceeded:
                case GBError.TemporaryInputOutputOperation:
                    return new IOException(text);
                case GBError.ReadFailed:
                    return new ReadFailureException(text);
                case GBError.WriteFailed:
                    return new WriteFailureException(text);
                case GBError.SeekFailed:
                    return new SeekFailureException(text);
                case GBError.GetFileSizeFailed:
                    return new GetFileSizeFailureException(text);
                case GBError.InvalidFileName:
                case GBError.InvalidArgument:
                case GBError.InvalidRegexp:
                case GBError.SetLinkSpeedOutOfRange:
                    return new ArgumentException(text);
                case GBError.NotImplemented:
                    return new NotImplementedException(text);
                case GBError.WritingNotSupported:
                case GBError.SetLinkSpeedNotSupported:
                    return new NotSupportedException(text);
                case GBError.InvalidState:
                case GBError.InvalidOperation:
                case GBError.RoutingMustHaveTwoOrMoreDifferentStops:
                    return new InvalidOperationException(text);
                case GBError.AbortRequested:
                    return new OperationCanceledException(text);
                case GBError.NoSuchRepository:
                case GBError.InvalidRepositoryManifest:
                    return new RepositoryLoadException(text);
                case GBError.InvalidAccessPath:
                    return new InvalidAccessPathException(text);
                // Any GBError without a case here becomes InternalFailureException. A code that
                // needs its own exception type needs its own case.
                default:
                    return new InternalFailureException(text);
            }
        }
    }
}
