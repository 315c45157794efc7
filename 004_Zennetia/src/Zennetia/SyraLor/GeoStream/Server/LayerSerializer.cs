/*
 * Reads an XML file into a T with XmlSerializer and turns any content the type doesn't map into an
 * error. A missing file returns default(T). Otherwise each unknown element, attribute, node or
 * unreferenced object appends a message naming the file, with line and position for the unknown
 * kinds. After reading finishes, any collected messages are thrown together as one
 * InvalidOperationException.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Zennetia.SyraLor.GeoStream.Server
{
	/// <summary>
	/// XML Serializer for Layers
	/// </summary>
	public class LayerSerializer
	{
		public static T Deserialize<T>(string filePath)
		{
			T layerConfig;

			string deserializeError = string.Empty;
			string msg = "Unknown {0} '{1}' at line {2}, position {3} of {4}" + Environment.NewLine;

			if (File.Exists(filePath))
			{
				using (XmlReader reader = XmlReader.Create(filePath))
				{
					var serial = new XmlSerializer(typeof(T));

					serial.UnknownElement += (sender, e) => { deserializeError += string.Format(msg, "element", e.Element, e.LineNumber, e.LinePosition, filePath); };
					serial.UnknownAttribute += (sender, e) => { deserializeError += string.Format(msg, "attribute", e.Attr, e.LineNumber, e.LinePosition, filePath); };
					serial.UnknownNode += (sender, e) => { deserializeError += string.Format(msg, "node", e.Name, e.LineNumber, e.LinePosition, filePath); };
					serial.UnreferencedObject += (sender, e) => { deserializeError += string.Format("Unreferenced object '{0}' in {1}", e.UnreferencedObject, filePath); };
					layerConfig = (T)serial.Deserialize(reader);
				}
			}
			else
			{
				return default(T);
			}

			// Throwing after the using block means the reader is closed before the error leaves
			// this method.
			if (deserializeError != string.Empty)
			{
				throw new InvalidOperationException(deserializeError);
			}

			return layerConfig;
		}
	}
}
