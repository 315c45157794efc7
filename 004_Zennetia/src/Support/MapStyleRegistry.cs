using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using Zennetia.SyraLor;

namespace Support
{
    /// <summary>
    /// Maps style ids (file names up to the first dot) to MapStyle objects, built once in the
    /// static constructor from files on disk plus fixed entries.
    /// </summary>
    internal class MapStyleRegistry
    {
        /// <summary>
        /// Default CAM style file. Used if no user specified value could be found.
        /// </summary>
        private const string DefaultSubstitutionStyle = "tileserve";
        /// <summary>
        /// Blank style id.
        /// </summary>
        private const string LegacyStyleId = "BLANK_CAM_STYLE";
        private const string LegacyStyleIdShort = "-";
        private const string LegacyStyleIdOriginal = "GB_LEGACY_STYLE";
        private const string DefaultStyleSettingName = "DefaultStyle";

        /// <summary>
        /// File extensions used for styles.
        /// </summary>
        private static readonly string[] _styleExtensions = new[] {"cam", "ecm"};

        /// <summary>
        /// Paths used to check for style files.
        /// </summary>
        private static readonly string[] _directories = new[]
                                   {
                                       Path.Combine(RepositoryRegistry.ApplicationRoot, @"bin\styles"),
                                       Path.Combine(RepositoryRegistry.ApplicationRoot, @"CustomData"),
                                       Path.Combine(RepositoryRegistry.TileCacheFolder, @"styles")
                                   };

        /// <summary>
        /// Read once at type load; a later change to the setting takes effect only after restart.
        /// </summary>
        private static readonly string OverridenStyle = ConfigurationManager.AppSettings[DefaultStyleSettingName];

        private static Dictionary<string, MapStyle> _availableStyles;

        /// <summary>
        /// Dictionary of style names and their Ids.
        /// </summary>
        private static Dictionary<string, string> _availableStylesNamesWithIds;

        /// <summary>
        /// Initializes member variables.
        /// </summary>
        static MapStyleRegistry()
        {
            Init();

            // Added after the file scan, so a style file whose id is one of these keys makes Add
            // throw and type initialisation fail.
            _availableStyles.Add(string.Empty, MapStyle.DefaultStyle);
            _availableStyles.Add(LegacyStyleId, MapStyle.TransparentStyle);
            _availableStyles.Add(LegacyStyleIdShort, MapStyle.TransparentStyle);
            _availableStyles.Add(LegacyStyleIdOriginal, MapStyle.LegacyStyle);
            // Must run after all styles are added, since it snapshots _availableStyles.
            InitStylesWithIds();
        }

        /// <summary>
        /// Returns a copy of the available style names with their ids.
        /// </summary>
        public static Dictionary<string, string> GetStyleIds()
        {
            return new Dictionary<string, string>(_availableStylesNamesWithIds);
        }

        /// <summary>
        /// Get a style object by it's file name
        /// </summary>
        public static MapStyle GetStyle(string fileNameNoExtension)
        {
            // Null or empty names resolve through the default-style chain, not the registered
            // empty-key entry.
            if (string.IsNullOrEmpty(fileNameNoExtension))
            {
                return GetDefaultStyle();
            }

            return FindStyle(fileNameNoExtension);
        }

        /// <summary>
        /// Gets a style object by it's file name. Returns null if it doesn't exist
        /// </summary>
        public static MapStyle FindStyle(string fileNameNoExtension)
        {
            MapStyle retVal = null;
            // Lookup is case-sensitive; an unknown name yields null, and a null name throws
            // ArgumentNullException.
            _availableStyles.TryGetValue(fileNameNoExtension, out retVal);

            return retVal;
        }

        /// <summary>
        /// Get the default style
        /// </summary>
        public static MapStyle GetDefaultStyle()
        {
            MapStyle retVal;

            // Order: configured style, then the "tileserve" file, then legacy or built-in default
            // depending on settings.
            if (!string.IsNullOrEmpty(OverridenStyle))
            {
                if (_availableStyles.TryGetValue(OverridenStyle, out retVal))
                {
                    return retVal;
                }
            }

            if (_availableStyles.TryGetValue(DefaultSubstitutionStyle, out retVal))
            {
                return retVal;
            }

            if (Zennetia.SyraLor.GeoStream.GeoStreamSettings.UseLegacyStyle)
            {
                return MapStyle.LegacyStyle;
            }
            
            return MapStyle.DefaultStyle;
        }

        #region Initialization
        /// <summary>
        /// Initializes member variables
        /// </summary>
        private static void Init()
        {
            _availableStyles = new Dictionary<string, MapStyle>();

            List<FileInfo> files = GetFiles();

            foreach (FileInfo file in files)
            {
                MapStyle style = MapStyle.Create(file.FullName);

                if (style != null)
                {
                    // A file name with several dots keeps only the part before the first, and of two
                    // files with the same id, in any directories or extensions, the first found is kept.
                    var id = file.Name.Substring(0, file.Name.IndexOf('.'));
                    if (!_availableStyles.ContainsKey(id))
                    {
                        _availableStyles.Add(id, style);
                    }
                }
            }
        }
        /// <summary>
        /// Enumerates all <c>_directories</c> and <c>_styleExtensions</c> to find the style file
        /// </summary>
        private static List<FileInfo> GetFiles()
        {
            List<FileInfo> files = new List<FileInfo>();
            
            foreach (string directory in _directories)
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(directory);
                
                // Missing directories are skipped silently; search order follows _directories then
                // _styleExtensions.
                if (directoryInfo.Exists)
                {
                    foreach (string extension in _styleExtensions)
                    {
                        files.AddRange(directoryInfo.GetFiles(string.Format("*.{0}", extension)));
                    }
                }
            }
            
            return files;
        }
        /// <summary>
        /// Initializes <c>_availableStylesNamesWithIds</c>
        /// </summary>
        private static void InitStylesWithIds()
        {
            _availableStylesNamesWithIds = new Dictionary<string, string>();
            foreach (var kvp in _availableStyles)
            {
                _availableStylesNamesWithIds.Add(kvp.Key, kvp.Value.Id);
            }
        }
        #endregion
    }
}
