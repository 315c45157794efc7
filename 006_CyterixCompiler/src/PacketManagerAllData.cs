/*
 * Minimal file-system adapter for the package library's IAllDatatabases interface, used only as
 * the data source when building packages. Only GetReadFileStream, GetWriteFileStream and
 * GetFileExists do real work, all on plain paths. Every other member, Dispose included, throws
 * NotSupportedException, so any code handed this object may call only those three.
 */
using LanraVia;
using LanraVia.Db;
using SQLite;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;

namespace CyterixCompiler
{
    public class PacketManagerAllData : IAllDatatabases
    {
        #region IAllDatatabases Interface

        /// <summary>
        /// There is no await inside: the stream opens synchronously and is returned as a completed
        /// task, and a missing file throws from this call.
        /// </summary>
        public async Task<Stream> GetReadFileStream(string file)
        {
            return new FileStream(file, FileMode.Open, FileAccess.Read);
        }

        /// <summary>
        /// FileMode.Create truncates an existing file or creates a new one; the caller owns the
        /// returned stream and must dispose it.
        /// </summary>
        public async Task<Stream> GetWriteFileStream(string file)
        {
            return new FileStream(file, FileMode.Create, FileAccess.Write);
        }

        /// <summary>
        /// Database, folder and selection members have no meaning for the compiler and throw on
        /// both get and set.
        /// </summary>
        public ViewModel ActiveDb { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }

        public ObservableCollection<ViewModel> AllDBs { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }

        public List<string> AllRoutingFiles { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }

        public ViewModel GpsOnlineLogs { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }

        public ViewModel MyData { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }

        public string RootFolder { get { throw new NotSupportedException(); } }

        public string RootFolderSecond { get { throw new NotSupportedException(); } }

        public string RootFolderDbs { get { throw new NotSupportedException(); } }

        public string RootFolderGpx { get { throw new NotSupportedException(); } }

        public string RootFolderMaps { get { throw new NotSupportedException(); } }

        public string RootFolderPic { get { throw new NotSupportedException(); } }

        public Categorie SelectedCat { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }

        public ViewModel SelectedDb { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }

        public ViewModel SharedLocations { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }

        public string RootFolderRouting { get { throw new NotSupportedException(); } }

        public string RootFolderPackages { get { throw new NotSupportedException(); } }

        /// <summary>
        /// Database and file-management operations from here on are likewise unsupported.
        /// </summary>
        public List<string> AllDBsNames()
        {
            throw new NotSupportedException();
        }

        public void BroadcastNewFile(string file)
        {
            throw new NotSupportedException();
        }

        public bool DeleteFile(string file)
        {
            throw new NotSupportedException();
        }

        public string CopyFile(string file, string destpath, bool move_file, bool overwrite_if_exists)
        {
            throw new NotSupportedException();
        }

        public string CreateFileName(string name, string path, bool create_unique_filename)
        {
            throw new NotSupportedException();
        }

        public ViewModel CreateStandardDb(string name, EnumsConsts.eDatatypes flags)
        {
            throw new NotSupportedException();
        }

        public bool Delete(ViewModel db)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Dispose also throws, so wrapping an instance in a using block or disposing it through
        /// the interface raises NotSupportedException.
        /// </summary>
        public void Dispose()
        {
            throw new NotSupportedException();
        }

        public string FilenameInData(string pathfile)
        {
            throw new NotSupportedException();
        }

        public ViewModel GetMapCache(string map_name)
        {
            throw new NotSupportedException();
        }

        public string GetMapCacheName(string map_name, out long size)
        {
            throw new NotSupportedException();
        }

        public ViewModel Import(string path)
        {
            throw new NotSupportedException();
        }

        public ViewModel RenameDb(ViewModel db, string newname)
        {
            throw new NotSupportedException();
        }

        public void UpdateDBsInfo()
        {
            throw new NotSupportedException();
        }

        public long GetFileSize(string filename)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The only synchronous member that works, backed directly by File.Exists.
        /// </summary>
        public bool GetFileExists(string filename)
        {
            return File.Exists(filename);
        }

        public List<string> GetFiles(string path, string searchPattern, bool search_subfolders)
        {
            throw new NotSupportedException();
        }

        public bool GetDirExist(string path, bool create_if_not_exist)
        {
            throw new NotSupportedException();
        }

        public bool DeleteFolder(string folder, bool delete_all_files_also)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// No SQLite database can be opened through this adapter.
        /// </summary>
        public SQLiteConnectionEx OpenNewSqliteDb(string file, bool open_readonly)
        {
            throw new NotSupportedException();
        }

        public ViewModel CreateStandardDb(string name, string english_name, string german_name, EnumsConsts.eDatatypes flags)
        {
            throw new NotSupportedException();
        }

        public ViewModel CreateStandardDb(string name, string english_name, string german_name, EnumsConsts.eDatatypes flags, bool create_if_not_exist)
        {
            throw new NotSupportedException();
        }

        #region NEW

        /// <summary>
        /// Setting file timestamps is unsupported as well.
        /// </summary>
        public void SetFileLastWriteTime(string file, DateTime datetime)
        {
            throw new NotSupportedException();
        }

        #endregion

        #endregion

    }
}
