/*
 * Represents a project as a mark that owns a list of ProjectItem entries. Each entry points to
 * another item by a relative UID, carries a map-window index and is flagged as main map, cursor or
 * normal mark. Add turns a selection into entries. GetMarks resolves the entries of one map window
 * back into marks through IDbOperations.CreateFromUid and gathers failures in LoadError. Save
 * writes the project record first and then replaces all of its stored entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using LanraVia.Maps;
using System.IO;
using LanraVia.Localization;
using LanraVia.Cyterix;
using LanraVia.Geo;

namespace LanraVia.Db
{
    public class ProjectEx : IMarkEx, IComparable
    {
        #region saving data
        IDbOperations _dbOperations;

        public List<ProjectItem> ProjectItems { get; set; }
        #endregion

        public ProjectEx(Project project, ViewModel viewmodel, List<ProjectItem> items, IDbOperations dboperations)
        {
            Mark = project;
            Viewmodel = viewmodel;
            ProjectItems = items;
            _dbOperations = dboperations;

            if (Mark.Id == 0)
                ID = DbExtensions.NewRandomID;

        }
        /// <summary>
        /// Entries are loaded from the view model only when one is given. With a null view model,
        /// ProjectItems and _dbOperations both stay null.
        /// </summary>
        public ProjectEx(Project project, ViewModel viewmodel, IDbOperations dboperations)
        {
            Mark = project;

            if (viewmodel != null)
            {
                Viewmodel = viewmodel;
                _dbOperations = dboperations;
                ProjectItems = Viewmodel.GetProjectItems(project, null, null).ToList();
            }
        }

        /// <summary>
        /// Each item is stored as a relative UID and its visibility. Its other fields keep their defaults.
        /// </summary>
        public void Add(Selection selection)
        {
            // Needs ProjectItems and _dbOperations to be set. The map-window index and the
            // main-map, cursor and normal-mark flags keep their defaults.
            foreach (var item in selection)
            {
                UID uid = UID.Create(item);
                ProjectItem projectitem = new ProjectItem()
                {
                    RelativeUid = uid.ToStringRelativePath(_dbOperations),
                    Visible = !item.Hidden,
                };

                ProjectItems.Add(projectitem);
            }
        }

        public List<int> GetMapwindows()
        {
            // Distinct keeps the order of first appearance, so windows are listed in the order
            // their first entry occurs.
            return ProjectItems.Select((p) => p.MapwindowIndex).Distinct().ToList();
        }
        public ProjectItem GetMainMap(int mapwindowidx)
        {
            // Returns the first matching entry, or null when the window has no main map.
            return ProjectItems.FirstOrDefault((p) => p.IsMainmap && p.MapwindowIndex == mapwindowidx);
        }
        public ProjectItem GetCursor(int mapwindowidx)
        {
            return ProjectItems.FirstOrDefault((p) => p.IsCursor && p.MapwindowIndex == mapwindowidx);
        }
        public string LoadError { get; private set; }

        /// <summary>
        /// LoadError is cleared first, so it describes only this call. Layers are numbered from 1,
        /// and only for entries that resolve. For example, entries A, B (missing) and C give A
        /// layer 1 and C layer 2.
        /// </summary>
        public Selection GetMarks(int mapwindowidx)
        {
            LoadError = string.Empty;
            int layer = 0;
            Selection selection = new Selection();
            foreach (var projectitem in ProjectItems.Where((p) => p.IsNormalMark && p.MapwindowIndex == mapwindowidx))
            {
                var item = GetOriginalItem(projectitem);
                if (item != null)
                {
                    item.Mark.Layer = ++layer;
                    selection.Add(item);
                }
            }
            return selection;
        }

        public IMarkEx GetOriginalItem(ProjectItem projectitem)
        {
            UID uid = UID.Create(projectitem.RelativeUid, _dbOperations);
            string error;
            var item = _dbOperations.CreateFromUid(uid, out error);
            if (item!=null)
            {
                // The resolved mark is hidden when the entry is stored as not visible.
                item.Hidden = !projectitem.Visible;
                return item;
            }
            else if (!string.IsNullOrEmpty(error))
            {
                // The first error adds a header that names the project. Each failure then adds a
                // line in the form "- <relative uid>: <error>". A null item with an empty error
                // leaves LoadError unchanged.
                if(string.IsNullOrEmpty(LoadError))
                {
                    LoadError = string.Format(AppResources.ProjectLoadError, this.Mark.Name) + "\n";
                }
                LoadError = LoadError + "\n- " + projectitem.RelativeUid + ": " + error;
            }
            return null;
        }


        public EnumsConsts.eDatatypes Datatype
        {
            get { return EnumsConsts.eDatatypes.Project; }
        }

        /// <summary>
        /// Skipped without a view model or while IdCat is 0. The id returned by SaveMark becomes
        /// the parent of every entry, and the Mark.Id check runs after SaveMark.
        /// </summary>
        public void Save(bool full_save)
        {
            if (Viewmodel == null)
                return;
            if (Mark.IdCat == 0)
                return;
            int id = Viewmodel.SaveMark(Mark);

            if (Mark.Id != 0)               // Datensätze löschen, Projektsätze der neuen Einträge speichern
                Viewmodel.DeleteProjectItems(Mark.Id, DeleteMode.Delete);

            int pos = 0;
            foreach(var pi in ProjectItems)
            {
                // Entries are renumbered 1..n in list order. Resetting Id to 0 stores each one as
                // a new record, replacing the rows deleted above.
                pi.Pos = ++pos;
                pi.Id = 0;
                pi.IdParent = id;
                Viewmodel.SavePoint(pi);
            }
        }

        
        public static ProjectEx CreateNewProject(Selection source_selection, Selection dest_selection)
        {
            string project_file = source_selection.Select((s) => s.Mark.Source).Distinct().Where((s) => !string.IsNullOrEmpty(s)).FirstOrDefault();
            if(project_file==null)
            {
                string visible_text = source_selection.ToString();
            }
            return null;
        }

        public IMark Mark { get;  set;  }

        #region IMarkEx
        public ViewModel Viewmodel { get; set; }

        public bool IsReadOnly
        {
            get
            {
                if (Viewmodel == null)
                    return false;
                return Viewmodel.IsReadOnly;
            }
        }

        public Segments Track { get; set; }

        public LocationArea BoundingBox { get; }

        public Coordinate Startpoint { get; }

        public VectorMap VectorMap { get; set; }

        public bool Hidden { get; set; }
        public string Name2 { get; set; }
        public bool NeedRecalc { get; set; }
        public long ID { get; set; }

        public LocationVector Vector { get; set; }

        public IMarkEx Clone
        {
            get
            {
                // Each entry is cloned, so changes to the copy's list and entries do not reach
                // this project.
                List<ProjectItem> items = new List<ProjectItem>();
                foreach(var  item in this.ProjectItems)
                {
                    items.Add(item.Clone as ProjectItem);
                }
                // Goes through the constructor that assigns a random ID when the cloned project's
                // Id is 0.
                return new ProjectEx(Mark.Clone as Project, this.Viewmodel, items, _dbOperations);
            }
        }

        public MouseHit MouseHit
        {
            get; set;
        }

        public void SetVectorStart(Coordinate coo)
        {
        }
        #endregion

        public override string ToString()
        {
            return Mark.Name;
        }
        public int CompareTo(object obj)
        {
            return this.Mark.Name.CompareTo((obj as IMarkEx).Mark.Name);
        }
    }
}
