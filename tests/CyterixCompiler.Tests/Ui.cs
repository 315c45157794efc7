using LanraVia.Cyterix;
using Microsoft.Win32;
using SQLite;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace CyterixCompiler.Tests
{
    /// <summary>
    /// Drives frmMain as a user does: a data folder (the shipped one plus the tests' own tag mapping
    /// and land polygons) named in the registry as start.sh does, the form started through its own
    /// code, handlers called, modal dialogs answered, compiles waited for.
    /// </summary>
    internal static class Ui
    {
        public static readonly string Data = Path.Combine(Path.GetTempPath(), "cyterix-data-" + Guid.NewGuid().ToString("N"));
        public static readonly string XmlRoot = Path.Combine(Data, "Cyterix", "xml");

        static Ui()
        {
            Directory.CreateDirectory(XmlRoot);
            foreach (string f in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "Cyterix", "xml")))
                File.Copy(f, Path.Combine(XmlRoot, Path.GetFileName(f)));
            // the tags the shapefile, sqlite and geonames sources carry
            File.WriteAllText(Path.Combine(XmlRoot, "TM_sources.xml"), @"<?xml version='1.0' encoding='UTF-8'?>
<tag-mapping xmlns='http://mapsforge.org/tag-mapping' profile-name='test sources' default-zoom-appear='16'>
 <pois><osm-tag key='points' value='site_camp' zoom-appear='12'/><osm-tag key='TYPE_' value='town' zoom-appear='10'/><osm-tag key='featureclass' value='P' zoom-appear='10'/></pois>
 <ways><osm-tag key='l_rivers' value='river' zoom-appear='8'/><osm-tag key='a_lakes' value='lake' zoom-appear='8'/></ways>
</tag-mapping>");
            Directory.CreateDirectory(Path.Combine(Data, "Cyterix", "land_polygons"));
            foreach (string name in new[] { "simplified_land_polygons", "land_polygons" })
                Inputs.LandPolygons(Path.Combine(Data, "Cyterix", "land_polygons", name + ".shp"));
            Registry.SetValue(@"HKEY_CURRENT_USER\Software\DrasaZa\7", "dir_mydata", Data);
            new System.Threading.Thread(UiThread) { IsBackground = true }.Start();
        }

        private static readonly System.Collections.Concurrent.BlockingCollection<Action> Queue = new System.Collections.Concurrent.BlockingCollection<Action>();

        /// <summary>
        /// Runs a test body on the one thread that owns every window: Mono's WinForms
        /// synchronization context sends the continuations of btnStart_Click's awaits to the
        /// thread that first used it, and test classes run on different threads.
        /// </summary>
        public static void Run(Action body)
        {
            Exception error = null;
            using (var done = new System.Threading.ManualResetEventSlim())
            {
                Queue.Add(() => { try { body(); } catch (Exception ex) { error = ex; } finally { done.Set(); } });
                done.Wait();
            }
            if (error != null)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
        }

        static void UiThread()
        {
            foreach (Action a in Queue.GetConsumingEnumerable())
                a();
        }

        public static T Get<T>(frmMain form, string name) =>
            (T)typeof(frmMain).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);

        public static object Call(frmMain form, string handler, params object[] args) =>
            typeof(frmMain).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, args.Length == 0 ? new object[] { null, EventArgs.Empty } : args);

        public static Project Current(frmMain form) =>
            (Project)typeof(frmMain).GetProperty("Current", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);

        public static frmMain Start(params string[] args)
        {
            var form = new frmMain { CommandParameter = args };
            form.Show();
            Application.DoEvents();
            return form;
        }

        /// <summary>Writes the project beside its sources and starts the program with it.</summary>
        public static frmMain Open(string dir, Project p)
        {
            string file = Path.Combine(dir, p.Name + Project.Extension);
            p.Save(file);
            return Start(file);
        }

        /// <summary>Opens a compiled map for reading.</summary>
        public static VectorMap Read(string file)
        {
            var map = new VectorMap(new SQLiteConnectionEx(file, true));
            map.OpenForRead();
            return map;
        }

        /// <summary>Presses Start and waits until the compile gives the button back; returns the status log.</summary>
        public static string Compile(frmMain form)
        {
            Call(form, "btnStart_Click");
            Pump(() => Get<Button>(form, "btnStart").Enabled);
            return Get<TextBox>(form, "txtStatus").Text;
        }

        public static void Pump(Func<bool> done)
        {
            var sw = Stopwatch.StartNew();
            while (!done())
            {
                if (sw.Elapsed.TotalSeconds > 60)
                    throw new TimeoutException();
                Application.DoEvents();
                System.Threading.Thread.Sleep(5);
            }
            Application.DoEvents();
        }

        /// <summary>
        /// Answers the next modal dialog: a file dialog gets the file name typed and Open/Save
        /// pressed, a folder dialog gets the folder and OK, a message box gets Yes.
        /// </summary>
        public static void Answer(string path = null)
        {
            var t = new Timer { Interval = 20 };
            t.Tick += (s, e) =>
            {
                Form f = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Modal && x.Visible);
                if (f == null)
                    return;
                t.Stop();
                const BindingFlags nb = BindingFlags.Instance | BindingFlags.NonPublic;
                object dialog = f.GetType().GetField("owner", nb)?.GetValue(f);
                if (dialog is FileDialog)
                {
                    ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", nb).GetValue(dialog)).Text = path;
                    ((Button)typeof(FileDialog).GetField("openSaveButton", nb).GetValue(dialog)).PerformClick();
                }
                else if (dialog is FolderBrowserDialog fb)
                {
                    typeof(FolderBrowserDialog).GetField("selectedPath", nb).SetValue(fb, path);
                    f.DialogResult = DialogResult.OK;
                }
                else
                    f.GetType().GetMethod("YesClick", nb).Invoke(f, new object[] { null, EventArgs.Empty });
            };
            t.Start();
        }
    }
}
