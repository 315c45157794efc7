/*
 * Translates each PlaybackState into a media-type string and back, using two dictionaries that
 * must stay exact mirrors of each other.
 */
namespace Support
{
    using System.Collections.Generic;

    /// <summary>
    /// Supported media types.
    /// </summary>
    static class ContentTypes
    {
        /// <summary>
        /// Holds one entry per PlaybackState value; if a state is added without an entry here,
        /// GetMimeType throws for it.
        /// </summary>
        private static readonly Dictionary<PlaybackState, string> mapping =
            new Dictionary<PlaybackState, string>
            {
                { PlaybackState.Stopped, "application/xml" },
                { PlaybackState.Playing, "application/json" },
                { PlaybackState.Paused, "application/octet-stream" }
            };

        /// <summary>
        /// Keys use the default case-sensitive string comparison, so "Application/JSON" is not
        /// found.
        /// </summary>
        private static readonly Dictionary<string, PlaybackState> reverseMapping =
            new Dictionary<string, PlaybackState>
            {
                { "application/xml", PlaybackState.Stopped },
                { "application/json", PlaybackState.Playing },
                { "application/octet-stream", PlaybackState.Paused },
            };

        /// <summary>
        /// Gets the string used in the http request.
        /// </summary>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <returns>
        /// Lookup value.
        /// </returns>
        public static string GetMimeType(PlaybackState value)
        {
            // The indexer throws KeyNotFoundException for a state that has no entry; it does not
            // fall back to a default.
            return mapping[value];
        }

        internal static PlaybackState GetFormat(string value)
        {
            // A null value throws ArgumentNullException, and an unlisted string throws
            // KeyNotFoundException.
            return reverseMapping[value];
        }
    }
}
