using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;
using LanraVia.Db;
using LanraVia.Packages;
using Xunit;

namespace LanraVia.Tests
{
    /// <summary>
    /// Runs a real package round trip on disk. The packer gets a plain file-system adapter in place
    /// of the app's database layer.
    /// </summary>
    public class PackageTests
    {
        /// <summary>The plain file system, as the compiler gives it to PackageManager.</summary>
        class FileSystemData : IAllDatatabases
        {
            /// <summary>
            /// These two members, together with exists, size, list and delete below, are the ones
            /// this package round trip calls. File.Create truncates a file that already exists.
            /// </summary>
            public Task<Stream> GetReadFileStream(string file) => Task.FromResult<Stream>(File.OpenRead(file));
            public Task<Stream> GetWriteFileStream(string file) => Task.FromResult<Stream>(File.Create(file));
            public bool GetFileExists(string filename) => File.Exists(filename);
            /// <summary>
            /// The directory is created first when asked for, so the result reflects the state
            /// after that step.
            /// </summary>
            public bool GetDirExist(string path, bool create_if_not_exist) { if (create_if_not_exist) Directory.CreateDirectory(path); return Directory.Exists(path); }
            public long GetFileSize(string filename) => new FileInfo(filename).Length;
            public List<string> GetFiles(string path, string searchPattern, bool search_subfolders) => new List<string>(Directory.GetFiles(path, searchPattern, search_subfolders ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly));
            public bool DeleteFile(string file) { File.Delete(file); return true; }
            public void Dispose() { }
            // not used by packages
            public ObservableCollection<ViewModel> AllDBs { get; set; }
            /// <summary>
            /// Throwing here makes any unexpected use by PackageManager fail the test instead of
            /// passing with a default value.
            /// </summary>
            public void UpdateDBsInfo() => throw new NotSupportedException();
            public List<string> AllDBsNames() => throw new NotSupportedException();
            public string RootFolder => throw new NotSupportedException();
            public string RootFolderDbs => throw new NotSupportedException();
            public string RootFolderMaps => throw new NotSupportedException();
            public string RootFolderGpx => throw new NotSupportedException();
            public string RootFolderPic => throw new NotSupportedException();
            public string RootFolderRouting => throw new NotSupportedException();
            public string RootFolderPackages => throw new NotSupportedException();
            public ViewModel ActiveDb { get; set; }
            public ViewModel GpsOnlineLogs { get; set; }
            public ViewModel SharedLocations { get; set; }
            public ViewModel MyData { get; set; }
            public ViewModel SelectedDb { get; set; }
            public Categorie SelectedCat { get; set; }
            public string CreateFileName(string name, string path, bool create_unique_filename) => throw new NotSupportedException();
            public string CopyFile(string file, string destpath, bool move_file, bool overwrite_if_exists) => throw new NotSupportedException();
            public bool DeleteFolder(string folder, bool delete_all_files_also) => throw new NotSupportedException();
            public string FilenameInData(string pathfile) => throw new NotSupportedException();
            public void SetFileLastWriteTime(string file, DateTime datetime) => throw new NotSupportedException();
            public ViewModel GetMapCache(string map_name) => throw new NotSupportedException();
            public string GetMapCacheName(string map_name, out long size) => throw new NotSupportedException();
            public ViewModel CreateStandardDb(string name, EnumsConsts.eDatatypes flags) => throw new NotSupportedException();
            public ViewModel CreateStandardDb(string name, string english_name, string german_name, EnumsConsts.eDatatypes flags, bool create_if_not_exist) => throw new NotSupportedException();
            public bool Delete(ViewModel db) => throw new NotSupportedException();
            public ViewModel RenameDb(ViewModel db, string newname) => throw new NotSupportedException();
            public ViewModel Import(string path) => throw new NotSupportedException();
            public void BroadcastNewFile(string file) => throw new NotSupportedException();
            public SQLite.SQLiteConnectionEx OpenNewSqliteDb(string file, bool open_readonly = false) => throw new NotSupportedException();
        }

        [Fact]
        public async Task PackageHoldsMapAndInfoAndUnpacks()
        {
            var map = VectorMapTests.WriteSampleMap("pkg");
            var dir = Path.GetDirectoryName(map);
            var messages = new List<string>();
            // Progress messages are collected so the "skipped" notice for the routing file can be
            // checked at the end.
            var mgr = new PackageManager(new FileSystemData(), (m, s, p) => { messages.Add(m); return true; });
            // The package is written next to the map as pkg.qmp, the path the unpack step reads.
            await mgr.CreateSimple(dir, "pkg", new Cyterix.BoundingBox());

            var dest = Path.Combine(dir, "pkg_unpacked");
            // Files left by an earlier run are removed so they cannot satisfy the asserts below.
            if (Directory.Exists(dest)) Directory.Delete(dest, true);
            Directory.CreateDirectory(dest);
            // an older, longer copy of the map is overwritten whole
            File.WriteAllBytes(Path.Combine(dest, "pkg.cyterix"), new byte[new FileInfo(map).Length + 100]);
            Assert.True(await PackageManager.UnpackAll(Path.Combine(dir, "pkg.qmp"), dest, (m, s, p) => true));
            // Byte-for-byte equality also checks length, so the 100 extra bytes of the older copy
            // must be gone.
            Assert.Equal(File.ReadAllBytes(map), File.ReadAllBytes(Path.Combine(dest, "pkg.cyterix")));
            Assert.Contains("<PackageInfo", File.ReadAllText(Path.Combine(dest, "pkg.xml")));
            // The routing file was not compiled, so it is left out.
            Assert.False(File.Exists(Path.Combine(dest, "pkg.qmr")));
            Assert.Contains(messages, m => m.StartsWith("skipped") && m.Contains("pkg.qmr"));
        }
    }
}
