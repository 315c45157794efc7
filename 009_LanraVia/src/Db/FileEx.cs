/*
 * Represents a database file as a mark, reported as a cloud file when its FileItem has an external
 * data provider. The static Create methods build a one-item Selection in two ways: from a path,
 * opening the database through IDbOperations, or from an already open view model. Renaming,
 * copying, moving and the read-only flag all work on Mark.Source through IDbOperations.
 * ReadFileAsBytes fills Data and Filename, and WriteBytesToFile later writes those bytes into
 * another folder, so the two calls run in that order.
 */
using System;

using LanraVia.Maps;
using System.IO;
using LanraVia.Localization;

namespace LanraVia.Db
{
    public class FileEx : IMarkEx, IComparable
    {
        IDbOperations _dbOperations;

        public static Selection Create(string file, IDbOperations dboperations)
        {
            // The ViewModel returned by OpenDatabase becomes this item's Viewmodel.
            FileEx new_item = new FileEx((new FileItem
            {
                Source = file
            }), 
            dboperations.OpenDatabase(file, false, EnumsConsts.eDatatypes.None, true), dboperations);

            return new Selection { new_item };

        }
        /// <summary>
        /// Items built here get a null IDbOperations, so members that call _dbOperations need an
        /// instance made by the path overload.
        /// </summary>
        public static Selection Create(ViewModel viewmodel)
        {
            FileEx new_item = new FileEx((new FileItem
            {
                Source = viewmodel.Path,
                Name = viewmodel.Name,
                Properties = new LanraVia.Files.FileProperties(viewmodel.Path)
            }), 
            viewmodel, 
            null);

            return new Selection { new_item };

        }

        public IMark Mark { get;  set;  }
        public FileEx(FileItem file, ViewModel viewmodel, IDbOperations dboperations)
        {
            Mark = file;
            Viewmodel = viewmodel;
            _dbOperations = dboperations;
        }
        public EnumsConsts.eDatatypes Datatype
        {
            get
            {
                if ((Mark as FileItem).ExternalDataProvider != null)
                    return EnumsConsts.eDatatypes.CloudFile;
                else
                    return EnumsConsts.eDatatypes.Database;
            }
        }

        public IMarkEx ParentFolder
        {
            // A new FolderEx is built on each read. It shares this item's IDbOperations and points
            // at the directory that holds the file.
            get { return new FolderEx(new FolderItem() { Source = Path.GetDirectoryName(Mark.Source) }, _dbOperations); }
        }

        public void CopyMoveFile(string newpathname, bool movefile)
        {
            _dbOperations.CopyDb(Mark.Source, newpathname, movefile);
        }

        /// <summary>
        /// Renames the database to match Mark.Name and keeps the current extension. For example,
        /// Source "C:\data\old.db" with Name "new" gives "C:\data\new.db". The comparison is
        /// ordinal, so a change in letter case alone also triggers the move. Source is updated only
        /// when CopyDb reports success.
        /// </summary>
        public void Save(bool full_save)
        {
            string folder = Path.GetDirectoryName(Mark.Source);
            string currentExtension = Path.GetExtension(Mark.Source);
            string newName = Path.Combine(folder, Mark.Name + currentExtension);
            if (Mark.Source != newName)
            {
                if (_dbOperations.CopyDb(Mark.Source, newName, true))
                    Mark.Source = newName;
            }
        }

        public void SetReadonly(bool read_only)
        {
            // The cached properties are updated first, then the file itself through IDbOperations.
            if ((Mark as FileItem).Properties != null)
                (Mark as FileItem).Properties.ReadOnly = read_only;
            _dbOperations.SetReadonly(Mark.Source, read_only);
        }
        public bool IsReadOnly
        {
            get
            {
                // A file whose properties are unknown counts as read-only.
                return (Mark as FileItem).Properties == null || (Mark as FileItem).Properties.ReadOnly;
            }
        }

        public byte[] Data { get; set; }
        public string Filename { get; set; }

        public void ReadFileAsBytes()
        {
            try
            {
                // A missing Properties object gives a null path, and File.Exists then returns
                // false, so nothing is read.
                string infile = (Mark as FileItem).Properties?.LocalPathFile;
                if (File.Exists(infile))
                {
                    // After a successful read, the view model's connection has been disposed.
                    this.Viewmodel.GetConenction().Dispose();
                    this.Filename = Path.GetFileName(infile);
                    Data = File.ReadAllBytes(infile);
                }
            }
            catch (Exception )
            {
                throw;
            }
        }
        public string WriteBytesToFile(string infolder)
        {
            try
            {
                // Only the file-name part of Filename is used, so the bytes always land directly
                // inside infolder.
                string filename = Path.GetFileName(this.Filename);
                string infile = Path.Combine(infolder, filename);
                // An existing target is never overwritten. The message joins the localized text
                // and the file name on two lines.
                if (File.Exists(infile))
                    throw (new Exception(AppResources.MessageFileExists + "\n" + filename));
                File.WriteAllBytes(infile, Data);
                return infile;
            }
            catch (Exception)
            {
                throw;
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        public ViewModel Viewmodel { get;  set; }
        [Newtonsoft.Json.JsonIgnore]
        public LanraVia.Geo.Segments Track { get;  set; }
        [Newtonsoft.Json.JsonIgnore]
        public LanraVia.Geo.LocationArea BoundingBox { get; }
        [Newtonsoft.Json.JsonIgnore]
        public LanraVia.Cyterix.VectorMap VectorMap { get;  set; }
        [Newtonsoft.Json.JsonIgnore]
        public bool Hidden { get;  set; }
        [Newtonsoft.Json.JsonIgnore]
        public string Name2 { get;  set; }
        [Newtonsoft.Json.JsonIgnore]
        public bool NeedRecalc { get;  set; }
        [Newtonsoft.Json.JsonIgnore]
        public long ID { get;  set; }
        [Newtonsoft.Json.JsonIgnore]
        public LanraVia.Geo.LocationVector Vector { get;  set; }
        [Newtonsoft.Json.JsonIgnore]
        public MouseHit MouseHit { get;  set; }

        public IMarkEx Clone
        {
            get;
        }

        public LanraVia.Geo.Coordinate Startpoint
        {
            get { return null; }
        }
        public void SetVectorStart(Geo.Coordinate coo)
        {
        }
        public override string ToString()
        {
            return Mark.Name;
        }
        public int CompareTo(object obj)
        {
            // Orders by Mark.Name. The other object must be an IMarkEx.
            return this.Mark.Name.CompareTo((obj as IMarkEx).Mark.Name);
        }
    }
}
