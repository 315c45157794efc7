/*
 * Keeps node positions in memory as a map from node Id to a two-float latitude/longitude array.
 * Init must run before AddNode or GetNode, since it creates the dictionary presized to the
 * expected count; Dispose drops it. Statistics holds the memory measured around that allocation,
 * or an estimate if the allocation fails.
 */
using System;
using LanraVia.Geo;
using System.Collections.Generic;

namespace CyterixCompiler
{

	class PbfNodeCache : IDisposable
	{
		Dictionary<long, float[]> _list;
		int _countNodes;

		public bool Init(int countnodes)
		{
			try
			{
				long mem1 = GC.GetTotalMemory(true);
				_list = new Dictionary<long, float[]>((int)countnodes);
				long mem2 = GC.GetTotalMemory(true) - mem1;
				long onenode = mem2 / countnodes;
				Statistics = "NodeCache.Init: Memory used: " + Units.FormatSizeMem(mem2) + ", Nodes: " + countnodes.ToString("0,0");
				_countNodes = (int)countnodes;

				return true;

			}
			catch (Exception e)
			{
				// The estimate assumes 29 bytes per node, e.g. 10,000,000 nodes need about
				// 290,000,000 bytes.
				Statistics = $"NodeCache.Init: Error: need ca. {Units.FormatSizeMem(countnodes * 29)} of memory for {countnodes.ToString("0,0")} nodes." + Environment.NewLine + e.Message;
				return false;
			}
		}

		public string Statistics { get; private set; }

		public OsmSharp.Osm.Node GetNode(long id)
		{
			if (_list.ContainsKey(id))
			{
				var p = _list[id];
				var n = new OsmSharp.Osm.Node();
				n.Id = id;
				n.Latitude = p[0];
				n.Longitude = p[1];
				return n;
			}
			else
				return null;
		}

		public void AddNode(OsmSharp.Osm.Node node)
		{
			// Dictionary.Add throws on a duplicate Id; positions are narrowed to float.
			_list.Add((long)node.Id, new float[] { (float)node.Latitude, (float)node.Longitude });
		}

		public void Dispose()
		{
			_list = null;
			GC.Collect();
		}
	}
}
