/*
 * Represents a single project entry as a mark with its own view model and IDbOperations. Save
 * stores the entry through the view model, and does nothing when there is none. GetOriginalItem
 * resolves the entry's relative UID into the mark it refers to. When that mark cannot be created,
 * it returns a placeholder built from a copy of the entry.
 */
using System;

using LanraVia.Maps;
using System.IO;
using LanraVia.Localization;

namespace LanraVia.Db
{
    public class ProjectItemEx : IMarkEx, IComparable
    {
        IDbOperations _dbOperations;

        public ProjectItemEx(ProjectItem projectitem, ViewModel viewmodel, IDbOperations dboperations)
        {
            Mark = projectitem;
            Viewmodel = viewmodel;
            _dbOperations = dboperations;
        }

        public EnumsConsts.eDatatypes Datatype
        {
            get { return EnumsConsts.eDatatypes.ProjectItem; }
        }

        public void Save(bool full_save)
        {
            if (Viewmodel == null)
                return;
            Viewmodel.SaveMark(Mark);
        }

        /// <summary>
        /// On success, the found mark's Source is overwritten with the relative UID string. On
        /// failure, the error text from CreateFromUid is discarded.
        /// </summary>
        public IMarkEx GetOriginalItem()
        {
            ProjectItem projectitem = Mark as ProjectItem;
            UID uid = UID.Create(projectitem.RelativeUid, _dbOperations);
            string error;
            var item = _dbOperations.CreateFromUid(uid, out error);
            if (item != null)
            {
                item.Mark.Source = projectitem.RelativeUid;
                return item;
            }
            else
            {
                // The placeholder is a clone with " not found" added to its name. It has no view
                // model, so its Save does nothing and it reports itself as writable.
                ProjectItem new_projectitem = projectitem.Clone as ProjectItem;
                new_projectitem.Name = new_projectitem.Name + " not found";
                return new ProjectItemEx(new_projectitem, null, null);
            }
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

        public LanraVia.Geo.Segments Track { get;  set; }

        public LanraVia.Geo.LocationArea BoundingBox { get; }

        public LanraVia.Geo.Coordinate Startpoint { get; }

        public LanraVia.Cyterix.VectorMap VectorMap { get;  set; }

        public bool Hidden { get;  set; }
        public string Name2 { get;  set; }
        public bool NeedRecalc { get;  set; }
        public long ID { get;  set; }

        public LanraVia.Geo.LocationVector Vector { get;  set; }

        public IMarkEx Clone
        {
            get;
        }

        public MouseHit MouseHit
        {
            get; set;
        }

        public void SetVectorStart(Geo.Coordinate coo)
        {
        }
        #endregion

        public override string ToString()
        {
            return Mark.Name;
        }
        public int CompareTo(object obj)
        {
            // Orders by Mark.Name; the other object must be an IMarkEx.
            return this.Mark.Name.CompareTo((obj as IMarkEx).Mark.Name);
        }

    }
}
