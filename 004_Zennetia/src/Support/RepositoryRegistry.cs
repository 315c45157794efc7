/*
 * Loads the data set catalogue from repository.config in the application root once, in the static
 * constructor, and from then on serves lookups by lower-cased name. Loading reads the /DataSets
 * element into a fresh dictionary. It takes DataSource, DataSet and DataFolder children in that
 * order and recurses into folders. The shared dictionary is replaced only after parsing finishes,
 * and the Default attribute picks the default set. Load failures are logged and followed by
 * unloading the application domain. SetCurrentRepositories turns a list of names into one
 * MultiRepository.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml;
using System.Web;
using System.Web.Hosting;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.GeoStream.Server;
using Zennetia.SyraLor.Repositories;

namespace Support
{
    internal class RepositoryRegistry
    {
        /// <summary>
        /// Maps lower-cased names to data sets and stays null until a load completes. Each load
        /// replaces it as a whole rather than editing it in place, and volatile makes the new
        /// reference visible to other threads.
        /// </summary>
        private static volatile Dictionary<string, DataSet> _dataSets;
        private static readonly string _repositoryConfigPath;
        /// <summary>
        /// Null when the config names no default or names one that is not in the dictionary.
        /// </summary>
        private static volatile DataSet _default;
        private static readonly string _layersConfigPath;
        private static readonly ManualResetEvent _loaded;
        internal static readonly string ApplicationRoot;

        static RepositoryRegistry()
        {
            // Starts unset and is set once the first load returns. LoadRepositoryConfig catches
            // its own exceptions, so WaitForLoad unblocks whether or not loading succeeded.
            _loaded = new ManualResetEvent(false);
            // MapPath returns null outside an ASP.NET host, so the working directory is used as
            // the root then.
            ApplicationRoot = HostingEnvironment.MapPath("~") ?? Directory.GetCurrentDirectory();
            _repositoryConfigPath = Path.Combine(ApplicationRoot, "repository.config");
            _layersConfigPath = Path.Combine(ApplicationRoot, "layers.config");

            LoadRepositoryConfig(_repositoryConfigPath);
            _loaded.Set();
        }

        internal static string TileCacheFolder
        {
            get { return Zennetia.SyraLor.GeoStream.GeoStreamSettings.TileCacheDirectory; }
        }

        internal static void WaitForLoad()
        {
            _loaded.WaitOne();
        }

        internal static DataSet Default
        {
            get
            {
                // Two messages tell a missing or unreadable config (_dataSets never assigned)
                // apart from a valid config without a usable Default.
                if (_default == null)
                {
                    if (_dataSets == null)
                    {
                        throw new RepositoryLoadException("Valid repository.config could not be loaded.");
                    }
                    throw new RepositoryLoadException("No default data set specified.");
                }

                return _default;
            }
        }

        internal static List<DataSet> AllDataSets
        {
            // Builds a new list on each call, so callers can change it without touching the
            // registry's dictionary.
            get { return new List<DataSet>(_dataSets.Values); }
        }

        internal static List<string> DataSetNames
        {
            get { return new List<string>(_dataSets.Keys); }
        }

        internal static DataSet GetDataSet(string dataSetName)
        {
            if (_dataSets == null)
            {
                throw new RepositoryLoadException("No repository.config found on server");
            }

            DataSet dataSet;
            // Keys are stored lower-cased, which makes the lookup case-insensitive: "Europe" and
            // "EUROPE" both find "europe".
            if (_dataSets.TryGetValue(dataSetName.ToLower(), out dataSet))
            {
                return dataSet;
            }

            throw new RepositoryLoadException("No such data set: " + dataSetName);
        }

        internal static void LoadRepositoryConfig(string configPath)
        {
            if (!File.Exists(configPath))
            {
                Zennetia.SyraLor.GeoStream.GeoStreamSettings.GeoStreamLog.LogException(new Exception("repository.config not found"));
                HttpRuntime.UnloadAppDomain();
            }

            var configDocument = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the config are not
            // fetched.
            configDocument.XmlResolver = null;
            try
            {
                // The work is handed to RetryRunner with OnConfigIOException as the IOException
                // handler. Anything that escapes Run ends in HandleLoadFailure.
                RetryRunner.Run(() =>
                                {
                                    configDocument.Load(configPath);

                                    // A local dictionary is filled and published last, so readers
                                    // of _dataSets never see a half-built catalogue; _default is
                                    // assigned just before it.
                                    var dataSets = new Dictionary<string, DataSet>();
                                    var node = (XmlElement)configDocument.SelectSingleNode("/DataSets");

                                    LoadDataSets(dataSets, node, Path.GetDirectoryName(configPath));

                                    // The Default attribute is lower-cased to match the keys. A
                                    // name that is not present leaves _default null, and the
                                    // Default property reports that as an error.
                                    if (dataSets.ContainsKey(node.GetAttribute("Default").ToLower()))
                                    {
                                        _default = dataSets[node.GetAttribute("Default").ToLower()];
                                    }
                                    else
                                    {
                                        _default = null;
                                    }

                                    _dataSets = dataSets;
                                }, null, OnConfigIOException);
            }
            catch (Exception exception)
            {
                HandleLoadFailure(exception);
            }
        }

        private static void HandleLoadFailure(Exception exception)
        {
            Zennetia.SyraLor.GeoStream.GeoStreamSettings.GeoStreamLog.LogException(exception);
            HttpRuntime.UnloadAppDomain();
        }

        internal static string LayersConfigPath
        {
            get { return _layersConfigPath; }
        }

        private static void LoadDataSources(XmlElement parent, Dictionary<string, DataSet> dataSets)
        {
            foreach (XmlElement source in parent.SelectNodes("DataSource"))
            {
                string name = source.GetAttribute("Name").ToLower();
                string type = source.GetAttribute("Type");
                string path = source.GetAttribute("Path");
                // The check spans default to 1 and 15 when their attributes are absent, because
                // GetAttribute then returns an empty string. Any other non-numeric text makes
                // int.Parse throw.
                string localCheck = source.GetAttribute("LocalCheckTimeSpan");
                string serverCheck = source.GetAttribute("ServerCheckTimeSpan");
                int localCheckTimeSpan = localCheck == string.Empty ? 1 : int.Parse(localCheck);
                int serverCheckTimeSpan = serverCheck == string.Empty ? 15 : int.Parse(serverCheck);
                // Type names the plugin assembly: Type="Foo" gives "<bin directory>/Foo.dll". The
                // path and both spans are passed to it as arguments.
                string pluginPath = string.Format("{0}/{1}.dll", Zennetia.SyraLor.GeoStream.GeoStreamSettings.BinDirectory, type);
                object[] arguments = { path, localCheckTimeSpan, serverCheckTimeSpan };

                // The data set is stored only through the callback, under the lower-cased name,
                // and replaces any earlier entry with that name.
                Zennetia.SyraLor.GeoStream.GeoStreamSettings.TryLoadPlugin<DataSet>(pluginPath,
                                                                                  dataSet => dataSets[name] = dataSet,
                                                                                  arguments);
            }
        }

        private static void LoadDataSetElements(XmlElement parent, Dictionary<string, DataSet> dataSets, string baseFolder)
        {
            foreach (XmlElement element in parent.SelectNodes("DataSet"))
            {
                string name = element.GetAttribute("Name");
                string fileName = element.GetAttribute("FileName");
                // Exactly one of a FileName attribute or DataServerFiles children must be present;
                // having both or neither throws.
                XmlNodeList serverFiles = element.SelectNodes("DataServerFiles");

                if (serverFiles != null && serverFiles.Count > 0 && !string.IsNullOrEmpty(fileName))
                {
                    throw new RepositoryLoadException("Cannot set both FileName and DataServerFiles on a DataSet");
                }
                if ((serverFiles == null || serverFiles.Count == 0) && string.IsNullOrEmpty(fileName))
                {
                    throw new RepositoryLoadException("Must set either FileName or DataServerFiles on a DataSet");
                }

                // Without a Name, the file name minus its extension is used:
                // FileName="maps/Europe.dat" gives "europe".
                if (string.IsNullOrEmpty(name))
                {
                    name = Path.GetFileNameWithoutExtension(fileName);
                }
                name = name.ToLower();

                if (serverFiles != null && serverFiles.Count > 0)
                {
                    // The set is registered before its files are read. A country that fails to
                    // parse still aborts the whole load through the thrown exception.
                    var dataServerDataSet = new DataServerDataSet(name);
                    dataSets[name] = dataServerDataSet;

                    foreach (XmlNode files in serverFiles)
                    {
                        string vendor = null;
                        if (files.Attributes["Vendor"] != null)
                        {
                            vendor = files.Attributes["Vendor"].Value;
                        }

                        if (files.Attributes["Countries"] != null)
                        {
                            string countries = files.Attributes["Countries"].Value;
                            // Countries is a comma-separated list of Country enum member names.
                            // Each is recorded against the element's vendor, which is null when
                            // Vendor is absent. Enum.Parse errors are rethrown as
                            // RepositoryLoadException naming the bad entry.
                            foreach (string countryName in countries.Split(','))
                            {
                                Country country;
                                try
                                {
                                    country = (Country)Enum.Parse(typeof(Country), countryName);
                                }
                                catch (Exception)
                                {
                                    throw new RepositoryLoadException("Could not parse country: " + countryName);
                                }
                                dataServerDataSet.AddCountry(vendor, country);
                            }
                        }

                        // Global is compared after lower-casing, so "True" and "TRUE" also count.
                        if (files.Attributes["Global"] != null && files.Attributes["Global"].Value.ToLower() == "true")
                        {
                            dataServerDataSet.SetGlobal(vendor);
                        }
                    }
                }
                else
                {
                    // FileName is resolved against the folder being read. That is the config's
                    // directory at top level, or the enclosing DataFolder's path.
                    dataSets[name] = new SingleDataSet(name, Path.Combine(baseFolder, fileName));
                }
            }
        }

        private static void LoadDataFolders(XmlElement parent, string baseFolder, Dictionary<string, DataSet> dataSets)
        {
            foreach (XmlElement folderElement in parent.SelectNodes("DataFolder"))
            {
                string name = folderElement.Attributes["Name"].Value.ToLower();
                // Folder paths nest: a DataFolder with Path="b" inside one with Path="a" reads its
                // files from "<config dir>/a/b".
                string folder = Path.Combine(baseFolder, folderElement.Attributes["Path"].Value);
                var subsets = new Dictionary<string, DataSet>();

                // Children load into their own dictionary so the folder gets exactly its members.
                // Each is then also copied to the outer dictionary so it can be looked up by its
                // own name. A child sharing the folder's name replaces the folder entry.
                LoadDataSets(subsets, folderElement, folder);
                dataSets[name] = new DataFolder(name, folder, subsets.Values);

                foreach (KeyValuePair<string, DataSet> subset in subsets)
                {
                    dataSets[subset.Key] = subset.Value;
                }
            }
        }

        private static void LoadDataSets(Dictionary<string, DataSet> dataSets, XmlElement parent, string baseFolder)
        {
            // This order decides duplicate names, because a later kind overwrites an earlier entry
            // with the same key. Folders win over DataSet elements, which win over DataSources.
            LoadDataSources(parent, dataSets);
            LoadDataSetElements(parent, dataSets, baseFolder);
            LoadDataFolders(parent, baseFolder, dataSets);
        }

        internal static DataSet[] GetDataSets(string[] dataSetNames)
        {
            var result = new List<DataSet>();
            // Null or empty names are skipped, but an unknown name throws from GetDataSet instead
            // of being left out.
            foreach (string name in dataSetNames)
            {
                if (!string.IsNullOrEmpty(name))
                {
                    DataSet dataSet = GetDataSet(name);
                    if (dataSet != null)
                    {
                        result.Add(dataSet);
                    }
                }
            }
            return result.ToArray();
        }

        internal static void SetCurrentRepositories(string[] dataSetNames)
        {
            SetCurrentRepositories(GetDataSets(dataSetNames));
        }

        internal static void SetCurrentRepositories(DataSet[] dataSets)
        {
            // The array has one slot per data set. A data set whose repository is not a
            // LocalRepository leaves a null slot, since the as cast yields null.
            var repositories = new LocalRepository[dataSets.Length];
            for (int i = 0; i < dataSets.Length; i++)
            {
                repositories[i] = dataSets[i].Repository as LocalRepository;
            }
            Repository.CurrentThreadRepository = new MultiRepository(repositories);
        }

        private static void OnConfigIOException(IOException exception, int attempt)
        {
            // An IOException while reading the config is handled like any other load failure: it
            // is logged, then the domain is unloaded.
            HandleLoadFailure(exception);
        }
    }
}
