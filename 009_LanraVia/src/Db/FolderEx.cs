/*
 * Represents a file-system folder as a mark, built from its path and an IDbOperations instance.
 * ParentFolder walks one level up by creating a new FolderEx. CopyMoveFiles sends each selected
 * item's source file into this folder through IDbOperations.CopyDb. Save changes only the folder
 * path held in Mark.Source.
 */
using System;
using System.Threading.Tasks;

using LanraVia.Maps;
using System.IO;
using LanraVia.Localization;


namespace LanraVia.Db
{
    public class FolderEx : IMarkEx, IComparable
    {
        IDbOperations _dbOperations;


        public static Selection Create(string path, IDbOperations dboperations)
        {
            return new Selection { new FolderEx(new FolderItem(){Source = path}, dboperations) };
        }

        public FolderEx(FolderItem folder, IDbOperations dboperations)
        {
            _dbOperations = dboperations;
            Mark = folder;
        }

        public virtual EnumsConsts.eDatatypes Datatype
        {
            get { return EnumsConsts.eDatatypes.Folder; }
        }

        public IMarkEx ParentFolder
        {
            // A new wrapper is created on each read, and it shares this folder's IDbOperations.
            get { return new FolderEx(new FolderItem() { Source = Path.GetDirectoryName(Mark.Source) }, _dbOperations); }
        }

        /// <summary>
        /// Copies or moves each selected file into this folder, keeping its name and extension.
        /// With duplicate, the localized duplicate text is added after the name. An item with an
        /// empty source is skipped, and later items are still copied.
        /// </summary>
        public async Task CopyMoveFiles(Selection source_selection, bool movefile, bool duplicate)
        {
            string to_folder = Mark.Source;
            foreach(var file in source_selection)
            {
                string from_file = file.Mark.Source;
                if (string.IsNullOrEmpty(from_file))
                    continue;
                string name_without_ext = Path.GetFileNameWithoutExtension(from_file);
                string extension = Path.GetExtension(from_file);
                if(duplicate)
                {
                    // For example, "trip.db" with duplicate set becomes "trip <TextDuplicate>.db"
                    // in the target folder.
                    name_without_ext = name_without_ext + " " + AppResources.TextDuplicate;
                }
                string to_file = Path.Combine(to_folder, name_without_ext + extension);

                // The result of CopyDb is not checked. The method awaits nothing, so the whole
                // loop finishes before the returned task completes.
                _dbOperations.CopyDb(from_file, to_file, movefile);
            }
        }

        /// <summary>
        /// Builds the new path from the parent directory and Mark.Name. It returns early when
        /// Extensions.EqualCaseInvariant matches that path with the current Source. Only
        /// Mark.Source is assigned here; this method itself performs no file-system rename.
        /// </summary>
        public void Save(bool full_save)
        {
            string newname = Path.Combine(Path.GetDirectoryName(Mark.Source), Mark.Name);
            if (Extensions.EqualCaseInvariant(newname, Mark.Source))
                return;
            try
            {
                Mark.Source = newname;
            }
            catch(Exception)
            {
                throw;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                // Folders always report themselves as writable.
                return false;
            }
        }

        public IMark Mark { get; set; }

        public ViewModel Viewmodel { get;  set; }
        public LanraVia.Geo.Segments Track { get; set; }
        public LanraVia.Geo.LocationArea BoundingBox { get; }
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

        public LanraVia.Geo.Coordinate Startpoint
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
        public override string ToString()
        {
            return this.Mark.Name;
        }
        public int CompareTo(object obj)
        {
            return this.Mark.Name.CompareTo((obj as IMarkEx).Mark.Name);
        }

    }
}
