using System;
using System.Linq;
using SQLite;
using System.Threading.Tasks;
using static LanraVia.Packages.QuadeRel;

namespace LanraVia.Cyterix
{
    public class UpgradeCyterix
    {
        public static void PatchInfo(string qmvfile, File qvfile)
        {
            // Nothing is opened when the source has no Info text.
            if (string.IsNullOrEmpty(qvfile?.Info))
                return;
            var conn = new SQLiteConnectionEx(qmvfile, false, false);
            var q = "SELECT * FROM MapInfo";
            // Only the first MapInfo row is updated, by its Id, and with no rows the file is left
            // unchanged.
            var mapinfo = conn.QueryVec<Db.MapItem>(q)?.FirstOrDefault();
            if (mapinfo != null)
            {
                var info = qvfile.Info;
                var cmd = "UPDATE MapInfo SET Info=? WHERE Id=?";
                var args = new object[] { info, mapinfo.Id };
                conn.ExecuteNoInject(cmd, args);
            }

            conn.Dispose();
        }

        public static SQLiteConnectionEx Upgrade(SQLiteConnectionEx conn, int toversion, ReportProgressDelegate reportprogress)
        {
            // Without a progress callback, no upgrade runs and the original connection is returned
            // still open.
            if (reportprogress == null)
                return conn;
            var db = conn.DatabasePath;
            try
            {
                // The caller's connection is disposed here, so callers must switch to the returned
                // one.
                conn.Dispose();
                var c = new SQLiteConnectionEx(db, false, false);
                bool ok = false;
                if (toversion == 10003)
                    ok = To10003(c, reportprogress);

                if (ok)
                    c.Execute("PRAGMA user_version=" + toversion.ToString());
                c.Dispose();

                return new SQLiteConnectionEx(db, true, false);
            }
            catch (Exception ex)
            {
                // Any failure surfaces as a plain Exception carrying the version, path and inner
                // message. Failures inside the background task reach here wrapped in an
                // AggregateException from Wait.
                throw new Exception($"Can't upgrade db to version {toversion}\n{db}\n\n{ex.Message}");
            }
        }

        static bool To10003(SQLiteConnectionEx conn, ReportProgressDelegate reportprogress)
        {
            // Returns true only when the page size had to change, which makes Upgrade write
            // user_version. A database already at 65536 keeps its version number.
            var ps = conn.ExecuteScalar<int>("PRAGMA page_size ");
            if (ps != 65536)
            {
                reportprogress.Invoke($"Inceasing page_size for better reading performance.{Environment.NewLine}This can take up to several minutes...{Environment.NewLine}{Environment.NewLine}{conn.Name}", eReportStatus.ModalWait, 0);
                try
                {
                    // The backup is taken before the page size change, and the calling thread
                    // blocks on Wait until both finish.
                    Task.Run(() =>
                    {
                        conn.CreateBackup();
                        conn.SetPageSize(65536);
                    }).Wait();
                    return true;
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    // Runs on success and failure alike, closing the modal notice opened above.
                    reportprogress.Invoke("", eReportStatus.ModalDone, 0);
                }
            }

            return false;
        }
    }
}
