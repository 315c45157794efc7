/*
 * Read-only view over a dictionary whose keys are lowercase index names with a "gbtxi_" prefix.
 * Callers pass and receive names without the prefix.
 */
using System;
using System.Collections.Generic;

namespace Zennetia.SyraLor.Transactional
{
	public class IndexCollection
	{
		Dictionary<string, Index> indexes;
		internal IndexCollection(Dictionary<string, Index> indexes)
		{
			this.indexes = indexes;
		}

		public List<string> Names
		{
			get
			{
				List<string>ret = new List<string>();
				
				foreach(string indexname in indexes.Keys)
				{
					// Strips the prefix, so the key "gbtxi_name" is listed as "name".
					ret.Add(indexname.Substring("gbtxi_".Length));
				}
				
				return ret;
			}
		}

		/// <summary>
		/// The name is lowercased and prefixed, so "Name" finds "gbtxi_name". A missing name throws
		/// KeyNotFoundException, whereas TryGetIndex returns false instead.
		/// </summary>
		public Index this[string name]
		{
			get { return indexes["gbtxi_"+name.ToLower()]; }
		}

		public bool TryGetIndex(string name, out Index result)
		{
			return indexes.TryGetValue("gbtxi_" + name.ToLower(), out result);
		}
	}
}
