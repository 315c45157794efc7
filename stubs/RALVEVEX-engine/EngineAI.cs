// Stands in for the native engine's path-finding store: a node system (nodes with positions,
// weights and an enabled flag) or a grid of weights, started by its Init call.
using System;

namespace RALVEVEX
{
	public unsafe partial struct CTVAI
	{
		NObj State() { return NativeState.Of(Self(), "CTVAI"); }

		/// <summary>Starts an empty node system; nodes from before are dropped.</summary>
		public bool InitNodeSystem()
		{
			NObj o = State();
			o.Items.Clear();
			o.Set("NodeSystem", true);
			return true;
		}

		/// <summary>Starts a grid of the given size with every weight 0; false for an empty grid.</summary>
		public bool InitGridSystem(int a0, int a1)
		{
			if (a0 <= 0 || a1 <= 0) return false;
			State().Set("Grid", new int[a0, a1]);
			return true;
		}

		/// <summary>A new node; -1 before InitNodeSystem.</summary>
		public int AddNode(float a0, float a1, float a2, float a3)
		{
			NObj o = State();
			if (!NativeState.To<bool>(o.Get("NodeSystem"))) return -1;
			int id = o.Add("Node", a0, a1, a2);
			o.SetAt("NodeWeight", id, a3);
			o.SetAt("NodePosition", id, a0, a1, a2);
			o.SetAt("Node", id, true);
			return id;
		}

		public int GetNodeCount() { return State().Count("Node"); }
		public bool IsNodeEnabled(int a0) { return State().Item(a0) != null && NativeState.To<bool>(State().GetAt("Node", a0)); }

		/// <summary>Sets the weight a0 of grid cell (a1, a2).</summary>
		public void SetGridWeight(int a0, int a1, int a2)
		{
			int[,] g = State().Get("Grid") as int[,];
			if (g != null && a1 >= 0 && a2 >= 0 && a1 < g.GetLength(0) && a2 < g.GetLength(1)) g[a1, a2] = a0;
		}

		/// <summary>The weight of grid cell (x, y); -1 outside the grid.</summary>
		public int GetGridWeight(int a0, int a1)
		{
			int[,] g = State().Get("Grid") as int[,];
			return g != null && a0 >= 0 && a1 >= 0 && a0 < g.GetLength(0) && a1 < g.GetLength(1) ? g[a0, a1] : -1;
		}
	}
}
