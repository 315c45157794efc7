/*
 * Holds the settings of a map compile project, read from and written to XML, and runs the compile.
 * When CompileCyterix is set, Compile recreates the .cyterix database and its VectorMap, then runs
 * CompileFiles on a worker thread. Only if that leaves LastError empty does it build the routing
 * file and the package. CompileFiles puts the tag mapping first, then the render themes, then
 * Files, and checks that all of them resolve. It hands each to an importer chosen by extension,
 * all sharing one style-tag dictionary and vector map, before finalizing the map. Errors are
 * stored in LastError rather than thrown from Compile.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using LanraVia;
using LanraVia.Db;
using LanraVia.Db.New.SQLite;
using LanraVia.Geo;
using LanraVia.Cyterix;
using LanraVia.Tiles;
using LanraVia.Shared;
using System.Threading.Tasks;

namespace CyterixCompiler
{
	public class Project
	{
		public const string Extension = ".qmvprj";
		public const string Filter = "Project files (*" + Extension + ")|*" + Extension;
		[NonSerialized]
		public string LastError;
		[NonSerialized]
		public string Summary;
		[NonSerialized]
		public string DbFile;

		string _projectPath;
		string _xmlRoot;
		SQLiteConnection _conn;
		VectorMap _vecMap;
		Dictionary<string, StyleTags> _styleTags;
		ReportProgressDelegate _reportProgress;
		List<string> _routingFiles;
		BoundingBox _bb;
		DateTime _start = DateTime.Now;

		public string Name { get; set; }
		public string Source { get; set; } = "https://www.openstreetmap.org";
		public string Info { get; set; }
		public string[] Files { get; set; }
		public string Tagmapping { get; set; }
		public int MaxLevel { get; set; } = 18;
		public string Outputfolder { get; set; }
		public List<string> Renderthemes { get; set; }
		public List<string> LabelLanguages { get; set; }
		public bool Package { get; set; }
		public bool CompileCyterix { get; set; } = true;
		public bool CompileQmr { get; set; } = false;
		public bool ContractCarFastest { get; set; } = true;
		public bool ContractCarOverlandFastest { get; set; } = false;
		public bool ContractCarShortest { get; set; } = false;
		public bool ContractPedestrianFastest { get; set; } = false;
		public bool ContractBicycleFastest { get; set; } = false;


		#region Static methods

		/// <summary>
		/// A deserialization error is rethrown to the caller rather than returning null.
		/// </summary>
		public static Project Create(string project_file)
		{
			try
			{
				Exception error;
				var _project = HelperX.DeserialiseXmlString<Project>(File.ReadAllText(project_file), out error);
				if (error == null)
					return _project;
				throw error;
			}
			catch (Exception)
			{
				throw;
			}
		}

		public void Save(string project_file)
		{
			Exception error;
			string xml = HelperX.SerialiseXmlString<Project>(this, out error);
			if (error != null)
				throw error;
			File.WriteAllText(project_file, xml);
		}

		#endregion



		public async Task Compile(ReportProgressDelegate reportprogress, string projectpath, string xmlroot)
		{
			try
			{
				LastError = String.Empty;
				Summary = String.Empty;
				_reportProgress = reportprogress;
				_projectPath = projectpath;
				_xmlRoot = xmlroot;

				if (CompileCyterix)
				{
					if (MaxLevel == 0)
						MaxLevel = 18;


					// Create a DB

					var mapitem = new MapItem()
					{
						Name = Name,
						Info = Info,
						Source = Source,
						Flags = 1,
						Crypted_1 = false,
						Datetime = DateTime.UtcNow
					};
					// E.g. Name "Demo" gives Url "Demo.cyterix" and a file of that name in
					// projectpath; an existing file is deleted so every compile starts empty.
					mapitem.Url = mapitem.Name + ".cyterix";

					DbFile = Path.Combine(_projectPath, mapitem.Name + ".cyterix");
					if (File.Exists(DbFile))
						File.Delete(DbFile);

					_conn = new SQLiteConnection(DbFile, false);
					_vecMap = new VectorMap(_conn);
					_vecMap.CreateNew(mapitem);
				}

                // CompileFiles runs on a thread-pool thread, so _reportProgress is called from
                // there; it catches its own errors into LastError.
                await Task.Run(() => CompileFiles());

				if (!string.IsNullOrEmpty(LastError))
				{
                    _reportProgress("ERROR: " + LastError, eReportStatus.Error, 0);
				}
				else
				{
					// Do routing files
					if (CompileQmr)
					{
						// The routing file is built only from the .pbf files that CompileFiles
						// collected.
						await Task.Run(() => PbfRoutable.CreateQmr(Path.Combine(_projectPath, Name + ".qmr"), _routingFiles, this, _reportProgress));
					}

					// Package the map
					if (Package)
                        await PackageManager.CreateQmp(_projectPath, Name, _bb, _reportProgress);

                    _reportProgress.Invoke("----------------------------------------", eReportStatus.Success, 0);
                    _reportProgress.Invoke("Done with project.", eReportStatus.Success, 0);
                }
			}
			catch (Exception e)
			{
				LastError = e.CreateExeptionMessage();
			}
		}

		void CompileFiles()
		{
			try
			{
				TagMappingEx tagmapping = null;
				_styleTags = new Dictionary<string, StyleTags>();
				IProjectImporter importer = null;

				int c = 0;
				int nrrenderthemes = 0;

				RenderThemeEx rt = null;

				_routingFiles = new List<string>();


				// Order matters: the tag mapping and render themes come before the data files,
				// since importers need tagmapping set and take the latest rt. Theme and mapping
				// paths are relative to _xmlRoot.
				List<string> tofiles = new List<string>();
				if (!String.IsNullOrEmpty(Tagmapping))
					tofiles.Add(Path.Combine(_xmlRoot, Tagmapping));

				if (Renderthemes != null)
				{
					foreach (var ff in Renderthemes)
						tofiles.Add(Path.Combine(_xmlRoot, ff));
				}
				tofiles.AddRange(Files);

				// Check for land polygons
				bool haslandpols = false;
				// All entries are checked up front, so a theme keeps its blue sea colour even when
				// land polygon files are listed after it.
				foreach (var file in tofiles)
				{
					if (file.ContainsCaseInvariant("land_polygon"))
					{
						haslandpols = true;
						break;
					}
				}

				// This first pass only checks that every entry resolves, so a missing file fails
				// before any import. It tries the path as given, then its file name in the project
				// folder, then the path combined with the project folder. Empty entries and ones
				// starting with "//" are skipped.
				foreach (var file in tofiles)
				{
					var tofile = file;
					if (!string.IsNullOrEmpty(tofile) && !tofile.StartsWith("//"))
					{
						if (!File.Exists(tofile))
							tofile = Path.Combine(_projectPath, Path.GetFileName(tofile));
						if (!File.Exists(tofile))
							tofile = Path.Combine(_projectPath, file);
						if (!File.Exists(tofile))
							throw new Exception("File not found: " + file);
					}
				}

				foreach (var file in tofiles)
				{
					var tofile = file;
					if (!string.IsNullOrEmpty(tofile) && !tofile.StartsWith("//"))
					{
						if (!File.Exists(tofile))
							tofile = Path.Combine(_projectPath, Path.GetFileName(tofile));
						if (!File.Exists(tofile))
							tofile = Path.Combine(_projectPath, file);
						if (!File.Exists(tofile))
							throw new Exception("File not found: " + file);

						var ext = Path.GetExtension(tofile);
						// c counts files that were applied, so the number shown before each file
						// can lag behind its position in the list.
						_reportProgress($"{c + 1} / {tofiles.Count()} ---------------------------------------- ", eReportStatus.NotSet, 0);
						_reportProgress("Processing " + tofile, eReportStatus.NotSet, 0);

						importer = null;
						if (CompileCyterix && ext.Equals(".shp", StringComparison.CurrentCultureIgnoreCase))
						{
							// Land polygons get the bounding box of what the map holds at that
							// moment, taken once and reused for later land polygon files.
							if (tofile.ContainsCaseInvariant("land_polygons"))
							{
								if (_bb == null)
									_bb = _vecMap.GetBoundingBox();
								importer = new ImportShpLandPolygons(_styleTags, _vecMap, tagmapping, tofile, _bb);
							}
							else if (tofile.ContainsCaseInvariant("bradevio"))
							{
								importer = new ImportShpBRADEVIO(_styleTags, _vecMap, tagmapping);
							}
							else
							{
								importer = new ImportShpGeneric(_styleTags, _vecMap, tagmapping);
							}
						}
						else if (CompileCyterix && ext.Equals(".sqlite", StringComparison.CurrentCultureIgnoreCase))
						{
							// rt is the most recently loaded render theme, or null if none has
							// been loaded yet.
							importer = new ImportSqliteBRADEVIO(_styleTags, _vecMap, tagmapping, rt);
						}
						else if (CompileCyterix && ext.Equals(".mbtiles", StringComparison.CurrentCultureIgnoreCase))
						{
							importer = new ImportMapboxTiles(_styleTags, _vecMap, tagmapping, rt);
						}
						else if (CompileCyterix && ext.Equals(".xml", StringComparison.CurrentCultureIgnoreCase) && CompileCyterix)
						{
							// XML files are told apart by content, as a mapsforge render theme or
							// a mapsforge tag mapping; anything else is only reported.
							string content = File.ReadAllText(tofile, Encoding.UTF8);
							if (content.ContainsCaseInvariant(@"<rendertheme") && content.ContainsCaseInvariant(@"mapsforge.org/rendertheme"))
							{
								string foldername = Path.GetDirectoryName(tofile);
								// Looks up an icon by file name anywhere under the theme's folder
								// and takes the first match; a missing icon is reported and yields
								// null.
								Func<string, byte[]> readiconcallback = (icon) =>
								{
					// Check if icon file is in same path as rendertheme file
					string iconpath = Directory.GetFiles(foldername, icon, SearchOption.AllDirectories).FirstOrDefault();
									if (!String.IsNullOrEmpty(iconpath))
										return File.ReadAllBytes(iconpath);
                                    _reportProgress.Invoke("Warning: Icon not found: " + icon, eReportStatus.NotSet, 0);
                                    return null;
								};
					// Check if there are landpols, remove the blue ocean color
					if (!haslandpols)
								{
						// Replace blue sea
						content = content.Replace("map-background=\"#8ccbf7\"", "map-background=\"#f0ede5\"");
								}
								// Each theme is saved into the map as soon as it is read; rt keeps
								// the latest one.
								rt = new RenderThemeEx(tofile, content, readiconcallback);
								rt.Save(_vecMap);
								c++;
								nrrenderthemes++;
							}
							else if (content.ContainsCaseInvariant(@"<tag-mapping") && content.ContainsCaseInvariant(@"mapsforge.org/tag-mapping"))
							{
								tagmapping = new TagMappingEx(content);
								if (LabelLanguages != null)
									tagmapping.LabelKeys.AddRange(LabelLanguages.Distinct());
								c++;
							}
							else
							{
		                        _reportProgress.Invoke("Unknown content in file " + tofile, eReportStatus.NotSet, 0);
							}
						}
						else if (ext.Equals(".pbf", StringComparison.CurrentCultureIgnoreCase))
						{
							// A .pbf file is imported even when CompileCyterix is false, but the check
							// below then skips the import.
							importer = new ImportPbf(_styleTags, _vecMap, MaxLevel, tagmapping);
							if (CompileQmr)
							{
								_routingFiles.Add(tofile);
							}
						}

						if (importer != null && CompileCyterix)
						{
							// An importer cannot run without a tag mapping, so data files must
							// come after it.
							if (tagmapping == null)
								throw new Exception("Please add a tag-mapping file before any other file.");
							c++;
							importer.Import(tofile, _reportProgress);
                            _reportProgress(importer.Summary, eReportStatus.NotSet, 0);
						}
					}
				}

				if (CompileCyterix)
				{
					// Without any render theme the compile fails here, after all imports have run.
					if (nrrenderthemes == 0)
						throw new Exception("Please add at least one rendertheme to the project.");

					_bb = _vecMap.GetBoundingBox();
                    // FinalizeNewMap receives the style tags gathered by every importer into the
                    // shared dictionary.
                    _vecMap.FinalizeNewMap(_styleTags.Values.ToList(), _reportProgress);

                    _reportProgress(_vecMap.Connection.DatabasePath + " " + Units.FormatSizeMem(new FileInfo(_vecMap.Connection.DatabasePath).Length), eReportStatus.NotSet, 0);
                    _vecMap.Dispose();
                }
			}
			catch (Exception e)
			{
				LastError = e.CreateExeptionMessage();
			}
			finally
			{
				// The map is disposed even when an import fails; the null check covers compiles
				// with CompileCyterix off.
				_vecMap?.Dispose();
			}

		}

	}

}
