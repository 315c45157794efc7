using CyterixCompiler;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace CyterixCompiler.Tests
{
    /// <summary>
    /// Starts the main form as Program.Main does, with the registry value dir_mydata pointing at the
    /// data folder that ships with the program (as start.sh sets it).
    /// </summary>
    public class FrmMainTests
    {
        static FrmMainTests()
        {
            string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
            Registry.SetValue(@"HKEY_CURRENT_USER\Software\DrasaZa\7", "dir_mydata", data);
        }

        private static T Field<T>(frmMain form, string name) =>
            (T)typeof(frmMain).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);

        private static frmMain Start(params string[] args)
        {
            var form = new frmMain { CommandParameter = args };
            form.Show();
            Application.DoEvents();
            return form;
        }

        [Fact]
        public void Start_ShowsNewProjectWithTagmappingAndThemes()
        {
            using (frmMain form = Start())
            {
                Assert.Equal("newmap", Field<TextBox>(form, "txtName").Text);
                Assert.Equal("TM_easyROUTES_desktop.xml", Field<ListBox>(form, "lstTagmapping").SelectedItem.ToString());
                var themes = Field<CheckedListBox>(form, "lstRenderthemes");
                Assert.Equal(new[] { "RT_easyROUTES_land.xml", "RT_easyROUTES_land_HC.xml" }, themes.CheckedItems.Cast<object>().Select(o => o.ToString()));
                Assert.False(Field<TextBox>(form, "txtModuleID").Visible);
            }
        }

        [Fact]
        public void Start_WithProjectFile_LoadsProject()
        {
            string file = Path.Combine(Path.GetTempPath(), "cyterix-" + Guid.NewGuid().ToString("N") + Project.Extension);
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
                Assert.Equal("testmap", Field<TextBox>(form, "txtName").Text);
                Assert.Equal(new[] { "a.pbf", "b.shp" }, Field<TextBox>(form, "txtFiles").Lines);
                Assert.True(Field<CheckBox>(form, "chkQmr").Checked);
                Assert.Equal(new[] { "RT_easyROUTES_land_HC.xml" }, Field<CheckedListBox>(form, "lstRenderthemes").CheckedItems.Cast<object>().Select(o => o.ToString()));
                Assert.True(Field<ToolStripMenuItem>(form, "dEnamedeToolStripMenuItem").Checked);
                Assert.StartsWith("Project loaded " + file, Field<TextBox>(form, "txtStatus").Text);
            }
        }

        [Fact]
        public void Start_Admin_ShowsModuleId()
        {
            using (frmMain form = Start("admin"))
            {
                Assert.True(Field<TextBox>(form, "txtModuleID").Visible);
                Field<TextBox>(form, "txtModuleID").Text = "V13003";
                var current = (Project)typeof(frmMain).GetProperty("Current", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
                Assert.Equal("V13003", current.ModuleId);
            }
        }
    }
}
