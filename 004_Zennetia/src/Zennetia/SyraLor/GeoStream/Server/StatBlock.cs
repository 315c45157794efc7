/*
 * Named double counters with an optional time, serializable to and from JSON. A block starts from
 * a list of names set to zero, or as a copy of another block. Increment and IncrementBy work only
 * on names already present, while + and FromJSON can add new names.
 */
using System;
using System.Collections.Generic;
using Zennetia.SyraLor.Serialization;

namespace Zennetia.SyraLor.GeoStream.Server
{
    public class StatBlock : IJSONSerializable
    {
        public DateTime Time;

        public StatBlock()
        {
        }

        public StatBlock(StatBlock other)
        {
            Time = other.Time;
            // A new dictionary, so later changes to the copy leave the source block's counters
            // unchanged.
            _stats = new Dictionary<string, double>(other._stats);
        }

        public StatBlock(List<string> stats)
        {
            foreach (var stat in stats)
            {
                // Dictionary.Add throws on a duplicate name in the list.
                _stats.Add(stat, 0);
            }
        }

        public StatBlock(List<string> stats, DateTime time)
            : this(stats)
        {
            Time = time;
        }

        private Dictionary<string, double> _stats = new Dictionary<string, double>();

        /// <summary>
        /// Adds other's counters into one and returns one itself, not a new block, so the left
        /// operand is changed: {a:1} + {a:2, b:3} leaves one as {a:3, b:3}. A null operand returns
        /// the other operand, so null + null gives null.
        /// </summary>
        public static StatBlock operator +(StatBlock one, StatBlock other)
        {
            if (one == null)
            {
                return other;
            }
            
            if (other == null)
            {
                return one;
            }
            
            var oneBlock = one;
           
            foreach (var stat in other._stats)
            {
                if (oneBlock._stats.ContainsKey(stat.Key))
                {
                    oneBlock._stats[stat.Key] += stat.Value;
                }
                else
                {
                    oneBlock._stats.Add(stat.Key, stat.Value);
                }
            }
 
            return oneBlock;
        }

        public void Increment(string name)
        {
            IncrementBy(name, 1);
        }

        public void IncrementBy(string name, double increment)
        {
            // The name must already be registered, because GetStatValue throws for an unknown name
            // before the assignment runs.
            _stats[name] = GetStatValue(name) + increment;
        }

        internal ICollection<string> GetStatNames()
        {
            // Returns the dictionary's live key collection, which reflects later additions.
            return _stats.Keys;
        }

        public double GetStatValue(string name)
        {
            double ret;
            if (!_stats.TryGetValue(name, out ret))
            {
                throw new Exception(String.Format("{0} is not a registered statistic record", name));
            }

            return ret;
        }

        #region IJSONSerializable Members

        public string JSONName
        {
            get
            {
                return "__StatBlock";
            }
        }

        public JSONObject ToJSON()
        {
            var dic = new Dictionary<string, object>();

            foreach (var kvp in _stats)
            {
                dic.Add(kvp.Key, kvp.Value);
            }
            
            return new JSONObject(dic);
        }

        public void FromJSON(JSONObject source)
        {
            foreach (var key in source.Keys)
            {
                // The "__n" key is skipped and never becomes a statistic.
                if (key == "__n")
                {
                    continue;
                }
                
                // Keys in the source overwrite or add counters, and counters absent from the
                // source keep their values.
                _stats[key] = source.Get(key, 0d);
            }
        }

        #endregion

        public override string ToString()
        {
            return JSONFormatter.Serialize(this);
        }
    }
}
