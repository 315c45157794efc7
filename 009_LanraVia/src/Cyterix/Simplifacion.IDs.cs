/*
 * Holds line segments as parallel lists of line id, start node, end node and flag, and hands out
 * the lines of one flag value one at a time. Prepare copies the entries with that flag into
 * filtered lists and resets the cursor. GetNextLine then loads each line from the Lines table and
 * marks it used by zeroing its flag, and the node-match searches skip used entries too.
 */
using SQLite;
using System.Collections.Generic;
using System.Linq;

namespace LanraVia.Cyterix
{
   public class SimplifacionIDs
	{
		List<long> _lineIds;
		List<long> _node1;
		List<long> _node2;
		List<long> _lineIdsF;
		List<long> _node1F;
		List<long> _node2F;
		List<int> _flags;
		List<int> _flagsF;
		SQLiteConnectionEx _connection;
		int _idx;

		public SimplifacionIDs()
		{
			_lineIds = new List<long>();
			_node1 = new List<long>();
			_node2 = new List<long>();
			_flags = new List<int>();
		}

		public void Add(long lineid, long node1, long node2, int flag)
		{
			_lineIds.Add(lineid);
			_node1.Add(node1);
			_node2.Add(node2);
			_flags.Add(flag);
		}

		public int Count { get; private set; }
		public void Prepare(int flag, SQLiteConnectionEx connection)
		{
			_connection = connection;
			_lineIdsF = new List<long>();
			_node1F = new List<long>();
			_node2F = new List<long>();
			_flagsF = new List<int>();
			for (var i = 0; i < _lineIds.Count; i++)
			{
				if (_flags[i] == flag)
				{
					_lineIdsF.Add(_lineIds[i]);
					_node1F.Add(_node1[i]);
					_node2F.Add(_node2[i]);
					_flagsF.Add(_flags[i]);
				}
			}
			Count = _lineIdsF.Count;
			_idx = -1;
		}

		/// <summary>
		/// Entries already taken by GetLine are skipped; past the end it returns null with all
		/// outputs zero.
		/// </summary>
		public Line GetNextLine(out long nodestart, out long nodeend, out int idx)
		{
			_idx++;
			while (_idx < Count && _flagsF[_idx] == 0)
				_idx++;
			if (_idx < Count)
			{
				nodestart = NodeStart(_idx);
				nodeend = NodeEnd(_idx);
				idx = _idx;
				return GetLine(_idx);
			}
			else
			{
				nodestart = 0;
				nodeend = 0;
				idx = 0;
				return null;
			}
		}

		public Line GetLine(int line_idx)
		{
			var simplifictedline = _lineIdsF[line_idx];
			var a = _connection.QueryVec<Line>("SELECT * FROM Lines WHERE Id=?", simplifictedline).FirstOrDefault();
			_flagsF[line_idx] = 0;
			return a;
		}

		public long NodeStart(int line_idx)
		{
			return _node1F[line_idx];
		}

		public long NodeEnd(int line_idx)
		{
			return _node2F[line_idx];
		}

		/// <summary>
		/// Searches only after idx for an unused entry starting at nodeid; 0 is returned when none
		/// matches.
		/// </summary>
		public int LineIdxNodeMatchStart(int idx, long nodeid)
		{
			for (var i = idx + 1; i < Count; i++)
			{
				if (_flagsF[i] != 0 && _node1F[i] == nodeid)
					return i;
			}
			return 0;
		}

		public int LineIdxNodeMatchEnd(int idx, long nodeid)
		{
			for (var i = idx + 1; i < Count; i++)
			{
				if (_flagsF[i] != 0 && _node2F[i] == nodeid)
					return i;
			}
			return 0;
		}
	}
}
