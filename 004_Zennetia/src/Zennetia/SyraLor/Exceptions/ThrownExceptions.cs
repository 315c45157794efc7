using System;
using System.Runtime.Serialization;

// Exceptions the library throws and catches; each constructor is one its callers use.
namespace Zennetia.SyraLor.Exceptions
{
    /// <summary>
    /// Every type here follows one pattern. [Serializable] and a protected (SerializationInfo,
    /// StreamingContext) constructor let instances be serialized. Internal constructors mean only
    /// this assembly creates them. A subclass that adds fields must add such a constructor too.
    /// </summary>
    [Serializable]
    public class AddressIsTooLongException : Exception
    {
        /// <summary>
        /// Parameterless constructors leave the framework's default message, "Exception of type '…'
        /// was thrown."
        /// </summary>
        internal AddressIsTooLongException() { }

        protected AddressIsTooLongException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class AsyncException : Exception
    {
        /// <summary>
        /// The outer message copies the inner one, so both levels read alike. inner must not be
        /// null: inner.Message is read before the base constructor runs, and a null throws
        /// NullReferenceException.
        /// </summary>
        internal AsyncException(Exception inner) : base(inner.Message, inner) { }

        protected AsyncException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class BreakStartEndException : Exception
    {
        internal BreakStartEndException() { }

        protected BreakStartEndException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class CouldNotAddStopException : Exception
    {
        internal CouldNotAddStopException(string message) : base(message) { }

        protected CouldNotAddStopException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class CountryUnavailableException : Exception
    {
        internal CountryUnavailableException(string message) : base(message) { }

        protected CountryUnavailableException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class DataProblemException : Exception
    {
        internal DataProblemException(string message) : base(message) { }

        protected DataProblemException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class DatabaseException : Exception
    {
        internal DatabaseException(string message) : base(message) { }
        protected DatabaseException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class DatabaseVersionMismatchException : Exception
    {
        internal DatabaseVersionMismatchException(string message) : base(message) { }

        protected DatabaseVersionMismatchException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// This derives from OperationCanceledException, so a catch for cancellation also catches an
    /// aborted directions calculation.
    /// </summary>
    [Serializable]
    public class DirectionsCalculationAbortedException : OperationCanceledException
    {
        internal DirectionsCalculationAbortedException() { }

        protected DirectionsCalculationAbortedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class DirectionsFactoryDataException : Exception
    {
        internal DirectionsFactoryDataException(string message) : base(message) { }

        protected DirectionsFactoryDataException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class DirectionsFactoryMovementsException : Exception
    {
        internal DirectionsFactoryMovementsException(string message) : base(message) { }

        protected DirectionsFactoryMovementsException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class DirectionsFactoryPointsException : Exception
    {
        internal DirectionsFactoryPointsException(string message) : base(message) { }

        protected DirectionsFactoryPointsException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class GSRendererException : Exception
    {
        internal GSRendererException(string message) : base(message) { }

        protected GSRendererException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// This is also an OperationCanceledException, so the same cancellation handlers catch it.
    /// </summary>
    [Serializable]
    public class GeoStreamRequestAbortedException : OperationCanceledException
    {
        protected GeoStreamRequestAbortedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class InternalGeoCoderException : Exception
    {
        internal InternalGeoCoderException(string message) : base(message) { }

        protected InternalGeoCoderException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class InteropException : Exception
    {
        internal InteropException(string message) : base(message) { }

        protected InteropException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// This ArgumentException subclass, like InvalidLatLonException, InvalidSchemaException,
    /// TableColumnNameException and UnexpectedArgumentException, takes only a message, so ParamName
    /// stays null.
    /// </summary>
    [Serializable]
    public class InvalidAddressParityException : ArgumentException
    {
        internal InvalidAddressParityException(string message) : base(message) { }

        protected InvalidAddressParityException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class InvalidAuxiliaryLayerException : Exception
    {
        internal InvalidAuxiliaryLayerException(string message) : base(message) { }

        protected InvalidAuxiliaryLayerException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class InvalidCamFileException : Exception
    {
        internal InvalidCamFileException(string message) : base(message) { }

        protected InvalidCamFileException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class InvalidLatLonException : ArgumentException
    {
        internal InvalidLatLonException(string message) : base(message) { }

        protected InvalidLatLonException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class InvalidLevelNumberException : Exception
    {
        internal InvalidLevelNumberException() { }

        protected InvalidLevelNumberException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Keeps paramName and actualValue. The base class appends the actual value to Message when it
    /// is not null.
    /// </summary>
    [Serializable]
    public class InvalidLoadNumberException : ArgumentOutOfRangeException
    {
        internal InvalidLoadNumberException(string paramName, object actualValue, string message) : base(paramName, actualValue, message) { }

        protected InvalidLoadNumberException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class InvalidSchemaException : ArgumentException
    {
        internal InvalidSchemaException(string message) : base(message) { }

        protected InvalidSchemaException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class JournalTooOldException : Exception
    {
        protected JournalTooOldException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class LinkEditException : Exception
    {
        internal LinkEditException(string message) : base(message) { }

        /// <summary>
        /// Keeps the underlying exception as InnerException, for callers that wrap a lower-level
        /// failure.
        /// </summary>
        internal LinkEditException(string message, Exception inner) : base(message, inner) { }

        protected LinkEditException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class MapLabelException : Exception
    {
        internal MapLabelException(string message) : base(message) { }

        protected MapLabelException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class MapStyleVersionMismatchException : Exception
    {
        internal MapStyleVersionMismatchException(string message) : base(message) { }

        protected MapStyleVersionMismatchException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// This and the other InvalidOperationException subclasses here (NavigationManagerNotSuspended,
    /// OperationOutsideTransaction, ReentrantTransaction, TemporarilyUnableToComply) are caught by
    /// a plain InvalidOperationException catch. That catch also receives the InvalidState and
    /// InvalidOperation codes mapped by NativeErrorChecker.
    /// </summary>
    [Serializable]
    public class MethodCalledOutOfOrderException : InvalidOperationException
    {
        internal MethodCalledOutOfOrderException(string message) : base(message) { }

        protected MethodCalledOutOfOrderException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class NavigationManagerNotSuspendedException : InvalidOperationException
    {
        internal NavigationManagerNotSuspendedException(string message) : base(message) { }

        protected NavigationManagerNotSuspendedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class NavigoServiceFailedException : Exception
    {
        internal NavigoServiceFailedException(string message) : base(message) { }

        protected NavigoServiceFailedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class NoGeoCoderException : Exception
    {
        internal NoGeoCoderException(string message) : base(message) { }

        protected NoGeoCoderException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class NoLocalDataException : Exception
    {
        internal NoLocalDataException() { }

        protected NoLocalDataException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class NoMapStyleException : Exception
    {
        internal NoMapStyleException(string message) : base(message) { }

        protected NoMapStyleException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class NoMoreRegionsException : Exception
    {
        internal NoMoreRegionsException() { }

        protected NoMoreRegionsException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class NoRemoteDataException : Exception
    {
        internal NoRemoteDataException() { }

        protected NoRemoteDataException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class NotEnoughStopsException : Exception
    {
        internal NotEnoughStopsException(string message) : base(message) { }

        protected NotEnoughStopsException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class NullRegionException : Exception
    {
        internal NullRegionException() { }

        protected NullRegionException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class OperationOutsideTransactionException : InvalidOperationException
    {
        /// <summary>
        /// Takes no message argument; the type alone names the condition.
        /// </summary>
        internal OperationOutsideTransactionException() { }

        protected OperationOutsideTransactionException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class ReentrantTransactionException : InvalidOperationException
    {
        internal ReentrantTransactionException() { }

        protected ReentrantTransactionException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class RepositoryNotSetException : Exception
    {
        internal RepositoryNotSetException() { }

        protected RepositoryNotSetException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class RouteBusyException : Exception
    {
        internal RouteBusyException() { }

        protected RouteBusyException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class RouteNotFoundException : Exception
    {
        /// <summary>
        /// This is the only type here with a fixed message, so the constructor takes none.
        /// </summary>
        internal RouteNotFoundException() : base("No route was found between the stops.") { }

        protected RouteNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class StopNotFoundException : Exception
    {
        internal StopNotFoundException(string message) : base(message) { }

        protected StopNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class StreetAmbiguousException : Exception
    {
        internal StreetAmbiguousException(string message) : base(message) { }

        protected StreetAmbiguousException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class StreetLinkNotFoundException : Exception
    {
        internal StreetLinkNotFoundException(string message) : base(message) { }

        protected StreetLinkNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class TableColumnNameException : ArgumentException
    {
        internal TableColumnNameException(string message) : base(message) { }

        protected TableColumnNameException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class TemporarilyUnableToComplyException : InvalidOperationException
    {
        internal TemporarilyUnableToComplyException(string message) : base(message) { }

        protected TemporarilyUnableToComplyException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class TileRequestException : Exception
    {
        /// <summary>The HTTP status code the request fails with (400 bad request, 500 server error).</summary>
        public int StatusCode { get; private set; }

        /// <summary>
        /// statusCode is stored as given, with no range check.
        /// </summary>
        internal TileRequestException(int statusCode, string message) : base(message) { StatusCode = statusCode; }

        /// <summary>
        /// StatusCode is neither written to nor read from SerializationInfo, so it reads 0 after
        /// deserialization.
        /// </summary>
        protected TileRequestException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class UTurnException : Exception
    {
        protected UTurnException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class UnableToDisposeRepositoryException : Exception
    {
        internal UnableToDisposeRepositoryException(string message) : base(message) { }

        protected UnableToDisposeRepositoryException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// This derives from NotSupportedException, so one catch covers both this type and the plain
    /// NotSupportedException that NativeErrorChecker raises.
    /// </summary>
    [Serializable]
    public class UnavailableOnGeoStreamException : NotSupportedException
    {
        internal UnavailableOnGeoStreamException(string message) : base(message) { }

        protected UnavailableOnGeoStreamException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class UnexpectedArgumentException : ArgumentException
    {
        internal UnexpectedArgumentException(string message) : base(message) { }

        protected UnexpectedArgumentException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// PlatformNotSupportedException is itself a NotSupportedException, so catches for either type
    /// see this.
    /// </summary>
    [Serializable]
    public class UnsupportedPlatformException : PlatformNotSupportedException
    {
        internal UnsupportedPlatformException(string message) : base(message) { }

        protected UnsupportedPlatformException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class UnsupportedTimeZoneException : Exception
    {
        internal UnsupportedTimeZoneException(string message) : base(message) { }

        protected UnsupportedTimeZoneException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class ValueNotFoundException : Exception
    {
        internal ValueNotFoundException(string message) : base(message) { }

        protected ValueNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class VersionMismatchException : Exception
    {
        /// <summary>
        /// Both version numbers pass through Settings.FromIntVersion before formatting. A null name
        /// or path formats as an empty string.
        /// </summary>
        internal VersionMismatchException(string managedName, string nativePath, uint managedVersion, uint nativeVersion)
            : base(string.Format("{0} is version {1} but the native library {2} is version {3}.", managedName,
                Zennetia.SyraLor.Settings.FromIntVersion(managedVersion), nativePath, Zennetia.SyraLor.Settings.FromIntVersion(nativeVersion))) { }

        protected VersionMismatchException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class WaypointException : Exception
    {
        /// <summary>
        /// WaypointException and WaypointStartEndException carry only the default message.
        /// </summary>
        internal WaypointException() { }

        protected WaypointException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class WaypointStartEndException : Exception
    {
        internal WaypointStartEndException() { }

        protected WaypointStartEndException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
