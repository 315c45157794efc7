/*
 * Builds a map database from a project description that is stored as XML. Create and Save read and
 * write the settings. Compile resets the per-run state and, when CompileCyterix is set, creates a
 * fresh .cyterix SQLite database through VectorMap; it then runs CompileFiles on a worker thread.
 * CompileFiles resolves every listed file, sends each one by extension and content to a render
 * theme, a tag mapping or an importer, and then finalises the map. Errors inside CompileFiles are
 * stored in LastError instead of being thrown, and Compile turns a non-empty LastError into a
 * false result with an error report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanraVia;
using LanraVia.Db;

namespace CyterixCompiler
{
    public class Project
    {
        public const string Extension = ".qmvprj";
        /// <summary>
        /// Uses the description|pattern pair format of file dialog filters and matches Extension.
        /// </summary>
        public const string Filter = "Project files (*.qmvprj)|*.qmvprj";

        public string Name { get; set; }
        public string Source { get; set; } = "https://www.openstreetmap.org";
        public string Info { get; set; }
        public string ModuleId { get; set; }
        public string[] Files { get; set; }
        public string Tagmapping { get; set; }
        public string Outputfolder { get; set; }
        public List<string> Renderthemes { get; set; }
        public List<string> LabelLanguages { get; set; }
        public bool Package { get; set; }
        /// <summary>
        /// Passed to ImportPbf; Compile replaces a zero with 18 before use, so a project file that
        /// stores 0 compiles as if it held the default.
        /// </summary>
        public int MaxLevel { get; set; } = 18;
        public bool CompileCyterix { get; set; } = true;
        public bool CompileQmr { get; set; }
        public bool ContractCarFastest { get; set; } = true;
        public bool ContractCarOverlandFastest { get; set; }
        public bool ContractCarShortest { get; set; }
        public bool ContractPedestrianFastest { get; set; }
        public bool ContractBicycleFastest { get; set; }

        /// <summary>
        /// These fields carry the outcome of the last Compile: LastError is empty on success,
        /// Summary is cleared at the start, and DbFile is the path of the database being written.
        /// </summary>
        [NonSerialized]
        public string LastError;
        [NonSerialized]
        public string Summary;
        [NonSerialized]
        public string DbFile;
        [NonSerialized]
        public MapItem _map;

        /// <summary>
        /// This is per-run state filled by Compile and used by CompileFiles, so CompileFiles
        /// depends on Compile having set it first.
        /// </summary>
        private SQLite.SQLiteConnectionEx _conn;
        private LanraVia.Cyterix.VectorMap _vecMap;
        private Dictionary<string, LanraVia.Cyterix.StyleTags> _styleTags;
        private LanraVia.ReportProgressDelegate _reportProgress;
        private string _routingFile;
        private List<string> _gmgFiles;
        private string _userLua;
        private string _projectPath;
        private string _xmlRoot;
        private DateTime _start = DateTime.Now;

        /// <summary>
        /// Fetched lazily by the first land-polygons shapefile and reused for later ones, then
        /// overwritten once all imports have finished.
        /// </summary>
        LanraVia.Cyterix.BoundingBox _bb;

        /// <summary>
        /// Reads the whole file and deserialises it; a deserialisation error returned through the
        /// out parameter is rethrown, and read errors propagate unchanged.
        /// </summary>
        public static Project Create(string project_file)
        {
            try
            {
                Exception ex;
                Project project = LanraVia.HelperX.DeserialiseXmlString<Project>(System.IO.File.ReadAllText(project_file), out ex);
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
        /// Writes the project as XML, overwriting the file; a serialisation error is thrown and
        /// the file is left as it was.
        /// </summary>
        public void Save(string project_file)
        {
            Exception ex;
            string filedata = LanraVia.HelperX.SerialiseXmlString<Project>(this, out ex);
            if (ex != null)
                throw ex;
            System.IO.File.WriteAllText(project_file, filedata);
        }

        /// <summary>
        /// Returns true only when CompileFiles left LastError empty; every failure path reports
        /// through reportprogress and returns false rather than throwing.
        /// </summary>
        public async Task<bool> Compile(LanraVia.ReportProgressDelegate reportprogress,
            string projectpath, string xmlroot)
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

                if (CompileCyterix)
                {
                    if (MaxLevel == 0)
                        MaxLevel = 18;

                    _map = new MapItem
                    {
                        Name = Name,
                        Info = Info,
                        Source = Source,
                        Flags = 1,
                        Crypted_1 = false,
                        Datetime = DateTime.UtcNow
                    };
                    // Url and DbFile both use Name plus .cyterix, so a null or empty Name yields a
                    // file named just .cyterix in the project path.
                    _map.Url = _map.Name + ".cyterix";

                    DbFile = System.IO.Path.Combine(_projectPath, _map.Name + ".cyterix");
                    if (!string.IsNullOrEmpty(ModuleId))
                    {
                        // A module id marks the map as needing online activation and is stored on
                        // the map item before CreateNew writes it.
                        _map.NeedOnlineActivation = true;
                        _map.SetModuleId(ModuleId);
                        _map.GetModuleId();
                    }

                    // The old database is deleted so CreateNew starts from an empty file; a
                    // failing delete lands in the outer catch.
                    if (System.IO.File.Exists(DbFile))
                        System.IO.File.Delete(DbFile);
                    _conn = new SQLite.SQLiteConnectionEx(DbFile, false, true);
                    _conn.AutoClose = false;
                    _vecMap = new LanraVia.Cyterix.VectorMap(_conn);
                    _vecMap.CreateNew(_map);
                }
                // CompileFiles runs on the thread pool, so reportprogress is called from that
                // thread while the work goes on.
                await Task.Run(() =>
                {
                    CompileFiles();
                });

                // CompileFiles does not throw; it writes failures into LastError, which is why
                // success is judged here.
                if (!string.IsNullOrEmpty(LastError))
                {
                    _reportProgress(string.Format("ERROR:  {0}", LastError), LanraVia.eReportStatus.Error, 0);
                    return false;
                }
                _reportProgress("----------------------------------------", LanraVia.eReportStatus.Done, 0);
                _reportProgress("Done with project.", LanraVia.eReportStatus.Done, 0);
                return true;
            }
            catch (Exception ex)
            {
                LastError = "Error: " + ex.Message;
                _reportProgress(LastError, LanraVia.eReportStatus.Error, 0);
                return false;
            }
        }

        /// <summary>
        /// Two passes walk the same list: the first only resolves paths, so a missing file fails
        /// before any import starts; the second resolves again and processes each file.
        /// </summary>
        private void CompileFiles()
        {
            try
            {
                LanraVia.Cyterix.TagMappingEx tagMapping = null;
                _styleTags = new Dictionary<string, LanraVia.Cyterix.StyleTags>();

                IProjectImporter importer = null;
                int steps = 0;
                int numRenderthemes = 0;
                bool compileQmrOnly = false;

                // Order matters: the tag mapping comes first and the render themes next, ahead of
                // the data files, because any importer aborts when no tag mapping has been read
                // yet.
                List<string> files_tomap = new List<string>();
                if (!string.IsNullOrEmpty(Tagmapping))
                    files_tomap.Add(System.IO.Path.Combine(_xmlRoot, Tagmapping));
                if (Renderthemes != null)
                    foreach (string rt in Renderthemes)
                        files_tomap.Add(System.IO.Path.Combine(_xmlRoot, rt));
                // A null Files list throws here, and the catch below turns that into LastError.
                files_tomap.AddRange(Files);

                // A case-insensitive match on land_polygon in any path means land polygons supply
                // the land areas; without one, each render theme's map-background value is swapped
                // below.
                bool isEnlargedWatterArea = false;
                foreach (string filename_ in files_tomap)
                {
                    if (filename_.ContainsCaseInvariant("land_polygon"))
                        isEnlargedWatterArea = true;
                }

                foreach (string filename_ in files_tomap)
                {
                    string filename = filename_;

                    // Empty entries and entries starting with // are skipped, which lets a project
                    // comment out a file.
                    if(!(string.IsNullOrEmpty(filename) || filename.StartsWith("//")))
                    {
                        // Paths are tried in order; with the entry data/x.pbf: first the path as
                        // given, then the project path plus x.pbf, then the project path plus
                        // data/x.pbf.
                        if (!System.IO.File.Exists(filename))
                            filename = System.IO.Path.Combine(_projectPath, System.IO.Path.GetFileName(filename));

                        if (!System.IO.File.Exists(filename))
                            filename = System.IO.Path.Combine(_projectPath, filename_);

                        if (!System.IO.File.Exists(filename))
                            throw new Exception("File not found: " + filename_);
                    }
                }


                foreach (string filename_ in files_tomap)
                {
                    string filename = filename_;

                    if (!(string.IsNullOrEmpty(filename) || filename.StartsWith("//")))
                    {
                        if (!System.IO.File.Exists(filename))
                            filename = System.IO.Path.Combine(_projectPath, System.IO.Path.GetFileName(filename));

                        if (!System.IO.File.Exists(filename))
                            filename = System.IO.Path.Combine(_projectPath, filename_);

                        if (!System.IO.File.Exists(filename))
                            throw new Exception("File not found: " + filename_);


                        string ext = System.IO.Path.GetExtension(filename);


                        // The counter shows steps plus one, and steps grows only for render
                        // themes, tag mappings and actual imports, so gmg, lua and ignored files
                        // repeat the previous number.
                        _reportProgress(string.Format("{0} / {1} ---------------------------------------- ", 1 + steps, files_tomap.Count()), LanraVia.eReportStatus.Working, 0);
                        _reportProgress("Processing " + filename, LanraVia.eReportStatus.Working, 0);


                        // Reset for each file so that an earlier file's importer never runs again.
                        importer = null;
                        if (string.Equals(ext, ".shp", StringComparison.CurrentCultureIgnoreCase))
                        {
                            // Only shapefiles whose path contains land_polygons get an importer;
                            // other shapefiles pass through without effect.
                            if (CompileCyterix && filename.ContainsCaseInvariant("land_polygons"))
                            {
                                if (_bb == null)
                                    _bb = _vecMap.GetBoundingBox();
                                importer = new ImportShpLandPolygons(_styleTags, _vecMap, tagMapping, filename, _bb);
                            }
                        }
                        else if (string.Equals(ext, ".xml", StringComparison.CurrentCultureIgnoreCase) && CompileCyterix)
                        {
                            string content = System.IO.File.ReadAllText(filename, System.Text.Encoding.UTF8);
                            // The kind of XML is decided by content, not by name: both the root
                            // element text and the mapsforge namespace text must appear.
                            if (content.ContainsCaseInvariant("<rendertheme") && content.ContainsCaseInvariant("mapsforge.org/rendertheme"))
                            {
                                string path = System.IO.Path.GetDirectoryName(filename);
                                Func<string, byte[]> getIcon = new Func<string, byte[]>((icon) =>
                                {
                                    // The icon name serves as the search pattern over the theme's
                                    // folder and all of its subfolders, and the first match is
                                    // read.
                                    string filename2 = (from oo in System.IO.Directory.GetFiles(path, icon, System.IO.SearchOption.AllDirectories) select oo).FirstOrDefault();
                                    if (!string.IsNullOrEmpty(filename2))
                                        return System.IO.File.ReadAllBytes(filename2);
                                    _reportProgress("Warning: Icon not found: " + icon, LanraVia.eReportStatus.Working, 0);
                                    return null;
                                });
                                if (!isEnlargedWatterArea)
                                    content = content.Replace("map-background=\"#8ccbf7\"", "map-background=\"#f0ede5\"");
                                LanraVia.Cyterix.RenderThemeEx rt = new LanraVia.Cyterix.RenderThemeEx(filename, content, getIcon);
                                rt.Save(_vecMap);
                                steps++;
                                numRenderthemes++;
                            }
                            else if (content.ContainsCaseInvariant("<tag-mapping") && content.ContainsCaseInvariant("mapsforge.org/tag-mapping"))
                            {
                                // This replaces any tag mapping read earlier, so later importers
                                // use the last one.
                                tagMapping = new LanraVia.Cyterix.TagMappingEx(content);
                                // A null or empty list compiles, but the map gets no extra label
                                // keys.
                                if (LabelLanguages == null || LabelLanguages.Count == 0)
                                {
                                    _reportProgress("Warning: no labels selected", LanraVia.eReportStatus.Working, 0);
                                }
                                else
                                {
                                    // Distinct drops repeated languages; for example de, en, de
                                    // adds de and en once each.
                                    tagMapping.LabelKeys.AddRange(LabelLanguages.Distinct());
                                }
                                steps++;
                                _vecMap.AddTagmapping(content, filename);
                            }
                            else
                            {
                                _reportProgress("Unknown content in file " + filename, LanraVia.eReportStatus.Working, 0);
                            }
                        }
                        else if (string.Equals(ext, ".pbf", StringComparison.CurrentCultureIgnoreCase) ||
                                 string.Equals(ext, ".osm", StringComparison.CurrentCultureIgnoreCase))
                        {
                            importer = new ImportPbf(_styleTags, _vecMap, MaxLevel, tagMapping);
                            // With several pbf or osm files, the last one becomes the routing
                            // file.
                            if (CompileQmr)
                                _routingFile = filename;
                        }
                        else if (string.Equals(ext, ".gmg", StringComparison.CurrentCultureIgnoreCase))
                            _gmgFiles.Add(filename);
                        else if (string.Equals(ext, ".lua", StringComparison.CurrentCultureIgnoreCase))
                            _userLua = filename;

                        if (importer != null && CompileCyterix)
                        {
                            // tagMapping is only set by a tag-mapping XML, so a data file that
                            // comes before it aborts the run.
                            if (tagMapping == null && !compileQmrOnly)
                                throw new Exception("Please add a tag-mapping file before any other file.");
                            steps++;
                            importer.Import(filename, _reportProgress);
                            _reportProgress(importer.Summary, LanraVia.eReportStatus.Working, 0);
                        }
                    }
                    // Runs after every entry, skipped ones included, to free memory from large
                    // imports before the next file.
                    GC.Collect();
                }

                if (CompileCyterix)
                {
                    // Checked after the loop, so where the themes sit among the files does not
                    // matter.
                    if (numRenderthemes == 0 && !compileQmrOnly)
                        throw new Exception("Please add at least one rendertheme to the project.");

                    // Refreshed after all imports, replacing any value fetched earlier for land
                    // polygons.
                    _bb = _vecMap.GetBoundingBox();
                    // The style tags gathered by the importers through the shared _styleTags
                    // dictionary all go into the finished map.
                    _vecMap.FinalizeNewMap(new List<LanraVia.Cyterix.StyleTags>(_styleTags.Values), _reportProgress);

                    _reportProgress( _vecMap.Connection.DatabasePath + " " + ( LanraVia.Geo.Units.FormatSizeMem(new System.IO.FileInfo(_vecMap.Connection.DatabasePath).Length) ), LanraVia.eReportStatus.Working, 0);
                    _vecMap.Dispose();
                }
            }
            catch (Exception ex)
            {
                // Stored rather than rethrown; Compile reads LastError after the worker finishes.
                LastError = LanraVia.HelperX.CreateExeptionMessage(ex, false);
            }
            finally
            {
                if (_vecMap != null)
                    _vecMap.Dispose();
            }
        }
    }

}
