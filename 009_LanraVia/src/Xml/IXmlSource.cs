using System.Xml;

namespace LanraVia.Xml
{
    /// <summary>
    /// XML source that can be read or written, depending on IsReadOnly.
    /// </summary>
    public interface IXmlSource 
    {
        //control1 false, control2 true
        bool IsReadOnly { get; }
        //only if IsReadOnly == true, never set by worker
        bool HasData { get; }
        /// <summary>
        /// Reader and writer access. Close ends the session.
        /// </summary>
        XmlReader GetReader();
        XmlWriter GetWriter();
        void Close();
    }
}
