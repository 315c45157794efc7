using System.Xml;

namespace OsmSharp.IO.Xml
{
    /// <summary>
    /// Represents a source that can give readers and writers.
    /// </summary>
    public interface IXmlSource
    {
        /// <summary>
        /// Returns true if this source is read-only.
        /// </summary>
        bool IsReadOnly { get; }
        /// <summary>
        /// Returns true if this source has any data available.
        /// </summary>
        bool HasData { get; }

        /// <summary>
        /// Returns a new XmlReader object.
        /// </summary>
        XmlReader GetReader();
        /// <summary>
        /// Returns a new XmlWriter object.
        /// </summary>
        XmlWriter GetWriter();
        /// <summary>
        /// Closes this source.
        /// </summary>
        void Close();
    }
}
