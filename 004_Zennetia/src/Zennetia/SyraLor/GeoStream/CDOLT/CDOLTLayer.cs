/*
 * Describes one custom data layer as the XML Layer element kept in UserConfig.Layers. It can be
 * built from the server CustomLayer DTO and turned back into one with ToCustomLayer. Owner and
 * user lists live apart, in a LayerConfig file named by LayerConfigName inside
 * CDOLT.CustomDataFolder. Config reads that file lazily, and Rename keeps its name in step with
 * the layer name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Zennetia.SyraLor.GeoStream.Server;
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.GeoStream.CDOLT
{
    [XmlRoot("Layer")]
    public class CDOLTLayer
    {
        [XmlIgnore]
        private LayerConfig cLayerConfig = null; // The underlying LayerConfig instance for this layer
        /// <summary>
        /// Attributes and elements the serializer does not recognise are captured here, so they are
        /// written back out on save.
        /// </summary>
        [XmlAnyAttribute]
        public XmlAttribute[] XAttributes;
        [XmlAnyElement]
        public XmlElement[] XElements;

        /// <summary>
        /// Both public constructors chain here, so Indexes starts as an empty list.
        /// </summary>
        private CDOLTLayer()
        {
            Indexes = new List<Index>();
        }

        public CDOLTLayer(string layerName) : this()
        {
            if (string.IsNullOrEmpty(layerName))
            {
                throw new ArgumentNullException("Layer must have a valid name.");
            }

            LayerName = layerName;
        }

        /// <summary>
        /// Only the file-name parts of the GBFS and CAM paths are kept. LastUpdate is stamped with
        /// current UTC ticks. When a DefaultIndex is given, Indexes becomes a list holding only
        /// that index.
        /// </summary>
        public CDOLTLayer(Zennetia.SyraLor.GeoStream.Server.CustomLayer dtoLayer, string GBFSFilePath, string CAMFilePath) : this()
        {
            LayerName = dtoLayer.Name;
            DisplayName = dtoLayer.DisplayName;
            StyleName = Path.GetFileName(CAMFilePath);
            FileName = Path.GetFileName(GBFSFilePath);
            // A null or non-numeric hash leaves hash at 0.
            long.TryParse(dtoLayer.DatasetHash, out var hash);
            DatasetHash = hash;
            LastUpdate = DateTime.Now.ToUniversalTime().Ticks;
            ReverseGeocodeTableName = dtoLayer.ReverseGeocodeTableName;
            FormatString = dtoLayer.FormatString;
            
            if (dtoLayer.BoundingRegion != null) 
            {
                BoundingRegion = dtoLayer.BoundingRegion;
            }

            if (dtoLayer.DefaultIndex != null)
            {
                DefaultIndex = dtoLayer.DefaultIndex;
                Indexes = new List<Index>();
                Indexes.Add(DefaultIndex);
            }

            if (dtoLayer.Columns != null && dtoLayer.Columns.Length > 0) 
            {
                Columns = dtoLayer.Columns;
            }

            if (dtoLayer.Tables != null && dtoLayer.Tables.Length > 0) 
            {
                Tables = dtoLayer.Tables;
            }
        }

        [XmlAttribute]
        public string LayerName { get; set; }

        [XmlAttribute]
        public bool ReadOnly { get; set; }

        /// <summary>
        /// The file name (relative to the CDOLT server's data folder) of the LayerConfig file for this layer.
        /// </summary>
        [XmlAttribute]
        [OptionalMember]
        public string LayerConfigName { get; set; } = null;

        /// <summary>
        /// The underlying LayerConfig instance for this layer (loaded or created on first access).
        /// </summary>
        public LayerConfig Config
        {
            // Returns null until LayerConfigName is set. After that it loads the file if present,
            // or creates an unsaved in-memory config, and caches the result for later calls.
            get
            {
                // Lazy load the underlying LayerConfig
                if (cLayerConfig == null)
                {
                    if (string.IsNullOrEmpty(LayerConfigName)) // Existing layer... but the LayerConfig file hasn't been distributed/replicated from master to slave (yet)
                    {
                        return null;
                    }
                    var layerConfigFileName = LayerConfigName;
                    var layerDataFilePath = Path.Combine(CDOLT.CustomDataFolder, layerConfigFileName);

                    if (File.Exists(layerDataFilePath)) // Existing layer with existing LayerConfig instance
                    {
                        cLayerConfig = LayerConfig.Load(layerDataFilePath);
                    }
                    else // Existing (possibly new) layer that doesn't have an existing LayerConfig instance
                    {
                        // Create writes nothing; the file appears only when Save or Rename is
                        // called on the config.
                        cLayerConfig = LayerConfig.Create(layerDataFilePath);
                    }
                }

                return cLayerConfig;
            }
        }

        /// <summary>
        /// The match is case-sensitive, so "roads" to "Roads" still renames. With owner 42 and new
        /// name "Roads", the config file becomes "42_Roads.config".
        /// </summary>
        public void Rename(string newName)
        {
            if (newName == LayerName)
            {
                return;
            }

            var config = Config;
            if (config != null)
            {
                var newLayerConfigFileName = string.Format("{0}_{1}.config", config.Owner, newName);
                config.Rename(newLayerConfigFileName);

                LayerConfigName = newLayerConfigFileName;
            }
            LayerName = newName;
        }

        public string DisplayName { get; set; }
        public string FileName { get; set; }
        public string StyleName { get; set; }
        public long DatasetHash { get; set; }
        public long LastUpdate { get; set; }
        public BoundingBox BoundingRegion { get; set; }
        public CustomDataColumn[] Columns { get; set; }
        public Index DefaultIndex { get; set; }
        public List<Index> Indexes { get; set; }
        public CustomDataTable[] Tables { get; set; }
        public string ReverseGeocodeTableName { get; set; }
        public string FormatString { get; set; }

        /// <summary>
        /// A layer needs a name and at least one column to be usable.
        /// </summary>
        public bool IsValid()
        {
            return !string.IsNullOrEmpty(LayerName) && Columns != null && Columns.Length > 0;
        }

        /// <summary>
        /// DatasetHash and LastUpdate are turned back into strings, mirroring how the DTO
        /// constructor parses and stamps them.
        /// </summary>
        public Zennetia.SyraLor.GeoStream.Server.CustomLayer ToCustomLayer()
        {
            return new Zennetia.SyraLor.GeoStream.Server.CustomLayer() 
            {
                BoundingRegion = BoundingRegion,
                Columns = Columns,
                DatasetHash = DatasetHash.ToString(),
                DefaultIndex = DefaultIndex,
                Indices = Indexes.ToArray(),
                LastUpdate = LastUpdate.ToString(),
                Name = LayerName,
                DisplayName = DisplayName,
                FormatString = FormatString,
                ReverseGeocodeTableName = ReverseGeocodeTableName,
                Tables = Tables
            };
        }
    }
}
