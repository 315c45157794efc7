/*
 * Builds a .qmp map package by handing a minimal file-access adapter to the LanraVia package
 * manager. PacketManagerAllData satisfies IAllDatatabases for that purpose. Only
 * GetReadFileStream, GetWriteFileStream and GetFileExists do work, opening files straight from the
 * given paths, while every other member throws NotImplementedException. PackageManager.CreateQmp
 * deletes any existing package of the same name, creates the adapter and the library manager, and
 * awaits CreateSimple for the bounding box. Code given this adapter can therefore only read, write
 * and check files through it.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using LanraVia;
using LanraVia.Db;
using LanraVia.Db.New.SQLite;
using LanraVia.Cyterix;

namespace CyterixCompiler
	{
/// <summary>
/// Adapter with no state of its own. Each call works directly on the file path it receives.
/// </summary>
public class PacketManagerAllData : IAllDatatabases
	{
		#region File streams

		/// <summary>
		/// The stream is created synchronously and returned as a completed task, and the caller
		/// owns and disposes it. Opening a missing file throws FileNotFoundException.
		/// </summary>
		public async Task<Stream> GetReadFileStream(string file)
			{
				return new FileStream(file, FileMode.Open, FileAccess.Read);
			}
		/// <summary>
		/// FileMode.Create truncates an existing file or makes a new one.
		/// </summary>
		public async Task<Stream> GetWriteFileStream(string file)
			{
				return new FileStream(file, FileMode.Create, FileAccess.Write);
			}



		#endregion

		#region not implemented IAllDatabases functions

		/// <summary>
		/// From here on, any access to a member throws, for getters and setters alike, so a call
		/// into any of them fails at once.
		/// </summary>
		public ViewModel ActiveDb
			{
				get { throw new NotImplementedException(); }
				set { throw new NotImplementedException(); }
			}

		public System.Collections.ObjectModel.ObservableCollection<ViewModel> AllDBs
			{
				get { throw new NotImplementedException(); }
				set { throw new NotImplementedException(); }
			}

		public System.Collections.Generic.List<string> AllRoutingFiles
			{
				get { throw new NotImplementedException(); }
				set { throw new NotImplementedException(); }
			}

		public ViewModel GpsOnlineLogs
			{
				get { throw new NotImplementedException(); }
				set { throw new NotImplementedException(); }
			}

		public ViewModel MyData
			{
				get { throw new NotImplementedException(); }
				set { throw new NotImplementedException(); }
			}

		public string RootFolder
			{
				get { throw new NotImplementedException(); }
			}

		public string RootFolderSecond
			{
				get { throw new NotImplementedException(); }
			}

		public string RootFolderDbs
			{
				get { throw new NotImplementedException(); }
			}

		public string RootFolderGpx
			{
				get { throw new NotImplementedException(); }
			}

		public string RootFolderMaps
			{
				get { throw new NotImplementedException(); }
			}

		public string RootFolderPic
			{
				get { throw new NotImplementedException(); }
			}

		public Categorie SelectedCat
			{
				get { throw new NotImplementedException(); }
				set { throw new NotImplementedException(); }
			}

		public ViewModel SelectedDb
			{
				get { throw new NotImplementedException(); }
				set { throw new NotImplementedException(); }
			}

		public ViewModel SharedLocations
			{
				get { throw new NotImplementedException(); }
				set { throw new NotImplementedException(); }
			}

		public string RootFolderRouting
			{
				get { throw new NotImplementedException(); }
			}

		public string RootFolderPackages
			{
				get { throw new NotImplementedException(); }
			}

		public System.Collections.Generic.List<string> AllDBsNames()
			{
				throw new NotImplementedException();
			}

		public void BroadcastNewFile(string file)
			{
				throw new NotImplementedException();
			}

		public bool DeleteFile(string file)
			{
				throw new NotImplementedException();
			}

		public string CopyFile(string file, string destpath, bool move_file, bool overwrite_if_exists)
			{
				throw new NotImplementedException();
			}

		public string CreateFileName(string name, string path, bool create_unique_filename)
			{
				throw new NotImplementedException();
			}

		public ViewModel CreateStandardDb(string name, EnumsConsts.eDatatypes flags)
			{
				throw new NotImplementedException();
			}

		public bool Delete(ViewModel db)
			{
				throw new NotImplementedException();
			}

		/// <summary>
		/// Dispose throws too, so a using block around this object would fail when it is left.
		/// </summary>
		public void Dispose()
			{
				throw new NotImplementedException();
			}

		public string FilenameInData(string pathfile)
			{
				throw new NotImplementedException();
			}

		public ViewModel GetMapCache(string map_name)
			{
				throw new NotImplementedException();
			}

		public string GetMapCacheName(string map_name, out long size)
			{
				throw new NotImplementedException();
			}

		public ViewModel Import(string path)
			{
				throw new NotImplementedException();
			}

		public SQLiteConnectionBase OpenNewSqliteDb(string file, bool open_readonly)
			{
				throw new NotImplementedException();
			}

		public ViewModel RenameDb(ViewModel db, string newname)
			{
				throw new NotImplementedException();
			}

		public void UpdateDBsInfo()
			{
				throw new NotImplementedException();
			}

		public long GetFileSize(string filename)
			{
				throw new NotImplementedException();
			}

		/// <summary>
		/// The one working query, answered by File.Exists on the given path.
		/// </summary>
		public bool GetFileExists(string filename)
			{
				return File.Exists(filename);
			}

		public System.Collections.Generic.List<string> GetFiles(string path, string searchPattern, bool search_subfolders)
			{
				throw new NotImplementedException();
			}

		public bool GetDirExist(string path, bool create_if_not_exist)
			{
				throw new NotImplementedException();
			}

		public bool DeleteFolder(string folder, bool delete_all_files_also)
			{
				throw new NotImplementedException();
			}


		#endregion
	}
public class PackageManager
	{
		/// <summary>
		/// Creates a map package.
		/// </summary>
		/// <param name="output_path">Output Path</param>
		/// <param name="name">Name of the package</param>
		/// <param name="bb">Bounding box of the package</param>
		/// <param name="reportprogress"></param>
		/// <returns></returns>
		public static async Task CreateQmp(string output_path, string name, BoundingBox bb, ReportProgressDelegate reportprogress)
			{
				try
					{
						// The package file is named after the package. For example, output "maps"
						// and name "area1" give maps/area1.qmp via Path.Combine.
						string filepathname = Path.Combine(output_path, name + ".qmp");

						reportprogress("----------------------------------------------", eReportStatus.NONE);
						reportprogress("Creating package " + filepathname, eReportStatus.NONE);

						// An existing package is removed first so CreateSimple starts without a
						// file at that path.
						if (File.Exists(filepathname))
							File.Delete(filepathname);


						var mgr_all = new PacketManagerAllData();
						var pcman = new LanraVia.Packages.PackageManager(mgr_all, reportprogress);

						// Awaited so that exceptions from package creation reach the caller
						// through the rethrow below.
						await pcman.CreateSimple(output_path, name, bb);
					}
				catch (Exception)
					{
						// Rethrows unchanged, keeping the original stack trace.
						throw;
					}
			}
	}
	}
