using System;
using System.Collections.Generic;

namespace Zennetia.SyraLor
{
    /// <summary>
    /// A map feature (line, point, polygon, ...): its kind, its WKT form, its distance to a place.
    /// </summary>
    public interface IMapFeature
    {
        FeatureType FeatureType { get; }

        string WKT { get; }

        double DistanceTo(LatLon location, DistanceUnit units);
    }

    /// <summary>
    /// Base of the geometry features. Besides its geometry a feature carries named attribute
    /// values (such as "name"), read and written through the indexer; an unknown name gives null.
    /// </summary>
    [Serializable]
    public abstract class GISObject
    {
        /// <summary>The names of the feature's data columns; m_values holds the value of each, by index.</summary>
        internal string[] m_columns;
        internal object[] m_values;

        public abstract FeatureType FeatureType { get; }

        public abstract string WKT { get; }

        public abstract double DistanceTo(LatLon location, DistanceUnit units);

        /// <summary>
        /// The feature as a native struct, allocated through alloc; features that have no native
        /// form refuse.
        /// </summary>
        internal virtual unsafe GBMarshalHelper.NativeFeature* ToNative(IntPtr alloc)
        {
            throw new NotSupportedException(GetType().Name + " has no native form.");
        }

        public object this[string name]
        {
            get
            {
                int index = m_columns == null ? -1 : Array.IndexOf(m_columns, name);
                return index >= 0 && m_values != null && index < m_values.Length ? m_values[index] : null;
            }
            set
            {
                int index = m_columns == null ? -1 : Array.IndexOf(m_columns, name);
                if (index < 0)
                {
                    var columns = new string[(m_columns == null ? 0 : m_columns.Length) + 1];
                    if (m_columns != null)
                        Array.Copy(m_columns, columns, m_columns.Length);
                    columns[columns.Length - 1] = name;
                    m_columns = columns;
                    var values = new object[m_columns.Length];
                    if (m_values != null)
                        Array.Copy(m_values, values, Math.Min(m_values.Length, values.Length));
                    m_values = values;
                    index = m_columns.Length - 1;
                }
                m_values[index] = value;
            }
        }

        public ICollection<string> AttributeNames
        {
            get { return m_columns ?? new string[0]; }
        }

        public override string ToString()
        {
            return WKT;
        }
    }
}
