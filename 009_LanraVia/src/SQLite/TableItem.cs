namespace SQLite
{
	/// <summary>A row of sqlite_master for a table (GetTables).</summary>
	public class TableItem
	{
		public string name { get; set; }
	}
}
