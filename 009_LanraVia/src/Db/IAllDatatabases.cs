/*
 * Defines the service that tracks all known database view models and the active, selected and
 * special ones, and exposes the application's root folders. It also wraps file-system access
 * (streams, copy, delete, existence, size and listing) behind one interface, so callers do not
 * touch paths directly. Databases are created, renamed, imported and deleted here, and map caches
 * are looked up by map name. Only the stream getters are asynchronous; the other file helpers
 * return synchronously.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace LanraVia.Db
{
    public interface IAllDatatabases
    {
        ObservableCollection<ViewModel> AllDBs { get; set; }
        void UpdateDBsInfo();
        List<string> AllDBsNames();

        string RootFolder { get; }
        string RootFolderDbs { get; }
        string RootFolderMaps { get; }
        string RootFolderGpx { get; }
        string RootFolderPic { get; }
        string RootFolderRouting { get; }
        string RootFolderPackages { get; }

        ViewModel ActiveDb { get; set; }
        ViewModel GpsOnlineLogs { get; set; }
        ViewModel SharedLocations { get; set; }
        ViewModel MyData { get; set; }


        ViewModel SelectedDb { get; set; }
        Categorie SelectedCat { get; set; }

        Task<System.IO.Stream> GetReadFileStream(string file);
        /// <summary>
        /// The create_unique_filename flag lets the caller ask for a name that does not clash with
        /// an existing file.
        /// </summary>
        string CreateFileName(string name, string path, bool create_unique_filename);
        Task<System.IO.Stream> GetWriteFileStream(string file);

        string CopyFile(string file, string destpath, bool move_file, bool overwrite_if_exists);
        bool DeleteFile(string file);
        bool DeleteFolder(string folder, bool delete_all_files_also);
        string FilenameInData(string pathfile);
        void SetFileLastWriteTime(string file, DateTime datetime);
        long GetFileSize(string filename);
        bool GetFileExists(string filename);
        /// <summary>
        /// The create_if_not_exist flag lets one call both check for the folder and create it.
        /// </summary>
        bool GetDirExist(string path, bool create_if_not_exist);
        List<string> GetFiles(string path, string searchPattern, bool search_subfolders);
        

        ViewModel GetMapCache(string map_name);
        /// <summary>
        /// Returns the cache name and passes its size back through the out parameter.
        /// </summary>
        string GetMapCacheName(string map_name, out long size);
        ViewModel CreateStandardDb(string name, EnumsConsts.eDatatypes flags);
        /// <summary>
        /// This overload also takes English and German names and a create_if_not_exist flag; the
        /// shorter overload takes only a name and the flags.
        /// </summary>
        ViewModel CreateStandardDb(string name, string english_name, string german_name, EnumsConsts.eDatatypes flags, bool create_if_not_exist);
        bool Delete(ViewModel db);
        ViewModel RenameDb(ViewModel db, string newname);
        ViewModel Import(string path);
        /// <summary>
        /// Dispose is declared here directly rather than inherited from IDisposable, so a using
        /// statement on this interface type will not compile.
        /// </summary>
        void Dispose();
        void BroadcastNewFile(string file);

        /// <summary>
        /// The open_readonly parameter defaults to false, so callers get a writable connection
        /// unless they ask otherwise.
        /// </summary>
        SQLite.SQLiteConnectionEx OpenNewSqliteDb(string file, bool open_readonly = false);

    }



}
