namespace OsmSharp.IO.Xml.Gpx
{
    /// <summary>
    /// Represents a GPX version number.
    /// </summary>
    public enum GpxVersion
    {
        /// <summary>
        /// GPX 1.0.
        /// </summary>
        Gpxv1_0,

        /// <summary>
        /// GPX 1.1.
        /// </summary>
        Gpxv1_1,

        /// <summary>
        /// An unknown version.
        /// </summary>
        Unknown
    }
}
