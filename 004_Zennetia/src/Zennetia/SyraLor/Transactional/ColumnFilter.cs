using System;

namespace Zennetia.SyraLor.Transactional
{
	public abstract class ColumnFilter
	{
		protected internal string m_column;

        internal abstract string BuildClause(string paramName, DataType type);
		
		protected ColumnFilter(string column)
		{
			// The column name is lowercased so filters compare columns regardless of the caller's
			// casing; a null column throws here.
			m_column = column.ToLower();
		}
		
		internal string Column
		{
			get { return m_column; }
		}
		internal virtual bool Matches(Record rec)
		{
			return true;
		}	

		/// <summary>Binds the values the clause refers to as parameters; most filters have none.</summary>
		internal virtual void BindValues(Database.PreparedStatement statement)
		{
		}
	}
}
