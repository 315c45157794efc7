/*
 * Keeps a static catalogue of offline routing database files for two engines, QMR files and qgbfs
 * list files, together with messages about QMR files of the wrong version. Init must store both
 * root folders, the expected QMR version and the file helper before any refresh, and the lists
 * stay null until RefreshQmrList and RefreshQgbfsList fill them. Imports copy or rewrite a picked
 * file into the routing root, refresh the matching list and raise OnRouterDbsChanged. FindFile,
 * the delete helpers and the Check methods read whatever state the last refresh left behind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using LanraVia.Geo;
using LanraVia.Localization;
using LanraVia.Files;
using LanraVia.Navi.Profiles;

namespace LanraVia.Navi
{
    public class RouterDbFactory
    {
        private static List<string> _qmrFiles;
        private static List<string> _qmrNames;
        private static List<string> _qgbfsFiles;
        private static List<string> _qgbfsNames;
        /// <summary>
        /// Path, byte length and version byte of each QMR file older than _qmrVersion; the length
        /// feeds the size shown by CheckDeleteOldQmr.
        /// </summary>
        private static List<Tuple<string, long, int>> _oldQmrs;
        /// <summary>
        /// Path and version byte of each QMR file newer than _qmrVersion.
        /// </summary>
        private static List<Tuple<string, int>> _tooNewQmrs;
        private static string _routingRoot;
        private static string _packageRoot;
        private static IFileOperations _fileOperations;
        private static int _qmrVersion;
        /// <summary>
        /// These keep the last composed messages so the Check methods can reuse them without
        /// rescanning.
        /// </summary>
        private static string _oldError;
        private static string _newError;
        public static event RouterDbsChangedDelegate OnRouterDbsChanged;

        // Init methods
        public static void Init(string routingroot, string packageroot, int qmrversion, IFileOperations fileoperations)
        {
            _routingRoot = routingroot;
            _packageRoot = packageroot;
            _fileOperations = fileoperations;
            _qmrVersion = qmrversion;
        }
        public static void RefresRoutingFiles()
        {
            RefreshQmrList();
            RefreshQgbfsList();
        }
        /// <summary>
        /// Hands out the internal list itself, which is null before the first refresh; other
        /// engines get a new empty list.
        /// </summary>
        public static List<string> GetNames(OptionFlags engine)
        {
            switch (engine)
            {
                case OptionFlags.EngineOnroadQMR:
                  return _qmrNames;
                case OptionFlags.EngineOnroadZennetia:
                    return _qgbfsNames;
                default:
                    return new List<string>();
            }
        }
        /// <summary>
        /// Same contract as GetNames; files and names are filled in step, so an index in one list
        /// matches the other.
        /// </summary>
        public static List<string> GetFiles(OptionFlags engine)
        {
            switch (engine)
            {
                case OptionFlags.EngineOnroadQMR:
                    return _qmrFiles;
                case OptionFlags.EngineOnroadZennetia:
                    return _qgbfsFiles;
                default:
                    return new List<string>();
            }
        }
        /// <summary>
        /// Searches the routing root and all subfolders; a missing root makes Directory.GetFiles
        /// throw, and that exception reaches the caller.
        /// </summary>
        private static void RefreshQgbfsList()
        {
            _qgbfsFiles = new List<string>();
            _qgbfsNames = new List<string>();
            // now find files in jointroute-root
            _qgbfsFiles = Directory.GetFiles(_routingRoot, "*.qgbfs", SearchOption.AllDirectories).ToList();
            _qgbfsNames = _qgbfsFiles.Select(f => Path.GetFileNameWithoutExtension(f)).ToList();
        }
        /// <summary>
        /// Rebuilds every QMR list from scratch: collects candidates under both roots, expands
        /// small stub files, sorts each real file by its first byte against _qmrVersion and finally
        /// composes the error texts.
        /// </summary>
        public static void RefreshQmrList()
        {
            Errors = string.Empty;
            _qmrFiles = new List<string>();
            _qmrNames = new List<string>();
            _oldQmrs = new List<Tuple<string, long, int>>();
            _tooNewQmrs = new List<Tuple<string, int>>();
            // now find files in jointroute-root and in package-root (likely to hold large amounts of qmr-files)
            List<string> candidates = Directory.GetFiles(_routingRoot, "*.qmr", SearchOption.AllDirectories).ToList();
            List<string> temp = Directory.GetFiles(_packageRoot, "*.qmr", SearchOption.AllDirectories).ToList();
            candidates.AddRange(temp);
            List<string> filestocheck = new List<string>();
            foreach (string val in candidates)
            {
                // Files under 1000 bytes are read as text, one path per line; only non-empty lines
                // naming an existing file are kept, and relative ones resolve against the current
                // directory.
                if (_fileOperations.GetSize(val) < 1000)
                {
                    // it's probably a stub-file, containing a list of qmr-filenames
                    string[] filenames = File.ReadAllLines(val);
                    foreach (string name in filenames)
                    {
                        if (!string.IsNullOrEmpty(name))
                        {
                            if (File.Exists(name)) filestocheck.Add(name);
                        }
                    }
                }
                else
                {
                    filestocheck.Add(val);
                }
            }
            foreach (string val in filestocheck)
            {
                // A file that cannot be opened or read is skipped and leaves no entry in any list
                // or in the error text.
                try
                {
                    using (FileStream fs = new FileStream(val, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        // ReadByte returns -1 for an empty file, which then counts as old whenever
                        // _qmrVersion is not negative. Example: with _qmrVersion 5, a first byte
                        // of 5 is accepted, 7 goes to _tooNewQmrs and 3 to _oldQmrs.
                        int ver = fs.ReadByte();
                        if (ver == _qmrVersion)
                        {
                            // A path reached both directly and through a stub is added once; the
                            // comparison is ordinal, so the same file spelled with different case
                            // appears twice.
                            if (!_qmrFiles.Contains(val))
                            {
                                _qmrFiles.Add(val);
                                _qmrNames.Add(Path.GetFileNameWithoutExtension(val));
                            }
                        }
                        else
                        {
                            if (ver > _qmrVersion)
                            {
                                _tooNewQmrs.Add(new Tuple<string, int>(val, ver));
                            }
                            else
                            {
                                _oldQmrs.Add(new Tuple<string, long, int>(val, fs.Length, ver));
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            PrepareError();
        }
        /// <summary>
        /// Set to empty at the start of each QMR refresh and to the joined messages by
        /// PrepareError.
        /// </summary>
        public static string Errors { get; private set; }
        public static bool IsRouterDb(string file)
        {
            return Filetypes.MatchContent(file, Subtype.Routing);
        }
        /// <summary>
        /// Dispatches on the file name ending via EndsWithCaseInvariant; any other file returns
        /// false without touching the lists.
        /// </summary>
        public static async Task<bool> Import(string file, ReportProgressDelegate reportprogress)
        {
            if (file.EndsWithCaseInvariant("qmr"))
            {
                return await ImportQmr(file, reportprogress);
            }
            else if (file.EndsWithCaseInvariant("qgbfs"))
            {
                return await ImportZennetia(file, reportprogress);
            }
            return false;
        }
        /// <summary>
        /// Awaits nothing, so it runs to completion on the caller's thread. Each non-empty line is
        /// combined with the picked file's folder, and Path.Combine returns the line unchanged when
        /// it is already rooted, so full paths survive. The result goes to a same-named file in the
        /// routing root, overwriting an existing one, before the list is refreshed and the event
        /// raised.
        /// </summary>
        private static async Task<bool> ImportZennetia(string file, ReportProgressDelegate reportprogress)
        {
            // - Mˆglich sind Dateiname (ohne Pfad) und/oder der vollstdndige Pfad getrennt durch Zeilenumbrech
            // - Werden nur Dateinamen benutzt, muss sich das qgbfs im selben Verzeichnis befinden wie die qcfsDaten,
            // - sonst ist nur der vollstdndige Pfad als Pfadangabe zuldssig.
            string path = Path.GetDirectoryName(file);
            string name = Path.GetFileName(file);
            List<string> lines = new List<string>();
            string[] names = File.ReadAllLines(file); 
            foreach (string val in names)
            {
                if (!string.IsNullOrEmpty(val))
                {
                    lines.Add(Path.Combine(path, val));
                }
            }
            string qgbfsfile = Path.Combine(_routingRoot, name);
            File.WriteAllLines(qgbfsfile, lines);
            reportprogress?.Invoke(string.Format(AppResources.ImportSuccessful, Path.GetFileName(qgbfsfile)), eReportStatus.Info, 0);
            RefreshQgbfsList();
            OnRouterDbsChanged?.Invoke();
            return true;
        }
        private static async Task<bool> ImportQmr(string qmrfile, ReportProgressDelegate reportprogress)
        {
            try
            {
                // The copy and the QMR rescan run on a thread-pool thread, so reportprogress is
                // called from that thread; the event fires after the await, only when the task
                // succeeds.
                await Task.Run(() =>
                {
                    reportprogress?.Invoke(string.Format(AppResources.Importing, Path.GetFileName(qmrfile)), eReportStatus.Busy, 0);
                    string destinationfile = Path.Combine(_routingRoot, Path.GetFileName(qmrfile));
                    _fileOperations.CopyFile(qmrfile, destinationfile, false, true);
                    RefreshQmrList();
                    reportprogress?.Invoke(string.Format(AppResources.ImportSuccessful, Path.GetFileName(qmrfile)), eReportStatus.Info, 0);
                });
                OnRouterDbsChanged?.Invoke();
                return true;
            }
            catch (Exception ex)
            {
                // Failures from the copy or rescan are reported with the Info status rather than
                // rethrown, and false is returned.
                reportprogress?.Invoke(HelperX.CreateExeptionMessage(ex), eReportStatus.Info, 0);
            }
            return false;
        }
        /// <summary>
        /// Files are matched on the file name alone, compared with EqualCaseInvariant, so a stored
        /// path from another folder still finds a file of that name. Order of choice: the given
        /// file, then the default, then the first known file; null when the engine has no files. An
        /// empty list triggers a full refresh first, which repeats on every call for engines
        /// without files.
        /// </summary>
        public static string FindFile(string routerdbfile, OptionFlags engine, string defaultrouterdbfile)
        {
            List<string> routerdbfiles = GetFiles(engine);
            if (routerdbfiles == null || routerdbfiles.Count == 0)
            {
                RefresRoutingFiles();
                routerdbfiles = GetFiles(engine);
            }
            // contains filepath or only filename
            Func<string, string> fncGetFullPath = (path) =>
            {
                if (!string.IsNullOrEmpty(path))
                {
                    string file = Path.GetFileName(path);
                    return routerdbfiles.Find((f) =>
                    {
                        return Path.GetFileName(f).EqualCaseInvariant(file);
                    });
                }
                return string.Empty;
            };
            // if there is none for profile: take from profile, if there is none, take from settings
            string dbfile = fncGetFullPath(routerdbfile);
            if (string.IsNullOrEmpty(dbfile))
            {
                dbfile = fncGetFullPath(defaultrouterdbfile);
            }
            // if there is still none: take the first available
            if (string.IsNullOrEmpty(dbfile))
            {
                dbfile = routerdbfiles.FirstOrDefault();
            }
            return dbfile;
        }

        /// <summary>
        /// Lists each problem file as its name plus " v=" and its version byte. string.Join always
        /// places the separator, so with no problems Errors becomes two newlines rather than an
        /// empty string.
        /// </summary>
        private static void PrepareError()
        {
            _newError = "";
            if (_tooNewQmrs.Count > 0)
            {
                IEnumerable<string> strings = _tooNewQmrs.Select(f => Path.GetFileNameWithoutExtension(f.Item1) + " v=" + f.Item2.ToString());
                string names = string.Join(", ", strings);
                _newError = string.Format(AppResources.ErrrorRouterDbVersionUpdateApp, names);
            }
            _oldError = "";
            if (_oldQmrs.Count > 0)
            {
                // compose message
                IEnumerable<string> files = (from f in _oldQmrs
                                             select Path.GetFileNameWithoutExtension(f.Item1) + " v=" + f.Item3.ToString());
                string names = string.Join(", ", files);
                _oldError = string.Format(AppResources.ErrrorRouterDbVersionUpdateQmr, names, _qmrVersion);
            }
            Errors = string.Join("\n\n", _newError, _oldError);
        }

        /// <summary>
        /// Needs a prior RefreshQmrList, since _oldQmrs is null until then; the size shown is the
        /// sum of all old files' byte lengths.
        /// </summary>
        public static bool CheckDeleteOldQmr(out string message1)
        {
            if (_oldQmrs.Count == 0)
            {
                message1 = string.Empty;
                return false;
            }
            // calaculate file size
            long size = _oldQmrs.Sum(f => f.Item2);
            message1 = _oldError + "\n\n" + string.Format(AppResources.RouterDbAskDeleteOld, Units.FormatSizeMem(size, Units.eSizeUnit.Auto, false));
            return true;
        }

        /// <summary>
        /// Deletion stops at the first failing file and that exception message is returned; the
        /// list is rescanned afterwards either way, so files already deleted drop out.
        /// </summary>
        public static void DeleteOldQmr(out string message2)
        {
            if (_oldQmrs.Count == 0)
            {
                message2 = string.Empty;
                return;
            }
            else
            {
                try
                {
                    foreach (var v in _oldQmrs)
                    {
                        File.Delete(v.Item1);
                    }
                    message2 = string.Empty;
                }
                catch (Exception ex)
                {
                    // show message
                    message2 = ex.Message;
                }
            }
            RefreshQmrList();
        }
        /// <summary>
        /// The message starts with the too-new text even when QMR files exist; only an empty list
        /// appends the install hint and returns false.
        /// </summary>
        public static bool CheckIsThereAnyQmr(out string message3)
        {
            message3 = _newError;
            if (_qmrFiles.Count == 0)
            {
                // add hint on how to do that
                HelperX.AddToString(ref message3, "\n\n", AppResources.RouterDbNoInstalledHint);
                return false;
            }
            return true;
        }
    }
}
