using LanraVia.Cyterix;
using LanraVia.Localization;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static CyterixCompiler.Tests.Ui;

namespace CyterixCompiler.Tests
{
    /// <summary>The window's own jobs: start, project files, source list, admin, options, bad input.</summary>
    public class FrmMainTests
    {
        /// <summary>
        /// With no arguments the window starts a new project named newmap, with the default tag
        /// mapping and both land themes checked.
        /// </summary>
        [Fact]
        public void Start_ShowsNewProjectWithTagmappingAndThemes() => Run(() =>
        {
            using (frmMain form = Start())
            {
                Assert.Equal("newmap", Get<TextBox>(form, "txtName").Text);
                Assert.Equal("TM_easyROUTES_desktop.xml", Get<ListBox>(form, "lstTagmapping").SelectedItem.ToString());
                var themes = Get<CheckedListBox>(form, "lstRenderthemes");
                Assert.Equal(new[] { "RT_easyROUTES_land.xml", "RT_easyROUTES_land_HC.xml" }, themes.CheckedItems.Cast<object>().Select(o => o.ToString()));
                // The module ID box stays hidden unless the window is started with "admin".
                Assert.False(Get<TextBox>(form, "txtModuleID").Visible);
            }
        });

        [Fact]
        public void Start_WithProjectFile_LoadsProject() => Run(() =>
        {
            // The name ends in Project.Extension, so Start treats the path as a project to load.
            string file = Path.Combine(Inputs.NewFolder(), "testmap" + Project.Extension);
            new Project
            {
                Name = "testmap",
                Info = "from a test",
                Files = new[] { "a.pbf", "b.shp" },
                Tagmapping = "TM_easyROUTES_desktop.xml",
                Renderthemes = new List<string> { "RT_easyROUTES_land_HC.xml" },
                LabelLanguages = new List<string> { "name:de" },
                CompileQmr = true
            }.Save(file);

            using (frmMain form = Start(file))
            {
                Assert.Equal("testmap", Get<TextBox>(form, "txtName").Text);
                Assert.Equal(new[] { "a.pbf", "b.shp" }, Get<TextBox>(form, "txtFiles").Lines);
                Assert.True(Get<CheckBox>(form, "chkQmr").Checked);
                Assert.Equal(new[] { "RT_easyROUTES_land_HC.xml" }, Get<CheckedListBox>(form, "lstRenderthemes").CheckedItems.Cast<object>().Select(o => o.ToString()));
                Assert.True(Get<ToolStripMenuItem>(form, "dEnamedeToolStripMenuItem").Checked);
                // Only the start of the status is checked, because more lines may follow.
                Assert.StartsWith("Project loaded " + file, Get<TextBox>(form, "txtStatus").Text);
            }
        });

        [Fact]
        public void Menu_SavesProjectAndLoadsItAgain() => Run(() =>
        {
            string file = Path.Combine(Inputs.NewFolder(), "saved" + Project.Extension);
            using (frmMain form = Start())
            {
                Get<TextBox>(form, "txtName").Text = "saved";
                Get<TextBox>(form, "txtFiles").Text = "x.pbf";
                Get<CheckBox>(form, "chkQmp").Checked = true;
                // The answer is given before the click whose handler asks for it.
                Answer(file);
                Call(form, "saveProjectToolStripMenuItem_Click");
            }
            // Reading the file back with Project.Create checks what was written, independent of
            // the window.
            Assert.Equal("saved", Project.Create(file).Name);
            using (frmMain form = Start())
            {
                Answer(file);
                Call(form, "loadProjectToolStripMenuItem_Click");
                Assert.Equal("saved", Get<TextBox>(form, "txtName").Text);
                Assert.Equal(new[] { "x.pbf" }, Get<TextBox>(form, "txtFiles").Lines);
                Assert.True(Get<CheckBox>(form, "chkQmp").Checked);
            }
        });

        [Fact]
        public void Batch_CompilesProjectsInTurn_CancelStopsAtNextReport() => Run(() =>
        {
            string dir = Inputs.NewFolder();
            // Every project maps through TM_sources.xml, because that mapping takes the geonames
            // classes.
            Project P(string name, string source) => new Project { Name = name, Files = new[] { source }, Tagmapping = "TM_sources.xml", Renderthemes = new List<string> { "RT_easyROUTES_land.xml" } };
            string geonames = Inputs.Geonames(dir);
            var files = new[] { "one", "two" }.Select(n => { string f = Path.Combine(dir, n + Project.Extension); P(n, geonames).Save(f); return f; }).ToArray();
            using (frmMain form = Start())
            {
                // When the source list holds project files, Start compiles each project in turn
                // instead of treating them as sources.
                Get<TextBox>(form, "txtFiles").Lines = files;
                Assert.Contains("Done 2 projects", Compile(form));
                Assert.True(File.Exists(Path.Combine(dir, "one.cyterix")) && File.Exists(Path.Combine(dir, "two.cyterix")));

                // Cancel pressed (and confirmed) when project one reports its geonames file: the
                // importer stops at its next report and project two is not compiled.
                File.Delete(Path.Combine(dir, "two.cyterix"));
                var status = Get<TextBox>(form, "txtStatus");
                // TextChanged fires for every later status line too. The flag makes sure cancel is
                // pressed and confirmed only once.
                bool pressed = false;
                status.TextChanged += (s, e) =>
                {
                    if (!pressed && status.Text.Contains("Processing " + geonames))
                    {
                        pressed = true;
                        Answer();
                        Call(form, "btnCancel_Click");
                    }
                };
                // The log still reports both projects as done. The cancelled one is counted as the
                // single error.
                string log = Compile(form);
                Assert.Contains("Cancelled", log);
                Assert.Contains("Done 2 projects in", log);
                Assert.EndsWith("errors 1", log.TrimEnd());
                // two.cyterix was deleted before this run, so its absence shows project two never
                // compiled.
                Assert.False(File.Exists(Path.Combine(dir, "two.cyterix")));
            }
        });

        [Fact]
        public void Batch_MissingProjectFile_ErrorShownAndStartUsableAgain() => Run(() =>
        {
            string file = Path.Combine(Inputs.NewFolder(), "gone" + Project.Extension);
            using (frmMain form = Start())
            {
                Get<TextBox>(form, "txtFiles").Lines = new[] { file };
                Assert.Contains(file, Compile(form));
                // After the error, Cancel is disabled again, so Start can be used.
                Assert.False(Get<Button>(form, "btnCancel").Enabled);
            }
        });

        [Fact]
        public void AddButtonAndDrop_AddListedTypes_RefuseOthers() => Run(() =>
        {
            string dir = Inputs.NewFolder();
            string pbf = Inputs.Pbf(dir), osm = Inputs.Osm(dir);
            using (frmMain form = Start())
            {
                var files = Get<TextBox>(form, "txtFiles");
                Answer(pbf);
                Call(form, "btnAdd_Click");
                Assert.Equal(new[] { pbf }, files.Lines);
                // Adding the same file a second time leaves the list as it is and only reports it
                // in the status.
                Answer(pbf);
                Call(form, "btnAdd_Click");
                Assert.EndsWith(string.Format(AppResources.Qvc_alreadyincluded, pbf), Get<TextBox>(form, "txtStatus").Text);

                // DragEnter and DragOver share one args object, so Effect reflects the verdict of
                // both.
                DragEventArgs Drag(params string[] dropped)
                {
                    var data = new DataObject(DataFormats.FileDrop, dropped);
                    var e = new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.None);
                    Call(form, "TxtFiles_DragEnter", files, e);
                    Call(form, "TxtFiles_DragOver", files, e);
                    return e;
                }
                // .osm is not among the types the list takes by drop: the whole drop is refused
                Assert.Equal(DragDropEffects.None, Drag(Path.Combine(dir, "a.mbtiles"), osm).Effect);
                // .shp and .qmvprj are both taken, so this drop is accepted as a whole.
                var ok = Drag(Path.Combine(dir, "b.shp"), Path.Combine(dir, "c.qmvprj"));
                Assert.Equal(DragDropEffects.Copy, ok.Effect);
                Call(form, "TxtFiles_DragDrop", files, ok);
                Assert.Equal(new[] { pbf, Path.Combine(dir, "b.shp"), Path.Combine(dir, "c.qmvprj") }, files.Lines);
            }
        });

        [Fact]
        public void Admin_WritesModuleIdIntoMap_LockRefusesWithoutActivation() => Run(() =>
        {
            string dir = Inputs.NewFolder();
            var p = new Project { Name = "locked", Files = new[] { Inputs.Osm(dir) }, Tagmapping = "TM_easyROUTES_desktop.xml", Renderthemes = new List<string> { "RT_easyROUTES_land.xml" } };
            string file = Path.Combine(dir, "locked" + Project.Extension);
            p.Save(file);
            using (frmMain form = Start("admin"))
            {
                Assert.True(Get<TextBox>(form, "txtModuleID").Visible);
                Answer(file);
                Call(form, "loadProjectToolStripMenuItem_Click");
                // The module ID is written into the compiled map, and the map then needs online
                // activation.
                Get<TextBox>(form, "txtModuleID").Text = "V13003";
                Assert.DoesNotContain("ERROR", Compile(form));
            }
            using (var map = Read(Path.Combine(dir, "locked.cyterix")))
            {
                Assert.True(map.Map.NeedOnlineActivation);
                Assert.Equal("V13003", map.Map.GetModuleId());
                string refused = map.CheckUserIfCanOpen(new LanraVia.User.Authentification { Username = "u", Password = "p" }, false).Result;
                // The map is locked to activation, so any user without it gets this refusal.
                Assert.StartsWith("Can't open map.", refused);
            }
        });

        [Fact]
        public void Options_OutputFolderLandPolygonsLabelLanguages() => Run(() =>
        {
            string dir = Inputs.NewFolder(), outdir = Inputs.NewFolder();
            using (frmMain form = Start())
            {
                Answer(outdir);
                Call(form, "changeOutputFolderToolStripMenuItem_Click");
                Assert.EndsWith("Output folder is " + outdir, Get<TextBox>(form, "txtStatus").Text);

                Get<TextBox>(form, "txtFiles").Text = Inputs.Osm(dir);
                Call(form, "addLandpolygonsToolStripMenuItem_Click");
                Assert.EndsWith(AppResources.Qvc_shpadded, Get<TextBox>(form, "txtStatus").Text);
                // Adding the land polygons appends two lines to the one .osm line.
                Assert.Equal(3, Get<TextBox>(form, "txtFiles").Lines.Length);
                Call(form, "addLandpolygonsToolStripMenuItem_Click");
                // A second click adds nothing, so the polygons are never listed twice.
                Assert.Equal(3, Get<TextBox>(form, "txtFiles").Lines.Length);

                // This click checks the name:de label language, so German names end up in the
                // labels.
                Get<ToolStripMenuItem>(form, "dEnamedeToolStripMenuItem").PerformClick();
                Assert.DoesNotContain("ERROR", Compile(form));
            }
            using (var map = Read(Path.Combine(outdir, "newmap.cyterix")))
            {
                Assert.Equal(2, map.Connection.ExecuteScalar<long>("SELECT COUNT(*) FROM Lines l JOIN Styles s ON s.Id = l.StyleId WHERE s.Tags LIKE 'shp=%land-polygons%'"));
                Assert.Contains(map.GetLinesByLabel("Hauptstr"), l => l.Label.Contains("name:de=Hauptstraße"));
            }
        });

        [Fact]
        public void Start_RefusesEmptyMixedOrMultiPbfRoutingLists() => Run(() =>
        {
            using (frmMain form = Start())
            {
                var status = Get<TextBox>(form, "txtStatus");
                string before = status.Text;
                Assert.Equal(before, Compile(form)); // only the drop hint: nothing to compile

                // Project files and map sources may not be mixed in one list.
                Get<TextBox>(form, "txtFiles").Lines = new[] { "a.qmvprj", "b.pbf" };
                Assert.EndsWith(AppResources.Qvc_notmixed, Compile(form));

                // Routing is refused when more than one .pbf is listed.
                Get<TextBox>(form, "txtFiles").Lines = new[] { "a.pbf", "b.pbf" };
                Get<CheckBox>(form, "chkQmr").Checked = true;
                Assert.EndsWith(AppResources.Qvc_routingsinglepbf, Compile(form));
            }
        });
    }
}
