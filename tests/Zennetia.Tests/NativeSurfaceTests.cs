using System;
using System.IO;
using Xunit;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Database;

namespace Zennetia.Tests
{
    public class NativeSurfaceTests
    {
        [Fact]
        public void GbInitializeBindsTheEngineAndPassesTheVersionCheck()
        {
            GbInit.Initialize();
            // On Unix the stand-in is the engine: its path is this library, and the version it
            // reports matched the assembly's, so no load error was recorded.
            Assert.Equal(typeof(GbInit).Assembly.Location, GbInit.nativePath);
            Assert.Null(Settings.LoadError);
            Assert.Equal((4u << 24) | (8u << 16), Support.NativeBindings.GetLastStatus());
            // An entry point the stand-in does not provide keeps its native import, which is not
            // there to call.
            Assert.Throws<DllNotFoundException>(() => Support.NativeBindings.GetVersionCode());
        }

        [Fact]
        public void DatabaseClassesCreateInsertWithParametersAndReadBack()
        {
            string path = Path.Combine(Path.GetTempPath(), "zennetia-native-" + Guid.NewGuid().ToString("N") + ".db");
            try
            {
                using (var db = new DBConnection(path, DBOpenFlags.OPEN_READWRITE | DBOpenFlags.OPEN_CREATE))
                {
                    db.Execute("CREATE TABLE t (id INTEGER PRIMARY KEY, name TEXT, n INTEGER, v REAL)");
                    using (var insert = db.Prepare("INSERT INTO t (name, n, v) VALUES (@name, @n, @v)"))
                    {
                        insert.Bind("name", "Straße");
                        insert.Bind("n", 7);
                        insert.Bind("v", 2.5);
                        insert.Run();
                        insert.Reset();
                        insert.BindNull("name");
                        insert.Bind("n", 8);
                        insert.Bind("v", 0.5);
                        insert.Run();
                    }
                    long id = 0;
                    db.GetLastInsertRowId(ref id);
                    Assert.Equal(2, id);
                    Assert.Equal(2, db.GetTotalChanges());

                    using (var select = db.Prepare("SELECT name, n, v FROM t WHERE n >= @min ORDER BY id"))
                    {
                        select.Bind("min", 7);
                        Assert.True(select.Read());
                        Assert.Equal("Straße", select.ReadText(0));
                        Assert.Equal(7, select.ReadInt(1));
                        Assert.Equal(2.5, select.ReadDouble(2));
                        Assert.True(select.Read());
                        Assert.Equal(8L, select.ReadInt64(1));
                        Assert.False(select.Read());
                    }
                    // SQL that SQLite refuses comes back as an error, not as a statement.
                    Assert.Throws<InvalidOperationException>(() => db.Prepare("SELECT FROM"));
                }
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
