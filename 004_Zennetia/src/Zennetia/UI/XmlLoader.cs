/*
 * Builds a Windows Forms control tree from XML markup, given as a string or as a file beside the
 * calling assembly, by handing the reader to ControlBase.s_CreateControl.
 */
using System;
using System.Xml;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace Zennetia.UI
{
	public class XmlLoader
	{
		public XmlLoader()
		{
		}

		public static Control CreateLayout(string xml, Control context)
		{
			using (XmlTextReader reader = new XmlTextReader(new StringReader(xml)))
			{
				reader.XmlResolver = null;
				Control result = Parse(reader, context);
				reader.Close();
				return result;
			}
		}

		public static Control CreateFromFile(string name, Control context)
		{
			// The path is resolved against the calling assembly's directory, not the working
			// directory.
			Uri uri = new Uri(Assembly.GetCallingAssembly().GetName().CodeBase);
			string loc = Path.Combine(Path.GetDirectoryName(uri.LocalPath), name);
			StreamReader textLayoutFile = new StreamReader(loc);
			using (XmlTextReader reader = new XmlTextReader(textLayoutFile))
			{
				reader.XmlResolver = null;
				Control result = Parse(reader, context);
				reader.Close();
				return result;
			}
		}

		private static Control Parse(XmlReader r, Control context)
		{
			r.MoveToContent();
			// The root element must produce a ControlBase, or the cast throws
			// InvalidCastException.
			ControlBase main = (ControlBase)ControlBase.s_CreateControl(null, r, context, new ControlInfo());
			return main;
		}
	}
}
