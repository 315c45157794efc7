namespace LanraVia.Db
{
    /// <summary>
    /// Für FileManager: Ordner 
    /// </summary>
    public class FolderItem : FileItem
    {
        [SQLite.Ignore]
        public Connection Connection { get; set; }
    }
    
}
