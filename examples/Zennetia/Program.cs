using System;
using System.IO;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Database;

namespace Zennetia.Example
{
    /// <summary>
    /// Starts the library (GbInit.Initialize: native binding, version check, fail handler, stack
    /// extractor, postcode splitter) and drives the engine's database through DBConnection and
    /// PreparedStatement: mono examples/Zennetia/bin/Debug/net48/Zennetia.Example.exe [db path]
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            GbInit.Initialize();
            Console.WriteLine("engine: " + GbInit.nativePath);
            uint version = GbInit.GetManagedVersion();
            Console.WriteLine("version {0}.{1}.{2}.{3}, load error: {4}", version >> 24, (version >> 16) & 0xFF,
                (version >> 8) & 0xFF, version & 0xFF, Settings.LoadError == null ? "none" : Settings.LoadError.Message);

            string path = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "zennetia-example.db");
            File.Delete(path);
            using (var db = new DBConnection(path, DBOpenFlags.OPEN_READWRITE | DBOpenFlags.OPEN_CREATE))
            {
                db.Execute("CREATE TABLE streets (id INTEGER PRIMARY KEY, name TEXT, speed INTEGER, length REAL)");
                using (var insert = db.Prepare("INSERT INTO streets (name, speed, length) VALUES (@name, @speed, @length)"))
                {
                    foreach (var street in new[] { Tuple.Create("Main Street", 50, 1.2), Tuple.Create("Harbour Road", 30, 0.4) })
                    {
                        insert.Bind("name", street.Item1);
                        insert.Bind("speed", street.Item2);
                        insert.Bind("length", street.Item3);
                        insert.Run();
                        insert.Reset();
                    }
                }
                long id = 0;
                db.GetLastInsertRowId(ref id);
                Console.WriteLine("inserted, last id {0}, changes {1}", id, db.GetTotalChanges());
                using (var select = db.Prepare("SELECT id, name, speed, length FROM streets WHERE speed >= @min ORDER BY id"))
                {
                    select.Bind("min", 20);
                    while (select.Read())
                        Console.WriteLine("{0}: {1}, {2} km/h, {3} km", select.ReadInt(0), select.ReadText(1), select.ReadInt(2), select.ReadDouble(3));
                }
            }
            return 0;
        }
    }
}
