/*
 * Joins two column filters with OR, so a value matches when either sub-filter matches.
 */
using Zennetia.SyraLor.Transactional;

namespace Support
{
	internal class CombinedColumnFilter : ColumnFilter
	{
		private ColumnFilter left;
		
		private ColumnFilter right;
		
		public CombinedColumnFilter(string columnName, ColumnFilter leftFilter, ColumnFilter rightFilter) : base(columnName)
		{
			left = leftFilter;
			right = rightFilter;
		}
		
		internal override string BuildClause(string column, DataType dataType)
		{
			return string.Format("(({0}) OR ({1}))", left.BuildClause(column, dataType), right.BuildClause(column, dataType));
		}

		internal override void BindValues(Zennetia.SyraLor.Database.PreparedStatement statement)
		{
			// Left binds before right, following the order in which their clauses appear in the
			// combined string.
			left.BindValues(statement);
			right.BindValues(statement);
		}
	}
}
