namespace Zennetia.SyraLor.Routing.LinkEdit {
    using System;
    using System.Collections.Generic;
    using Zennetia.SyraLor.Transactional;
    
    /// <summary>
    ///  Representation of a LinkEdit database.
    ///  It is organized such that it is possible to query and update linkedits.
    /// </summary>
    public class LinkEditDatabase : IDisposable {
        internal TransactionalRepository Repository;
        Table table;
        Index priority_index;
        bool disposed;
        /// <summary>
        /// Required schema. An existing file is accepted only if each of these fields has exactly
        /// this type.
        /// </summary>
        private static Dictionary<String, DataType> fields = new Dictionary<String, DataType> {
            {"priority", DataType.Integer},
            {"type", DataType.String},
            {"selection", DataType.String},
            {"speed", DataType.Integer}
        };
        
        /// <summary>
        ///  Create a LinkEdit database in memory
        /// </summary>
        public LinkEditDatabase() : this(":memory:") {
        }
        
        /// <summary>
        ///  Open a LinkEdit database
        ///  Will create a new database if it doesn't yet exist
        /// <param name="databaseFilename">The filename of the database</param>
        /// </summary>
        public LinkEditDatabase(string databaseFilename) {
            // A transaction is always open while the database is in use. It begins here, and
            // CommitChanges and DiscardChanges start a new one right away.
            this.Repository = new TransactionalRepository(databaseFilename, true, System.IO.FileAccess.ReadWrite);
            DatabaseName = databaseFilename;
            try {
                Repository.BeginTransaction();
                if (!this.Repository.Tables.TryGetTable("linkedits", out table)) {
                    table = this.Repository.CreateTable("linkedits");
                    foreach (var field in fields) {
                        table.AddField(field.Key, field.Value);
                    }
                    // The priority index is created only together with a new table. An existing
                    // database must already contain it.
                    priority_index = table.CreateIndex("linkedits_priority_idx", new IndexColumn("priority"));
                }
                else {
                    foreach (KeyValuePair<string,DataType> field in fields) {
                        if (table.Fields[field.Key] != field.Value)
                            throw new ArgumentException(databaseFilename + " is not a valid LinkEdit database");
                    }
                    if (!this.Repository.Indexes.TryGetIndex("linkedits_priority_idx", out priority_index))
                        throw new ArgumentException(databaseFilename + " is not a valid LinkEdit database");
                }
            }
            catch {
                // If validation or creation fails, the repository is released before rethrowing,
                // so a rejected file is not left open.
                Repository.Dispose();
                throw;
            }
        }
        
        //Finaliser
        ~LinkEditDatabase() {
            Dispose(false);
        }
        
        
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        
        public String DatabaseName { get; private set; }
        
        protected virtual void Dispose(bool disposing) {
            if (disposed) return;
            if (disposing) {
                // Disposing aborts the open transaction, so any uncommitted edits are lost. The
                // finalizer path does not touch the repository.
                Repository.AbortTransaction();
                Repository.Dispose();
            }
            disposed = true;
        }

        /// <summary>
        ///  Commit any changes made to the database since the last commit or
        ///  since the database was opened
        /// </summary>
        public void CommitChanges() {
            try {
                Repository.EndTransaction();
            }
            finally {
                // A new transaction begins even if the commit throws, which keeps one transaction
                // always open.
                Repository.BeginTransaction();
            }
        }
        
        /// <summary>
        ///  Discard any changes made to the database since the last commit or
        ///  since the database was opened
        /// </summary>
        public void DiscardChanges() {
            try {
                Repository.AbortTransaction();
            }
            finally {
                Repository.BeginTransaction();
            }
        }

        private LinkEdit convert(Record record) {
            return new LinkEdit(table, record);
        }
        
        ///<summary>
        /// Create and insert a new LinkEdit entry.
        /// Call .CommitChanges() to store the LinkEdit in the database.
        ///</summary>
        public LinkEdit CreateLinkEdit(ILinkEditSelection selection, int speed, SpeedUnit unit) {
            var record = table.CreateRecord();
            // A new edit ranks one above the current highest priority. Deletes leave gaps that are
            // never reused. The maximum is unboxed as long and then narrowed to int.
            int priority = (int)(long)table.Max("priority")+1;
            var editLink = new LinkEdit(table, record, priority, selection, speed, unit);
            // The record is inserted only after LinkEdit has filled its fields.
            table.Insert(record);
            return editLink;
        }

        /// <summary>
        /// Returns all link edits.
        /// </summary>
        public LinkEdit[] GetLinkEdits() {
            var linkEdits = new List<Record>(table.QueryAll()).ConvertAll<LinkEdit>(convert);
            return linkEdits.ToArray();
        }

        /// <summary>
        /// Update a link edit that has been edited. Call .CommitChanges() to store the update in the database.
        /// </summary>
        public void UpdateLinkEdit(LinkEdit edit) {
            table.Update(edit.Record);
        }
        
        /// <summary>
        /// Discard changes made to a link edit to revert back to the version stored in the LinkEditDatabase.
        /// </summary>
        public void DiscardLinkEditChanges(LinkEdit edit) {
            // Re-reads the record by its Id and replaces the edit's in-memory copy. The Id must
            // fit in an int.
            edit.Record = table.ReadRecord((int)edit.Record.Id.Value);
        }
        
        /// <summary>
        /// Deletes a link edit from the database. Call .CommitChanges() to perform the action. Priorities for other link edits will remain unchanged.
        /// </summary>
        public void DeleteLinkEdit(LinkEdit edit) {
            table.Delete(new Record[]{edit.Record});
        }

        public CompiledLinkEdits Compile() {
            // Compiles from the whole repository rather than from this table object.
            return CompiledLinkEdits.LoadFromRepository(Repository);
        }
    }
}
