using System;
using System.Collections.Generic;

namespace Support
{
    /// <summary>
    /// Reads comma-separated route data (RouteHighlightData): a header row names the columns,
    /// each known name standing for a sink that takes the column's text into an object; the data
    /// rows are then handed column by column to those sinks.
    /// </summary>
    internal static class CSVParser
    {
        /// <summary>
        /// The sink of each column of the header row, in column order; null for a column whose
        /// name is not known, so it is skipped.
        /// </summary>
        internal static ISink<T>[] ParseColumnRow<T>(Dictionary<string, ISink<T>> items, string line, int rowNumber)
        {
            if (line == null)
            {
                throw new FormatException(string.Format("Row {0}: the column names are missing.", rowNumber));
            }
            string[] names = line.Split(',');
            var columns = new ISink<T>[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                ISink<T> sink;
                if (items.TryGetValue(names[i].Trim(), out sink))
                {
                    columns[i] = sink;
                }
            }
            return columns;
        }

        /// <summary>Hands each value of a data row to the enabled sink of its column.</summary>
        internal static void ParseDataRow<T>(ISink<T>[] columns, string line, T target, int rowNumber)
        {
            if (line == null)
            {
                throw new FormatException(string.Format("Row {0}: the data row is missing.", rowNumber));
            }
            string[] values = line.Split(',');
            if (values.Length != columns.Length)
            {
                throw new FormatException(string.Format("Row {0}: {1} values for {2} columns.", rowNumber, values.Length, columns.Length));
            }
            for (int i = 0; i < values.Length; i++)
            {
                if (columns[i] != null && columns[i].IsEnabled)
                {
                    columns[i].Assign(target, values[i].Trim());
                }
            }
        }
    }
}
