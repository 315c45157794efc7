/*
 * Load and Create are alternatives chosen by whether the file exists; each returns null in the
 * other case. AddUser keeps user ids unique, and RemoveUser reports whether one was present. Save
 * overwrites FileName with the XML after copying the old file to .bak. Rename moves the config to
 * a new name inside CDOLT.CustomDataFolder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;

namespace Zennetia.SyraLor.GeoStream.CDOLT
{
    /// <summary>
    /// Describes the owner and users associated with a CDOLT layer.
    /// Stored in its own file, in the CDOLT server's data folder.
    /// </summary>
    [XmlRoot("LayerData")]
    public class LayerConfig
    {
        private LayerConfig()
        {
            Users = new List<ulong>();
        }

        [XmlAttribute]
        public string Version { get; set; }

        [XmlAttribute]
        public bool HasOwner { get; set; }

        /// <summary>
        /// Combined with the layer name into the config file name by CDOLTLayer.Rename.
        /// </summary>
        [XmlAttribute]
        public ulong Owner { get; set; } = 0;

        [XmlArrayItem("User")]
        public List<ulong> Users { get; set; }

        [XmlIgnore]
        public string FileName { get; set; }

        /// <summary>
        /// Records the path so a later Save rewrites the same file.
        /// </summary>
        public static LayerConfig Load(string layerDataFileName)
        {
            LayerConfig layer = null;

            if (File.Exists(layerDataFileName))
            {
                using (var read = XmlReader.Create(layerDataFileName))
                {
                    var xs = new XmlSerializer(typeof(LayerConfig));
                    layer = (LayerConfig) xs.Deserialize(read);
                    layer.FileName = layerDataFileName;
                }
            }

            return layer;
        }

        public static LayerConfig Create(string layerDataFileName)
        {
            LayerConfig layer = null;

            if (!File.Exists(layerDataFileName))
            {
                layer = new LayerConfig();
                layer.FileName = layerDataFileName;
                layer.Version = Assembly.GetExecutingAssembly().GetName().Version.ToString(4);
            }

            return layer;
        }

        public void AddUser(ulong user)
        {
            if (!Users.Contains(user))
            {
                Users.Add(user);
            }
        }

        public bool RemoveUser(ulong user)
        {
            return Users.Remove(user);
        }

        /// <summary>
        /// newName is a bare file name joined to the data folder. Because the old file is deleted
        /// first, the following Save finds nothing to back up.
        /// </summary>
        public void Rename(string newName)
        {
            // Remove original file
            if (File.Exists(FileName))
            {
                File.Delete(FileName);
            }

            // Save new file
            FileName = Path.Combine(CDOLT.CustomDataFolder, newName);
            Save();
        }

        public void Save()
        {
            // Backup
            if (File.Exists(FileName))
            {
                // "42_Roads.config" is backed up as "42_Roads.bak". Any old backup is deleted
                // first because File.Copy without overwrite throws if the target exists.
                var backupFileName = Path.ChangeExtension(FileName, "bak");
                if (File.Exists(backupFileName))
                {
                    File.Delete(backupFileName);
                }
                File.Copy(FileName, backupFileName);
            }

            using (TextWriter write = new StreamWriter(FileName))
            {
                var xs = new XmlSerializer(typeof(LayerConfig));
                xs.Serialize(write, this);
            }
        }
    }
}
