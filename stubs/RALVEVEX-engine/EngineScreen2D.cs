// Stands in for the native engine's 2D recorder: between Action_RecordStart and
// Action_RecordEnd the Draw_* calls are kept as a numbered recording that Draw_Recorded plays
// again and Action_RecordDelete drops. Nothing is drawn.
using System.Collections.Generic;

namespace RALVEVEX
{
	public unsafe partial struct CTVScreen2DImmediate
	{
		NObj State() { return NativeState.Of(Self(), "CTVScreen2DImmediate"); }

		public void Action_RecordStart() { State().Set("Recording", new List<object[]>()); }

		/// <summary>The number of the recording just ended; -1 if none was started.</summary>
		public int Action_RecordEnd()
		{
			NObj o = State();
			List<object[]> r = o.Get("Recording") as List<object[]>;
			if (r == null) return -1;
			o.Props.Remove("Recording");
			return o.Add("Recorded", r);
		}

		public void Action_RecordDelete(int a0) { State().Remove(a0); }

		/// <summary>Plays a recording's draw calls again, as if made now.</summary>
		public void Draw_Recorded(int a0)
		{
			NObj o = State();
			object[] it = o.Item(a0);
			if (it == null) return;
			foreach (object[] call in (List<object[]>)it[0]) o.Call((string)call[0], (object[])call[1]);
		}
	}
}
