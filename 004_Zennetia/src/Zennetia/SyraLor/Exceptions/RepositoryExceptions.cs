using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Zennetia.SyraLor.Exceptions
{
    /// <summary>
    /// Thrown when repositories put together cover the same regions, or more than one carries
    /// world-wide data.
    /// </summary>
    [Serializable]
    public class OverlappingRegionsException : Exception
    {
        internal OverlappingRegionsException(bool globalOverlap, IEnumerable<string> regions)
            : base(BuildMessage(globalOverlap, regions))
        {
            GlobalOverlap = globalOverlap;
            Regions = new List<string>(regions).ToArray();
        }

        protected OverlappingRegionsException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public bool GlobalOverlap { get; private set; }

        public string[] Regions { get; private set; }

        private static string BuildMessage(bool globalOverlap, IEnumerable<string> regions)
        {
            var list = string.Join(", ", new List<string>(regions).ToArray());
            if (globalOverlap)
                return list.Length > 0 ? "More than one repository has global data; overlapping regions: " + list : "More than one repository has global data";
            return "Repositories overlap in regions: " + list;
        }
    }

    /// <summary>
    /// Thrown when a configuration (address formats, zoom levels, settings) is not valid.
    /// </summary>
    [Serializable]
    public class ConfigurationException : Exception
    {
        public ConfigurationException(string message) : base(message) { }

        public ConfigurationException(string message, Exception inner) : base(message, inner) { }

        protected ConfigurationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Thrown when an IAsyncResult handed back to an End or Abort call did not come from the
    /// matching Begin call.
    /// </summary>
    [Serializable]
    public class InvalidAsyncResult : ArgumentException
    {
        internal InvalidAsyncResult(string message) : base(message) { }

        protected InvalidAsyncResult(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
