using System;
using System.Collections;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Xml;

namespace Support
{
	/// <summary>
	/// Provides access to the appSettings section, or to a named section, of the application configuration file. This class does not support encrypting and decrypting the section.
	/// </summary>
	class XmlAppSettingsStore
	{
		#region :: Private Properties ::
		string sectionName;
		bool useAppSettings;
		string configFile;
		Type sectionHandler = typeof(NameValueSectionHandler);
		#endregion

		/// <summary>
		/// Constructs a new instance of this class.
		/// </summary>
		/// <param name="name">The name of the configuration section provided when the section was created.</param>
		public XmlAppSettingsStore(string name)
		{
			sectionName = name;
		}
		/// <summary>
		/// Returns the name of the configuration section being used.
		/// </summary>
		public string KeyName
		{
			get
			{
				return sectionName;
			}
		}
		/// <summary>
		/// Gets or sets the type that will be used to parse the retrieved values from the configuration file.
		/// </summary>
		protected System.Type SectionHandlerType
		{
			get
			{
				return sectionHandler;
			}
			set
			{
				sectionHandler = value;
			}
		}
		/// <summary>
		/// Determines if configuration values are stored in the appSettings section.  <see langword="true" /> if values are written to appSettings; <see langword="false" /> if they are written to the named section.
		/// </summary>
		public bool UseAppSettings
		{
			get
			{
				return this.useAppSettings;
			}
			set
			{
				this.useAppSettings = value;
			}
		}
		/// <summary>
		/// Gets or sets the file used to store the configuration values. If no file is specified, the default application configuration file is used.
		/// </summary>
		public string ConfigFilePath
		{
			get
			{
				return this.configFile;
			}
			set
			{
				this.configFile = value;
			}
		}
		/// <summary>
		/// Finds all entries with the specified key in the section and returns their values.
		/// </summary>
		/// <param name="key">The key whose values are to be returned.</param>
		/// <returns>The string values of all retrieved keys.</returns>
		public virtual string[] GetValues(string key)
		{
			// Every read reloads the file from disk, so values written by another process are
			// seen, and nothing is cached between calls.
			XmlNode databaseNode = GetSectionNode();
			ArrayList values = new ArrayList();
			// The key is spliced into the XPath unescaped and, as by the writers, prefixed with
			// Config.MakeFullKey in appSettings mode.
			string keyName = UseAppSettings ? Config.MakeFullKey(key, KeyName) : key;
			foreach (XmlNode scopeNode in databaseNode.SelectNodes(
				string.Format(CultureInfo.InvariantCulture, "add[ @key = '{0}']", keyName)))
			{
				if (scopeNode.Attributes["value"] != null)
					values.Add(scopeNode.Attributes["value"].InnerText);
			}
			// Keys with no value attribute are skipped, so an empty array is returned when nothing
			// matches; GetValue relies on that and returns null.
			return values.ToArray(typeof(string)) as string[];
		}

		/// <summary>
		/// Finds the first retrieved key in the specified section and returns its value.
		/// </summary>
		/// <param name="key">The key whose value is to be returned.</param>
		/// <returns>The string value of the first retrieved key is returned.</returns>
		public virtual string GetValue(string key)
		{
			string[] list = GetValues(key);
			return list != null && list.Length > 0 ? list[0] : null;
		}
		/// <summary>
		/// Sets the key to the value specified, overwriting any previously existing information.
		/// </summary>
		/// <param name="key">The key whose value is to be written.</param>
		/// <param name="values">The value to assign to the specified key.</param>
		public virtual void SetValues(string key, string[] values)
		{
			// Remove then add saves the file once per step, plus once per value; with an empty
			// array the key ends up removed.
			RemoveValues(key);			
			AddValues(key, values);
		}
		/// <summary>
		/// Sets the key to the value specified with the specified name, overwriting any previously existing information.
		/// </summary>
		/// <param name="key">The key whose value is to be written.</param>
		/// <param name="value">The value to assign to the specified key.</param>
		public virtual void SetValue(string key, string value)
		{
			// A null value removes every entry for the key instead of writing an empty attribute.
			if (value == null)
			{
				RemoveValues(key);
				return;
			}
			string keyName = UseAppSettings ? Config.MakeFullKey(key, KeyName) : key;
			XmlNode sectionHandler = GetSectionNode();
			// Only the first matching add element is updated; any duplicates with the same key
			// keep their old values.
			XmlNode node = sectionHandler.SelectSingleNode(string.Format("add[ @key = '{0}' ]", keyName));
			XmlAttribute attribute = null;
			if (node == null)
			{
				node = sectionHandler.OwnerDocument.CreateElement("add");
				attribute = sectionHandler.OwnerDocument.CreateAttribute("key");
				attribute.Value = keyName;
				node.Attributes.Append(attribute);
				sectionHandler.AppendChild(node);
			}
			attribute = node.Attributes["value"];
			if (attribute == null)
			{
				attribute = sectionHandler.OwnerDocument.CreateAttribute("value");
				node.Attributes.Append(attribute);
			}
			attribute.Value = value;
			// Each write loads its own fresh document and saves it whole, so two writes from
			// different instances can overwrite each other's changes.
			sectionHandler.OwnerDocument.Save(
				ConfigFilePath == null || ConfigFilePath.Length == 0 ? AppDomain.CurrentDomain.SetupInformation.ConfigurationFile : ConfigFilePath);
		}
		/// <summary>
		/// Appends a new entry with the key and value specified.
		/// </summary>
		/// <param name="key">The key whose value is to be written.</param>
		/// <param name="value">The value to assign to the specified key.</param>
		public virtual void AddValue(string key, string value)
		{
			// A null value is ignored silently; duplicates are allowed, since an add element is
			// always appended without checking for an existing key.
			if (value == null) return;
			string keyName = UseAppSettings ? Config.MakeFullKey(key, KeyName) : key;
			XmlNode sectionHandler = GetSectionNode();
			XmlNode node = sectionHandler.OwnerDocument.CreateElement("add");
			XmlAttribute attribute = null;
			attribute = sectionHandler.OwnerDocument.CreateAttribute("key");
			attribute.Value = keyName;
			node.Attributes.Append(attribute);
			sectionHandler.AppendChild(node);
			attribute = sectionHandler.OwnerDocument.CreateAttribute("value");
			attribute.Value = value;
			node.Attributes.Append(attribute);
			sectionHandler.OwnerDocument.Save(
				ConfigFilePath == null || ConfigFilePath.Length == 0 ? AppDomain.CurrentDomain.SetupInformation.ConfigurationFile : ConfigFilePath);
		}
		/// <summary>
		/// Appends or creates a key to the value specified.
		/// </summary>
		/// <param name="key">The key whose value is to be written.</param>
		/// <param name="values">The value to assign to the specified key.</param>
		public virtual void AddValues(string key, string[] values)
		{
			// Null items inside the array are skipped by AddValue, so they leave no entry.
			if (values == null) return;
			foreach (string item in values)
			{
				AddValue(key, item);
			}
		}
		/// <summary>
		/// Deletes the specified key contained in the section name defined on the constructor.
		/// </summary>
		/// <param name="key">The key to delete.</param>
		public virtual void RemoveValues(string key)
		{
			string keyName = UseAppSettings ? Config.MakeFullKey(key, KeyName) : key;
			XmlNode sectionHandler = GetSectionNode();
			XmlNodeList nodes = sectionHandler.SelectNodes(
				string.Format("add[ @key = '{0}' ]", keyName));
			for (int i = nodes.Count - 1; i >= 0; i--)
			{
				// Count reads the whole list before any child is removed, so removing children
				// does not skip entries.
				sectionHandler.RemoveChild(nodes[i]);
			}
			// The file is saved even when no entry matched.
			sectionHandler.OwnerDocument.Save(
				ConfigFilePath == null || ConfigFilePath.Length == 0 ? AppDomain.CurrentDomain.SetupInformation.ConfigurationFile : ConfigFilePath);
		}
		/// <summary>
		/// Specifies that the specified key needs to be removed from the base configuration file before updating it with new settings.
		/// </summary>
		/// <param name="key">The key whose base config value is to be removed.</param>
		public virtual void ExcludeKey(string key)
		{
			string keyName = UseAppSettings ? Config.MakeFullKey(key, KeyName) : key;
			XmlNode sectionHandler = GetSectionNode();
			XmlNode node = sectionHandler.SelectSingleNode(
				string.Format("remove[ @key = '{0}' ]", keyName));
			XmlAttribute attribute = null;
			// Only one remove element per key is kept; a second call changes nothing and does not
			// save.
			if (node != null) return;
			node = sectionHandler.OwnerDocument.CreateElement("remove");
			attribute = sectionHandler.OwnerDocument.CreateAttribute("key");
			attribute.Value = keyName;
			node.Attributes.Append(attribute);
			// The remove element goes first so it takes effect before any add entries for the same
			// key that follow it.
			sectionHandler.InsertBefore(node, sectionHandler.FirstChild);
			sectionHandler.OwnerDocument.Save(
				ConfigFilePath == null || ConfigFilePath.Length == 0 ? AppDomain.CurrentDomain.SetupInformation.ConfigurationFile : ConfigFilePath);
		}
		#region :: Helper Methods ::
		/// <summary>
		/// Loads the xml document from the configuration file, creates the indicated section, if it doesn't exist, and returns it.
		/// </summary>
		/// <returns>The section provided by the name in the constructor, if it exists.</returns>
		protected XmlNode GetSectionNode()
		{
			XmlDocument document = new XmlDocument();
			// External DTDs and entities in the config file are never resolved.
			document.XmlResolver = null;
			string config = 
				ConfigFilePath == null || ConfigFilePath.Length == 0 ? AppDomain.CurrentDomain.SetupInformation.ConfigurationFile : ConfigFilePath;
			#region :: Load Configuration File ::
			// A missing file yields an empty document; EnsureSectionDeclared then builds the
			// configuration root, and the first save creates the file.
			if (File.Exists(config)) document.Load(config);
			#endregion
			// This must run before GetTargetNode, which assumes the configuration element exists
			// and would fail on an empty document.
			EnsureSectionDeclared(document);
			return GetTargetNode(document); 
		}
		/// <summary>
		/// Finds the section in the configuration file based on the name in the constructor, if not found creates it.
		/// </summary>
		/// <param name="cfg">The xml document representing the config file.</param>
		/// <returns>The section node.</returns>
		protected XmlNode GetTargetNode(XmlDocument cfg)
		{
			XmlNode node = null;
			XmlNode parent = null;
			// A name like "a/b/c" maps to nested elements a, b and c under configuration, matching
			// the sectionGroup nesting declared in EnsureSectionDeclared.
			string[] nodes = this.KeyName.Split('/');
			#region :: Create/Retrieve Configuration Sections ::
			parent = cfg.SelectSingleNode("/configuration");
			if (UseAppSettings)
			{
				node = parent.SelectSingleNode("appSettings");
				if (node == null)
				{
					node = cfg.CreateElement("appSettings");
					// appSettings is inserted first, ahead of any existing children, but after
					// configSections if that is also inserted first later.
					parent.InsertBefore(node, parent.FirstChild);
				}
				return node;
			}
			foreach (string section in nodes)
			{
				node = parent.SelectSingleNode(section);
				if (node == null)
				{
					node = cfg.CreateElement(section);
					parent.AppendChild(node);
				}
				parent = node;
			}
			#endregion
			return parent;
		}
		/// <summary>
		/// Declares the config section, creating its section groups as needed, if it isn't declared yet.
		/// </summary>
		/// <param name="cfg">The xml document used to create the new section.</param>
		protected virtual void EnsureSectionDeclared(XmlDocument cfg)
		{
			XmlNode node = null;
			XmlNode parent = null;
			XmlAttribute attribute = null;
			string section = this.KeyName;
			#region :: Create Configuration Section if it doesn't exist and configSections node ::
			node = cfg.SelectSingleNode("/configuration");
			if (node == null)
			{
				node = cfg.CreateElement("configuration");
				cfg.AppendChild(node);
			}
			if (UseAppSettings)
			{
				parent = node.SelectSingleNode("appSettings");
				if (parent == null)
				{
					parent = cfg.CreateElement("appSettings");
					node.InsertBefore(parent, node.FirstChild);
				}
				return;
			}
			parent = node.SelectSingleNode("configSections");
			if (parent == null)
			{
				parent = cfg.CreateElement("configSections");
				// configSections is placed first because the .NET configuration system requires it
				// to be the first child of configuration.
				node.InsertBefore(parent, node.FirstChild);
			}
			if (this.KeyName.IndexOf('/') > -1)
			{
				string[] nodes = this.KeyName.Split('/');
				for (int i = 0; i < nodes.Length - 1; i++)
				{
					string group = nodes[i];
					node = parent.SelectSingleNode(string.Format("sectionGroup[ @name = '{0}' ]", group));
					if (node == null)
					{
						node = cfg.CreateElement("sectionGroup");
						attribute = cfg.CreateAttribute("name");
						attribute.Value = group;
						node.Attributes.Append(attribute);
						parent.AppendChild(node);
					}
					parent = node;
				}
				// For "a/b/c" this declares sectionGroups a and b and a section named c.
				section = nodes[nodes.Length - 1];
			}
			node = parent.SelectSingleNode(string.Format("section[ @name = '{0}' ]", section));
			if(node == null)
			{
				node = cfg.CreateElement("section");
				attribute = cfg.CreateAttribute("name");
				attribute.Value = section;
				node.Attributes.Append(attribute);
				attribute = cfg.CreateAttribute("type");
				Type sectionHandler = this.SectionHandlerType;
				// The handler is recorded with its assembly-qualified name so the runtime can load
				// it; the section is declared only once, so changing SectionHandlerType later
				// leaves an existing declaration as it is.
				attribute.Value = string.Format("{0},{1}", sectionHandler.FullName, sectionHandler.Assembly.FullName);
				node.Attributes.Append(attribute);
				parent.AppendChild(node);
			}
			#endregion
		}
		#endregion
	}
}
