/*
 * Builds an SQL IN clause for one column. The constructor turns each value into text and escapes
 * its single quotes once, so BuildClause only has to join and quote them.
 */
using System.Linq;
using Zennetia.SyraLor.Util;

namespace Zennetia.SyraLor.Transactional
{
    public class ListFilter<T> : ColumnFilter
    {
        string[] values;
        public ListFilter(string column, T[] values) : base(column)
        {
            if (typeof(T) == typeof(string))
            {
                this.values = ArrayUtils.ConvertAll((object)values as string[], v => StringUtil.EscapeSingleQuotes(v));
            }
            else
                this.values = ArrayUtils.ConvertAll(values, v => StringUtil.EscapeSingleQuotes(v.ToString()));
        }

        internal override string BuildClause(string tableAlias, DataType dataType)
        {
            // Each value is quoted as a string literal whatever T is, and an empty list yields in
            // ('').
            var valuesJoined = string.Format("'{0}'", string.Join("', '", values));
            return string.Format("{2}.{0} in ({1})", m_column, valuesJoined, tableAlias);
        }
    }
}
