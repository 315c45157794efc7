/*
 * Builds a "contains" test on one column, both as an SQL clause and as an in-memory check on a
 * record. For string columns, BuildClause emits a case-insensitive GLOB substring match. For other
 * columns, it emits a test that the point lies inside the column's stored min/max box. Matches
 * tests Polygon values against the point and returns true for LatLon and string values.
 */
using System;
using System.Text;
using Zennetia.SyraLor.Geometry;

namespace Zennetia.SyraLor.Transactional
{
    using Polygon = Zennetia.SyraLor.Geometry.Polygon;
    public class ContainsFilter : ColumnFilter
    {
        public ContainsFilter(string column, string substring)
            : base(column)
        {
            this.substring = substring;
        }

        public ContainsFilter(string column, LatLon point)
            : base(column)
        {
            this.point = point;
        }

        private LatLon point;
        private string  substring;

        internal override string BuildClause(string tablename, DataType type)
        {

            if (type == DataType.String)
            {
                // The substring is lowercased to match lower() on the column, and its single
                // quotes are escaped because it is placed inside a quoted SQL literal.
                string filterstring = StringUtil.EscapeSingleQuotes(substring.ToLower());
                StringBuilder sb = new StringBuilder();

                for (int i = 0; i < filterstring.Length; ++i)
                {
                    char ch = filterstring[i];
                        switch (ch)
                        {
                            // Each GLOB metacharacter is wrapped in brackets so it matches
                            // literally. For example, "a*b" becomes "a[*]b", giving GLOB
                            // '*a[*]b*'.
                            case '[' : sb.Append("[[]"); break;
                            case ']' : sb.Append("[]]"); break;
                            case '*' : sb.Append("[*]"); break;
                            case '?' : sb.Append("[?]"); break;
                            case '\\': sb.Append(ch); break;
                            default : sb.Append(ch); break;
                        }
                    
                }

                return String.Format("lower({2}.{0}) GLOB '*{1}*'", m_column, sb.ToString(), tablename);
            }
            else
                return String.Format("{3}.{0}_minx <= {1} AND {3}.{0}_maxx >= {1} AND {3}.{0}_miny <= {2} AND {3}.{0}_maxy >= {2}",
                    m_column, point._x, point._y, tablename);

        }

        internal override bool Matches(Record record)
        {
            object val = record[Column];

            // Only the point from the LatLon constructor is used here.
            if ( val is Polygon )
            {
                Polygon p = (Polygon)val;
                return p.Contains(point);
            }
            else if( val is LatLon)
            {
                return true;
            }
            else if (val is string)
            {
                return true;
            }
            else
            {
                throw new NotSupportedException("Cannot have an ContainsFilter on a column of type " + val.GetType().ToString());  
            }
        }
    }
}
