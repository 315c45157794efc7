using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Zennetia.SyraLor.Geometry;
using System.Globalization;
using Zennetia.SyraLor.Database;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor;
using Support;

namespace Zennetia.SyraLor.Transactional
{
	/// <summary>
	/// A collection containing Tables
	/// </summary>
	public class TableCollection
	{
		/// <summary>
		/// Keys are stored with the "gbtx_" prefix and in lower case; the accessors below add both
		/// before every lookup.
		/// </summary>
		Dictionary<string, Table> tables;
		internal TableCollection(Dictionary<string, Table> tables)
		{
			this.tables = tables;
		}

        /// <summary>Gets the names of all the tables in the TableCollection.</summary>
        public List<string> Names
        {
            get
            {
                List<string> results = new List<string>();
                foreach (string name in tables.Keys)
                {
                    // Assumes every key starts with the five-character prefix. A shorter key would
                    // make Substring throw.
                    results.Add(name.Substring(5)); // strip off the 'gbtx_' from the front
                }

                return results;
            }
        }

        /// <summary>Get the table with the given name.</summary>
        /// <param name="name">The name of the table to retrieve.</param>
        /// <returns>The table with the given name</returns>
        public Table this[string name]
        {
            // Lookup ignores case because the name is lowered first. An unknown name throws
            // KeyNotFoundException, unlike TryGetTable.
            get { return tables["gbtx_" + name.ToLower()]; }
        }

        /// <summary>Gets the table with the given name. Returns false if no table can be found with the given name.</summary>
        /// <param name="name">The name of the table to retrieve.</param>
        /// <param name="result">An out parameter containing the table. If false is returned, result will contain null.</param>
        /// <returns>A boolean value indicating if the table was found</returns>
        public bool TryGetTable(string name, out Table result)
        {
            // Applies the same prefix and lower-casing as the indexer, so both find the same
            // entries.
            return tables.TryGetValue("gbtx_" + name.ToLower(), out result);
        }
	}

	/// <summary>
	/// A ColumnFilter that restricts the set of results of a query to those records which intersect the given rectangle.
	/// </summary>
    public class IntersectFilter : ColumnFilter
    {
        BoundingBox geometry;

        /// <summary>
        /// Construct a new IntersectFilter
        /// </summary>
        /// <param name="column">Column name to filter</param>
        /// <param name="box">Rectangle to intersect with</param>
        public IntersectFilter(string column, BoundingBox box)
            : base(column)
        {
            this.geometry = box;
        }

        /// <summary>
        /// This is only a coarse SQL pre-filter. Matches re-checks each returned record exactly.
        /// The clauses select anything only when x1 &lt;= x2 and y1 &lt;= y2.
        /// </summary>
        internal override string BuildClause(string tableOrAlias, DataType columnType)
        {
            var rect = this.geometry.Rectangle;
            switch (columnType)
            {
                // Polygons are stored as their bounding box, and two boxes overlap when each
                // minimum is at most the other's maximum. With rect x 0..10, a record with minx 5
                // and maxx 20 passes (5 <= 10 and 20 >= 0).
                case DataType.Polygon:
                    return String.Format(CultureInfo.InvariantCulture,
                        "{5}.{0}_minx <= {2} AND {5}.{0}_maxx >= {1} AND {5}.{0}_miny <= {4} AND {5}.{0}_maxy >= {3}",
                        this.Column,
                        rect.x1, rect.x2, rect.y1,
                        rect.y2, tableOrAlias);
                // A point is inside when both coordinates fall within the rectangle, bounds
                // included.
                case DataType.LatLon:
                    return String.Format(CultureInfo.InvariantCulture,
                        "{5}.{0}_x <= {2} AND {5}.{0}_x >= {1} AND {5}.{0}_y <= {4} AND {5}.{0}_y >= {3}",
                        this.Column,
                        rect.x1, rect.x2, rect.y1,
                        rect.y2, tableOrAlias);
                default:
                    throw new NotSupportedException("Cannot have an IntersectFilter on a column of type " + columnType);
            }
        }

        /// <summary>
        /// Runs after the SQL clause, so a polygon whose box overlaps the rectangle but whose shape
        /// does not is dropped here.
        /// </summary>
        internal override bool Matches(Record row)
        {
            Object value = row[this.Column];
            if (value is Geometry.Polygon)
            {
                Geometry.Polygon poly = (Geometry.Polygon)value;
                return poly.Intersects(this.geometry);
            }
            else if (value is LatLon)
            {
                return this.geometry.Contains((LatLon)value);
            }
            else
            {
                throw new NotSupportedException("Cannot have an IntersectFilter on a column of type " + value.GetType());
            }
        }
    }

	/// <summary>
	/// A collection of records identifiable by a given column
	/// </summary>
    public class Index
    {
        Table table;
        string indexName;
        IndexType indexType;
        TransactionalRepository repository;

        // The fields that the index includes
        List<string> indexedFields;


        internal Index(TransactionalRepository repository, string name, string schema)
        {
            this.repository = repository;
            this.indexName = name;

            this.indexedFields = new List<string>();
            // The rtree form is tried first. Both patterns name their groups "table" and "column",
            // so the code after the if reads either match the same way.
            Match rtreeMatch = rtreeRegex.Match(schema);
            if (rtreeMatch.Success)
            {
                indexType = IndexType.RTree;

            }
            else
            {
                rtreeMatch = btreeRegex.Match(schema);
                if (!rtreeMatch.Success)
                {
                    throw new Zennetia.SyraLor.Exceptions.InvalidSchemaException("Malformed index schema. A correct index schema is of the form: \"CREATE INDEX name ON gbtx_table(x, y, z)\" or \"rtree(gbtx_table, x, y, z)\"");
                }
                else
                {
                    indexType = IndexType.BTree;
                }
            }

            // Registers with the table while columns are still unfilled, so the index is visible
            // to the table before Fields is populated.
            table = repository.Tables[rtreeMatch.Groups["table"].Value];
            table.RegisterIndex(name, this);
            for (int i = 0; i < rtreeMatch.Groups["column"].Captures.Count; ++i)
            {
                // Column names are lowered to match the lower-cased lookups in CoversColumn and
                // the filters.
                indexedFields.Add(rtreeMatch.Groups["column"].Captures[i].Value.ToLower());
            }
        }

        private static readonly Regex rtreeRegex = new Regex(@"rtree\(gbtx_(?<table>[a-z0-9_]+)(\s*,\s*(?<column>[a-z0-9_]+))+\)", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        /// <summary>
        /// The first column is captured outside the repeat, so a B-tree schema needs at least one
        /// column. Later columns add further captures to the same group.
        /// </summary>
        private static readonly Regex btreeRegex = new Regex(@"CREATE INDEX .* ON gbtx_(?<table>[a-z0-9_]+)\((?<column>[a-z0-9_]+)\s*(\s*,\s*(?<column>[a-z0-9_]+))*\)", RegexOptions.Compiled|RegexOptions.IgnoreCase);

        internal IndexType IndexType
        {
            get { return indexType; }
            set { indexType = value; }
        }
        /// <summary>
        /// The list of fields that this index indexes
        /// </summary>
        public List<string> Fields
        {
            get { return indexedFields; }
        }

        /// <summary>
        /// The table that this index is on
        /// </summary>
        public Table Table
        {
            get { return table; }
        }

        internal string GetFromClause()
        {
            switch (indexType)
            {
                case IndexType.BTree:
                    return table.Name + " scalar";
                case IndexType.RTree:
                    // The rtree holds only ids and bounds. It is joined back to the table on id to
                    // fetch the record columns.
                    return String.Format("{0} ranged CROSS JOIN {1} scalar ON ranged.id = scalar.id", indexName, table.Name);
                default:
                    throw new Zennetia.SyraLor.Exceptions.DatabaseException("Unknown Index type: " + indexType);
            }
        }

        /// <summary>
        /// Geometry columns are indexed under derived names: polygons as field_minx and similar,
        /// points as field_x.
        /// </summary>
        internal bool CoversColumn(string field)
        {
            if (indexedFields.Contains(field) ||
                indexedFields.Contains(field + "_minx") ||
                indexedFields.Contains(field + "_x"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Return all elements in this index that match all given filters
        /// </summary>
        /// <param name="columnFilter">The filters that must be satisfied to include a record in the result set.</param>
        /// <returns></returns>
        public IEnumerable<Record> Query(params ColumnFilter[] columnFilter)
        {
            if (!this.repository.InTransaction)
            {
                throw new OperationOutsideTransactionException();
            }

            StringBuilder selectQuery = new StringBuilder();
            selectQuery.Append("SELECT scalar.id");

            // Column 0 of the result is scalar.id, so mapped fields start at ordinal 1.
            int fieldOrdinal = 1; // Skip zero as ordinal begins at 1 (as scalar.id == 0)
            var orderedFields = this.table.GetColumns(ref fieldOrdinal, "scalar.");

            // add the needed columns
            foreach (var field in orderedFields)
            {
                foreach(var note in field.SqlColumnNames)
                {
                    selectQuery.AppendFormat(CultureInfo.InvariantCulture.NumberFormat, ", {0}", note);
                }
            }

            selectQuery.AppendFormat(CultureInfo.InvariantCulture.NumberFormat, " FROM {0}", this.GetFromClause());

            // Add in the different filters
            string whereStart = " WHERE";
            foreach (var filter in columnFilter)
            {
                // Filters on columns held by the rtree must refer to the "ranged" alias from
                // GetFromClause. All others use "scalar".
                string tableOrAlias = (this.IndexType == IndexType.RTree && this.CoversColumn(filter.Column)) ?
                        "ranged" : "scalar";
                selectQuery.AppendFormat(CultureInfo.InvariantCulture.NumberFormat, "{0} {1}", whereStart,
                    filter.BuildClause(tableOrAlias, this.table.Fields[filter.Column]));
                // The first filter opens the WHERE clause and each later one is joined with AND.
                // With no filters, every row is returned.
                whereStart = " AND";
            }

            string query = selectQuery.ToString();
            using (var preparedStatement = this.repository.Connection.Prepare(query))
            {
                foreach (var filter in columnFilter)
                    filter.BindValues(preparedStatement);
                while (preparedStatement.Read())
                {
                    var record = this.table.MapRecord(preparedStatement, orderedFields);
                    // Check the record against every filter
                    bool success = true;
                    // Every filter must also pass its exact in-memory check, because the SQL
                    // clauses may return extra rows.
                    foreach (var filter in columnFilter)
                    {
                        if (!filter.Matches(record))
                        {
                            success = false;
                            break;
                        }
                    }
                    if (success)
                        yield return record;
                }
            }
        }
    }
}
