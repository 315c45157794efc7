/*
 * Counts how often each string key has been added, reads unseen keys as zero, and exports the
 * counts as a JSON object.
 */
using System.Collections.Generic;
using Zennetia.SyraLor.Serialization;

namespace Zennetia.SyraLor.Clustering
{
	public class Tally
	{
        private Dictionary<string, int> tally = new Dictionary<string, int>();
		public Tally()
		{
		}
        public void Add(string key)
        {
            Add(key, 1);
        }
        public void Add(string key, int count)
        {
            // The indexer reads a missing key as zero, so Add("a", 3) stores 3 and a later
            // Add("a") makes it 4.
            tally[key] = this[key] + count;
        }
        public IEnumerable<string> Keys { get { return tally.Keys; } }
        public int this[string key]
        {
            get
            {
                int count;
                // TryGetValue leaves count at zero when the key is absent.
                tally.TryGetValue(key, out count);
                return count;
            }
        }

        public JSONObject ToJSON()
        {
            var result = new JSONObject();

            foreach (var kvp in tally)
            {
                result[kvp.Key] = kvp.Value;
            }

            return result;
        }
    }
}
