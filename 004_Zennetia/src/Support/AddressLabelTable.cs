/*
 * Loads per-culture spellings of address label names from the AddressFormats/LabelNames section of
 * an XML document into a table keyed by label name, which ContainsLabel and the indexer then read.
 * A missing section leaves the table empty, and any failure while parsing is rethrown as a
 * ConfigurationException.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Zennetia.SyraLor.Exceptions;

namespace Support
{
	internal class AddressLabelTable
	{
		private Dictionary<string, LocalizedNames> nodeNames;

		public AddressLabelTable(XmlDocument doc)
		{
			nodeNames = new Dictionary<string, LocalizedNames>();

			XmlNode formats = doc["AddressFormats"];
			if (formats == null)
				return;

			formats = formats["LabelNames"];
			if (formats == null)
				return;

			try
			{
				foreach (XmlNode label in formats.ChildNodes)
				{
					if (label.NodeType != XmlNodeType.Element)
						continue;
					string name = label.Attributes["name"].Value;
					foreach (XmlNode kernel in label.ChildNodes)
					{
						if (kernel.NodeType != XmlNodeType.Element)
							continue;
						string culture = kernel.Attributes["culture"].Value;
						string spelling = kernel.Attributes["spelling"].Value;

						// Label elements that share a name merge into one LocalizedNames entry.
						if (!nodeNames.ContainsKey(name))
							nodeNames[name] = new LocalizedNames();

						nodeNames[name].SetName(culture, spelling);
					}
				}
			}
			catch (Exception)
			{
				// A missing name, culture or spelling attribute fails on .Value and lands here.
				throw new ConfigurationException("The Address Formatter configuration is invalid.");
			}
		}

		/// <summary>
		/// Returns whether the specified named part is defined.
		/// </summary>
		public bool ContainsLabel(string namedPart)
		{
			return nodeNames.ContainsKey(namedPart);
		}

		public LocalizedNames this[string namedPart]
		{
			get
			{
				// An unknown name throws KeyNotFoundException, so call ContainsLabel first.
				return nodeNames[namedPart];
			}
		}
	}
}
