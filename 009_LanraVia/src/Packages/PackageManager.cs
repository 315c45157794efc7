/*
 * Finds, installs, packs and removes map packages, each kept in its own folder under the
 * databases' package root. SetFolders turns a package file name into the package name, its folder
 * and the name of its info XML. Most public methods call it first, directly or through
 * GetInstalledFiles, so those fields always describe the most recent call. Installing needs
 * OpenPackage first, which keeps the archive in _zip; Info then reads the PackageInfo entry from
 * it lazily, and UnpackFiles writes every entry into the folder, stamps the install time and
 * passes files on to import. CreateSimple builds a .qmp from loose files, and Dispose releases the
 * open archive.
 */
using LanraVia.Db;
using LanraVia.Files;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using LanraVia.Portal;
using LanraVia.User;
using System.Xml.Serialization;
using static LanraVia.Cyterix.UpgradeCyterix;
using System.Linq;
using static LanraVia.HelperWeb;
using LanraVia.Localization;
using LanraVia.Cyterix;

namespace LanraVia.Packages
{
    public class PackageManager : IDisposable
    {
        /// <summary>
        /// CheckPackageStatus assigns these values to a catalog file. QuadeRel.File.VersionInfo
        /// also stores each value's name as a category string, so renaming a member changes the
        /// category filters.
        /// </summary>
        public enum eNewPackageStatus
        {
            NEW,
            INSTALLED,
            UPDATE,
            Link,
            ORDERED
        }

        /// <summary>
        /// Set by OpenPackage, read by Info and UnpackFiles, and released by Dispose; Info and
        /// UnpackFiles fail if no package has been opened.
        /// </summary>
        ZipArchive _zip;
        readonly IAllDatatabases _alldata;
        private ReportProgressDelegate _reportProgress;
        /// <summary>
        /// Filled on the first read of Info and reused after that; UnpackFiles serialises this
        /// field straight after touching Info.
        /// </summary>
        private PackageInfo _packageInfo;
        /// <summary>
        /// These three fields are written only by SetFolders and hold the values from the last
        /// package name passed in.
        /// </summary>
        private string _packageFolder;
        private string _packageName;
        private string _packageXML;

        /// <summary>
        /// reportprogress is invoked without a null check in CreateSimple, both AddFile overloads
        /// and UnpackFiles, so it must be supplied.
        /// </summary>
        public PackageManager(IAllDatatabases alldata, ReportProgressDelegate reportprogress)
        {
            _alldata = alldata;
            _reportProgress = reportprogress;
        }

        /// <summary>
        /// Disposing the archive also closes the stream that OpenPackage opened, because that
        /// archive was created with leaveOpen false; setting the field to null makes a repeated
        /// Dispose harmless.
        /// </summary>
        public void Dispose()
        {
            if (_zip != null)
            {
                _zip.Dispose();
                _zip = null;
            }
        }

        public string RootFolder => _alldata.RootFolderPackages;

        /// <summary>
        /// Empty for .zip packages, which carry no info XML.
        /// </summary>
        public string XmlName => _packageXML;

        /// <summary>
        /// Optional catalog that SetFolders searches by exact Url to find a ModuleID for .zip
        /// packages; it may be null.
        /// </summary>
        public List<QuadeRel.File> AllFiles { get; set; }


        /// <summary>
        /// determine the units name for whole package
        /// </summary>
        void SetFolders(string packagefile)
        {
            // The lookup result is only used in the .zip case below.
            var file = AllFiles?.FirstOrDefault(f => f.Url == packagefile);
            // Any other extension leaves _packageName and _packageXML as they were, so the folder
            // repeats the previous package's folder; on a first call Path.Combine then gets a null
            // name and throws ArgumentNullException.
            switch (Extensions.Extension(packagefile))
            {
                case ".qmp":
                    // The 3 different IDs of a package:
                    // filename .qmp, -> .xml packageinfo    .cyterix map url
                    _packageName = Path.GetFileNameWithoutExtension(packagefile).ToProperCase(true);
                    _packageXML = _packageName + ".xml";
                    break;
                case ".zip":
                    // A catalog ModuleID wins over the file name, so a downloaded zip installs
                    // into the folder named after its module no matter what the file is called.
                    _packageName = string.IsNullOrEmpty(file?.ModuleID) ? Path.GetFileNameWithoutExtension(packagefile).ToProperCase(true) : file.ModuleID;
                    _packageXML = "";
                    break;
            }
            // Every installed file of the package lives below this folder, and deleting, listing
            // and status checks all rely on it.
            _packageFolder = Path.Combine(RootFolder, _packageName);
        }


        /// <summary>
        /// path for installation of qmp_url
        /// </summary>
        public string GetDestPath(string qmp_url, bool create_if_not_exist = false)
        {
            SetFolders(qmp_url);
            // UnpackFiles treats a false result of GetDirExist(…, true) as a failure to create the
            // folder, so passing true here creates it on demand.
            if (create_if_not_exist)
                _alldata.GetDirExist(_packageFolder, true);
            return _packageFolder;
        }

        public List<string> GetInstalledFiles(string qmp_url)
        {
            SetFolders(qmp_url);
            // A missing folder and an empty folder both give null, so callers only need a null
            // test.
            if (!_alldata.GetDirExist(_packageFolder, false))
                return null;
            var l = _alldata.GetFiles(_packageFolder, "*", true);
            if (l == null || l.Count == 0)
                return null;
            else
                return l;
        }

        /// <summary>
        /// get all maps belonging to same package
        /// </summary>
        /// <param name="qmp_url"></param>
        /// <returns></returns>
        public async Task<List<IMarkEx>> GetInstalledMarkex(string qmp_url)
        {
            List<IMarkEx> marklist = new List<IMarkEx>();

            var files = GetInstalledFiles(qmp_url); // returns all files in map folder
            if (files != null)
            {
                foreach (var datafile in files)
                {
                    // Only raster, vector and elevation files are looked up; any other installed
                    // file is ignored.
                    if (Filetypes.MatchContent(datafile, Subtype.Rastermap | Subtype.Vectormap | Subtype.Dem))
                    {
                        // The search uses the path below the data root, so it matches database
                        // urls stored in that relative form.
                        var head = DbHelper.StripRoot(datafile, _alldata);

                        var multi = new MultiSearch(null);
                        // Single quotes are doubled so the path can sit inside the SQL string
                        // literal; LIKE with % on both sides finds any map url that contains the
                        // path.
                        multi.AddDatabaseSearch(_alldata.AllDBs.ToList(), $" [url] LIKE '%{head?.Replace("'", "''")}%' ", null, null, eSearchInWhichDbs.Maps, eSearchDbFieldsFlags.SqlWhere, null, 0);
                        // One search runs for each data file, awaited in turn, and every hit from
                        // every search is added to the result.
                        var found = await multi.AsyncSearchAllJobs(null);
                        if (found.HasResult)
                            marklist.AddRange(found.Marks);
                    }
                }
            }
            return marklist;
        }


        /// <summary>
        /// deletes all installed files and the folder of the package
        /// </summary>
        /// <param name="qmp_url"></param>
        /// <returns></returns>
        public string DeleteFiles(string qmp_url)
        {
            // Stays null when everything succeeds, so a null return means the package was removed
            // without errors.
            string errors = null;

            var files = GetInstalledFiles(qmp_url); // returns all files in map folder
            if (files != null)
            {
                foreach (var datafile in files)
                {
                    try
                    {
                        _alldata.DeleteFile(datafile);
                    }
                    catch (Exception ex)
                    {
                        // A failed file delete is collected and the loop goes on with the
                        // remaining files.
                        HelperX.AddToString(ref errors, Environment.NewLine, ex.Message);
                    }
                }

            }
            // The folder delete is tried even after file errors; its failure adds one more line to
            // the result.
            if (!_alldata.DeleteFolder(_packageFolder, false))
                HelperX.AddToString(ref errors, Environment.NewLine, "Can't delete package folder, maybe not empty?\n " + _packageFolder);

            return errors;
        }

        /// <summary>
        /// Writes name.qmp into output_path as a zip holding name.cyterix, name.qmr (each only if
        /// present) and a serialised name.xml.
        /// </summary>
        public async Task CreateSimple(string output_path, string name, BoundingBox bb)
        {
            // write qmp file
            string qmpfile = Path.Combine(output_path, name + ".qmp");
            using (Stream qmpstream = await _alldata.GetWriteFileStream(qmpfile))
            {
                using (ZipArchive archive = new ZipArchive(qmpstream, ZipArchiveMode.Create))
                {
                    string file = name + ".cyterix";
                    await AddFile(archive, file, Path.Combine(output_path, file));
                    file = name + ".qmr";
                    await AddFile(archive, file, Path.Combine(output_path, file));
                    using (MemoryStream stream = new MemoryStream())
                    {
                        PackageInfo inf = new PackageInfo();
                        // bb is only tested for null; when it is null the XML gets a default
                        // PackageInfo with no compile date or data table.
                        if (bb != null)
                        {
                            var unitpostfix = AppResources.TextPackages;
                            inf = new PackageInfo
                            {
                                Info = string.Empty,
                                MyDataMapTable = unitpostfix,
                                DateCompiled = DateTime.UtcNow
                            };
                        }

                        XmlSerializer xs = new XmlSerializer(typeof(PackageInfo));
                        xs.Serialize(stream, inf);
                        // The serialiser leaves the stream at its end, and AddFile copies from the
                        // current position, so it is rewound first.
                        stream.Seek(0, SeekOrigin.Begin);
                        await AddFile(archive, name + ".xml", stream);
                    }
                }
            }
            // Reported after both usings close, when the archive has been finalised and the file
            // stream flushed.
            _reportProgress("Done", eReportStatus.Done, 0);
        }

        /// <summary>
        /// source_path must exist as is filesystem
        /// </summary>
        /// <param name="archive"></param>
        /// <param name="entry_name"></param>
        /// <param name="source_path"></param>
        /// <returns></returns>
        async Task AddFile(ZipArchive archive, string entry_name, string source_path)
        {
            // Every failure is reported as an error instead of being thrown, so CreateSimple goes
            // on with the remaining entries.
            try
            {
                if (_alldata.GetFileExists(source_path))
                {
                    _reportProgress($"adding to package {entry_name}", eReportStatus.Info);
                    ZipArchiveEntry entry = archive.CreateEntry(entry_name, CompressionLevel.Optimal);
                    // The entry gets the packing time, not the source file's time.
                    entry.LastWriteTime = DateTime.Now;
                    using (Stream qmvstream = await _alldata.GetReadFileStream(source_path))
                    {
                        using (Stream dest = entry.Open())
                        {
                            await qmvstream.CopyToAsync(dest);
                        }
                    }
                }
                else
                    _reportProgress($"skipped, because not existing: {entry_name}", eReportStatus.Info);
            }
            catch (Exception ex)
            {
                _reportProgress(ex.Message, eReportStatus.Error);
            }
        }

        /// <summary>
        /// Copies from the stream's current position, and unlike the path overload lets exceptions
        /// reach the caller.
        /// </summary>
        async Task AddFile(ZipArchive archive, string entry_name, Stream source_stream)
        {
            _reportProgress($"adding to package {entry_name}", eReportStatus.Busy);
            ZipArchiveEntry entry = archive.CreateEntry(entry_name, CompressionLevel.Optimal);
            entry.LastWriteTime = DateTime.Now;
            using (Stream dest = entry.Open())
            {
                await source_stream.CopyToAsync(dest);
            }
        }



        /// <summary>
        /// lok if package exist on local computer
        /// </summary>
        public async Task CheckPackageStatus(QuadeRel.File qmpfile)
        {
            // A size of zero means a link entry and takes precedence over the ordered check below.
            if (qmpfile.SizeMB == 0)
            {
                qmpfile.VersionInfo = eNewPackageStatus.Link;
            }
            else
            if (qmpfile.Status == QvShopCommercialMaps.STATUSORDERED)
            {
                qmpfile.VersionInfo = eNewPackageStatus.ORDERED;
            }
            else
            {
                // An entry without a Url keeps whatever VersionInfo it already had.
                if (string.IsNullOrEmpty(qmpfile.Url))
                    return;

                // assume no update
                qmpfile.VersionInfo = eNewPackageStatus.NEW;
                SetFolders(qmpfile.Url);
                // For .zip packages _packageXML is empty, so Path.Combine gives the folder itself.
                string xmlfilename = Path.Combine(_packageFolder, _packageXML);
                PackageInfo packageInfo = null;
                if (_alldata.GetFileExists(xmlfilename)) // eg qmp_map.xml
                {
                    try
                    {
                        string xmlcontent;
                        using (Stream stream = await _alldata.GetReadFileStream(xmlfilename))
                        {
                            xmlcontent = stream.ReadStringStream();
                        }
                        if (!string.IsNullOrEmpty(xmlcontent))
                        {
                            // A failed parse returns null and leaves the status at NEW.
                            packageInfo = HelperX.DeserialiseXmlString<PackageInfo>(xmlcontent, out Exception ex);
                            if (packageInfo != null)
                            {
                                // newer or older:
                                var diff = (qmpfile.Date - packageInfo.DateInstalled).TotalHours;
                                if (diff > 0)
                                {
                                    qmpfile.VersionInfo = eNewPackageStatus.UPDATE;
                                    return;
                                }
                                else
                                    qmpfile.VersionInfo = eNewPackageStatus.INSTALLED;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                else if (Directory.Exists(_packageFolder))
                    qmpfile.VersionInfo = eNewPackageStatus.INSTALLED;
            }
        }


        public async Task OpenPackage(string qmp_file_name)
        {
            try
            {
                // The archive takes ownership of this stream and closes it on Dispose.
                Stream stream = await _alldata.GetReadFileStream(qmp_file_name);
                _zip = new ZipArchive(stream, ZipArchiveMode.Read, false);
                // Runs after the archive opens, so if opening fails the folder fields stay
                // unchanged.
                SetFolders(qmp_file_name);
            }
            catch (Exception)
            {
                throw; // let's caller deal with it
            }
        }

        /// <summary>
        /// unpacks all entries of zipfile into destdirectory
        /// </summary>
        /// <param name="zipfile"></param>
        /// <param name="destdirectory"></param>
        /// <param name="progress"></param>
        /// <returns></returns>
        static public async Task<bool> UnpackAll(string zipfile, string destdirectory, ReportProgressDelegate progress)
        {
            try
            {
                // Unlike the instance methods, this reads and writes through System.IO directly
                // and works without a PackageManager.
                progress(string.Format(AppResources.TextUnpacking, ""), eReportStatus.Busy);
                using (FileStream openstream = File.OpenRead(zipfile))
                using (ZipArchive zip = new ZipArchive(openstream, ZipArchiveMode.Read, false))
                {
                    foreach (ZipArchiveEntry entry in zip.Entries)
                    {
                        // Backslashes are normalised and only the last name segment kept, so
                        // folders inside the zip are flattened and entries with the same name
                        // overwrite each other in destdirectory.
                        string entryname = Path.GetFileName(entry.Name.Replace("\\", "/"));
                        string file = Path.Combine(destdirectory, entryname);

                        // A false return from the callback cancels; the exception goes through the
                        // catch, is reported as an error and is rethrown.
                        if (!progress(string.Format(AppResources.TextUnpacking, entryname), eReportStatus.Busy))
                            throw new Exception("cancelled");

                        using (FileStream dest_str = File.Create(file))
                        {
                            using (Stream source_str = entry.Open())
                            {
                                await source_str.CopyToAsync(dest_str);
                            }
                        }
                    }
                }
                progress("Done", eReportStatus.Done);
                return true;
            }
            catch (Exception ex)
            {
                progress(ex.Message, eReportStatus.Error);
                throw; // let's caller deal with it
            }
        }

        /// <summary>
        /// get deserialised info within qmp
        /// </summary>
        public PackageInfo Info
        {
            get
            {
                // The first entry whose name matches _packageXML, ignoring case, is deserialised;
                // for .zip packages the empty name normally matches nothing.
                if (_packageInfo == null)
                {
                    foreach (ZipArchiveEntry entry in _zip.Entries)
                    {
                        if (entry.Name.EqualCaseInvariant(_packageXML))
                        {
                            using (Stream openstream = entry.Open())
                            {
                                XmlSerializer xs = new XmlSerializer(typeof(PackageInfo));
                                _packageInfo = (PackageInfo)xs.Deserialize(openstream);
                                break;
                            }
                        }
                    }
                }
                // With no matching entry an empty PackageInfo is cached, so later reads skip the
                // scan and callers never get null.
                if (_packageInfo == null)
                    _packageInfo = new PackageInfo();
                return _packageInfo;
            }
        }

        /// <summary>
        /// installs package
        /// returns ok=true, if no error
        /// </summary>
        /// <param name="FileImportFunc">if not null, each imported mapfile is passed to FileImportFunc(mapfile, packagename)</param>
        /// <returns>success and error message</returns>
        public async Task<Tuple<int, string>> UnpackFiles(Func<string, string, Task<bool>> FileImportFunc, QuadeRel.File qvfile)
        {
            string success = "";
            string errors = "";
            int cnt = 0;
            // _packageFolder comes from OpenPackage; this creates it if needed.
            if (!_alldata.GetDirExist(_packageFolder, true))
                throw new Exception("Can't create dir " + _packageFolder);


            foreach (ZipArchiveEntry entry in _zip.Entries)
            {
                // Flattened the same way as in UnpackAll, so every entry lands directly in the
                // package folder.
                string entryname = Path.GetFileName(entry.Name.Replace("\\", "/"));
                string file = Path.Combine(_packageFolder, entryname);

                _reportProgress($"Importing {entryname}", eReportStatus.Busy);
                try
                {
                    using (Stream dest_str = await _alldata.GetWriteFileStream(file))
                    {
                        // The info XML is not copied as stored; it is rewritten from Info with
                        // DateInstalled set, and CheckPackageStatus later compares that value
                        // against the catalog date.
                        if (entryname.Equals(_packageXML, StringComparison.CurrentCultureIgnoreCase))
                        {
                            // write real import time into xml file
                            using (MemoryStream source_str = new MemoryStream())
                            {
                                // The Info getter loads _packageInfo from the archive if needed,
                                // so the next Serialize call can use the field directly.
                                Info.DateInstalled = DateTime.UtcNow;
                                XmlSerializer xs = new XmlSerializer(typeof(PackageInfo));
                                xs.Serialize(source_str, _packageInfo);
                                source_str.Seek(0, SeekOrigin.Begin);
                                await source_str.CopyToAsync(dest_str);
                            }
                        }
                        else
                        {
                            using (Stream source_str = entry.Open())
                            {
                                await source_str.CopyToAsync(dest_str);
                            }
                        }
                    }
                    // Keeps the archive's timestamp on the installed file instead of the time it
                    // was written.
                    _alldata.SetFileLastWriteTime(file, entry.LastWriteTime.DateTime);

                    if (file.EndsWithCaseInvariant(".cyterix"))
                    {
                        // Each .cyterix map is passed with the catalog entry to PatchInfo.
                        PatchInfo(file, qvfile);
                    }

                    // import if it is within db
                    if (entryname.IsDbFile())
                        _alldata.Import(file);

                    if (FileImportFunc != null)
                    {
                        // A false result from the callback is turned into an exception so the
                        // catch deletes the file and counts it as skipped.
                        if (!await FileImportFunc(file, Info.MyDataMapTable))
                            throw new Exception();
                    }

                    // Counts only entries that were written, imported and accepted by the
                    // callback.
                    cnt++;
                    HelperX.AddToString(ref success, ", ", entryname);
                }
                catch (Exception)
                {
                    HelperX.AddToString(ref errors, ", ", entryname);
                    // The failed entry's file is removed, but files imported from earlier entries
                    // stay in place.
                    _alldata.DeleteFile(file);
                    _reportProgress($"error installing {entryname}", eReportStatus.Error);
                }
                // Sent after every entry, whether it succeeded or not.
                _reportProgress("", eReportStatus.Done);
            }
            // With a.cyterix and b.xml installed and c.qmr failing, cnt is 2 and the text lists
            // a.cyterix, b.xml as imported and c.qmr as skipped; an empty side shows "0".
            string ret = $"Imported: {(string.IsNullOrEmpty(success) ? "0" : success)}, Skipped: {(string.IsNullOrEmpty(errors) ? "0" : errors)}";
            return new Tuple<int, string>(cnt, ret);
        }
    }


    /// <summary>
    /// Stored in each package as its XML info file: CreateSimple sets DateCompiled, UnpackFiles
    /// sets DateInstalled, and UnpackFiles passes MyDataMapTable to the import callback.
    /// </summary>
    public class PackageInfo
    {
        public string Info { get; set; }
        public bool CloseAllMaps { get; set; }
        public bool UnloadAllMarks { get; set; }
        public double MapCenterLat { get; set; }
        public double MapCenterLon { get; set; }
        public float MapZoomLevel { get; set; }
        public string MyDataMapTable { get; set; }

        public DateTime DateCompiled { get; set; }
        public DateTime DateInstalled { get; set; }

    }
}
