/*
 * Holds a compile project's settings, which are loaded from and saved to XML, and runs the build.
 * Compile resets per-run state and, when CompileCyterix is set, creates a fresh .cyterix database.
 * It then runs CompileFiles on a worker task and afterwards optionally builds a routing .qmr file
 * and a package. CompileFiles first checks that every listed file can be found, then handles them
 * in order: the tag mapping, then the render themes, then Files. It picks an importer by extension
 * and file name and finally finalizes the vector map. Errors are stored in LastError rather than
 * thrown to the caller, and fields such as _routingFile, _gmgFiles, _userLua and _bb carry results
 * from CompileFiles to the later stages.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using LanraVia;
using TatukGIS.NDK;
using System.Text;
using System.Windows.Forms;
using System.Threading.Tasks;
using LanraVia.Geo;
using System.Xml.Serialization;
using System.Drawing;
using LanraVia.Db;
using SQLite;
using LanraVia.Cyterix;
using OsmSharp;
using OsmSharp.Db;
using OsmSharp.Streams.Filters;
using OsmSharp.Streams;

namespace CyterixCompiler
{
    public class Project
    {
        public Project() { }
        public const string Extension = ".qmvprj";
        /// <summary>
        /// Uses the "description|pattern" form that file dialogs expect.
        /// </summary>
        public const string Filter = "Project files (*.qmvprj)|*.qmvprj";
        public string Name { get; set; }
        public string Info { get; set; }
        /// <summary>
        /// Copied into the map's metadata as its source.
        /// </summary>
        public string Source { get; set; } = "https://www.openstreetmap.org";
        public string ModuleId { get; set; }

        /// <summary>
        /// Passed to the OSM importer; a saved value of 0 is reset to 18 when compiling.
        /// </summary>
        public int MaxLevel { get; set; } = 18;
        /// <summary>
        /// Entries that are empty or start with "//" are skipped; other entries are resolved
        /// against the project folder when not found as given. A null array makes AddRange throw,
        /// and that ends up in LastError.
        /// </summary>
        public string[] Files { get; set; }

        /// <summary>
        /// Resolved relative to the xml root passed to Compile.
        /// </summary>
        public string Tagmapping { get; set; }
        public string Outputfolder { get; set; }
        public List<string> Renderthemes { get; set; }
        /// <summary>
        /// Duplicates are removed before the languages are added to the tag mapping's label keys.
        /// </summary>
        public List<string> LabelLanguages { get; set; }
        public bool Package { get; set; }

        public bool CompileQmr { get; set; }
        public bool ContractCarFastest { get; set; } = true;
        public bool ContractCarOverlandFastest { get; set; }
        public bool ContractCarShortest { get; set; }
        public bool ContractPedestrianFastest { get; set; }
        public bool ContractBicycleFastest { get; set; }

        public bool CompileCyterix { get; set; } = true;

        /// <summary>
        /// Cleared at the start of Compile and set to the formatted exception message on failure;
        /// Compile checks it between stages.
        /// </summary>
        [NonSerialized] public string LastError;
        [NonSerialized] public string Summary;
        /// <summary>
        /// Full path of the .cyterix output in the project folder.
        /// </summary>
        [NonSerialized] public string DbFile;
        private DateTime _start = DateTime.Now;
        string _projectPath;
        string _xmlRoot;
        SQLiteConnectionEx _conn;
        VectorMap _vecMap;
        Dictionary<string, StyleTags> _styleTags;
        ReportProgressDelegate _reportProgress;
        string _routingFile;
        List<string> _gmgFiles;
        string _userLua;
        BoundingBox _bb;

        /// <summary>
        /// Any deserialisation error is rethrown, and file read errors propagate unchanged.
        /// </summary>
        public static Project Create(string project_file)
        {
            try
            {
                Project project = HelperX.DeserialiseXmlString<Project>(File.ReadAllText(project_file), out Exception ex);
                if (ex != null)
                    throw ex;

                return project;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Overwrites project_file. A serialisation error is thrown before anything is written.
        /// </summary>
        public void Save(string project_file)
        {
            string xml = HelperX.SerialiseXmlString<Project>(this, out Exception ex);
            if (ex != null)
                throw ex;
            File.WriteAllText(project_file, xml);
        }
        public async Task Compile(ReportProgressDelegate reportprogress, string projectpath, string xmlroot)
        {
            try
            {
                LastError = string.Empty;
                Summary = string.Empty;
                _reportProgress = reportprogress;
                _projectPath = projectpath;
                _xmlRoot = xmlroot;
                _gmgFiles = new List<string>();
                _userLua = "";

                // The .cyterix database is created before any files are read. Importers write into
                // _vecMap, so it must exist first.
                if (CompileCyterix)
                {
                    // Keeps the default level for projects whose saved MaxLevel is 0.
                    if (MaxLevel == 0)
                        MaxLevel = 18;

                    var map = new MapItem()
                    {
                        Name = Name,
                        Info = Info,
                        Source = Source,
                        Flags = 1,
                        Crypted_1 = false,
                        Datetime = DateTime.UtcNow
                    };
                    map.Url = map.Name + ".cyterix";

                    DbFile = Path.Combine(_projectPath, map.Name + ".cyterix");
                    // A module id marks the map as needing online activation.
                    if (!string.IsNullOrEmpty(ModuleId))
                    {
                        map.NeedOnlineActivation = true;
                        map.SetModuleId(ModuleId);
                        map.GetModuleId();
                    }

                    // An existing database is deleted so that CreateNew starts from an empty file.
                    if (File.Exists(DbFile))
                        File.Delete(DbFile);

                    _conn = new SQLiteConnectionEx(DbFile, false, true);
                    _conn.AutoClose = false;
                    _vecMap = new VectorMap(_conn);
                    _vecMap.CreateNew(map);
                }

                // CompileFiles catches its own exceptions into LastError, so failures there are
                // seen only through the check below.
                await Task.Run(() =>
                {
                    CompileFiles();
                });

                // A failed import stops the run before the routing and package stages.
                if (!string.IsNullOrEmpty(LastError))
                {
                    _reportProgress("ERROR: " + LastError, eReportStatus.Error);
                    return;
                }

                if (CompileQmr)
                {
                    // _routingFile is the last .pbf or .osm file seen while CompileQmr was set;
                    // _gmgFiles and _userLua come from the same file pass.
                    await Task.Run(async () =>
                    {
                        await RoutableFromFile.CreateQmr(Path.Combine(_projectPath, Name + ".qmr"), _routingFile, _gmgFiles, _userLua, this, _reportProgress);
                    });
                }
                if (Package)
                {
                    // _bb is the bounding box taken after all imports. It stays null when
                    // CompileCyterix is off and no land polygon file set it.
                    await PackageManager.CreateQmp(_projectPath, Name, _bb, _reportProgress);
                }
                _reportProgress($"----------------------------------------", eReportStatus.Ok);
                _reportProgress($"Done with project.", eReportStatus.Ok);
            }
            catch (Exception ex)
            {
                // Exceptions from the routing or package stage are only stored here; nothing is
                // reported through the progress callback.
                LastError = ex.CreateExeptionMessage();
            }
        }

        private void CompileFiles()
        {
            try
            {
                // Stays null until an XML tag-mapping file is read, which is why the tag mapping
                // must come before data files in the list.
                TagMappingEx tagmapping = null;
                _styleTags = new Dictionary<string, StyleTags>();
                IProjectImporter part = null;
                int handledFiles = 0;
                // Counts render themes read; CompileCyterix needs at least one unless an .mbtiles
                // file was seen.
                int rendertheme_count = 0;
                RenderThemeEx renderthemeex = null;
                // Set by an .mbtiles file and never reset, so it relaxes both the tag-mapping and
                // render theme checks for every later file.
                bool catch_dbFile = false;
                // List order sets processing order: the tag mapping first, then the render themes,
                // then the project's own files.
                List<string> files = new List<string>();
                if (!string.IsNullOrEmpty(Tagmapping))
                {
                    files.Add(Path.Combine(_xmlRoot, Tagmapping));
                }

                if (Renderthemes is object)
                {
                    foreach (string rt in Renderthemes)
                    {
                        files.Add(Path.Combine(_xmlRoot, rt));
                    }
                }
                files.AddRange(Files);


                // check if land polygon is used.
                bool catchAllLanduse = false;
                // Any path containing "land_polygon" turns this on; it decides below whether the
                // render theme background is rewritten.
                foreach (string file in files)
                {
                    if (file.ContainsCaseInvariant("land_polygon"))
                    {
                        catchAllLanduse = true;
                    }
                }

                // check if certain files exist
                foreach (string file in files)
                {
                    if (string.IsNullOrEmpty(file))
                        continue;

                    if (file.StartsWith("//"))
                        continue;

                    string path = file;
                    if (!File.Exists(path))
                    {
                        // Lookup order is the path as given, then the bare file name in the
                        // project folder, then the path as given under the project folder;
                        // "data/x.shp" tries "data/x.shp", then projectPath\x.shp, then
                        // projectPath\data\x.shp.
                        path = Path.Combine(_projectPath, Path.GetFileName(path)); // try in project folder
                    }
                    if (!File.Exists(path))
                    {
                        path = Path.Combine(_projectPath, file); // try in project folder . "source"
                    }
                    if (!File.Exists(path))
                    {
                        throw new Exception("File not found: " + file);
                    }
                }





                // handle files
                foreach (string file in files)
                {
                    // The same lookup is repeated here to get the path actually handed to the
                    // importer.
                    string filename = file;
                    if (string.IsNullOrEmpty(filename))
                        continue;

                    if (filename.StartsWith("//"))
                        continue;

                    if (!File.Exists(filename))
                    {
                        filename = Path.Combine(_projectPath, Path.GetFileName(filename));  // try in project folder
                    }
                    if (!File.Exists(filename))
                    {
                        filename = Path.Combine(_projectPath, file);  // try in project folder . "source"
                    }
                    if (!File.Exists(filename))
                    {
                        throw new Exception("File not found: " + file);
                    }

                    string extension = Path.GetExtension(filename);
                    _reportProgress($"{handledFiles + 1} / {files.Count()} ---------------------------------------- ", eReportStatus.Processing);
                    _reportProgress("Processing " + filename, eReportStatus.Processing);

                    // Reset so that a file without an importer does not re-run the previous file's
                    // importer.
                    part = null;

                    // Shapefiles are handled only when CompileCyterix is set, and their importer
                    // is chosen by a substring of the file name.
                    if (string.Equals(extension, ".shp", StringComparison.CurrentCultureIgnoreCase))
                    {
                        if (CompileCyterix)
                        {
                            if (filename.ContainsCaseInvariant("land_polygons"))
                            {
                                // Read once, the first time a land polygon file is met, so it
                                // covers whatever was imported before it and is reused for later
                                // land polygon files.
                                if (_bb is null)
                                {
                                    _bb = _vecMap.GetBoundingBox();
                                }
                                part = new ImportShpLandPolygons(_styleTags, _vecMap, tagmapping, filename, _bb);
                            }
                            else if (filename.ContainsCaseInvariant("bradevio"))
                            {
                                part = new ImportShpBRADEVIO(_styleTags, _vecMap, tagmapping, renderthemeex);
                            }
                            else
                            {
                                part = new ImportShpGeneric(_styleTags, _vecMap, tagmapping);
                            }
                        }
                    }
                    else if (CompileCyterix && string.Equals(extension, ".sqlite", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // Every .sqlite file goes to the same importer.
                        part = new ImportSqliteBRADEVIO(_styleTags, _vecMap, tagmapping, renderthemeex);
                    }
                    else if (CompileCyterix && string.Equals(extension, ".mbtiles", StringComparison.CurrentCultureIgnoreCase))
                    {
                        part = new ImportMapboxTiles(_styleTags, _vecMap);
                        catch_dbFile = true;
                    }
                    else if (CompileCyterix && string.Equals(extension, ".xml", StringComparison.CurrentCultureIgnoreCase) && CompileCyterix)
                    {
                        // XML files are told apart by their content, not their name: a mapsforge
                        // render theme or a mapsforge tag mapping.
                        string xml = File.ReadAllText(filename, Encoding.UTF8);
                        if (xml.ContainsCaseInvariant("<rendertheme") && xml.ContainsCaseInvariant("mapsforge.org/rendertheme"))
                        {
                            string path = Path.GetDirectoryName(filename);
                            // Icons are searched for recursively below the theme's own folder and
                            // the first match is used; a missing icon gives null and a warning.
                            Func<string, byte[]> getIcon = new Func<string, byte[]>((string icon) =>
                            {
                                var path2 = Directory.GetFiles(path, icon, SearchOption.AllDirectories).FirstOrDefault();
                                if (!string.IsNullOrEmpty(path2))
                                {
                                    return File.ReadAllBytes(path2);
                                }
                                _reportProgress("Warning: Icon not found: " + icon, eReportStatus.Processing);
                                return null;
                            });
                            // Without a land polygon file, this exact background value is replaced
                            // with another before the theme is stored.
                            if (!catchAllLanduse)
                            {
                                xml = xml.Replace("map-background=\"#8ccbf7\"", "map-background=\"#f0ede5\"");
                            }
                            // Each new theme replaces the previous one, so importers created after
                            // it receive the latest theme.
                            renderthemeex = new RenderThemeEx(filename, xml, getIcon);

                            renderthemeex.Save(_vecMap);
                            handledFiles++;
                            rendertheme_count++;
                        }
                        else if (xml.ContainsCaseInvariant("<tag-mapping") && xml.ContainsCaseInvariant("mapsforge.org/tag-mapping"))
                        {
                            tagmapping = new TagMappingEx(xml);
                            // Skipped when LabelLanguages is null.
                            if (LabelLanguages is object)
                                tagmapping.LabelKeys.AddRange(LabelLanguages.Distinct());
                            _vecMap.AddTagmapping(xml, filename);
                            handledFiles++;
                        }
                        else
                        {
                            _reportProgress("Unknown content in file " + filename, eReportStatus.Processing);
                        }
                    }
                    else if (string.Equals(extension, ".pbf", StringComparison.CurrentCultureIgnoreCase) ||
                            string.Equals(extension, ".osm", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // OSM data is imported even when CompileCyterix is off. The import call below
                        // only runs with CompileCyterix.
                        part = new ImportPbf(_styleTags, _vecMap, MaxLevel, tagmapping);
                        // With several OSM files, the last one becomes the routing source.
                        if (CompileQmr)
                        {
                            _routingFile = filename;
                        }
                    }
                    else if (string.Equals(extension, ".gmg", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // All .gmg files are collected for the routing stage, while for .lua only
                        // the last file is kept.
                        _gmgFiles.Add(filename);
                    }
                    else if (string.Equals(extension, ".lua", StringComparison.CurrentCultureIgnoreCase))
                    {
                        _userLua = filename;
                    }
                    else if (string.Equals(extension, ".geonames", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // Created regardless of CompileCyterix, but the import below only runs
                        // when it is set.
                        part = new ImportGeonames(_styleTags, _vecMap, tagmapping, renderthemeex);
                    }

                    if ((part is object) && CompileCyterix)
                    {
                        // The check happens only when an importer is about to run, so a tag
                        // mapping listed after a data file fails here.
                        if (tagmapping is null && !catch_dbFile)
                        {
                            throw new Exception("Please add a tag-mapping file before any other file.");
                        }
                        // handledFiles is used only in the progress line.
                        handledFiles++;
                        part.Import(filename, _reportProgress);
                        _reportProgress(part.Summary, eReportStatus.Processing);
                    }
                }

                if (CompileCyterix)
                {
                    // Checked only after every file has been handled.
                    if (rendertheme_count == 0 && !catch_dbFile)
                    {
                        throw new Exception("Please add at least one rendertheme to the project.");
                    }

                    // Taken again after all imports, so the package stage gets the extent of the
                    // finished map.
                    _bb = _vecMap.GetBoundingBox();
                    // Every collected style is handed to the map so it can be written out together
                    // with the imported data.
                    _vecMap.FinalizeNewMap(new List<StyleTags>(_styleTags.Values), _reportProgress);
                    _reportProgress(_vecMap.Connection.DatabasePath + " " + Units.FormatSizeMem(new FileInfo(_vecMap.Connection.DatabasePath).Length), eReportStatus.Processing);
                    _vecMap.Dispose();
                }

                return;
            }
            catch (Exception ex)
            {
                LastError = ex.CreateExeptionMessage();
            }
            finally
            {
                // Also runs on the error path, so the database is released when an import throws.
                if (_vecMap is object)
                    _vecMap.Dispose();
            }
        }
    }
}
