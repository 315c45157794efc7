/*
 * Wraps one SQLite table: it parses the table's declaration into a map of lower-case field names
 * to DataType, and generates the SQL for indexes, inserts, updates, selects, aggregates and
 * deletes from that map. A LatLon field is stored as two columns, name_x and name_y, with no
 * column of its own. A Polygon field is stored as its own column plus four bounding-box columns.
 * The prepared insert and update statements list every stored column, so they are rebuilt whenever
 * the field map changes. Reads go through per-field column handlers that know their result
 * ordinals, and all reads and writes except schema changes require an open repository transaction.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Geometry;
using Zennetia.SyraLor.Util;
using Zennetia.SyraLor.Database;
using Support;

namespace Zennetia.SyraLor.Transactional
{
    using Polygon = Zennetia.SyraLor.Geometry.Polygon;
	/// <summary>
	/// Equivalent to SQL Table
	/// </summary>
	public class Table : IDisposable
	{
		/// <summary>
		/// Bare table name, spliced directly into every generated statement.
		/// </summary>
		private readonly string _tableName;
		/// <summary>
		/// Logical fields keyed by lower-case name; derived columns such as _minx or _y never
		/// appear here, and TEXT columns are recorded as String.
		/// </summary>
		private readonly Dictionary<string, DataType> _fields;
		/// <summary>
		/// Indexes added through RegisterIndex, keyed by the name the caller passes.
		/// </summary>
		private readonly Dictionary<string, Index> _indexes;
		private readonly TransactionalRepository _repository;
		private bool _disposed;

		/// <summary>
		/// Reusable INSERT and UPDATE statements whose parameters are named after the columns;
		/// EnsurePrepared and EnsureUpdatePrepared replace them after every field change.
		/// </summary>
		private PreparedStatement _insert;
		private PreparedStatement _update;

		/// <summary>
		/// Accepts "(id INTEGER PRIMARY KEY, name type, ...)" and captures each name/type pair in
		/// order; the pattern is not anchored, so it may match inside a longer definition string.
		/// </summary>
		private static Regex _tableDeclarationSyntax = new Regex(@"\(id INTEGER PRIMARY KEY(\s*,\s*(?<column>(?<name>[a-z0-9_]+)\s+(?<type>[a-z0-9_]+)))*\)",
																 RegexOptions.Compiled | RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);

		/// <summary>
		/// The definition must list a Polygon column followed by its four bounding-box columns, and
		/// a LatLon as name_x then name_y, because the loop skips captures by those counts.
		/// </summary>
		internal Table(TransactionalRepository repository, string name, string definition)
		{
			_tableName = name;
			_repository = repository;

			var match = _tableDeclarationSyntax.Match(definition);
			if(!match.Success)
			{
				throw new InvalidSchemaException("Malformed table schema. A correct table schema is of the form: \"(id INTEGER PRIMARY KEY, x INTEGER, y INTEGER)\".");
			}

			_indexes = new Dictionary<string, Index>();
			_fields = new Dictionary<string, DataType>();
			for (int i = 0; i < match.Groups["name"].Captures.Count; i++)
			{
				// Captures of the name and type groups line up by index, so capture i of each
				// belongs to the same column.
				var type = GetDataType(match.Groups["type"].Captures[i].Value);
				var colName = match.Groups["name"].Captures[i].Value.ToLower();
				if(type == DataType.LatLon)
				{
					// "pos_x" becomes the field "pos", and the skip below consumes "pos_y".
					if(!colName.EndsWith("_x")) throw new InvalidSchemaException(string.Format("Malformed table schema.  Names of columns of type LatLon must end in _x. See column {0}", colName));
					colName = colName.Substring(0, colName.Length - 2);
				}
				_fields[colName] = type;
				// Example: "(id INTEGER PRIMARY KEY, s Polygon, s_minx Polygon, s_maxx Polygon,
				// s_miny Polygon, s_maxy Polygon, n INTEGER)" yields only s:Polygon and n:Integer.
				if(type == DataType.Polygon) i += 4;
				else if(type == DataType.LatLon) i += 1;
			}
			// Prepares the statements only after the field map is complete, since both statements
			// list its columns.
			EnsurePrepared();
			EnsureUpdatePrepared();
		}
		/// <summary>
		/// Gets the fields within this table.
		/// </summary>
		public Dictionary<string, DataType> Fields
		{
			get { return _fields; }
		}

		/// <summary>
		/// Retrieves indexes on the table
		/// </summary>
		public IndexCollection Indexes
		{
			get
			{
				// Returns a new wrapper on each call, built over the live index dictionary.
				return new IndexCollection(_indexes);
			}
		}
		
		/// <summary>
		/// Maps TEXT (any case) to String; any other name is parsed case-insensitively as a
		/// DataType member, so an unknown type makes Enum.Parse throw.
		/// </summary>
		private static DataType GetDataType(string name)
		{
			if (string.Equals(name, "TEXT", StringComparison.InvariantCultureIgnoreCase))
			{
				return DataType.String;
			}
			return (DataType) Enum.Parse(typeof (DataType), name, true);
		}

		internal string Name
		{
			get { return _tableName; }
		}

		/// <summary>
		/// Creates an index with the specified name on the table, indexing on the specified columns.
		/// </summary>
		/// <param name="idxname">The name of the index to create on the table</param>
		/// <param name="indexColumn">The columns to index</param>
		/// <returns>An index object.</returns>
		public Index CreateIndex(string idxname, params IndexColumn[] indexColumn)
		{
			// May rewrite idxname before it is used in the SQL and the registered name.
			TransactionalRepository.NormalizeTableName(ref idxname);

			string sql = "";
			// GetIndexType also checks that every column exists, so the Create methods below can
			// look fields up without checking.
			switch (GetIndexType(indexColumn))
			{
				case IndexType.BTree:
					sql = CreateBTreeIndex(idxname, indexColumn);
					break;
				case IndexType.RTree:
					sql = CreateRTreeIndex(idxname, indexColumn);
					break;
			}
			_repository.Connection.Execute(sql);
			// Called only after the CREATE statement has executed; a failing statement leaves this
			// and the registration unrun.
			_repository.BumpUserVersion();
			// The object is created and registered under the prefixed name that the generated SQL
			// uses.
			Index newIndex = new Index(_repository, "gbtxi_" + idxname, sql);
			_repository.RegisterIndex("gbtxi_" + idxname, newIndex);
			return newIndex;
		}

		internal void RegisterIndex(string fieldName, Index newIndex)
		{
			_indexes.Add(fieldName, newIndex);
		}

		/// <summary>
		/// The first column decides the kind: a RangedIndexColumn, or a Polygon or LatLon field,
		/// gives an R-tree; any other type gives a B-tree.
		/// </summary>
		private IndexType GetIndexType(IndexColumn[] indexColumn)
		{
			if (indexColumn.Length < 1)
			{
				throw new ArgumentException("An index requires at least one column");
			}


			IndexType idxType;
			DataType type;

			// A ranged column is not looked up here; the loop below still rejects it if its column
			// is missing.
			if (indexColumn[0] is RangedIndexColumn)
			{
				idxType = IndexType.RTree;

			}
			else if (!_fields.TryGetValue(indexColumn[0].ColumnName.ToLower(), out type))
			{
				throw new TableColumnNameException("Column does not exist: " + indexColumn[0].ColumnName);
			}
			else if (type == DataType.Polygon)
			{
				idxType = IndexType.RTree;
			}
			else if (type == DataType.LatLon)
			{
				idxType = IndexType.RTree;
			}
			else
			{
				idxType = IndexType.BTree;
			}

			// Every column, the first one included, must exist and must suit the chosen kind:
			// R-trees reject String, and B-trees reject Polygon and LatLon.
			for (int i = 0; i < indexColumn.Length; i++)
			{
				if (!_fields.TryGetValue(indexColumn[i].ColumnName.ToLower(), out type))
				{
					throw new TableColumnNameException("Column does not exist: " + indexColumn[i].ColumnName);
				}

				if(idxType == IndexType.RTree)
				{
					if (type == DataType.String)
					{
						throw new TableColumnNameException("Spatial indices do not support indexing on strings.");
					}
				}
				else if(IndexType.BTree == idxType && IsGeometryType(type))
				{
					throw new TableColumnNameException("B-Tree indices do not support indexing on geometry.");
				}
			}

			return idxType;
		}

		internal static bool IsGeometryType(DataType type)
		{
			return type == DataType.LatLon || type == DataType.Polygon;
		}

		internal static bool IsOrderableType(DataType type)
		{
			return type == DataType.String || type == DataType.Time || type == DataType.Integer;
		}

		/// <summary>
		/// Produces "CREATE VIRTUAL TABLE gbtxi_&lt;idx&gt; USING rtree(&lt;table&gt;, id" followed
		/// by each column's own clause and ")". The first rtree column is named after the table.
		/// </summary>
		private string CreateRTreeIndex(string idxname, IndexColumn[] indexColumn)
		{
			StringBuilder sb = new StringBuilder();

			sb.AppendFormat(CultureInfo.InvariantCulture.NumberFormat, "CREATE VIRTUAL TABLE gbtxi_{0} USING rtree({1}, id", idxname, _tableName);

			for (int i = 0; i < indexColumn.Length; i++)
			{
				// Each column builds its own clause from the field's declared type.
				sb.Append(indexColumn[i].BuildColumnClause(_fields[indexColumn[i].ColumnName.ToLower()]));
			}

			sb.Append(")");

			return sb.ToString();
		}

		/// <summary>
		/// Example: name "byname" on columns name and age of table people gives "CREATE INDEX
		/// gbtxi_byname ON people(name,age)"; column names are used as passed, without
		/// lower-casing.
		/// </summary>
		private string CreateBTreeIndex(string idxname, IndexColumn[] indexColumn)
		{
			var sql = new StringBuilder();

			sql.AppendFormat(CultureInfo.InvariantCulture.NumberFormat, "CREATE INDEX gbtxi_{0} ON {1}", idxname, _tableName);

			string separator = "(";
			for (int i = 0; i < indexColumn.Length; i++)
			{
				sql.AppendFormat(CultureInfo.InvariantCulture.NumberFormat, "{0}{1}", separator, indexColumn[i].ColumnName);
				separator = ",";
			}
			sql.Append(")");
			
			return sql.ToString();
		}

		/// <summary>
		/// Only Integer and Text are spelled in SQL form; every other type is declared by its enum
		/// name, such as "Polygon". The constructor's GetDataType parses those names back.
		/// </summary>
		private string DataTypeToSqliteColType(DataType type)
		{
			switch (type)
			{
				case DataType.Integer:
					return "INTEGER";
				case DataType.Text:
					return "TEXT";
				default:
					return type.ToString();
			}
		}
		/// <summary>
		/// Adds a field to the table.
		/// </summary>
		/// <param name="colname">The name of the field</param>
		/// <param name="dataType">The data type of the field</param>
		public void AddField(string colname, DataType dataType)
		{
			// Lower-cases colname in place and rejects a name that already exists or breaks the
			// naming pattern.
			ValidateColumnName(ref colname, false);
			var type = DataTypeToSqliteColType(dataType);
			// A LatLon gets no base column; only its _x and _y columns are added.
			if (UsingType(dataType))
			{
				_repository.Connection.Execute(string.Format("ALTER TABLE {0} ADD COLUMN {1} {2}", _tableName, colname, type));
			}
			
			// Derived columns are declared with the same type name as the field, which is the form
			// the constructor's declaration parser expects.
			foreach(var extra in ExtraFields(colname, dataType))
			{
				_repository.Connection.Execute(string.Format("ALTER TABLE {0} ADD COLUMN {1} {2}", _tableName, extra, type));
			}
			if(dataType == DataType.Text)
				dataType = DataType.String;

			_fields[colname] = dataType;
			// Both statements name every stored column, so they must be rebuilt after any column
			// is added.
			EnsurePrepared();
			EnsureUpdatePrepared();
		}
		
		/// <summary>
		/// The order and count here (four for Polygon, two for LatLon) must match the capture skips
		/// in the constructor and the binds in DoWriteRecord.
		/// </summary>
		private string[] ExtraFields(string name, DataType type)
		{
			switch(type)
			{
				case DataType.Polygon:
					return new[]{name+"_minx", name+"_maxx", name+"_miny", name+"_maxy"};
				case DataType.LatLon:
					return new[]{name+"_x", name+"_y"};

			}
			return new string[0];
		}
		
		private void EnsurePrepared()
		{
			if(_insert != null) _insert.Dispose();

			// With no fields, the old statement has been disposed but no new one is prepared.
			if (_fields.Count == 0)
				return;
			
			var sql = new StringBuilder();
			sql.AppendFormat(CultureInfo.InvariantCulture.NumberFormat, "INSERT INTO {0}", _tableName);

			string separator = "(";
			
			// The column list and the parameter list walk the same unmodified dictionary, so they
			// come out in the same order.
			foreach(var field in _fields.Keys)
			{
				if(UsingType(_fields[field])){
					sql.AppendFormat(CultureInfo.InvariantCulture.NumberFormat, "{0}{1}",separator, field);
					separator = ",";
				}
				
				foreach(var extra in ExtraFields(field, _fields[field])){
					sql.AppendFormat(CultureInfo.InvariantCulture.NumberFormat, "{0}{1}",separator, extra);
					separator = ",";
				}
			}
			
			sql.Append(") VALUES ");
			separator = "(";
			
			foreach(var field in _fields.Keys){
				
				if(UsingType(_fields[field])){
					sql.AppendFormat(CultureInfo.InvariantCulture.NumberFormat, "{0}@{1}", separator, field);
					separator = ",";
				}
				
				foreach(var extra in ExtraFields(field, _fields[field])){
					sql.AppendFormat(CultureInfo.InvariantCulture.NumberFormat, "{0}@{1}",separator, extra);
					separator = ",";
				}
			}
			sql.Append(")");
			_insert = _repository.Connection.Prepare(sql.ToString());
		}
		
		private void EnsureUpdatePrepared()
		{
			if(_update != null) _update.Dispose();

			if (_fields.Count == 0)
				return;
			
			var sql = new StringBuilder();
			sql.AppendFormat(CultureInfo.InvariantCulture.NumberFormat, "UPDATE {0}", _tableName);
			sql.Append(" SET ");
			string separator = "";
			foreach(var field in _fields.Keys)
			{
				if(UsingType(_fields[field])){
					sql.AppendFormat(CultureInfo.InvariantCulture.NumberFormat, "{0}{1}=@{2}",separator, field, field);
					separator = ",";
				}
				
				foreach(var extra in ExtraFields(field, _fields[field])){
					sql.AppendFormat(CultureInfo.InvariantCulture.NumberFormat, "{0}{1}=@{2}",separator, extra, extra);
					separator = ",";
				}
			}
			sql.AppendFormat(CultureInfo.InvariantCulture.NumberFormat, " WHERE {0}=@{1}", "id", "id");

			_update = _repository.Connection.Prepare(sql.ToString());
		}

		/// <summary>
		/// False only for LatLon, the one type with no column under its own name.
		/// </summary>
		private bool UsingType(DataType dataType)
		{
			if(dataType == DataType.LatLon)
				return false;
			return true;
		}
		/// <summary>
		/// Generates a new record for use with the current table.
		/// </summary>
		/// <returns></returns>
		public Record CreateRecord()
		{
			// Fields hold type defaults, and the record has no Id until Insert sets one.
			var fields = new Dictionary<string, object>();
			foreach (var field in _fields)
			{
				fields[field.Key] = CreateDefaultValue(field.Value);
			}
			return new Record(this, fields);
		}
		

		private object CreateDefaultValue(DataType type)
		{
			switch (type)
			{
				case DataType.String:
				case DataType.Text:
					return "";
				case DataType.Time:
					return DateTime.MinValue;
				case DataType.Integer:
					return 0;
				case DataType.Polygon:
					return null;
				case DataType.LatLon:
					return LatLon.Empty;
				default:
					throw new UnexpectedArgumentException("Invalid datatype: " + type);
			}
		}

		/// <summary>
		/// Gets every record from the table.
		/// </summary>
		/// <returns></returns>
		public IEnumerable<Record> QueryAll()
		{
			// Because this is an iterator, the transaction check and the query run on the first
			// MoveNext, not when QueryAll is called.
			if (!_repository.InTransaction)
			{
				throw new OperationOutsideTransactionException();
			}
			var sql = new StringBuilder();
			sql.Append("SELECT id");
			// Field columns start at ordinal 1 because "id" is read at ordinal 0.
			var afterId = 1;
			var columnHandlers = GetColumns(ref afterId, "");
			
			foreach(var ch in columnHandlers){
				foreach(var field in ch.SqlColumnNames)
					sql.AppendFormat(CultureInfo.InvariantCulture.NumberFormat, ", {0}", field);					
			}
			
			sql.AppendFormat(CultureInfo.InvariantCulture.NumberFormat, " FROM {0}", _tableName);
			var queryN = sql.ToString();
			// The statement is disposed when enumeration finishes or the enumerator is disposed.
			using(var stmt = _repository.Connection.Prepare(queryN))
			{
				while(stmt.Read())
				{
					yield return MapRecord(stmt, columnHandlers);
				}
			}
		}
		
		/// <summary>
		/// Same SELECT as QueryAll, limited to one rowid; with an INTEGER PRIMARY KEY id, the rowid
		/// equals the id. Returns null when no row matches.
		/// </summary>
		internal Record ReadRecord(int rowid)
		{
			if (!_repository.InTransaction)
			{
				throw new OperationOutsideTransactionException();
			}
			var sql = new StringBuilder();
			sql.Append("SELECT id");
			var afterId = 1;
			var columnHandlers = GetColumns(ref afterId, "");
			
			foreach(var ch in columnHandlers){
				foreach(var field in ch.SqlColumnNames)
					sql.AppendFormat(CultureInfo.InvariantCulture.NumberFormat, ", {0}", field);
			}
			
			sql.AppendFormat(CultureInfo.InvariantCulture.NumberFormat, " FROM {0}", _tableName);
			sql.AppendFormat(CultureInfo.InvariantCulture.NumberFormat, " WHERE rowId = {0}", rowid);
			var queryOne = sql.ToString();

			using(var stmt = _repository.Connection.Prepare(queryOne))
			{
				if(stmt.Read())
				{
					return MapRecord(stmt, columnHandlers);
				}
			}
			return null;
		}
		
		/// <summary>
		/// Retrieves the minimum value for the applicable field.
		/// </summary>
		/// <param name="fieldName">The name of the field to retrieve the minimum value for</param>
		/// <returns>The minimum value of the field</returns>
		internal object Min(string fieldName)
		{
			return Aggregate(fieldName, "MIN");
		}
		
		/// <summary>
		/// Retrieves the maximum value for the applicable field.
		/// </summary>
		/// <param name="fieldName">The name of the field to retrieve the maximum value for </param>
		/// <returns>The maximum value of the field</returns>
		internal object Max(string fieldName)
		{
			return Aggregate(fieldName, "MAX");
		}
		
		/// <summary>
		/// fieldName is not lower-cased, so it must match a stored key exactly or CreateColumn
		/// throws.
		/// </summary>
		internal object Aggregate(string fieldName, string fn)
		{
			if (!_repository.InTransaction)
			{
				throw new OperationOutsideTransactionException();
			}

			// Ordinal 0, because the aggregate is the only selected column.
			var h = CreateColumn(0, "", fieldName);
			
			// Limits the aggregate to String, Time and Integer fields, each of which maps to one
			// column.
			if(!IsOrderableType(h.ColumnType) || h.SqlColumnNames.Length != 1)
			{
				throw new ArgumentException(fn + " is only available for fields of type Integer, String, and Time");
			}
			
			var sql = string.Format("SELECT {0}({1}) from {2}",fn, h.SqlColumnNames[0], _tableName);
			
			object value = null;
			
			using(var stmt = _repository.Connection.Prepare(sql))
			{
				if(stmt.Read()){
					value = h.ReadData(stmt);
				}
			}
			return value;
		}

		/// <summary>
		/// Reads the id from ordinal 0; each handler reads from the ordinals GetColumns assigned to
		/// it.
		/// </summary>
		internal Record MapRecord(PreparedStatement stmt, List<IColumn> handlers)
		{
			long id = stmt.ReadInt64(0);
			var fields = new Dictionary<string, object>();
			
			foreach(var h in handlers){
				fields[h.ColumnName] = h.ReadData(stmt);
			}
			return new Record(this, fields, id);
		}
		
		/// <summary>
		/// Gives each field a handler at the current ordinal and advances it by that field's column
		/// count. Example: starting at 1 with name:String, pos:LatLon, n:Integer gives ordinals 1,
		/// 2-3 and 4, and leaves columnIndex at 5. The prefix goes in front of each SQL column
		/// name.
		/// </summary>
		internal List<IColumn> GetColumns(ref int columnIndex, string prefix)
		{
			var handleList = new List<IColumn>();
			
			foreach(var field in Fields)
			{
				var h = CreateColumn(columnIndex, prefix, field.Key, field.Value);
				
				handleList.Add(h);
			
				columnIndex += h.SqlColumnNames.Length;
			}
			return handleList;
		}
		
		internal IColumn CreateColumn(int columnIndex, string prefix, string fieldName)
		{
			DataType v;
			if(!Fields.TryGetValue(fieldName,out v))
				throw new ArgumentException("No such field");
			
			return CreateColumn(columnIndex, prefix, fieldName, v);
		}
		
		/// <summary>
		/// Text has no handler; it is stored as String.
		/// </summary>
		internal IColumn CreateColumn(int columnIndex, string prefix, string fieldName, DataType type)
		{
			switch(type)
			{
				case DataType.String:
					return new StringColumn(columnIndex, prefix, fieldName);
				case DataType.Time:
					return new TimeColumn(columnIndex, prefix, fieldName);
				case DataType.Integer:
					return new IntegerColumn(columnIndex, prefix, fieldName);
				case DataType.Polygon:
					return new PolygonColumn(columnIndex, prefix, fieldName);
				case DataType.LatLon:
					return new LatLonColumn(columnIndex, prefix, fieldName);
				default:
					throw new ArgumentException("Unhandled DataType");
			}
			
		}
		/// <summary>
		/// Inserts a record into the table.
		/// </summary>
		/// <param name="record">The record to be inserted</param>
		public void Insert(Record record)
		{
			DoWriteRecord(record, _insert);
			long id = 0;
			// Takes the rowid SQLite assigned to the insert, which becomes the record's Id and
			// makes it usable with Update and Delete.
			_repository.Connection.GetLastInsertRowId(ref id);
			record.Id = id;
		}

		/// <summary>
		/// Updates a record in the table
		/// </summary>
		/// <param name="record">The record to be updated</param>
		public void Update(Record record)
		{
			// A record that has never been inserted has a null Id and cannot be updated.
			if (record.Id != null)
			{
				_update.Bind("id", record.Id.Value);
				DoWriteRecord(record, _update);
				return;
			}
			throw new InvalidOperationException("Record needs to be inserted before it can be updated");
		}
		
		private void DoWriteRecord(Record record, PreparedStatement stmt)
		{
			if (!_repository.InTransaction)
			{
				throw new OperationOutsideTransactionException();
			}
			// Parameters are bound by name, so each name must match one that EnsurePrepared or
			// EnsureUpdatePrepared generated.
			foreach (var field in Fields)
			{
				if (record[field.Key] == null)
				{
					stmt.BindNull(field.Key);
				}
				else
				{
					switch (field.Value)
					{
						case DataType.String:
							stmt.Bind(field.Key, (string)record[field.Key]);
							break;
						case DataType.Time:
							stmt.Bind(field.Key, (DateTime)record[field.Key]);
							break;
						case DataType.Integer:
							// Unboxing to long works only if the value is a boxed Int64, which is
							// what ValidateValue produces.
							stmt.Bind(field.Key, (long)record[field.Key]);
							break;
						case DataType.Polygon:
							Polygon poly = (Polygon)record[field.Key];
							// The four bounding-box parameters take x1, x2, y1 and y2 as min x,
							// max x, min y and max y.
							BoundingBox bounding = poly.BoundingBox;
							stmt.Bind(field.Key, _insert.WritePolygon(poly));
							stmt.Bind(field.Key + "_minx", bounding.Rectangle.x1);
							stmt.Bind(field.Key + "_maxx", bounding.Rectangle.x2);
							stmt.Bind(field.Key + "_miny", bounding.Rectangle.y1);
							stmt.Bind(field.Key + "_maxy", bounding.Rectangle.y2);
							break;
						case DataType.LatLon:
							// A LatLon is written only to its two coordinate columns.
							stmt.Bind(field.Key+"_x", ((LatLon)record[field.Key])._x);
							stmt.Bind(field.Key+"_y", ((LatLon)record[field.Key])._y);

							break;
					}
				}
			}
			stmt.Run();
		}

		/// <summary>
		/// Deletes all of the records in the table.
		/// </summary>
		public void DeleteAll()
		{
			if (!_repository.InTransaction)
			{
				throw new OperationOutsideTransactionException();
			}
			_repository.Connection.Execute("DELETE FROM " + _tableName);
		}

		/// <summary>
		/// Deletes the supplied records.
		/// </summary>
		/// <param name="records">The records to be deleted</param>
		public void Delete(params Record[] records)
		{
			if (!_repository.InTransaction)
			{
				throw new OperationOutsideTransactionException();
			}
			// Example: records with Ids 5 and 9 give "DELETE FROM t WHERE ID='5' OR ID='9'". A
			// record without an Id throws while this list is built, before any DELETE runs.
			var ids = ArrayUtils.ConvertAll(records, record => {
				if(record.Id != null)
					return string.Format("ID='{0}'", record.Id);
				throw new InvalidOperationException("Record needs an Id to be deletable.");
			});

			string whereClause = string.Join(" OR ", ids);
			_repository.Connection.Execute(string.Format("DELETE FROM {0} WHERE {1}", _tableName, whereClause));
		}

		/// <summary>
		/// Deletes the supplied records.
		/// </summary>
		/// <param name="records">The records to be deleted</param>
		public void Delete(IEnumerable<Record> records)
		{
			// Copies the sequence into an array so the params overload can build one statement for
			// all records.
			Delete(new List<Record>(records).ToArray());
		}


		/// <summary>
		/// expected=true requires the column to exist, and false requires it to be absent. The name
		/// is lower-cased through ref, so callers keep the normalized form.
		/// </summary>
		internal void ValidateColumnName(ref string colname, bool expected)
		{
			colname = colname.ToLower();

			if (_fields.ContainsKey(colname) != expected)
			{
				throw new TableColumnNameException(expected ? "Could not find column with this name" : "Column with this name already exists");
			}

			if (!TransactionalRepository.NameValidator.Match(colname).Success)
			{
				throw new TableColumnNameException("Column name must consist entirely of alpha numeric characters, and underscores");
			}
		}

		/// <summary>
		/// Dispose implementation for simple scenarios.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Finaliser.
		/// </summary>
		~Table()
		{
			Dispose(false);
		}

		/// <summary>
		/// The _disposed flag makes repeated calls harmless; the finalizer path passes false and
		/// leaves the managed statements untouched.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if (_disposed)
			{
				return;
			}

			_disposed = true;

			if (disposing)
			{
				if (_insert != null)
					_insert.Dispose();
				if(_update != null)
					_update.Dispose();
			}
		}
		
		/// <summary>
		/// Checks the value against the field's type and normalizes it through ref. fieldName must
		/// already be lower-case.
		/// </summary>
		internal void ValidateValue(string fieldName, ref object value)
		{
			DataType d;
			if(!_fields.TryGetValue(fieldName, out d))
			{
				throw new TableColumnNameException("Unknown column: " + fieldName);
			}
			switch (d)
			{
				case DataType.String:
				case DataType.Text:
					// null becomes "" and any other value its ToString(), so 42 becomes "42".
					value = (value ?? "").ToString();
					break;
				case DataType.Time:
					if(!(value is DateTime))
					{
						throw new UnexpectedArgumentException("Time fields must be populated with DateTime objects");
					}
					break;
				case DataType.Integer:
					// sbyte and non-integral types are rejected. A ulong above long.MaxValue
					// passes this check but makes Convert.ToInt64 throw OverflowException.
					if(! (value is int 
					   || value is uint 
					   || value is long 
					   || value is ulong
					   || value is short
					   || value is ushort
					   || value is byte))
					{
						throw new UnexpectedArgumentException("Integer fields must be populated with integral values");
					}
					value = Convert.ToInt64(value);
					break;
				case DataType.Polygon:
					if(!(value is Polygon))
					{
						throw new UnexpectedArgumentException("Polygon fields must be populated with Polygon objects");
					}
					var poly = (Polygon)value;
					// The outer ring and every inner ring each need at least three points.
					if(poly.OuterRing.Points.Length < 3)
					{
						throw new UnexpectedArgumentException("Polygon must have at least 3 points");
					}
					foreach(var ph in poly.InnerRings)
					{
						if(ph.Points.Length < 3)
						{
							throw new UnexpectedArgumentException("Polygon must have at least 3 points");
						}
					}
					break;
				case DataType.LatLon:
					if(!(value is LatLon))
					{
						throw new UnexpectedArgumentException("LatLon fields must be populated with LatLon objects");
					}
					break;
				default:
					throw new UnexpectedArgumentException("Invalid data type");
			}
		}

		#region Column handlers
		/// <summary>
		/// ColumnName is the record key, SqlColumnNames are the columns selected for it, and
		/// ReadData reads them starting at the handler's ordinal.
		/// </summary>
		internal interface IColumn
		{
			string ColumnName { get; }
			DataType ColumnType { get;}
			string[] SqlColumnNames { get; }
			
			object ReadData(PreparedStatement stmt);
		}
		
		internal abstract class TableColumn : IColumn
		{
			protected int ordinal;
			protected string columnPrefix;
			protected string fieldName;
			protected DataType dataType;
			
			public TableColumn(int columnIndex, string prefix, string fieldName, DataType type)
			{
				this.ordinal = columnIndex;
				this.columnPrefix = prefix;
				this.fieldName = fieldName;
				this.dataType = type;
			}
			
			public string ColumnName{
				get{
					return fieldName;
				}
			}
			
			public virtual DataType ColumnType{
				get{
					return dataType;	
				}
			}
			
			/// <summary>
			/// Most types read a single column, named prefix plus field name.
			/// </summary>
			public virtual string[] SqlColumnNames{
				get{
					return new []{
						string.Format("{0}{1}", columnPrefix, fieldName)
					};
				}
			}
			
			public abstract object ReadData(PreparedStatement stmt);
		}
		
		internal class StringColumn : TableColumn
		{
			public StringColumn(int columnIndex, string prefix, string fieldName) 
				: base(columnIndex, prefix, fieldName, DataType.String){}
			
			public override object ReadData(PreparedStatement stmt)
			{
				return stmt.ReadText(ordinal);
			}
		}
		
		internal class TimeColumn : TableColumn
		{
			public TimeColumn(int columnIndex, string prefix, string fieldName) 
				: base(columnIndex, prefix, fieldName, DataType.Time){}
			
			public override object ReadData(PreparedStatement stmt)
			{
				return stmt.ReadDateTime(ordinal);
			}
		}
		internal class IntegerColumn : TableColumn
		{
			public IntegerColumn(int columnIndex, string prefix, string fieldName) 
				: base(columnIndex, prefix, fieldName, DataType.Integer){}
			
			public override object ReadData(PreparedStatement stmt)
			{
				return stmt.ReadInt64(ordinal);
			}
		}
		internal class PolygonColumn : TableColumn
		{
			public PolygonColumn(int columnIndex, string prefix, string fieldName) 
				: base(columnIndex, prefix, fieldName, DataType.Polygon){}
			
			public override object ReadData(PreparedStatement stmt)
			{
				return stmt.ReadPolygon(ordinal);
			}
		}
		internal class LatLonColumn : TableColumn
		{
			public LatLonColumn(int columnIndex, string prefix, string fieldName) 
				: base(columnIndex, prefix, fieldName, DataType.LatLon){}
			
			/// <summary>
			/// Two selected columns, so GetColumns advances the ordinal by two for a LatLon.
			/// </summary>
			public override string[] SqlColumnNames{
				get{
					return new []{
						string.Format("{0}{1}_x", columnPrefix, fieldName),
						string.Format("{0}{1}_y", columnPrefix, fieldName)
						};
				}
			}
			
			public override object ReadData(PreparedStatement stmt)
			{
				// Reads x from the handler's ordinal and y from the next one, and casts each
				// stored 64-bit value to uint.
				return LatLon.FromXY((uint)stmt.ReadInt64(ordinal), (uint)stmt.ReadInt64(ordinal+1));
			}
		}
		#endregion
	}
}
