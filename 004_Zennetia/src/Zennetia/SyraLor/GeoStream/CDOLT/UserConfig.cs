/*
 * A per-user XML document listing that user's CDOLT layers, plus an optional GeoStreamServer
 * attribute. Load and Create work as in LayerConfig: one reads an existing file, the other makes a
 * new one, and each returns null in the other case. Layer lookups compare names ignoring case
 * under the invariant culture. Save backs the old file up to .bak and then writes the XML.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.GeoStream.CDOLT
{
	[XmlRoot("UserData")]
	public class UserConfig
	{
		/// <summary>
		/// Not serialized; set only by Load or Create, so Save needs an instance from one of them.
		/// </summary>
		[XmlIgnore]
		private string mUserDataFileName;

		private UserConfig()
		{
			GeoStreamServer = string.Empty;
			Layers = new List<CDOLTLayer>();
		}

		[XmlAttribute]
		public string Version { get; set; }

		[XmlArrayItem("Layer")]
		public List<CDOLTLayer> Layers { get; set; }

		[XmlAttribute]
		[OptionalMember]
		public string GeoStreamServer { get; set; }

		public static UserConfig Load(string userDataFileName)
		{
			UserConfig user = null;

			if (File.Exists(userDataFileName)) 
			{
				using (var read = XmlReader.Create(userDataFileName))
				{
					var xs = new XmlSerializer(typeof(UserConfig));
					user = (UserConfig) xs.Deserialize(read);
					user.mUserDataFileName = userDataFileName;
				}
			}

			return user;
		}

		public static UserConfig Create(string userDataFileName)
		{
			UserConfig user = null;

			if (!File.Exists(userDataFileName))
			{
				user = new UserConfig();
				user.mUserDataFileName = userDataFileName;
				user.Version = Assembly.GetExecutingAssembly().GetName().Version.ToString(4);
			}

			return user;
		}

		/// <summary>
		/// A layer whose name matches ignoring case replaces the existing one, so this path keeps
		/// one entry per name. The replacement moves to the end of the list.
		/// </summary>
		public void AddLayer(CDOLTLayer layer)
		{
			if (Contains(layer.LayerName))
			{
				ReplaceLayer(layer.LayerName, layer);
				return;
			}

			Layers.Add(layer);
		}

		/// <summary>
		/// Removes only the first case-insensitive match and reports whether one was found.
		/// </summary>
		public bool RemoveLayer(string layerName)
		{
            CDOLTLayer layerToRemove = null;
			foreach (var layer in Layers)
			{
				if (string.Compare(layer.LayerName, layerName, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
				{
					layerToRemove = layer;
					break;
				}
			}

			if (layerToRemove != null)
			{
				Layers.Remove(layerToRemove);
			}

			return (layerToRemove != null);
		}

		/// <summary>
		/// Does nothing when oldLayer is absent. The new layer is appended at the end rather than
		/// taking the old one's position.
		/// </summary>
		public void ReplaceLayer(string oldLayer, CDOLTLayer newLayer)
		{
			var layerToRemove = GetLayer(oldLayer);

			if (layerToRemove == null)
			{
				return;
			}

			Layers.Remove(layerToRemove);
			Layers.Add(newLayer);
		}

		public bool Contains(string layerName)
		{
			foreach (var layer in Layers)
			{
				if (string.Compare(layer.LayerName, layerName, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
				{
					return true;
				}
			}

			return false;
		}

		public CDOLTLayer GetLayer(string layerName)
		{
			foreach (var layer in Layers)
			{
				if (string.Compare(layer.LayerName, layerName, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
				{
					return layer;
				}
			}

			return null;
		}

		/// <summary>
		/// Works the same as LayerConfig.Save: the previous file becomes .bak, replacing any
		/// earlier backup, before it is overwritten.
		/// </summary>
		public void Save()
		{
            // Backup
		    if (File.Exists(mUserDataFileName))
		    {
		        var backupFileName = Path.ChangeExtension(mUserDataFileName, "bak");
                if (File.Exists(backupFileName)) 
                {
                    File.Delete(backupFileName);
                }
		        File.Copy(mUserDataFileName, backupFileName);
		    }

		    using (
                TextWriter write = new StreamWriter(mUserDataFileName))
			{
				var xs = new XmlSerializer(typeof(UserConfig));
				xs.Serialize(write, this);
			}
		}
	}
}
