using System;
using System.Collections.Generic;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Geometry;

namespace Zennetia.SyraLor.Transactional
{
    using Polygon = Zennetia.SyraLor.Geometry.Polygon;
    public class Record
    {
        Table m_table;
        Dictionary<string, object> m_values;
        long? m_id;
        /// <summary>
        /// Id stays null for a record built with the other constructor.
        /// </summary>
        internal Record(Table table, Dictionary<string, object> values, long id)
            : this(table, values)
        {
            this.Id = id;
        }
        internal Record(Table table, Dictionary<string, object> values)
        {
            m_table = table;
            m_values = values;
        }
        internal long? Id
        {
            get
            {
                return m_id;
            }
            set
            {
                m_id = value;
            }
        }
        public object this[string column]
        {
            get
            {
                object temp;
                // The getter looks the column up lower-cased with the current culture, so stored
                // keys must be lower case. A missing column throws rather than returning null.
                if (m_values.TryGetValue(column.ToLower(), out temp))
                    return temp;
                throw new TableColumnNameException("No such column: " + column);
            }
            set
            {
                // Both column and value are passed by ref and may be rewritten during validation.
                // The dictionary is written with the rewritten forms.
                m_table.ValidateColumnName(ref column, true);
                m_table.ValidateValue(column, ref value);
                m_values[column] = value;
            }
        }

        /// <summary>
        /// Get a polygom by name.
        /// </summary>
        /// <param name="column">Column name</param>
        public Polygon GetPolygon(string column)
        {
            return (Polygon)this[column];
        }

        /// <summary>
        /// Get a long by name.
        /// </summary>
        /// <param name="column">Column name</param>
        public long GetInteger(string column)
        {
            // This is an unboxing cast, so the stored value must be exactly a long. A boxed int
            // throws InvalidCastException, and a null throws NullReferenceException.
            return (long)this[column];
        }

        /// <summary>
        /// Get a string by name.
        /// </summary>
        /// <param name="column">Column name</param>
        public string GetString(string column)
        {
            // Unlike the value-type getters, a stored null comes back as null.
            return (string)this[column];
        }

        /// <summary>
        /// Get a latlon by name.
        /// </summary>
        /// <param name="column">Column name</param>
        public LatLon GetLatLon(string column)
        {
            return (LatLon)this[column];
        }

        /// <summary>
        /// Get a time by name.
        /// </summary>
        /// <param name="column">Column name</param>
        public DateTime GetTime(string column)
        {
            return (DateTime)this[column];
        }

        /// <summary>
        /// Set a polygon.
        /// </summary>
        /// <param name="column">Column name</param>
        /// <param name="value">Value</param>
        public void Set(string column, Polygon value)
        {
            this[column] = value;
        }

        /// <summary>
        /// Set an integer.
        /// </summary>
        /// <param name="column">Column name</param>
        /// <param name="value">Value</param>
        public void Set(string column, long value)
        {
            this[column] = value;
        }

        /// <summary>
        /// Set a string
        /// </summary>
        /// <param name="column">Column name</param>
        /// <param name="value">Value</param>
        public void Set(string column, string value)
        {
            this[column] = value;
        }

        /// <summary>
        /// Set a latlon.
        /// </summary>
        /// <param name="column">Column name</param>
        /// <param name="value">Value</param>
        public void Set(string column, LatLon value)
        {
            this[column] = value;
        }

        /// <summary>
        /// Set a time.
        /// </summary>
        /// <param name="column">Column name</param>
        /// <param name="value">Value</param>
        public void Set(string column, DateTime value)
        {
            this[column] = value;
        }
    }
}
