/*
 * Holds the parameters of one location search, with defaults set in the constructor. Attributes
 * mark which properties are serialized, and all of them but Query may be omitted. CloneForSource
 * gives each search source its own shallow copy of the root arguments, whose CustomArgs hold only
 * the entries addressed to that source.
 */
using System;
using System.Collections.Generic;
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.Geocoding
{    
    [JSONSerializable]
    public class LocationSearchArgs : ISearchArgs
    {

        #region Constructors
        /// <summary>
        /// The defaults give a prefix query at medium depth over all result types, at most 20
        /// results, no location hint and a zero timeout; Countries alone is left null.
        /// </summary>
        public LocationSearchArgs()
        {
            Query = string.Empty;
            QueryForm = LocationSearch.QueryForm.Prefix;
            SearchDepth = LocationSearch.SearchDepth.Medium;
            ResultTypes = LocationSearch.ResultType.All;
            LocationHint = LatLon.Empty;
            Timeout = TimeSpan.Zero;
            ResultsLimit = 20;
            PoiTypes = new PoiType[0];
            CustomArgs = new Dictionary<string, object>();
        }
        #endregion
        #region Serialized Members
        #region Required

        [Serialize]
        public string Query { get; set; }
        #endregion
        #region Optional

        [Serialize]
        [OptionalMember]
        public LocationSearch.QueryForm QueryForm { get; set; }

        [Serialize]
        [OptionalMember]
        public LocationSearch.SearchDepth SearchDepth { get; set; }

        [Serialize]
        [OptionalMember]
        public LocationSearch.ResultType ResultTypes { get; set; }

        [Serialize]
        [OptionalMember]
        public PoiType[] PoiTypes { get; set; }

        [Serialize]
        [OptionalMember]
        public Country[] Countries { get; set; }

        [Serialize]
        [OptionalMember]
        public LatLon LocationHint { get; set; }

        [Serialize]
        [OptionalMember]
        public TimeSpan Timeout { get; set; }

        [Serialize]
        [OptionalMember]
        public int ResultsLimit { get; set; }

        [Serialize]
        [OptionalMember]
        public Dictionary<string, object> CustomArgs { get; set; }
        #endregion
        #endregion

        #region Internal Members
        internal LocationSearchArgs ParentArgs;

        /// <summary>
        /// Always copies the root arguments, ParentArgs when it is set, so cloning a clone does not
        /// layer copies. Arrays such as PoiTypes stay shared with the root, and with a null source
        /// CustomArgs is shared too. Otherwise only keys starting with the source name are kept,
        /// with that prefix removed: for source name "Poi", key "PoiRadius" becomes "Radius", and a
        /// plain "Radius" is dropped.
        /// </summary>
        internal LocationSearchArgs CloneForSource(LocationSearchSource source)
        {
            var parentArgs = ParentArgs ?? this;
            var clone = ((LocationSearchArgs)parentArgs.MemberwiseClone());   

            if (source == null) return clone;

            clone.ParentArgs = parentArgs;
            clone.CustomArgs = new Dictionary<string, object>();
            if(source != null)
                foreach (var key in parentArgs.CustomArgs.Keys)
                    if(key.StartsWith(source.Name))
                        clone.CustomArgs[key.Substring(source.Name.Length)] = parentArgs.CustomArgs[key];
            return clone;
        }

        internal int SearchID;
        #endregion

    }
}
