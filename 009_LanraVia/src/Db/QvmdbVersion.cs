using System.Linq;
using LanraVia.Geo;
using LanraVia.Localization;
using SQLite;

namespace LanraVia.Db
{
    internal class QvmdbVersion
    {
        /// <summary>
        /// Diese DB-Version ist für AppMasterDb, AppSettingsDb and OfflineMaps relevant. 
        /// </summary>
        const int QVMDB_VERSION = 20009;

        internal static void WriteVersion(SQLiteConnectionEx conn)
        {
            conn.Execute("PRAGMA user_version=" + QVMDB_VERSION, new object[] { });
        }

        internal static bool CheckVersion(SQLiteConnectionEx conn, out bool isnewdb, out string cantusereason)
        {
            isnewdb = false;
            cantusereason = "";
            try
            {
                // Zero tables means an empty file: isnewdb tells the caller to create the schema,
                // and no version is written here.
                var tables = conn.GetTableCounts();
                if (tables == 0)
                {
                    isnewdb = true;
                    return true;
                }

                var vers = conn.ExecuteScalar<int>("PRAGMA user_version", new object[] { });
                if (vers == QVMDB_VERSION) return true;
                // Files matching these names pass without any version comparison, even when their
                // stored version is newer.
                if (conn.DatabasePath.ContainsCaseInvariant("projections.qvmdb")) return true;
                if (conn.DatabasePath.EndsWithCaseInvariant(".poi")) return true;
                if (conn.DatabasePath.EndsWithCaseInvariant(".cyterix")) return true;


                // Tested before the newer-version case, so a read-only file with a higher version
                // still gets the write-protected message.
                if (conn.IsReadOnly)
                {
                    cantusereason = string.Format("CheckVersion: The db needs upgrade, but is write-protected: {0}, version is {1}.", System.IO.Path.GetFileName(conn.DatabasePath), vers);
                    return false;
                }

                if (vers > QVMDB_VERSION)
                {
                    cantusereason = string.Format("CheckVersion: The internal version of {0} is {1} and incompatible with this app-version.\nPlease update your app to the latest version.", System.IO.Path.GetFileName(conn.DatabasePath), vers);
                    return false;
                }

                // Only tables already present in the file are touched; sqlite-net's CreateTable on
                // an existing table adds the columns the mapped class has gained. Unlisted names
                // and MapTile are left as they are.
                var list = conn.GetTables().ToList();
                foreach (var tab in list)
                {
                    switch (tab.name)
                    {
                        case "Waypoint":
                            conn.CreateTable<Waypoint>();
                            break;
                        case "Track":
                            conn.CreateTable<Track>();
                            break;
                        case "Trackpoint":
                            conn.CreateTable<Trackpoint>();
                            break;
                        case "Route":
                            conn.CreateTable<Route>();
                            break;
                        case "RouteWaypoint":
                            conn.CreateTable<RouteWaypoint>();
                            break;
                        case "MapItem":
                            conn.CreateTable<MapItem>();
                            break;
                        case "Project":
                            conn.CreateTable<Project>();
                            break;
                        case "ProjectItem":
                            conn.CreateTable<ProjectItem>();
                            break;
                        case "Categorie":
                            conn.CreateTable<Categorie>();
                            break;
                        case "Photo":
                            conn.CreateTable<Photo>();
                            break;
                        case "MapTile":
                            break;
                    }
                }

                // Reached only when every CreateTable succeeded; an exception is rethrown before
                // this line, so the old version stays and the upgrade runs again on the next open.
                WriteVersion(conn);

                return true;
            }
            catch (System.Exception)
            {
                throw;
            }
        }
    }
}
