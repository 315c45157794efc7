/*
 * Provides a Windows Forms front end that gathers a compile project (source files, map and routing
 * options, label languages, output folder), saves and loads it, and runs its compilation. At
 * startup the form reads a data root from the registry, scans the xml folder below it for
 * rendertheme and tag-mapping files, and wires drag and drop for the source list. The Current
 * property converts between the controls and a Project object: loading pushes a project into the
 * controls, while saving and compiling read a fresh one back. Start either compiles that project
 * directly or, when the list holds project files, loads and compiles each in turn. ReportProgress
 * carries progress back to the status boxes and returns the cancel flag.
 */
using Microsoft.Win32;
using LanraVia;
using LanraVia.Geo;
using LanraVia.Localization;
using LanraVia.Cyterix.Xml.MapsForge;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;

namespace CyterixCompiler
{
    public class frmMain : Form
    {
        /// <summary>
        /// Root data folder found by InitPath; the land-polygon shapefiles and the default
        /// new-project file are placed relative to it.
        /// </summary>
        private string _cyterixRoot;
        /// <summary>
        /// The "xml" folder under the data root; InitXmls scans it, and it is passed to every
        /// Compile call.
        /// </summary>
        private string _xmlRoot;
        /// <summary>
        /// Project path taken from the command line; frmMain_Shown loads it instead of creating a
        /// blank project.
        /// </summary>
        private string _cmdprj = string.Empty;
        /// <summary>
        /// Not editable on the form; it is copied into every project the Current getter builds and
        /// replaced by the Source of a loaded project.
        /// </summary>
        private string _projectSource = "https://www.openstreetmap.org";
        /// <summary>
        /// Like the source, this value round-trips through Current without a control of its own.
        /// </summary>
        private int _projectMaxLevel = 32;
        /// <summary>
        /// Set by the Cancel button and reset when a compile starts; ReportProgress returns its
        /// negation so a running compile can stop, and the batch loop checks it after each project.
        /// </summary>
        private bool _cancelled;
        /// <summary>
        /// Comma-separated extensions that TxtFiles_DragEnter accepts for dropped files.
        /// </summary>
        private string _dropExtensions = ".pbf,.xml,.shp,.qmvprj,.mbtiles";
        private string _prjFile;
        /// <summary>
        /// Filter index remembered between open-file dialogs, so the project-load and source-add
        /// dialogs share the last choice.
        /// </summary>
        private int _filterIndex = 1;


        public frmMain()
        {
            // The steps below depend on each other in this order: InitXmls needs _xmlRoot from
            // InitPath. An exception in any step skips the remaining ones and is only shown in a
            // message box.
            InitializeComponent();

            string routingVersion = "Itinero.dll 1.6.0-pre031, rdb v=9";

            // The shortest-car checkbox cannot be toggled by the user, but the Current setter can
            // still set its Checked state from a loaded project.
            chkContractCarShortest.Enabled = false;

            Text = "DrasaZa Map- and Routing Compiler (" + Application.ProductVersion + ", " + routingVersion + ")";
            try
            {
                InitLanguage();
                InitPath();
                InitXmls();
                InitDragDrop();
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message , "Error" , MessageBoxButtons.OK , MessageBoxIcon.Error);
            }
        }



        /// <summary>
        /// Replaces the designer's default captions with localized resource strings. The navigation
        /// profile and option resources are '|'-separated lists, and fixed indexes pick the entry
        /// for each routing checkbox.
        /// </summary>
        void InitLanguage()
        {
            fileToolStripMenuItem.Text = "&" + AppResources.TextProject;
            saveProjectToolStripMenuItem.Text = "&" + AppResources.AppBarSaveText;
            loadProjectToolStripMenuItem.Text = "&" + AppResources.AppBarLoadText;
            addLandpolygonsToolStripMenuItem.Text = "&" + AppResources.Qvc_addland;
            optionsToolStripMenuItem.Text = "&" + AppResources.AppBarOptionsText;
            labelLanguagesToolStripMenuItem.Text = "&" + AppResources.Qvc_labellanguages;

            lblSourcefiles.Text = AppResources.Qvc_sourcefiles + ":";
            lblProgress.Text = AppResources.TextProgress + ":";
            chkQmp.Text = AppResources.Qvc_createpackage + " (qmp)";


            chkCyterix.Text = AppResources.Qvc_createmap + " (cyterix):";
            chkQmr.Text = AppResources.Qvc_createrouting + " (qmr):";
            grpCyterix.Text = AppResources.TextDbMap + " Parameter";

            string[] profiles = AppResources.NaviProfile.Split('|');
            string[] options = AppResources.NaviOptions.Split('|');

            chkContractCar.Text = options[2];
            chkContractCarOverland.Text = options[2] + ", overland";
            chkContractCarShortest.Text = profiles[1];

            chkContractBicycle.Text = profiles[4];
            chkContractPedestrian.Text = profiles[3];
        }

        /// <summary>
        /// Only the first argument is read: "admin" reveals the module id field and label and keeps
        /// no project path, while any other value is kept as a project file to load once the form
        /// is shown.
        /// </summary>
        public string[] CommandParameter
        {
            set
            {
                if (value != null && value.Length > 0)
                {
                    string param = value[0];
                    if (param == "admin")
                    {
                        lblModuleID.Visible = true;
                        txtModuleID.Visible = true;
                        _cmdprj = string.Empty;
                    }
                    else
                    {
                        _cmdprj = param;
                    }
                }
            }
        }

        /// <summary>
        /// Every assignment also writes the new path to the status log.
        /// </summary>
        string ProjectFile
        {
            get { return _prjFile; }
            set
            {
                _prjFile = value;
                AddMessage(_prjFile);
            }
        }

        /// <summary>
        /// Runs after the constructor, so a command-line project is loaded into fully initialised
        /// controls. Otherwise a default project with preset tag mapping and renderthemes is pushed
        /// into the form, and its file name is placed in the data root.
        /// </summary>
        private void frmMain_Shown(object sender,EventArgs e)
        {
            if(!string.IsNullOrEmpty(_cmdprj))
            {
                LoadProject(_cmdprj); 
                return;
            }
            Current = new Project()
            {
                Name = "newmap",
                Info = "created " + DateTime.Now.ToLongDateString(),
                Tagmapping = "TM_easyROUTES_desktop.xml",
                Renderthemes = new List<string>() { "RT_easyROUTES_land.xml" , "RT_easyROUTES_land_HC.xml" }
            };
            ProjectFile = System.IO.Path.Combine( _cyterixRoot , "newmap.qmvprj" );
        }

        void helpToolStripMenuItem_Click(object sender , EventArgs e)
        {
            System.Diagnostics.Process.Start("http://wiki07.mapdocs.example/doku.php?id=de:35_maps:n_cyterix");
        }

        /// <summary>
        /// The map parameter group starts disabled in the designer and follows this checkbox; the
        /// routing group below works the same way.
        /// </summary>
        void chkCyterix_CheckedChanged(object sender , EventArgs e)
        {
            grpCyterix.Enabled = chkCyterix.Checked;
        }

        void chkQmr_CheckedChanged(object sender , EventArgs e)
        {
            grpQmr.Enabled = chkQmr.Checked;
        }

        /// <summary>
        /// Tries four registry locations in a fixed order, current user before local machine and,
        /// for each, the Wow6432Node key before the plain one. The first whose "dir_mydata" value
        /// names an existing directory sets both roots and returns. The d1 to d4 values start as
        /// "-" so that the exception message shows which keys were absent (still "-") and which
        /// held a value that was not an existing directory.
        /// </summary>
        private void InitPath()
        {
            RegistryKey key;
            string d1 = "-";
            string d2 = "-";
            string d3 = "-";
            string d4 = "-";
            // Win 10 - 64 bit
            key = Registry.CurrentUser.OpenSubKey(@"Software\Wow6432Node\DrasaZa\7" , RegistryKeyPermissionCheck.ReadSubTree);
            if(key != null)
            {
                d1 = (string)key.GetValue("dir_mydata");
                if(System.IO.Directory.Exists(d1))
                {
                    _cyterixRoot = System.IO.Path.Combine(d1 , "Cyterix");
                    _xmlRoot = System.IO.Path.Combine(_cyterixRoot , "xml");
                    return;
                }
            }
            key = Registry.CurrentUser.OpenSubKey(@"Software\DrasaZa\7" , RegistryKeyPermissionCheck.ReadSubTree);
            if(key != null)
            {
                d2 = (string)key.GetValue("dir_mydata");
                if(System.IO.Directory.Exists(d2))
                {
                    _cyterixRoot = System.IO.Path.Combine(d2 , "Cyterix");
                    _xmlRoot = System.IO.Path.Combine(_cyterixRoot , "xml");
                    return;
                }
            }
            // Win 10 - 64 bit
            key = Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\DrasaZa\7" , RegistryKeyPermissionCheck.ReadSubTree);
            if(key != null)
            {
                d3 = (string)key.GetValue("dir_mydata");
                if(System.IO.Directory.Exists(d3))
                {
                    _cyterixRoot = System.IO.Path.Combine(d3 , "Cyterix");
                    _xmlRoot = System.IO.Path.Combine(_cyterixRoot , "xml");
                    return;
                }
            }
            key = Registry.LocalMachine.OpenSubKey(@"Software\DrasaZa\7" , RegistryKeyPermissionCheck.ReadSubTree);
            if(key != null)
            {
                d4 = (string)key.GetValue("dir_mydata");
                if(System.IO.Directory.Exists(d4))
                {
                    _cyterixRoot = System.IO.Path.Combine(d4 , "Cyterix");
                    _xmlRoot = System.IO.Path.Combine(_cyterixRoot , "xml");
                    return;
                }
            }
            throw new Exception("No QV_Data - path found in Public Documents.Please reinstall QV7.\n\nd1: " + d1 + "\nd2: " + d2 +"\nd3: " + d3 + "\nd4: " + d4);
        }

        /// <summary>
        /// Reads every *.xml file below _xmlRoot, including subfolders, as UTF-8 text. A file
        /// containing "&lt;rendertheme " is treated as a theme and never checked for tag mapping;
        /// files that fail to deserialise are dropped without a message. The first tag-mapping
        /// entry added is a "- none -" item whose File is "none", which the Current getter treats
        /// as no tag mapping.
        /// </summary>
        private void InitXmls()
        {
            List<XmlItem> themes = new List<XmlItem>();
            List<XmlItem> tagmappings = new List<XmlItem>();

            lstTagmapping.Items.Add(new XmlItem() { Name = "- none -" , File = "none" });
            string[] allfound = System.IO.Directory.EnumerateFiles(_xmlRoot , "*.xml" , System.IO.SearchOption.AllDirectories).ToArray();
            foreach(string s in allfound)
            {
                string txt = System.IO.File.ReadAllText(s , System.Text.Encoding.UTF8);
                if(txt.Contains("<rendertheme "))
                {
                    Exception deser;
                    rendertheme res = HelperX.DeserialiseXmlString<rendertheme>(txt , out deser);
                    if(deser == null && res != null)
                    {
                        // Name is the path relative to the xml root; for a root of C:\d\xml, the
                        // file C:\d\xml\themes\a.xml is listed as "themes\a.xml". Projects store
                        // and match this relative name.
                        themes.Add(new XmlItem() { File = s , Name = s.Replace(_xmlRoot + System.IO.Path.DirectorySeparatorChar , "") , Info = res.ThemeInfo});
                    }
                    continue;
                }
                if(txt.Contains("<tag-mapping "))
                {
                    Exception deser;
                    tagmapping res = HelperX.DeserialiseXmlString<tagmapping>(txt , out deser);
                    if(deser == null && res != null)
                    {
                        tagmappings.Add(new XmlItem() { File = s , Name = s.Replace(_xmlRoot + System.IO.Path.DirectorySeparatorChar , "") , Info = res.profilename});
                    }
                    continue;
                }
            }


            lstTagmapping.Items.AddRange(tagmappings.ToArray());
            // Selecting an entry shows its Info (theme info or profile name) in the label next to
            // the list.
            lstTagmapping.SelectedIndexChanged += (s , e) =>
           {
               XmlItem item = (XmlItem)lstTagmapping.SelectedItem;
               lblTagmappinginfo.Text = item.Info;
           };

            lstRenderthemes.Items.AddRange(themes.ToArray());

            lstRenderthemes.SelectedIndexChanged += (s , e) =>
            {
                XmlItem item = (XmlItem)lstRenderthemes.SelectedItem;
                lblRenderthemeinfo.Text = item.Info;
            };
        }

        /// <summary>
        /// List entry for a scanned xml file; ToString returns Name, so the list boxes display the
        /// relative path.
        /// </summary>
        internal class XmlItem
        {
            public string Name { get; set; }
            public string Info { get; set; }
            public string File { get; set; }

            public override string ToString()
            {
                return Name;
            }
        }

        /// <summary>
        /// The getter builds a new Project from the controls on every read, so two reads can differ
        /// if the user changes anything between them. The setter copies a project into the controls
        /// and selects its tag mapping and renderthemes by relative name.
        /// </summary>
        Project Current
        {
            get
            {
                Project res = new Project()
                {
                    Name = txtName.Text,
                    Info = txtInfo.Text,
                    Files = txtFiles.Lines,
                    ModuleId = txtModuleID.Text,
                    Source = _projectSource,
                    MaxLevel = _projectMaxLevel,
                    Package = chkQmp.Checked,
                    CompileQmr = chkQmr.Checked,
                    CompileCyterix = chkCyterix.Checked,
                    ContractCarOverlandFastest = chkContractCarOverland.Checked,
                    ContractCarFastest = chkContractCar.Checked,
                    ContractCarShortest = chkContractCarShortest.Checked,
                    ContractPedestrianFastest = chkContractPedestrian.Checked,
                    ContractBicycleFastest = chkContractBicycle.Checked,
                    Outputfolder = (string)changeOutputFolderToolStripMenuItem.Tag
                };

                // The "- none -" entry, or no selection, leaves Tagmapping unset on the project.
                if(lstTagmapping.SelectedItem != null)
                {
                    XmlItem x = (XmlItem)lstTagmapping.SelectedItem;
                    if(x.File != "none")
                        res.Tagmapping = x.Name;
                }

                res.Renderthemes = new List<string>();

                foreach(XmlItem xml in lstRenderthemes.CheckedItems)
                {
                    res.Renderthemes.Add(xml.Name);
                }

                res.LabelLanguages = new List<string>(); // write at minimum an empty list to project

                if(eNnameenToolStripMenuItem.Checked)
                    res.LabelLanguages.Add("name:en");

                if(dEnamedeToolStripMenuItem.Checked)
                    res.LabelLanguages.Add("name:de");

                // "name" is added last, so the order is en, de, then name; with nothing checked
                // the list is ["name"], and with only DE checked it is ["name:de"].
                if(defaultnameToolStripMenuItem.Checked || res.LabelLanguages.Count ==0)
                    res.LabelLanguages.Add("name");
            
                return res;
            }
            set
            {
                txtName.Text = value.Name;
                txtInfo.Text = value.Info;
                txtModuleID.Text = value.ModuleId;
                // A project without files shows the drag hint instead, which btnStart_Click later
                // treats as an empty list.
                if(value.Files == null)
                    txtFiles.Text = _dropHint;
                else
                    txtFiles.Lines = value.Files;
                _projectSource = value.Source;
                _projectMaxLevel = value.MaxLevel;
                chkQmp.Checked = value.Package;
                chkQmr.Checked = value.CompileQmr;
                chkCyterix.Checked = value.CompileCyterix;
                // Setting these fires the checkbox handlers, so their order matters: a project
                // with both overland and car fastest set ends with car checked and overland
                // cleared, because the car handler runs after the overland one.
                chkContractCarOverland.Checked = value.ContractCarOverlandFastest;
                chkContractCar.Checked = value.ContractCarFastest;
                chkContractCarShortest.Checked = value.ContractCarShortest;
                chkContractPedestrian.Checked = value.ContractPedestrianFastest;
                chkContractBicycle.Checked = value.ContractBicycleFastest;
                changeOutputFolderToolStripMenuItem.Tag = value.Outputfolder;

                // always supply one
                if(value.LabelLanguages == null)
                    value.LabelLanguages = new List<string>() { "name" };

                // The null case above fills in the passed project itself, so the caller's object
                // is modified.
                defaultnameToolStripMenuItem.Checked = value.LabelLanguages.Contains("name");
                eNnameenToolStripMenuItem.Checked = value.LabelLanguages.Contains("name:en");
                dEnamedeToolStripMenuItem.Checked = value.LabelLanguages.Contains("name:de");

                // Index 0 is the first entry of the sorted list and is kept when no entry's Name
                // equals the project's Tagmapping.
                lstTagmapping.SelectedIndex = 0;
                int ix = 0;
                for(int n=0;n<lstTagmapping.Items.Count;n++)
                {
                    if(((XmlItem)lstTagmapping.Items[n]).Name == value.Tagmapping)
                    {
                        ix = n;
                        break;
                    }
                }
                lstTagmapping.SelectedIndex = ix;
                lstTagmapping.TopIndex = ix;
                // Every theme is checked or unchecked according to the project's list, and the
                // first checked one is scrolled into view and selected; ix is reused from the
                // tag-mapping search.
                bool selected = false;
                for(int n=0;n<lstRenderthemes.Items.Count;n++)
                {
                    bool isIn = value.Renderthemes != null ? value.Renderthemes.Contains(((XmlItem)lstRenderthemes.Items[n]).Name) : false;
                    lstRenderthemes.SetItemChecked(n , isIn);
                    if(isIn && !selected)
                    {
                        ix = n;
                        selected = true;
                    }
                }
                if(selected)
                {
                    lstRenderthemes.TopIndex = ix;
                    lstRenderthemes.SelectedIndex = ix;
                }
            }
        }

        /// <summary>
        /// Uses override_path only when it names an existing directory; otherwise the project
        /// file's directory. For an empty override and C:\maps\a.qmvprj the result is C:\maps.
        /// </summary>
        string GetOutputFolder(string prj_file , string override_path)
        {
            if(System.IO.Directory.Exists(override_path))
                return override_path;
            return System.IO.Path.GetDirectoryName(prj_file);
        }


        /// <summary>
        /// Only sets the flag; a running compile stops when it next sees ReportProgress return
        /// false, and a batch stops after the current project.
        /// </summary>
        void btnCancel_Click(object sender , EventArgs e)
        {
            if(MessageBox.Show("Cancel compilation?" , Text , MessageBoxButtons.YesNo , MessageBoxIcon.Question) == DialogResult.Yes)
            {
                AddMessage("--------------------------------------------------------------------------------- ");
                AddMessage("Cancelling...");
                _cancelled = true;
            }
        }

        // click START button
        private async void btnStart_Click(object sender , EventArgs e)
        {
            // All steps sit in one try block because an exception escaping an async void handler
            // would not reach any caller.
            try
            {
                if(txtFiles.Text == _dropHint)
                    return;

                // A snapshot of the controls; later edits during the compile do not affect it.
                Project prj = Current;

                bool hasQmvprj = false;
                bool hasNorouting = false;
                int pbfcounter = 0;

                // ext check
                foreach(string s in prj.Files)
                {
                    // Blank lines and lines starting with "//" are treated as comments and
                    // skipped, both here and in the batch loop.
                    if(string.IsNullOrEmpty(s) || s.StartsWith("//"))
                        continue;

                    // Project files and data files cannot be mixed, e.g. a.pbf plus b.qmvprj is
                    // rejected. Two .pbf files are rejected only when routing is on, while a.pbf
                    // plus land.shp is accepted.
                    if(System.IO.Path.GetExtension(s) == Project.Extension)
                        hasQmvprj = true;
                    else
                    {
                        hasNorouting = true;
                        if(s.EndsWith(".pbf" , StringComparison.CurrentCultureIgnoreCase))
                            pbfcounter++;
                    }
                    if(hasQmvprj && hasNorouting)
                    {
                        AddMessage(AppResources.Qvc_notmixed);
                        return;
                    }
                }
                if(pbfcounter > 1 && prj.CompileQmr)
                {
                    AddMessage(AppResources.Qvc_routingsinglepbf);
                    return;
                }

                btnStart.Enabled = false;
                btnCancel.Enabled = true;
                _cancelled = false;

                txtStatus.Text = string.Empty;

                // Batch mode: each listed project is loaded from its own file. The form's output
                // folder wins over the project's own, and GetOutputFolder falls back to that
                // project file's folder.
                if(hasQmvprj)
                {
                    int errors = 0;
                    DateTime start = DateTime.Now;
                    for(int i = 0; i < prj.Files.Length; i++)
                    {
                        var file = prj.Files[i];
                        if(string.IsNullOrEmpty(file) || file.StartsWith("//"))
                            continue;
                        Project p = Project.Create(file);
                        string outfolder = GetOutputFolder(file , string.IsNullOrEmpty(prj.Outputfolder) ? p.Outputfolder : prj.Outputfolder);

                        AddMessage(string.Format("{0} / {1}  ======================================================================================== " , i + 1 , prj.Files.Length));
                        AddMessage("Project " + file);

                        // The await returns control to the UI thread, so the Cancel button stays
                        // usable while compiling.
                        await p.Compile(ReportProgress , outfolder , _xmlRoot);
                        if(!string.IsNullOrEmpty(p.LastError))
                        {
                            AddMessage(p.LastError);
                            errors++;
                        }
                        if(_cancelled)
                            break;
                    }
                    AddMessage("======================================================================================== ");
                    AddMessage(string.Format("Done {0} projects in {1} time, errors {2}" , prj.Files.Length , Units.ToStringDuration((DateTime.Now - start)) , errors));
                }
                else
                {
                    // Single mode compiles the form's project, writing beside the current project
                    // file unless an existing output folder was chosen.
                    string outfolder = GetOutputFolder(ProjectFile , prj.Outputfolder);

                    await prj.Compile(ReportProgress , outfolder , _xmlRoot);
                }
                // Buttons are restored here and in the catch block, so the form is usable again
                // after success or failure.
                btnStart.Enabled = true;
                btnCancel.Enabled = false;
                
                // after compile, add errors/warnings
                if(!string.IsNullOrEmpty( prj.LastError ))
                    AddMessage(prj.LastError);
            }
            catch(Exception ex)
            {
                btnStart.Enabled = true;
                btnCancel.Enabled = false;
                AddMessage(ex.Message);
            }
        }

        /// <summary>
        /// Compile callback that may come from another thread, so the update is marshalled to the
        /// UI thread through Invoke. Busy messages only update the progress box when
        /// ReportProgressHelper.NewProgress returns true; any other status clears it and appends
        /// the message to the log. The return value tells the caller whether to continue.
        /// </summary>
        public bool ReportProgress(string message , eReportStatus status , int percent)
        {
            Action a = () =>
            {
                if(status == eReportStatus.Busy)
                {
                    if(ReportProgressHelper.NewProgress(percent , 2))
                    {
                        txtProgress.Text = message + "  " + percent.ToString() + "%"; // animate lbl
                    }
                }
                else
                {
                    txtProgress.Text = "";
                    AddMessage(message);
                }
            };
            if(InvokeRequired)
                Invoke(a);
            else
                a.Invoke();
            return !_cancelled;
        }



        /// <summary>
        /// The first message replaces an empty log so it does not start with a blank line; then the
        /// caret is moved to the end and scrolled into view.
        /// </summary>
        private void AddMessage(string message)
        {
            if(string.IsNullOrEmpty(txtStatus.Text))
                txtStatus.Text = message;
            else
                txtStatus.AppendText(Environment.NewLine + message);

            txtStatus.SelectionStart = txtStatus.Text.Length;
            txtStatus.SelectionLength = 0;
            txtStatus.ScrollToCaret();
        }

        /// <summary>
        /// Loads the localized drag hint text used by ClearDropHint, Current and btnStart_Click,
        /// then attaches the drag-and-drop and focus handlers to the source list.
        /// </summary>
        void InitDragDrop()
        {
            _dropHint = AppResources.Qvc_draghint;

            txtFiles.AllowDrop = true;

            txtFiles.DragEnter += TxtFiles_DragEnter;
            txtFiles.DragOver += TxtFiles_DragOver;
            txtFiles.DragDrop += TxtFiles_DragDrop;

            txtFiles.GotFocus += TxtFiles_GotFocus;
        }

        /// <summary>
        /// _dragFiles and _dropOk are filled in DragEnter and read in DragOver and DragDrop during
        /// the same drag.
        /// </summary>
        string _dropHint;
        string[] _dragFiles;
        bool _dropOk;

        private void TxtFiles_GotFocus(object sender , EventArgs e)
        {
            ClearDropHint();
        }

        /// <summary>
        /// Removes the hint text wherever it appears, leaving any real file lines in place.
        /// </summary>
        void ClearDropHint()
        {
            txtFiles.Text = txtFiles.Text.Replace(_dropHint , "");
        }

        /// <summary>
        /// Appends the paths captured at DragEnter after any existing lines; unlike AddSourceFile,
        /// it does not skip paths that are already listed.
        /// </summary>
        private void TxtFiles_DragDrop(object sender , DragEventArgs e)
        {
            ClearDropHint();
            string txt = txtFiles.Text;
            foreach(string fi in _dragFiles)
            {
                HelperX.AddToString(ref txt , Environment.NewLine , fi);
            }
            txtFiles.Text = txt;
        }

        private void TxtFiles_DragOver(object sender , DragEventArgs e)
        {
            e.Effect = _dropOk ? DragDropEffects.Copy : DragDropEffects.None;
        }

        /// <summary>
        /// A drop is allowed only if it carries file names and each extension is found in
        /// _dropExtensions by ContainsCaseInvariant; a single mismatch refuses the whole drop.
        /// </summary>
        private void TxtFiles_DragEnter(object sender , DragEventArgs e)
        {
            _dragFiles = (string[])(e.Data.GetData(DataFormats.FileDrop , true));
            if(_dragFiles == null)
            {
                _dropOk = false;
                return;
            }

            foreach(var file in _dragFiles)
            {
                string ext = System.IO.Path.GetExtension(file);
                if(!_dropExtensions.ContainsCaseInvariant(ext))
                {
                    _dropOk = false;
                    return;
                }
            }
            _dropOk = true;
        }

        private void loadProjectToolStripMenuItem_Click(object sender , EventArgs e)
        {
            // An aborted dialog returns an empty string, which LoadProject ignores.
            string f = GetFileLoad(Project.Filter , _prjFile);
            LoadProject(f);
        }

        /// <summary>
        /// A missing file throws into the local catch, and the message is logged through
        /// ReportProgress with Error status instead of being shown as a dialog.
        /// </summary>
        void LoadProject(string file)
        {
            try
            {
                if(string.IsNullOrEmpty(file))
                    return;
                if(System.IO.File.Exists(file))
                {
                    Current = Project.Create(file);
                    ProjectFile = file;
                    txtStatus.Text = "Project loaded " + file;
                    // Current here is rebuilt from the controls just set, so the output folder
                    // read is the one the setter stored in the menu item's Tag.
                    if(!string.IsNullOrEmpty(Current.Outputfolder))
                    {
                        txtStatus.Text = txtStatus.Text + Environment.NewLine + "Output folder is " + Current.Outputfolder;
                    }
                }
                else
                {
                    throw new Exception("File not found: " + file);
                }
            }
            catch(Exception ex)
            {
                ReportProgress(ex.Message , eReportStatus.Error , 0);
            }
        }

        private void saveProjectToolStripMenuItem_Click(object sender , EventArgs e)
        {
            // Saves a fresh snapshot of the controls, and the chosen path becomes the project file
            // used for later output-folder defaults.
            string f = GetFileSave(Project.Filter , _prjFile);
            if(!string.IsNullOrEmpty(f))
            {
                Current.Save(f);
                ProjectFile = f;
            }
        }

        private void btnAdd_Click(object sender , EventArgs e)
        {
            string fs = GetFileLoad("OSM data (*.pbf)|*.pbf|SHP (*.shp)|*.shp|XML|*.xml|Projects|*.qmvprj|MBTiles|*.mbtiles" , _prjFile);
            if(!string.IsNullOrEmpty(fs))
                AddSourceFile(fs);
        }

        /// <summary>
        /// The duplicate test is a substring search over the whole list text; a path already
        /// present is reported and false is returned, leaving the list unchanged.
        /// </summary>
        bool AddSourceFile(string filename)
        {
            if(!txtFiles.Text.ContainsCaseInvariant(filename))
            {
                ClearDropHint();
                string txt = txtFiles.Text;
                HelperX.AddToString(ref txt , Environment.NewLine , filename);
                txtFiles.Text = txt;
                return true;
            }
            ReportProgress(string.Format(AppResources.Qvc_alreadyincluded , filename) , eReportStatus.Ok , 0);
            return false;
        }

        /// <summary>
        /// The dialog opens in the current project's folder with the last used filter, and returns
        /// an empty string when aborted.
        /// </summary>
        string GetFileLoad(string filter , string file)
        {
            OpenFileDialog o = new OpenFileDialog()
            {
                InitialDirectory = System.IO.Path.GetDirectoryName(file) ,
                Filter = filter ,
                FileName = string.Empty ,
                FilterIndex = _filterIndex ,
                RestoreDirectory = false
            };
            if(o.ShowDialog() == DialogResult.OK)
            {
                _filterIndex = o.FilterIndex;
                return o.FileName;
            }
            return string.Empty;
        }


        private void startCompileToolStripMenuItem_Click(object sender , EventArgs e)
        {
            // Routing through the button runs the same validation and disabling as a click.
            btnStart.PerformClick();
        }

        private void endToolStripMenuItem_Click(object sender , EventArgs e)
        {
            Dispose();
        }

        private void addLandpolygonsToolStripMenuItem_Click(object sender , EventArgs e)
        {
            string f1 = System.IO.Path.Combine(_cyterixRoot , @"land_polygons\simplified_land_polygons.shp");
            string f2 = System.IO.Path.Combine(_cyterixRoot , @"land_polygons\land_polygons.shp");
            // Both shapefiles must exist. Because of the &&, the second is added only if the first
            // was new, and the success message appears only when both were added.
            if(System.IO.File.Exists(f1) && System.IO.File.Exists(f2))
            {
                if(AddSourceFile(f1) && AddSourceFile(f2))
                {
                    ReportProgress(AppResources.Qvc_shpadded , eReportStatus.Ok , 0);
                }
            }
            else
            {
                ReportProgress(string.Format(AppResources.Qvc_shpnotfound , f1 , f2) , eReportStatus.Ok , 0);
            }
        }

        /// <summary>
        /// Overland is mutually exclusive with the other four routing options: checking it clears
        /// them, and each of their handlers clears it. These handlers also run when the Current
        /// setter sets Checked in code.
        /// </summary>
        private void chkContractCarOverland_CheckedChanged(object sender , EventArgs e)
        {
            CheckBox c = sender as CheckBox;
            if(c.Checked)
            {
                chkContractCar.Checked = false;
                chkContractBicycle.Checked = false;
                chkContractCarShortest.Checked = false;
                chkContractPedestrian.Checked = false;
            }
        }

        private void chkContractCarShortest_CheckedChanged(object sender , EventArgs e)
        {
            CheckBox c = sender as CheckBox;
            if(c.Checked)
                chkContractCarOverland.Checked = false;
        }
        private void chkContractCar_CheckedChanged(object sender , EventArgs e)
        {
            CheckBox c = sender as CheckBox;
            if(c.Checked)
                chkContractCarOverland.Checked = false;
        }

        private void chkContractBicycle_CheckedChanged(object sender , EventArgs e)
        {
            CheckBox c = sender as CheckBox;
            if(c.Checked)
                chkContractCarOverland.Checked = false;
        }

        private void chkContractPedestrian_CheckedChanged(object sender , EventArgs e)
        {
            CheckBox c = sender as CheckBox;
            if(c.Checked)
                chkContractCarOverland.Checked = false;
        }

        private void changeOutputFolderToolStripMenuItem_Click(object sender , EventArgs e)
        {
            // The dialog starts at the folder the compile would currently use; the choice is kept
            // in the menu item's Tag, which the Current getter reads as Outputfolder.
            string path = GetOutputFolder(ProjectFile , (string)changeOutputFolderToolStripMenuItem.Tag);
            FolderBrowserDialog f = new FolderBrowserDialog()
            {
                ShowNewFolderButton = true ,
                SelectedPath = path
            };
            if(f.ShowDialog() == DialogResult.OK)
            {
                changeOutputFolderToolStripMenuItem.Tag = f.SelectedPath;
                txtStatus.Text = txtStatus.Text + Environment.NewLine + "Output folder is " + f.SelectedPath;
            }
        }

        /// <summary>
        /// Unlike GetFileLoad, the filter index is reset to the first entry and the current file
        /// name is offered, with a prompt before overwriting.
        /// </summary>
        string GetFileSave(string filter , string file)
        {
            SaveFileDialog o = new SaveFileDialog()
            {
                InitialDirectory = System.IO.Path.GetDirectoryName(file) ,
                Filter = filter ,
                FilterIndex = 1 ,
                FileName = System.IO.Path.GetFileName(file) ,
                RestoreDirectory = false ,
                OverwritePrompt = true
            };
            if(o.ShowDialog() == DialogResult.OK)
                return o.FileName;
            return string.Empty;
        }

        /// <summary>
        /// Releases the designer component container before the base form disposes its controls;
        /// the End menu item calls Dispose() to close the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;
        private TextBox txtStatus;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem loadProjectToolStripMenuItem;
        private ToolStripMenuItem saveProjectToolStripMenuItem;
        private Label label1;
        private TextBox txtName;
        private Label label2;
        private TextBox txtFiles;
        private Label lblSourcefiles;
        private Label label4;
        private Button btnAdd;
        private Label lblProgress;
        private TextBox txtProgress;
        private ToolStripMenuItem helpToolStripMenuItem;

        /// <summary>
        /// Builds the layout. Both parameter groups and the Cancel button start disabled, the
        /// module id field and label start hidden, and both xml lists sort their entries. Most
        /// captions set here are replaced by InitLanguage.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
            this.txtStatus = new System.Windows.Forms.TextBox();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.loadProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.startCompileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.endToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.optionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.addLandpolygonsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.labelLanguagesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.defaultnameToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dEnamedeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.eNnameenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.changeOutputFolderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.label1 = new System.Windows.Forms.Label();
            this.txtName = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.txtFiles = new System.Windows.Forms.TextBox();
            this.lblSourcefiles = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.btnAdd = new System.Windows.Forms.Button();
            this.lblProgress = new System.Windows.Forms.Label();
            this.txtProgress = new System.Windows.Forms.TextBox();
            this.chkContractBicycle = new System.Windows.Forms.CheckBox();
            this.chkContractCar = new System.Windows.Forms.CheckBox();
            this.chkContractPedestrian = new System.Windows.Forms.CheckBox();
            this.chkContractCarOverland = new System.Windows.Forms.CheckBox();
            this.chkContractCarShortest = new System.Windows.Forms.CheckBox();
            this.chkCyterix = new System.Windows.Forms.CheckBox();
            this.chkQmr = new System.Windows.Forms.CheckBox();
            this.grpCyterix = new System.Windows.Forms.GroupBox();
            this.lstTagmapping = new System.Windows.Forms.ListBox();
            this.lblRenderthemeinfo = new System.Windows.Forms.Label();
            this.lblTagmappinginfo = new System.Windows.Forms.Label();
            this.lstRenderthemes = new System.Windows.Forms.CheckedListBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.grpQmr = new System.Windows.Forms.GroupBox();
            this.btnStart = new System.Windows.Forms.Button();
            this.chkQmp = new System.Windows.Forms.CheckBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.txtModuleID = new System.Windows.Forms.TextBox();
            this.lblModuleID = new System.Windows.Forms.Label();
            this.txtInfo = new System.Windows.Forms.TextBox();
            this.menuStrip1.SuspendLayout();
            this.grpCyterix.SuspendLayout();
            this.grpQmr.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtStatus
            // 
            this.txtStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtStatus.Location = new System.Drawing.Point(105, 497);
            this.txtStatus.Multiline = true;
            this.txtStatus.Name = "txtStatus";
            this.txtStatus.ReadOnly = true;
            this.txtStatus.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtStatus.Size = new System.Drawing.Size(515, 193);
            this.txtStatus.TabIndex = 4;
            this.txtStatus.WordWrap = false;
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.helpToolStripMenuItem,
            this.optionsToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(632, 24);
            this.menuStrip1.TabIndex = 7;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.loadProjectToolStripMenuItem,
            this.saveProjectToolStripMenuItem,
            this.toolStripMenuItem1,
            this.startCompileToolStripMenuItem,
            this.toolStripMenuItem2,
            this.endToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(56, 20);
            this.fileToolStripMenuItem.Text = "&Project";
            // 
            // loadProjectToolStripMenuItem
            // 
            this.loadProjectToolStripMenuItem.Name = "loadProjectToolStripMenuItem";
            this.loadProjectToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.loadProjectToolStripMenuItem.Text = "&Load";
            this.loadProjectToolStripMenuItem.Click += new System.EventHandler(this.loadProjectToolStripMenuItem_Click);
            // 
            // saveProjectToolStripMenuItem
            // 
            this.saveProjectToolStripMenuItem.Name = "saveProjectToolStripMenuItem";
            this.saveProjectToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.saveProjectToolStripMenuItem.Text = "&Save";
            this.saveProjectToolStripMenuItem.Click += new System.EventHandler(this.saveProjectToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(177, 6);
            // 
            // startCompileToolStripMenuItem
            // 
            this.startCompileToolStripMenuItem.Name = "startCompileToolStripMenuItem";
            this.startCompileToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.startCompileToolStripMenuItem.Text = "&Start";
            this.startCompileToolStripMenuItem.Click += new System.EventHandler(this.startCompileToolStripMenuItem_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(177, 6);
            // 
            // endToolStripMenuItem
            // 
            this.endToolStripMenuItem.Name = "endToolStripMenuItem";
            this.endToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.endToolStripMenuItem.Text = "&End";
            this.endToolStripMenuItem.Click += new System.EventHandler(this.endToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(24, 20);
            this.helpToolStripMenuItem.Text = "?";
            this.helpToolStripMenuItem.Click += new System.EventHandler(this.helpToolStripMenuItem_Click);
            // 
            // optionsToolStripMenuItem
            // 
            this.optionsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addLandpolygonsToolStripMenuItem,
            this.labelLanguagesToolStripMenuItem,
            this.changeOutputFolderToolStripMenuItem});
            this.optionsToolStripMenuItem.Name = "optionsToolStripMenuItem";
            this.optionsToolStripMenuItem.Size = new System.Drawing.Size(61, 20);
            this.optionsToolStripMenuItem.Text = "&Options";
            // 
            // addLandpolygonsToolStripMenuItem
            // 
            this.addLandpolygonsToolStripMenuItem.Name = "addLandpolygonsToolStripMenuItem";
            this.addLandpolygonsToolStripMenuItem.Size = new System.Drawing.Size(188, 22);
            this.addLandpolygonsToolStripMenuItem.Text = "Add land_polygons";
            this.addLandpolygonsToolStripMenuItem.Click += new System.EventHandler(this.addLandpolygonsToolStripMenuItem_Click);
            // 
            // labelLanguagesToolStripMenuItem
            // 
            this.labelLanguagesToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.defaultnameToolStripMenuItem,
            this.dEnamedeToolStripMenuItem,
            this.eNnameenToolStripMenuItem});
            this.labelLanguagesToolStripMenuItem.Name = "labelLanguagesToolStripMenuItem";
            this.labelLanguagesToolStripMenuItem.Size = new System.Drawing.Size(188, 22);
            this.labelLanguagesToolStripMenuItem.Text = "Label languages";
            // 
            // defaultnameToolStripMenuItem
            // 
            this.defaultnameToolStripMenuItem.CheckOnClick = true;
            this.defaultnameToolStripMenuItem.Name = "defaultnameToolStripMenuItem";
            this.defaultnameToolStripMenuItem.Size = new System.Drawing.Size(153, 22);
            this.defaultnameToolStripMenuItem.Text = "Default (name)";
            // 
            // dEnamedeToolStripMenuItem
            // 
            this.dEnamedeToolStripMenuItem.CheckOnClick = true;
            this.dEnamedeToolStripMenuItem.Name = "dEnamedeToolStripMenuItem";
            this.dEnamedeToolStripMenuItem.Size = new System.Drawing.Size(153, 22);
            this.dEnamedeToolStripMenuItem.Text = "DE (name:de)";
            // 
            // eNnameenToolStripMenuItem
            // 
            this.eNnameenToolStripMenuItem.CheckOnClick = true;
            this.eNnameenToolStripMenuItem.Name = "eNnameenToolStripMenuItem";
            this.eNnameenToolStripMenuItem.Size = new System.Drawing.Size(153, 22);
            this.eNnameenToolStripMenuItem.Text = "EN (name:en)";
            // 
            // changeOutputFolderToolStripMenuItem
            // 
            this.changeOutputFolderToolStripMenuItem.Name = "changeOutputFolderToolStripMenuItem";
            this.changeOutputFolderToolStripMenuItem.Size = new System.Drawing.Size(188, 22);
            this.changeOutputFolderToolStripMenuItem.Text = "Change output folder";
            this.changeOutputFolderToolStripMenuItem.Click += new System.EventHandler(this.changeOutputFolderToolStripMenuItem_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 43);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(38, 13);
            this.label1.TabIndex = 8;
            this.label1.Text = "Name:";
            // 
            // txtName
            // 
            this.txtName.Location = new System.Drawing.Point(105, 40);
            this.txtName.Name = "txtName";
            this.txtName.Size = new System.Drawing.Size(237, 20);
            this.txtName.TabIndex = 9;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 24);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(28, 13);
            this.label2.TabIndex = 10;
            this.label2.Text = "Info:";
            // 
            // txtFiles
            // 
            this.txtFiles.AllowDrop = true;
            this.txtFiles.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtFiles.Location = new System.Drawing.Point(105, 397);
            this.txtFiles.Multiline = true;
            this.txtFiles.Name = "txtFiles";
            this.txtFiles.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtFiles.Size = new System.Drawing.Size(515, 94);
            this.txtFiles.TabIndex = 12;
            this.txtFiles.WordWrap = false;
            // 
            // lblSourcefiles
            // 
            this.lblSourcefiles.AutoSize = true;
            this.lblSourcefiles.Location = new System.Drawing.Point(12, 379);
            this.lblSourcefiles.Name = "lblSourcefiles";
            this.lblSourcefiles.Size = new System.Drawing.Size(62, 13);
            this.lblSourcefiles.TabIndex = 13;
            this.lblSourcefiles.Text = "Source files";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(12, 497);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(40, 13);
            this.label4.TabIndex = 14;
            this.label4.Text = "Status:";
            // 
            // btnAdd
            // 
            this.btnAdd.Location = new System.Drawing.Point(15, 395);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(38, 22);
            this.btnAdd.TabIndex = 15;
            this.btnAdd.Text = "+";
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // lblProgress
            // 
            this.lblProgress.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblProgress.AutoSize = true;
            this.lblProgress.Location = new System.Drawing.Point(12, 699);
            this.lblProgress.Name = "lblProgress";
            this.lblProgress.Size = new System.Drawing.Size(51, 13);
            this.lblProgress.TabIndex = 16;
            this.lblProgress.Text = "Progress:";
            // 
            // txtProgress
            // 
            this.txtProgress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtProgress.Location = new System.Drawing.Point(105, 696);
            this.txtProgress.Name = "txtProgress";
            this.txtProgress.ReadOnly = true;
            this.txtProgress.Size = new System.Drawing.Size(515, 20);
            this.txtProgress.TabIndex = 17;
            this.txtProgress.WordWrap = false;
            // 
            // chkContractBicycle
            // 
            this.chkContractBicycle.AutoSize = true;
            this.chkContractBicycle.Location = new System.Drawing.Point(97, 19);
            this.chkContractBicycle.Name = "chkContractBicycle";
            this.chkContractBicycle.Size = new System.Drawing.Size(62, 17);
            this.chkContractBicycle.TabIndex = 30;
            this.chkContractBicycle.Text = "Fahrrad";
            this.chkContractBicycle.UseVisualStyleBackColor = true;
            this.chkContractBicycle.CheckedChanged += new System.EventHandler(this.chkContractBicycle_CheckedChanged);
            // 
            // chkContractCar
            // 
            this.chkContractCar.AutoSize = true;
            this.chkContractCar.Location = new System.Drawing.Point(9, 19);
            this.chkContractCar.Name = "chkContractCar";
            this.chkContractCar.Size = new System.Drawing.Size(70, 17);
            this.chkContractCar.TabIndex = 29;
            this.chkContractCar.Text = "Fahrzeug";
            this.chkContractCar.UseVisualStyleBackColor = true;
            this.chkContractCar.CheckedChanged += new System.EventHandler(this.chkContractCar_CheckedChanged);
            // 
            // chkContractPedestrian
            // 
            this.chkContractPedestrian.AutoSize = true;
            this.chkContractPedestrian.Location = new System.Drawing.Point(165, 20);
            this.chkContractPedestrian.Name = "chkContractPedestrian";
            this.chkContractPedestrian.Size = new System.Drawing.Size(97, 17);
            this.chkContractPedestrian.TabIndex = 31;
            this.chkContractPedestrian.Text = "Zu Fuss gehen";
            this.chkContractPedestrian.UseVisualStyleBackColor = true;
            this.chkContractPedestrian.CheckedChanged += new System.EventHandler(this.chkContractPedestrian_CheckedChanged);
            // 
            // chkContractCarOverland
            // 
            this.chkContractCarOverland.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.chkContractCarOverland.AutoSize = true;
            this.chkContractCarOverland.Location = new System.Drawing.Point(395, 20);
            this.chkContractCarOverland.Name = "chkContractCarOverland";
            this.chkContractCarOverland.Size = new System.Drawing.Size(114, 17);
            this.chkContractCarOverland.TabIndex = 32;
            this.chkContractCarOverland.Text = "Fahrzeug overland";
            this.chkContractCarOverland.UseVisualStyleBackColor = true;
            this.chkContractCarOverland.CheckedChanged += new System.EventHandler(this.chkContractCarOverland_CheckedChanged);
            // 
            // chkContractCarShortest
            // 
            this.chkContractCarShortest.AutoSize = true;
            this.chkContractCarShortest.Location = new System.Drawing.Point(9, 42);
            this.chkContractCarShortest.Name = "chkContractCarShortest";
            this.chkContractCarShortest.Size = new System.Drawing.Size(134, 17);
            this.chkContractCarShortest.TabIndex = 33;
            this.chkContractCarShortest.Text = "Fahren, kürzester Weg";
            this.chkContractCarShortest.UseVisualStyleBackColor = true;
            this.chkContractCarShortest.CheckedChanged += new System.EventHandler(this.chkContractCarShortest_CheckedChanged);
            // 
            // chkCyterix
            // 
            this.chkCyterix.Location = new System.Drawing.Point(15, 74);
            this.chkCyterix.Name = "chkCyterix";
            this.chkCyterix.Size = new System.Drawing.Size(70, 55);
            this.chkCyterix.TabIndex = 34;
            this.chkCyterix.Text = "Compile Map (cyterix):";
            this.chkCyterix.UseVisualStyleBackColor = true;
            this.chkCyterix.CheckedChanged += new System.EventHandler(this.chkCyterix_CheckedChanged);
            // 
            // chkQmr
            // 
            this.chkQmr.Location = new System.Drawing.Point(15, 327);
            this.chkQmr.Name = "chkQmr";
            this.chkQmr.Size = new System.Drawing.Size(84, 50);
            this.chkQmr.TabIndex = 35;
            this.chkQmr.Text = "Compile Routing (qmr):";
            this.chkQmr.UseVisualStyleBackColor = true;
            this.chkQmr.CheckedChanged += new System.EventHandler(this.chkQmr_CheckedChanged);
            // 
            // grpCyterix
            // 
            this.grpCyterix.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpCyterix.Controls.Add(this.txtInfo);
            this.grpCyterix.Controls.Add(this.lstTagmapping);
            this.grpCyterix.Controls.Add(this.lblRenderthemeinfo);
            this.grpCyterix.Controls.Add(this.lblTagmappinginfo);
            this.grpCyterix.Controls.Add(this.lstRenderthemes);
            this.grpCyterix.Controls.Add(this.label7);
            this.grpCyterix.Controls.Add(this.label6);
            this.grpCyterix.Controls.Add(this.label2);
            this.grpCyterix.Enabled = false;
            this.grpCyterix.Location = new System.Drawing.Point(105, 74);
            this.grpCyterix.Name = "grpCyterix";
            this.grpCyterix.Size = new System.Drawing.Size(515, 244);
            this.grpCyterix.TabIndex = 36;
            this.grpCyterix.TabStop = false;
            this.grpCyterix.Text = "Map parameter";
            // 
            // lstTagmapping
            // 
            this.lstTagmapping.FormattingEnabled = true;
            this.lstTagmapping.Location = new System.Drawing.Point(97, 112);
            this.lstTagmapping.Name = "lstTagmapping";
            this.lstTagmapping.ScrollAlwaysVisible = true;
            this.lstTagmapping.Size = new System.Drawing.Size(239, 56);
            this.lstTagmapping.Sorted = true;
            this.lstTagmapping.TabIndex = 33;
            // 
            // lblRenderthemeinfo
            // 
            this.lblRenderthemeinfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblRenderthemeinfo.Location = new System.Drawing.Point(345, 174);
            this.lblRenderthemeinfo.Name = "lblRenderthemeinfo";
            this.lblRenderthemeinfo.Size = new System.Drawing.Size(164, 64);
            this.lblRenderthemeinfo.TabIndex = 17;
            this.lblRenderthemeinfo.Text = "info";
            // 
            // lblTagmappinginfo
            // 
            this.lblTagmappinginfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTagmappinginfo.Location = new System.Drawing.Point(342, 112);
            this.lblTagmappinginfo.Name = "lblTagmappinginfo";
            this.lblTagmappinginfo.Size = new System.Drawing.Size(167, 56);
            this.lblTagmappinginfo.TabIndex = 16;
            this.lblTagmappinginfo.Text = "info";
            // 
            // lstRenderthemes
            // 
            this.lstRenderthemes.FormattingEnabled = true;
            this.lstRenderthemes.Location = new System.Drawing.Point(97, 174);
            this.lstRenderthemes.Name = "lstRenderthemes";
            this.lstRenderthemes.ScrollAlwaysVisible = true;
            this.lstRenderthemes.Size = new System.Drawing.Size(239, 64);
            this.lstRenderthemes.Sorted = true;
            this.lstRenderthemes.TabIndex = 15;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(6, 174);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(85, 13);
            this.label7.TabIndex = 13;
            this.label7.Text = "Rendertheme(s):";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(6, 112);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(69, 13);
            this.label6.TabIndex = 12;
            this.label6.Text = "Tagmapping:";
            // 
            // grpQmr
            // 
            this.grpQmr.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpQmr.Controls.Add(this.chkContractBicycle);
            this.grpQmr.Controls.Add(this.chkContractCar);
            this.grpQmr.Controls.Add(this.chkContractPedestrian);
            this.grpQmr.Controls.Add(this.chkContractCarOverland);
            this.grpQmr.Controls.Add(this.chkContractCarShortest);
            this.grpQmr.Enabled = false;
            this.grpQmr.Location = new System.Drawing.Point(105, 324);
            this.grpQmr.Name = "grpQmr";
            this.grpQmr.Size = new System.Drawing.Size(515, 67);
            this.grpQmr.TabIndex = 37;
            this.grpQmr.TabStop = false;
            this.grpQmr.Text = "Routing Parameter";
            // 
            // btnStart
            // 
            this.btnStart.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnStart.Location = new System.Drawing.Point(500, 38);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new System.Drawing.Size(54, 23);
            this.btnStart.TabIndex = 38;
            this.btnStart.Text = "Start";
            this.btnStart.UseVisualStyleBackColor = true;
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            // 
            // chkQmp
            // 
            this.chkQmp.Location = new System.Drawing.Point(15, 167);
            this.chkQmp.Name = "chkQmp";
            this.chkQmp.Size = new System.Drawing.Size(84, 50);
            this.chkQmp.TabIndex = 39;
            this.chkQmp.Text = "Create Package (qmp)";
            this.chkQmp.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.Enabled = false;
            this.btnCancel.Location = new System.Drawing.Point(560, 38);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(60, 23);
            this.btnCancel.TabIndex = 40;
            this.btnCancel.Text = "Cancel...";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // txtModuleID
            // 
            this.txtModuleID.Location = new System.Drawing.Point(414, 40);
            this.txtModuleID.Name = "txtModuleID";
            this.txtModuleID.Size = new System.Drawing.Size(64, 20);
            this.txtModuleID.TabIndex = 41;
            this.txtModuleID.Text = "V13002";
            this.txtModuleID.Visible = false;
            // 
            // lblModuleID
            // 
            this.lblModuleID.AutoSize = true;
            this.lblModuleID.Location = new System.Drawing.Point(352, 43);
            this.lblModuleID.Name = "lblModuleID";
            this.lblModuleID.Size = new System.Drawing.Size(56, 13);
            this.lblModuleID.TabIndex = 42;
            this.lblModuleID.Text = "ModuleID:";
            this.lblModuleID.Visible = false;
            // 
            // txtInfo
            // 
            this.txtInfo.AllowDrop = true;
            this.txtInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtInfo.Location = new System.Drawing.Point(97, 19);
            this.txtInfo.Multiline = true;
            this.txtInfo.Name = "txtInfo";
            this.txtInfo.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtInfo.Size = new System.Drawing.Size(412, 87);
            this.txtInfo.TabIndex = 34;
            this.txtInfo.WordWrap = false;
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(632, 725);
            this.Controls.Add(this.lblModuleID);
            this.Controls.Add(this.txtModuleID);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.chkQmp);
            this.Controls.Add(this.btnStart);
            this.Controls.Add(this.chkCyterix);
            this.Controls.Add(this.grpQmr);
            this.Controls.Add(this.grpCyterix);
            this.Controls.Add(this.chkQmr);
            this.Controls.Add(this.txtProgress);
            this.Controls.Add(this.lblProgress);
            this.Controls.Add(this.btnAdd);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.lblSourcefiles);
            this.Controls.Add(this.txtFiles);
            this.Controls.Add(this.txtName);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtStatus);
            this.Controls.Add(this.menuStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "frmMain";
            this.Text = "Cyterix/Qmr-compiler";
            this.Shown += new System.EventHandler(this.frmMain_Shown);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.grpCyterix.ResumeLayout(false);
            this.grpCyterix.PerformLayout();
            this.grpQmr.ResumeLayout(false);
            this.grpQmr.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private CheckedListBox lstRenderthemes;
        private Label lblTagmappinginfo;
        private Label lblRenderthemeinfo;
        private GroupBox grpCyterix;
        private GroupBox grpQmr;
        private Label label7;
        private Label label6;
        private ListBox lstTagmapping;
        private CheckBox chkCyterix;
        private CheckBox chkQmr;
        private CheckBox chkContractBicycle;
        private CheckBox chkContractCar;
        private CheckBox chkContractPedestrian;
        private CheckBox chkContractCarOverland;
        private CheckBox chkContractCarShortest;
        private Button btnStart;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem startCompileToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem2;
        private ToolStripMenuItem endToolStripMenuItem;
        private ToolStripMenuItem optionsToolStripMenuItem;
        private ToolStripMenuItem addLandpolygonsToolStripMenuItem;
        private ToolStripMenuItem labelLanguagesToolStripMenuItem;
        private ToolStripMenuItem defaultnameToolStripMenuItem;
        private ToolStripMenuItem dEnamedeToolStripMenuItem;
        private ToolStripMenuItem eNnameenToolStripMenuItem;
        private CheckBox chkQmp;
        private ToolStripMenuItem changeOutputFolderToolStripMenuItem;
        private Button btnCancel;
        private TextBox txtModuleID;
        private Label lblModuleID;
        private TextBox txtInfo;
    }
}
