/*
 * Describes and fetches the download catalog: a ServerList lists servers, each Server yields a
 * FileList of File entries, and PackageManager.CheckPackageStatus marks each entry with its
 * install status. GetServers and GetFiles download XML through HelperWeb and deserialise it. They
 * report progress and errors through the callback and return null instead of throwing. A server
 * can skip the download through GetFilesLocal or use its own parser through DeserialiseFunc.
 * QvShopCommercialMaps sets up the shop server, builds its login URL, looks up module IDs and
 * reshapes its file list so paid entries get a full URL and others are marked ordered.
 */
using LanraVia.Geo;
using LanraVia.Localization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;
using static LanraVia.Packages.PackageManager;

namespace LanraVia.Packages
{
    public class QuadeRel
    {
        public class ServerList
        {
            public string Name { get; set; }
            public string Url { get; set; }
            public List<Server> Servers { get; set; }
        }

        /// <summary>
        /// The predefined lists share one display name and differ only in Url; GetServers downloads
        /// the one passed in.
        /// </summary>
        static public ServerList DefaultServerList = new ServerList { Name = "Download " + AppResources.TextPackages, Url = "https://files.mapvendor.example/karten/qm/downloads/serverlist.xml" };
        static public ServerList DefaultServerListQv7 = new ServerList { Name = "Download " + AppResources.TextPackages, Url = "https://files.mapvendor.example/karten/qm/downloads/serverlist_qv7.xml" };
        static public ServerList DefaultServerListLanravia = new ServerList { Name = "Download " + AppResources.TextPackages, Url = "https://files.mapvendor.example/karten/qm/downloads/serverlist_lanravia.xml" };
        static public ServerList DefaultServerListEasyRoutes = new ServerList { Name = "Download " + AppResources.TextPackages, Url = "https://files.mapvendor.example/karten/qm/downloads/serverlist_er.xml" };
        static public ServerList DefaultServerListMobile = new ServerList { Name = "Download " + AppResources.TextPackages, Url = "https://files.mapvendor.example/karten/qm/downloads/serverlist_qvm.xml" };
        static public ServerList DebugTestServerList = new ServerList { Name = "(Admin) Test server", Url = "https://files.mapvendor.example/karten/qm/downloads/admin-test-serverlist.xml" };

        /// <summary>
        /// Its FileList starts empty.
        /// </summary>
        static public Server DebugTestServer = new Server { Name = "(Admin) Test server", Url = "https://files.mapvendor.example/karten/qm/downloads/admin-test-server.xml", FileList = new FileList() };

        /// <summary>
        /// Matches the shape of DeserialiseXmlString, so GetFiles can call either one the same way.
        /// </summary>
        public delegate FileList DeserialiseDelegate(string xml, out Exception ex);
        /// <summary>
        /// When set, GetFiles returns this result without downloading or touching RawData.
        /// </summary>
        public delegate FileList GetFilesLocalDelegate(Server server);

        public class Server
        {
            public enum Types
            {
                Normal,
                MyQvShopMaps
            }

            public string Name { get; set; }
            /// <summary>
            /// MyQvShopMaps is the type that ModifyFileList acts on; it ignores every other server.
            /// </summary>
            public Types Type { get; set; }
            public string Url { get; set; }
            /// <summary>
            /// UrlBase1 is a format template with three placeholders filled by SetAuthentification,
            /// and UrlBase2 is the prefix for the shop's relative file urls.
            /// </summary>
            public string UrlBase1 { get; set; }
            public string UrlBase2 { get; set; }
            public FileList FileList { get; set; }  // local servers contain the entire FileList

            /// <summary>
            /// Delegates cannot be XML-serialised, so both are excluded.
            /// </summary>
            [XmlIgnore] public DeserialiseDelegate DeserialiseFunc { get; set; }
            [XmlIgnore] public GetFilesLocalDelegate GetFilesLocal { get; set; }

            public override string ToString()
            {
                return Name;
            }
        }

        public class FileList
        {
            public string Name { get; set; }
            public string OriginalUrl { get; set; }
            public int ClientID { get; set; }
            public string Info { get; set; }
            public List<File> Files { get; set; }


            /// <summary>
            /// Gives filter choices: for files with categories Karte, OSM and UPDATE, OSM, the
            /// distinct sorted list Karte, OSM, UPDATE becomes FindAll, UPDATE, Karte, OSM.
            /// </summary>
            public List<string> GetCategories()
            {
                List<string> allcats = new List<string>();
                foreach (var f in Files)
                {
                    allcats.AddRange(f.Categories);
                }

                var distinctcats = allcats.Distinct().ToList();
                distinctcats.Sort();

                // move UPDATE to first position
                int i = distinctcats.IndexOf(eNewPackageStatus.UPDATE.ToString());
                if (i >= 0)
                {
                    distinctcats.RemoveAt(i);
                    distinctcats.Insert(0, eNewPackageStatus.UPDATE.ToString());
                }
                // The show-all entry is always first, even when no file has a category.
                distinctcats.Insert(0, AppResources.FindAll);
                return distinctcats;
            }

        }





        public class File : INotifyPropertyChanged
        {
            #region MainScreen view
            public string Name { get; set; }
            public string Info { get; set; }
            public string ModuleID { get; set; }
            /// <summary>
            /// Compared against QvShopCommercialMaps.STATUSORDERED; ModifyFileList sets that value
            /// for unpaid shop entries.
            /// </summary>
            public string Status { get; set; }  // e.g. ordered
            #endregion

            #region Menu Popup
            public float Count { get; set; }
            #endregion

            #region unknown
            public int Expires { get; set; }
            #endregion

            #region Neither View nor Popup
            public string Download { get; set; }
            public string DownloadInfo { get; set; }
            public List<string> Categories { get; set; }
            #endregion

            #region shared
            public string Url { get; set; }

            [XmlIgnore]
            public object ThumbnailImage { get; set; }  // not serialised
            public string Thumbnail { get; set; }

            public float SizeMB { get; set; }

            public DateTime Date { get; set; }

            public string OrderNo { get; set; }
            #endregion

            public event PropertyChangedEventHandler PropertyChanged;
            private void NotifyPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }


            /// <summary>
            /// Uses binary megabytes: 2.5 MB gives 2.5 × 1048576 = 2621440 bytes.
            /// </summary>
            long SizeBytes => (long)(SizeMB * 1024f * 1024f);

            /// <summary>
            /// Link entries with size zero show no size.
            /// </summary>
            public string SizeFormatted => SizeMB > 0 ? Units.FormatSizeMem(SizeBytes, Units.eSizeUnit.Megabytes, false) : "";

            public string DateCatSize
            {
                get
                {
                    // Dates with a year up to 2000, such as an unset DateTime, are left out;
                    // otherwise the short date in the current culture is followed by two spaces.
                    string ret = Date.Year > 2000 ? Date.ToString("d") + "  " : "";
                    if (Categories == null || Categories.Count == 0)
                        return ret + SizeFormatted;
                    return ret + string.Join("/", Categories) + "  " + SizeFormatted;
                }
            }

            eNewPackageStatus _version;
            /// <summary>
            /// Not serialised because CheckPackageStatus works it out on the client.
            /// </summary>
            [XmlIgnore]
            public eNewPackageStatus VersionInfo
            {
                get
                {
                    return _version;
                }
                set
                {
                    // A shop entry marked ordered always shows as ORDERED, whatever status is
                    // assigned.
                    if (Status == QvShopCommercialMaps.STATUSORDERED)
                        value = eNewPackageStatus.ORDERED;

                    // Swaps the old status name for the new one in Categories, so each entry
                    // carries one status category that GetCategories can offer as a filter;
                    // removing a name that is absent does nothing.
                    Categories.Remove(_version.ToString());
                    Categories.Add(value.ToString());
                    // Change notification is raised for DateCatSize only, because that text
                    // includes the category list.
                    if (value != _version)
                    {
                        _version = value;
                        NotifyPropertyChanged(nameof(DateCatSize));
                    }
                }
            }

        }

        /// <summary>
        /// Returns a two-entry sample FileList as XML, showing the format GetFiles expects.
        /// </summary>
        public static string GetTestXml()
        {
            File qmap1 = new File
            {
                Name = "Map1",
                Info = "Info zu map1",
                Categories = new List<string> { "Karte", "OSM" },
                SizeMB = 1,
                Date = DateTime.UtcNow,
                Url = "map1.cyterix"
            };
            File qmap2 = new File
            {
                Name = "Map2",
                Info = "Info zu map2",
                Categories = new List<string> { "Karte", "OSM" },
                SizeMB = 2,
                Date = DateTime.UtcNow,
                Url = "map2.cyterix"
            };
            var info = new FileList
            {
                Name = "Testfiles",
                Info = "Server für ein paar testfiles",
                Files = new List<File>
                {
                    qmap1,
                    qmap2
                }
            };
            return info.SerialiseXmlString(out Exception ex);
        }

        /// <summary>
        /// Set by every downloading GetFiles call before the answer is checked, so the raw response
        /// stays available after a failure.
        /// </summary>
        public HelperWeb.DownloadResult RawData { get; private set; }


        public async Task<List<Server>> GetServers(ReportProgressDelegate reportprogress, ServerList serverlist)
        {
            try
            {
                reportprogress?.Invoke("Reading list of servers", eReportStatus.Busy, 0);
                // The server list is fetched as text and deserialised as a ServerList.
                HelperWeb.DownloadResult data = await HelperWeb.DownloadAsyncResult(serverlist.Url, HelperWeb.eWhat.text);
                if (data.IsOk)
                {
                    var xml = data.ResultAsString.DeserialiseXmlString<ServerList>(out Exception ex);
                    reportprogress?.Invoke($"{xml.Servers.Count} server loaded.", eReportStatus.Done, 0);
                    return xml.Servers;
                }
                else
                    reportprogress?.Invoke(data.ErrorMessage, eReportStatus.Error, 0);
            }
            catch (Exception ex)
            {
                reportprogress?.Invoke(ex.Message, eReportStatus.Error, 0);
            }
            return null;
        }

        /// <summary>
        /// downloads the server and gets available file list (maps)
        /// </summary>
        public async Task<FileList> GetFiles(Server server, ReportProgressDelegate reportprogress)
        {
            try
            {
                if (server.GetFilesLocal != null)
                {
                    return server.GetFilesLocal(server);
                }
                else
                {
                    // Unlike GetServers, the callback is invoked without a null check here, so it
                    // must be supplied.
                    reportprogress.Invoke("Reading directory from " + server.Name, eReportStatus.Busy);
                    HelperWeb.DownloadResult data = await HelperWeb.DownloadAsyncResult(server.Url, HelperWeb.eWhat.text);
                    RawData = data;
                    if (data.IsOk)
                    {
                        // Any answer without an XML declaration is treated as an error; a login
                        // failure gets its own message, chosen by PlatformDependant.OS_Platform.
                        if (!data.ResultAsString.Contains("<?xml"))
                        {
                            if (data.ResultAsString == "ERROR: Login failed")
                            {
                                if ((int)PlatformDependant.OS_Platform > 8)
                                    reportprogress.Invoke(AppResources.QvShopLoginError, eReportStatus.Error);
                                else
                                    reportprogress.Invoke(AppResources.QvShopHint1 + Environment.NewLine + AppResources.QvShopAccountHint, eReportStatus.Error);
                            }
                            else
                                reportprogress.Invoke("No valid answer received\n" + Extensions.Ellipse(data.ResultAsString, 40, false, true), eReportStatus.Error);
                            return null;
                        }

                        // sometimes the server returns leading characters, so skip up to the first <
                        while (!data.ResultAsString.StartsWith("<"))
                            data.ResultAsString = data.ResultAsString.Substring(1);

                        FileList xml = server.DeserialiseFunc != null ?
                            server.DeserialiseFunc(data.ResultAsString, out Exception ex) :
                            data.ResultAsString.DeserialiseXmlString<FileList>(out ex);

                        // On a parse error the error is reported, but the possibly null result is
                        // still returned.
                        if (ex != null)
                            reportprogress.Invoke(ex.CreateExeptionMessage(false), eReportStatus.Error);
                        else
                        {
                            reportprogress.Invoke("", eReportStatus.Done);
                            // Lists from servers whose name starts with "QV" are sorted by file
                            // name.
                            if (server.Name.StartsWith("QV"))
                                xml.Files.Sort((x, y) => x.Name.CompareTo(y.Name));
                        }
                        return xml;
                    }
                    else
                        reportprogress.Invoke(data.ErrorMessage, eReportStatus.Error);
                }
            }
            catch (Exception ex)
            {
                reportprogress.Invoke(ex.Message, eReportStatus.Error);
            }
            return null;
        }


    }


    public static class QvShopCommercialMaps
    {
        private static readonly string ApiKey = "YOUR_API_KEY";

        /// <summary>
        /// Set by ModifyFileList when the returned list name contains "ERROR".
        /// </summary>
        public static bool LastError = false;
        public static string STATUSORDERED = "ordered";

        /// <summary>
        /// One shared instance: every SetAuthentification call rewrites its Url, so the last user
        /// set is the one whose login the next GetFiles uses.
        /// </summary>
        public static QuadeRel.Server MyQvShopMapsServer = new QuadeRel.Server
        {
            Name = AppResources.QvShopMyMaps,
            Type = QuadeRel.Server.Types.MyQvShopMaps,
            UrlBase1 = "https://shop.mapvendor.example/rest?apikey={0}&email={1}&password={2}",
            UrlBase2 = "https://files.mapvendor.example/qmp/"
        };

        /// <summary>
        /// Its Url is built from UrlBase2 when the class is first used.
        /// </summary>
        public static QuadeRel.Server DownloadableMaps = new QuadeRel.Server
        {
            Name = "",
            Url = MyQvShopMapsServer.UrlBase2 + "downloadableqvshopmaps.xml"
        };


        /// <summary>
        /// checks online if new map is available
        /// </summary>
        /// <param name="moduleid"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        public static async Task<List<QuadeRel.File>> OnlineCheckModule(string moduleid, LanraVia.User.Authentification user)
        {
            var server = QvShopCommercialMaps.MyQvShopMapsServer;
            server.SetAuthentification(user);
            var files = new QuadeRel();

            // The callback always returns true, so nothing cancels and progress text is dropped.
            var fl = await files.GetFiles(server, (info, stat, eta) => { return true; });
            // null means the download or parse failed; an empty list means the shop answered
            // without that module.
            if (fl == null)
                return null;

            // Every entry with the given ModuleID is returned, read from the raw shop list without
            // ModifyFileList.
            var single = fl.Files.Where(f => f.ModuleID == moduleid);
            if (single != null)
                return single.ToList();
            return new List<QuadeRel.File>();
        }


        /// <summary>
        /// checks online if new map is available
        /// </summary>
        /// <param name="moduleid"></param>
        /// <returns>map exists</returns>
        public static async Task<bool> OnlineCheckMap(string moduleid, LanraVia.User.Authentification user)
        {
            var server = QvShopCommercialMaps.MyQvShopMapsServer;
            server.SetAuthentification(user);
            var files = new QuadeRel();

            var fl = await files.GetFiles(server, (info, stat, eta) => { return true; });
            if (fl == null)
                return false;

            // true when at least one entry carries the module ID; any download failure also gives
            // false.
            if (fl.Files.Find((f) => f.ModuleID == moduleid) == null)
                return false;

            return true;
        }

        public static void SetAuthentification(this QuadeRel.Server server, LanraVia.User.Authentification user)
        {
            // Fills {0} with ApiKey, {1} with the escaped user name and {2} with the escaped
            // password; a null name or password becomes an empty string.
            var url = string.Format(server.UrlBase1, ApiKey, Uri.EscapeDataString(user.Username ?? ""), Uri.EscapeDataString(user.Password ?? ""));
            server.Url = url;
        }

        /// <summary>
        /// special for QV7: Password contains a '&' symbol
        /// </summary>
        public static void SetAuthentification64(this QuadeRel.Server server, LanraVia.User.Authentification user)
        {
            // The password goes in a renamed query parameter as Base64, then escaped, so
            // characters such as '&' cannot split the query.
            var burl = server.UrlBase1.Replace("&password=", "&pw2=");
            var base64 = user.Password.Base64Encode();
            var url = string.Format(burl, ApiKey, Uri.EscapeDataString(user.Username ?? ""), Uri.EscapeDataString(base64 ?? ""));
            server.Url = url;
        }

        /// <summary>
        /// prepares the file list of MyQvShopMaps
        /// </summary>
        public static void ModifyFileList(this QuadeRel.Server server, QuadeRel.FileList filelist)
        {
            // server.FileList must hold the full catalog, since every returned module ID is looked
            // up there.
            if (server.Type == QuadeRel.Server.Types.MyQvShopMaps && filelist != null)
            {
                List<QuadeRel.File> result = new List<QuadeRel.File>();
                foreach (var f in filelist.Files)
                {
                    // Shop entries are matched to catalog entries by ModuleID; ones missing from
                    // the catalog are dropped, and the kept catalog objects are changed in place.
                    var file = server.FileList.Files.Find(x => x.ModuleID == f.ModuleID);
                    if (file != null)
                    {
                        if (f.Status == "payed")
                        {
                            // The prefix check stops repeated calls from adding UrlBase2 twice.
                            if (!file.Url.StartsWith(server.UrlBase2))
                                file.Url = server.UrlBase2 + file.Url;
                        }
                        else
                        {
                            // An unpaid entry loses its Url, so CheckPackageStatus returns early
                            // unless its size already marks it as a link, and VersionInfo shows it
                            // as ORDERED.
                            file.Status = STATUSORDERED;
                            file.Url = "";
                        }
                        file.Info = file.ModuleID + ", " + file.Info;
                        result.Add(file);
                    }
                }
                filelist.Files = result;
                // A non-empty result gets a formatted summary title; otherwise the list name,
                // which may hold an error text, is shown as is.
                filelist.Info = filelist.Files.Count > 0 ? string.Format(AppResources.QvShopResults, filelist.Name) : filelist.Name;
                LastError = filelist.Name.Contains("ERROR");
            }
        }
    }
}
