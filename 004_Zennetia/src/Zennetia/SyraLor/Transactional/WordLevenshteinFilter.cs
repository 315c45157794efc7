/*
 * Filters a string column by word-level Levenshtein distance. BuildClause emits a SQL call that
 * compares the column with the WordLevenshtein object's Id under an upper bound, while Matches
 * only checks the column's type. Column name, Id 3 and distance 2 give "wordlevenshtein(name, 3)
 * <= 2".
 */
using System;
using Zennetia.SyraLor.Indexes;

namespace Zennetia.SyraLor.Transactional
{
    /// <summary>
    /// A filter for word levenshtein.
    /// </summary>
    public class WordLevenshteinFilter : ColumnFilter
    {
        Zennetia.SyraLor.Indexes.WordLevenshtein m_wordLevenshtein;
        uint m_maxDistance;
        public WordLevenshteinFilter(string column, Zennetia.SyraLor.Indexes.WordLevenshtein lev, uint maxDistance)
            : base(column)
        {
            m_wordLevenshtein = lev;
            m_maxDistance = maxDistance;
        }
        internal override string BuildClause(string table, DataType type)
        {
            return String.Format("wordlevenshtein({0}, {1}) <= {2}", m_column, m_wordLevenshtein.Id, m_maxDistance);
        }
        internal override bool Matches(Record record)
        {
            object check = record[Column];
            if (!(check is string))
                throw new NotSupportedException("Cannot have an WordLevenshteinFilter on a column of type " + check.GetType().ToString());
            // Every string value is accepted, so the distance limit applies only through
            // BuildClause; a null value fails the type test and then throws NullReferenceException
            // from GetType.
            return true;
        }
    }
}
