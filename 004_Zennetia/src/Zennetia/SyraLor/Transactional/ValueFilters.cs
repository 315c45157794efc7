using System;
using System.Globalization;
using System.Threading;
using Zennetia.SyraLor.Database;

namespace Zennetia.SyraLor.Transactional
{
    /// <summary>
    /// A filter whose values go into the query as parameters (@f1_value, ...) rather than as text;
    /// each filter object gets its own parameter names.
    /// </summary>
    public abstract class ValueFilter : ColumnFilter
    {
        private static int lastId;

        private readonly string prefix;

        protected ValueFilter(string column)
            : base(column)
        {
            // Interlocked keeps ids distinct across threads, so two filters in one statement never
            // share a parameter name; the third filter created gets "@f3_". The invariant culture
            // keeps the digits ASCII.
            prefix = "@f" + Interlocked.Increment(ref lastId).ToString(CultureInfo.InvariantCulture) + "_";
        }

        protected string Parameter(string name)
        {
            return prefix + name;
        }

        internal static void Bind(PreparedStatement statement, string parameter, object value)
        {
            // The order of the checks matters. String, double and DateTime are also IConvertible,
            // so testing them later would turn 2.5 into 2 and make Convert.ToInt64 throw on a
            // DateTime. A null value binds NULL.
            if (value == null)
                statement.BindNull(parameter);
            else if (value is string)
                statement.Bind(parameter, (string)value);
            else if (value is double || value is float || value is decimal)
                statement.Bind(parameter, Convert.ToDouble(value, CultureInfo.InvariantCulture));
            else if (value is DateTime)
                statement.Bind(parameter, (DateTime)value);
            else if (value is bool)
                statement.Bind(parameter, (bool)value ? 1 : 0);
            else if (value is IConvertible)
                statement.Bind(parameter, Convert.ToInt64(value, CultureInfo.InvariantCulture));
            else
                statement.Bind(parameter, value.ToString());
        }
    }

    /// <summary>Rows whose column equals the value.</summary>
    public class EqualFilter : ValueFilter
    {
        private readonly object value;

        public EqualFilter(string column, object value)
            : base(column)
        {
            this.value = value;
        }

        internal override string BuildClause(string tableAlias, DataType type)
        {
            // Only the value is a parameter; alias and column go into the text as given. The name
            // must match the one bound in BindValues.
            return string.Format("{0}.{1} = {2}", tableAlias, m_column, Parameter("value"));
        }

        internal override void BindValues(PreparedStatement statement)
        {
            Bind(statement, Parameter("value"), value);
        }
    }

    /// <summary>Rows whose column lies between the two bounds, both included.</summary>
    public class RangeFilter : ValueFilter
    {
        private readonly object min;
        private readonly object max;

        public RangeFilter(string column, object min, object max)
            : base(column)
        {
            this.min = min;
            this.max = max;
        }

        internal override string BuildClause(string tableAlias, DataType type)
        {
            // Both bounds are inclusive. A null bound binds NULL, and a comparison with NULL
            // matches no row in SQL.
            return string.Format("{0}.{1} >= {2} AND {0}.{1} <= {3}", tableAlias, m_column, Parameter("min"), Parameter("max"));
        }

        internal override void BindValues(PreparedStatement statement)
        {
            // These parameter names must match those built in BuildClause.
            Bind(statement, Parameter("min"), min);
            Bind(statement, Parameter("max"), max);
        }
    }
}
