// Stands in for the native engine's terrain: a grid of heights, one per world unit, over chunks
// of 256 units, placed at the terrain's position; heights are set point by point and read back
// by bilinear interpolation.
using System;
using System.Collections.Generic;

namespace RALVEVEX
{
	public unsafe partial struct CTVLandscape
	{
		NObj State() { return NativeState.Of(Self(), "CTVLandscape"); }

		public void CreateEmptyTerrain(cCONST_TV_LANDSCAPE_PRECISION a0, int a1, int a2, float a3, float a4, float a5)
		{
			NObj o = State();
			o.Set("LandWidth", a1 * 256);
			o.Set("LandHeight", a2 * 256);
			o.Set("ChunkCount", a1 * a2);
			o.Set("Precision", a0);
			o.Set("Position", a3, a4, a5);
			o.Set("Heights", new Dictionary<long, float>());
		}

		public int GetLandWidth() { return NativeState.To<int>(State().Get("LandWidth")); }
		public int GetLandHeight() { return NativeState.To<int>(State().Get("LandHeight")); }
		public float GetLandRealWidth() { return GetLandWidth(); }
		public float GetLandRealHeight() { return GetLandHeight(); }
		public int GetChunkCount() { return NativeState.To<int>(State().Get("ChunkCount")); }
		public void SetPosition(float a0, float a1, float a2) { State().Set("Position", a0, a1, a2); }

		Dictionary<long, float> Heights() { return State().Get("Heights") as Dictionary<long, float>; }

		float At(Dictionary<long, float> h, int x, int z)
		{
			float v;
			return h.TryGetValue(((long)x << 32) | (uint)z, out v) ? v : 0f;
		}

		/// <summary>Sets the height of the grid point nearest (x, z), relative to the terrain's
		/// base; outside the terrain nothing changes.</summary>
		public void SetHeight(float a0, float a1, float a2, bool a3, bool a4, bool a5)
		{
			Dictionary<long, float> h = Heights();
			if (h == null) return;
			float[] p = Module1.Vec(State(), "Position", 0);
			int x = (int)Math.Round(a0 - p[0]), z = (int)Math.Round(a1 - p[2]);
			if (x < 0 || z < 0 || x > GetLandWidth() || z > GetLandHeight()) return;
			h[((long)x << 32) | (uint)z] = a5 ? At(h, x, z) + a2 : a2 - p[1];
		}

		/// <summary>World height at (x, z); 0 outside the terrain.</summary>
		public float GetHeight(float a0, float a1)
		{
			Dictionary<long, float> h = Heights();
			if (h == null) return 0f;
			float[] p = Module1.Vec(State(), "Position", 0);
			float fx = a0 - p[0], fz = a1 - p[2];
			if (fx < 0 || fz < 0 || fx > GetLandWidth() || fz > GetLandHeight()) return 0f;
			int x = (int)Math.Floor(fx), z = (int)Math.Floor(fz);
			float tx = fx - x, tz = fz - z;
			float top = At(h, x, z) * (1 - tx) + At(h, x + 1, z) * tx;
			float bottom = At(h, x, z + 1) * (1 - tx) + At(h, x + 1, z + 1) * tx;
			return p[1] + top * (1 - tz) + bottom * tz;
		}
	}
}
