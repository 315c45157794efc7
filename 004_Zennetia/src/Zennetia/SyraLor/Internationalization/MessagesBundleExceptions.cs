using System;
using System.Runtime.Serialization;

namespace Zennetia.SyraLor.Internationalization
{
    /// <summary>A language bundle (lang.xml) could not be read or used.</summary>
    [Serializable]
    public class MessagesBundleException : Exception
    {
        internal MessagesBundleException(string message) : base(message) { }

        protected MessagesBundleException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>No bundle folder holds the asked culture or any of its parents.</summary>
    [Serializable]
    public class CultureNotAvailableException : MessagesBundleException
    {
        internal CultureNotAvailableException(string message) : base(message) { }

        protected CultureNotAvailableException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>The culture's bundle has no text directions.</summary>
    [Serializable]
    public class TextDirectionsNotSupportedException : MessagesBundleException
    {
        internal TextDirectionsNotSupportedException(string message) : base(message) { }

        protected TextDirectionsNotSupportedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>The culture's bundle has no navigation strings.</summary>
    [Serializable]
    public class StringsNotSupportedException : MessagesBundleException
    {
        internal StringsNotSupportedException(string message) : base(message) { }

        protected StringsNotSupportedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>The culture's bundle has no (spoken or TTS) announcements.</summary>
    [Serializable]
    public class AnouncementsNotSupportedException : MessagesBundleException
    {
        internal AnouncementsNotSupportedException(string message) : base(message) { }

        protected AnouncementsNotSupportedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>The bundle does not hold the kind of messages asked for.</summary>
    [Serializable]
    public class MessagesBundleTypeMissingException : MessagesBundleException
    {
        internal MessagesBundleTypeMissingException(string message) : base(message) { }

        protected MessagesBundleTypeMissingException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
