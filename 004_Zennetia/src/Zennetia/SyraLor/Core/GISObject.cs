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
        private Dictionary<string, object> _attributes;

        public abstract FeatureType FeatureType { get; }

        public abstract string WKT { get; }

        public abstract double DistanceTo(LatLon location, DistanceUnit units);

        public object this[string name]
        {
            get
            {
                object value;
                return _attributes != null && _attributes.TryGetValue(name, out value) ? value : null;
            }
            set
            {
                if (_attributes == null)
                    _attributes = new Dictionary<string, object>();
                _attributes[name] = value;
            }
        }

        /// <summary>The names of the attributes set on this feature.</summary>
        public ICollection<string> AttributeNames
        {
            get { return _attributes != null ? (ICollection<string>)_attributes.Keys : new string[0]; }
        }

        public override string ToString()
        {
            return WKT;
        }
    }
}
