using System.Xml;
using System.Text;
using System.IO;

namespace Zennetia.SyraLor.Internationalization
{
    /// <summary>    
    /// Read resources into a program to allow translation. Uses simple dictionary key to look up. This is the string version.
    /// </summary>
    public class StringMessagesBundle : MessagesBundle
    {
        /// <summary>
        /// Constructor that takes the xml containing the localized strings.
        /// </summary>
        /// <param name="XmlString">The xml string to parse.</param>
        public StringMessagesBundle(string XmlString)
        {
            // Placeholder source name, since there is no file to report in errors.
            sourceName = "<StringMessagesBundle>";
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            // The string is loaded through a text reader, so its characters are used as they are
            // and an encoding named in the XML declaration does not change how they are read.
            xmlDoc.Load(new StringReader(XmlString));
            Load(xmlDoc);
        }
    }
}
