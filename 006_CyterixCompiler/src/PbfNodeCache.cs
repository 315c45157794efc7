/*
 * NodeSource exposes a dictionary of nodes as an IOsmGeoSource that answers only node lookups.
 * PbfNodeCache stores each node position as two floats keyed by node id. Init must run before
 * AddNode or GetNode because it creates the dictionary, and Dispose drops it again. Statistics
 * holds the memory measured in Init, or an error text with an estimate when allocation failed.
 */
using System;
using System.Collections.Generic;
using OsmSharp;
using OsmSharp.Streams;
using LanraVia.Geo;
using OsmSharp.Db;

namespace CyterixCompiler
{
    public class NodeSource : Dictionary<long, Node>, IOsmGeoSource
    {
        public OsmGeo Get(OsmGeoType type, long id)
        {
            if (type != OsmGeoType.Node)
                return null;

            // The indexer throws KeyNotFoundException for an id that is not present, rather than
            // returning null.
            return this[id];
        }
    }

    class PbfNodeCache : IDisposable
    {
        Dictionary<long, float[]> _list;
        int _countNodes;

        /// <summary>
        /// The dictionary is pre-sized to countnodes, and the managed memory difference around that
        /// allocation is reported. Any exception, such as running out of memory, returns false. A
        /// countnodes of zero makes the long division throw, so that call also returns false.
        /// </summary>
        public bool Init(int countnodes)
        {
            try
            {
                long mem1 = GC.GetTotalMemory(true);
                _list = new Dictionary<long, float[]>(countnodes);
                long mem2 = GC.GetTotalMemory(true);
                long memnode = (mem2 - mem1) / countnodes;
                Statistics = "NodeCache.Init: Memory used: " + LanraVia.Geo.Units.FormatSizeMem(mem2 - mem1) + ", Nodes: " + countnodes.ToString("0,0");
                _countNodes = countnodes;
                return true;
            }
            catch (Exception ex)
            {
                // The estimate assumes 29 bytes per node, e.g. 1,000,000 nodes give about
                // 29,000,000 bytes.
                Statistics = $"NodeCache.Init: Error: need ca. {LanraVia.Geo.Units.FormatSizeMem((long)(countnodes * 29))} of memory for {countnodes.ToString("0,0")} nodes.{Environment.NewLine}{ex.Message}";
                return false;
            }
        }

        public string Statistics { get; private set; }

        public Node GetNode(long id)
        {
            if (_list.ContainsKey(id))
            {
                // Positions come back at float precision, so they can differ slightly from the
                // double values that were stored.
                float[] pos = _list[id];
                var n = new Node();
                n.Id = id;
                n.Latitude = pos[0];
                n.Longitude = pos[1];
                return n;
            }
            return null;
        }

        public void AddNode(Node node)
        {
            // Dictionary.Add throws when a node id is added twice.
            _list.Add((long)node.Id, new float[] { (float)node.Latitude, (float)node.Longitude });
        }

        public void Dispose()
        {
            _list = null;
            GC.Collect();
        }
    }



}
