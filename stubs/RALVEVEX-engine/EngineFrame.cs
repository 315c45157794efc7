// Stands in for the native engine's device, frame loop, scene and mesh geometry: the engine
// starts on a window handle it is given, counts frames and their timing, the scene keeps the
// meshes it made with their geometry counts and bounds, and mouse picking casts a ray from the
// camera through the viewport and tests it against those bounds. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace RALVEVEX
{
	internal unsafe partial class Module1
	{
		static readonly Stopwatch clock = Stopwatch.StartNew();

		static NObj Engine(CTVEngine* p) { return NativeState.Of(p, "CTVEngine"); }

		/// <summary>The engine starts on a real window handle; the viewport takes its client size.</summary>
		static bool StartDevice(CTVEngine* a0, IntPtr hwnd, int width, int height, bool fullscreen)
		{
			NObj e = Engine(a0);
			if (hwnd == IntPtr.Zero && !fullscreen) return false;
			if (width <= 0 || height <= 0)
			{
				Control c = Control.FromHandle(hwnd);
				if (c == null) return false;
				width = c.ClientSize.Width;
				height = c.ClientSize.Height;
			}
			e.Set("Started", true);
			e.Set("Fullscreen", fullscreen);
			e.Set("HWND", hwnd);
			e.Set("StartTicks", clock.ElapsedMilliseconds);
			NObj vp = NativeState.Of((void*)e.GetObj("Viewport", "CTVViewport"), "CTVViewport");
			vp.Set("HWND", hwnd);
			vp.Set("Width", width);
			vp.Set("Height", height);
			vp.Set("Name", "Main");
			vp.Set("obj:Camera", (IntPtr)SceneCamera());
			return true;
		}

		internal static bool TVEngine_Init3DWindowed(CTVEngine* a0, HWND__* a1, bool a2) { return StartDevice(a0, (IntPtr)a1, 0, 0, false); }
		internal static bool TVEngine_Init3DNoRender(CTVEngine* a0, HWND__* a1) { return StartDevice(a0, (IntPtr)a1, 0, 0, false); }
		/// <summary>
		/// Only the width, height and window handle are kept; the other arguments are ignored and
		/// the screen mode never changes, whereas a real fullscreen start takes over the display at
		/// the mode it is given.
		/// </summary>
		internal static bool TVEngine_Init3DFullscreen(CTVEngine* a0, int a1, int a2, int a3, bool a4, bool a5, cCONST_TV_DEPTHBUFFERFORMAT a6, float a7, HWND__* a8) { return StartDevice(a0, (IntPtr)a8, a1, a2, true); }
		internal static bool TVEngine_IsFullscreen(CTVEngine* a0) { return NativeState.To<bool>(Engine(a0).Get("Fullscreen")); }
		internal static bool TVEngine_SwitchWindowed(CTVEngine* a0, HWND__* a1)
		{
			if (!NativeState.To<bool>(Engine(a0).Get("Started"))) return false;
			IntPtr hwnd = a1 != null ? (IntPtr)a1 : (IntPtr)Engine(a0).Get("HWND");
			return StartDevice(a0, hwnd, 0, 0, false);
		}
		internal static bool TVEngine_SwitchFullscreen(CTVEngine* a0, int a1, int a2, int a3, cCONST_TV_DEPTHBUFFERFORMAT a4, HWND__* a5)
		{
			if (!NativeState.To<bool>(Engine(a0).Get("Started"))) return false;
			IntPtr hwnd = (IntPtr)a5 != (IntPtr)(-1) ? (IntPtr)a5 : (IntPtr)Engine(a0).Get("HWND");
			return StartDevice(a0, hwnd, a1, a2, true);
		}
		/// <summary>Takes the new client size of the window the engine started on.</summary>
		internal static bool TVEngine_ResizeDevice(CTVEngine* a0)
		{
			NObj e = Engine(a0);
			if (!NativeState.To<bool>(e.Get("Started"))) return false;
			return StartDevice(a0, (IntPtr)e.Get("HWND"), 0, 0, NativeState.To<bool>(e.Get("Fullscreen")));
		}

		/// <summary>Begins a frame: the per-frame triangle count starts again. -1 before the engine started.</summary>
		internal static int TVEngine_Clear(CTVEngine* a0, bool a1)
		{
			NObj e = Engine(a0);
			if (!NativeState.To<bool>(e.Get("Started"))) return -1;
			if (!a1) Scene().Set("FrameTriangles", 0);
			e.Call("Clear", a1);
			return 0;
		}

		/// <summary>Ends a frame: counts it and keeps its time; gives the frame number, -1 before the engine started.</summary>
		internal static int TVEngine_RenderToScreen(CTVEngine* a0)
		{
			NObj e = Engine(a0);
			if (!NativeState.To<bool>(e.Get("Started"))) return -1;
			long now = clock.ElapsedMilliseconds;
			object last = e.Get("LastFrameTicks");
			e.Set("TimeElapsed", last == null ? 0f : now - (long)last);
			e.Set("LastFrameTicks", now);
			int frames = NativeState.To<int>(e.Get("Frames")) + 1;
			e.Set("Frames", frames);
			object[] times = e.Values("FrameTimes");
			List<long> t = new List<long>();
			foreach (object o in times) t.Add((long)o);
			t.Add(now);
			if (t.Count > 30) t.RemoveAt(0);
			e.Props["FrameTimes"] = t.ConvertAll(x => (object)x).ToArray();
			NObj s = Scene();
			s.Set("TriangleNumber", NativeState.To<int>(s.Get("FrameTriangles")));
			return frames;
		}

		/// <summary>Frames per second over the last (up to 30) frames.</summary>
		internal static int TVEngine_GetFPS(CTVEngine* a0)
		{
			object[] t = Engine(a0).Values("FrameTimes");
			if (t.Length < 2) return 0;
			long span = (long)t[t.Length - 1] - (long)t[0];
			return span <= 0 ? 0 : (int)Math.Round((t.Length - 1) * 1000.0 / span);
		}

		internal static float TVEngine_TimeElapsed(CTVEngine* a0) { return NativeState.To<float>(Engine(a0).Get("TimeElapsed")); }
		internal static float TVEngine_AccurateTimeElapsed(CTVEngine* a0) { return NativeState.To<float>(Engine(a0).Get("TimeElapsed")); }
		internal static int TVEngine_TickCount(CTVEngine* a0)
		{
			object start = Engine(a0).Get("StartTicks");
			return start == null ? 0 : (int)(clock.ElapsedMilliseconds - (long)start);
		}

		internal static CTVViewport* TVEngine_GetViewport(CTVEngine* a0) { return (CTVViewport*)Engine(a0).GetObj("Viewport", "CTVViewport"); }
		internal static CTVCamera* TVEngine_GetCamera(CTVEngine* a0) { return SceneCamera(); }
		internal static int TVViewport_GetWidth(CTVViewport* a0) { return NativeState.To<int>(NativeState.Of(a0, "CTVViewport").Get("Width")); }
		internal static int TVViewport_GetHeight(CTVViewport* a0) { return NativeState.To<int>(NativeState.Of(a0, "CTVViewport").Get("Height")); }

		// ---- the scene's one camera and cameras in general

		internal static NObj Scene() { return NativeState.Of(null, "CTVScene"); }
		internal static CTVCamera* SceneCamera() { return (CTVCamera*)Scene().GetObj("Camera", "CTVCamera"); }

		internal static void SetCameraPosition(CTVCamera* a0, float a1, float a2, float a3) { NativeState.Of(a0, "CTVCamera").Set("Position", a1, a2, a3); }
		internal static void SetCameraLookAt(CTVCamera* a0, float a1, float a2, float a3) { NativeState.Of(a0, "CTVCamera").Set("LookAt", a1, a2, a3); }
		internal static void SetCamera(CTVCamera* a0, float a1, float a2, float a3, float a4, float a5, float a6)
		{
			SetCameraPosition(a0, a1, a2, a3);
			SetCameraLookAt(a0, a4, a5, a6);
		}
		/// <summary>Turns the camera to the mesh's position.</summary>
		internal static void LookAtMesh(CTVCamera* a0, CTVMesh* a1)
		{
			float[] p = Vec(NativeState.Of(a1, "CTVMesh"), "Position", 0);
			SetCameraLookAt(a0, p[0], p[1], p[2]);
		}

		internal static float[] Vec(NObj o, string key, float dflt)
		{
			object[] v = o.Values(key);
			if (v.Length < 3) return new[] { dflt, dflt, dflt };
			return new[] { NativeState.To<float>(v[0]), NativeState.To<float>(v[1]), NativeState.To<float>(v[2]) };
		}

		// ---- mesh geometry: counts and bounds of what the builder made

		static NObj Mesh(CTVMesh* p) { return NativeState.Of(p, "CTVMesh"); }

		/// <summary>Adds geometry to the mesh; bounds grow to hold it. Gives the group it went to.</summary>
		static int AddGeometry(CTVMesh* p, int vertices, int triangles, int groups, float hx, float hy, float hz)
		{
			NObj m = Mesh(p);
			m.Set("VertexCount", NativeState.To<int>(m.Get("VertexCount")) + vertices);
			m.Set("TriangleCount", NativeState.To<int>(m.Get("TriangleCount")) + triangles);
			int first = NativeState.To<int>(m.Get("GroupCount"));
			m.Set("GroupCount", first + groups);
			float[] b = Vec(m, "Bounds", 0);
			m.Set("Bounds", Math.Max(b[0], hx), Math.Max(b[1], hy), Math.Max(b[2], hz));
			return first;
		}

		internal static int TVMesh_CreateBox(CTVMesh* a0, float a1, float a2, float a3, bool a4) { return AddGeometry(a0, 24, 12, a4 ? 6 : 1, a1 / 2, a2 / 2, a3 / 2); }
		internal static int TVMesh_CreateSphere(CTVMesh* a0, float a1, int a2, int a3) { return AddGeometry(a0, (a2 + 1) * (a3 + 1), 2 * a2 * (a3 - 1), 1, a1, a1, a1); }
		internal static int TVMesh_CreateCylinder(CTVMesh* a0, float a1, float a2, int a3, bool a4) { return AddGeometry(a0, 2 * (a3 + 1) + (a4 ? 2 * (a3 + 1) : 0), 2 * a3 + (a4 ? 2 * a3 : 0), 1, a1, a2 / 2, a1); }
		internal static int TVMesh_CreateCone(CTVMesh* a0, float a1, float a2, int a3, bool a4) { return AddGeometry(a0, 2 * a3 + 1 + (a4 ? a3 + 1 : 0), a3 + (a4 ? a3 : 0), 1, a1, a2 / 2, a1); }
		internal static int TVMesh_AddVertex(CTVMesh* a0, float a1, float a2, float a3, float a4, float a5, float a6, float a7, float a8, float a9, float a10, int a11)
		{
			AddGeometry(a0, 1, 0, 0, Math.Abs(a1), Math.Abs(a2), Math.Abs(a3));
			return NativeState.To<int>(Mesh(a0).Get("VertexCount")) - 1;
		}
		internal static int TVMesh_AddTriangle(CTVMesh* a0, int a1, float a2, float a3, float a4, float a5, float a6, float a7, float a8, float a9, float a10, float a11, float a12, bool a13)
		{
			AddGeometry(a0, 3, 1, 0, Math.Max(Math.Abs(a2), Math.Max(Math.Abs(a5), Math.Abs(a8))), Math.Max(Math.Abs(a3), Math.Max(Math.Abs(a6), Math.Abs(a9))), Math.Max(Math.Abs(a4), Math.Max(Math.Abs(a7), Math.Abs(a10))));
			return NativeState.To<int>(Mesh(a0).Get("TriangleCount")) - 1;
		}
		internal static int TVMesh_GetVertexCount(CTVMesh* a0) { return NativeState.To<int>(Mesh(a0).Get("VertexCount")); }
		internal static int TVMesh_GetTriangleCount(CTVMesh* a0) { return NativeState.To<int>(Mesh(a0).Get("TriangleCount")); }
		internal static int TVMesh_GetGroupCount(CTVMesh* a0) { return NativeState.To<int>(Mesh(a0).Get("GroupCount")); }
		internal static void TVMesh_SetMeshName(CTVMesh* a0, sbyte* a1) { Mesh(a0).Set("Name", NativeState.S(a1)); }
		internal static sbyte* TVMesh_GetMeshName(CTVMesh* a0) { return NativeState.Str(Mesh(a0).Get("Name")); }
		internal static void TVMesh_Enable(CTVMesh* a0, bool a1) { Mesh(a0).Set("Enabled", a1); }
		internal static bool TVMesh_IsEnabled(CTVMesh* a0) { return !false.Equals(Mesh(a0).Get("Enabled")); }
		/// <summary>Drawing a mesh adds its triangles to the frame's count, if it is enabled.</summary>
		internal static void TVMesh_Render(CTVMesh* a0)
		{
			if (!TVMesh_IsEnabled(a0)) return;
			NObj s = Scene();
			s.Set("FrameTriangles", NativeState.To<int>(s.Get("FrameTriangles")) + TVMesh_GetTriangleCount(a0));
		}

		// ---- collision results as MousePick fills them

		static NObj Hit(CTVCollisionResult* p) { return NativeState.Of(p, "CTVCollisionResult"); }
		internal static bool TVCollisionResult_IsCollision(CTVCollisionResult* a0) { return NativeState.To<bool>(Hit(a0).Get("Collision")); }
		internal static CTVMesh* TVCollisionResult_GetCollisionMesh(CTVCollisionResult* a0) { return (CTVMesh*)NativeState.Ptr(Hit(a0).Get("Mesh"), null); }
		internal static CTVActor* TVCollisionResult_GetCollisionActor(CTVCollisionResult* a0) { return (CTVActor*)NativeState.Ptr(Hit(a0).Get("Actor"), null); }
		internal static CTVLandscape* TVCollisionResult_GetCollisionLandscape(CTVCollisionResult* a0) { return (CTVLandscape*)NativeState.Ptr(Hit(a0).Get("Landscape"), null); }
		internal static float TVCollisionResult_GetCollisionDistance(CTVCollisionResult* a0) { return NativeState.To<float>(Hit(a0).Get("Distance")); }
		internal static int TVCollisionResult_GetCollisionFaceId(CTVCollisionResult* a0) { return NativeState.To<int>(Hit(a0).Get("FaceId")); }
		internal static int TVCollisionResult_GetCollisionGroup(CTVCollisionResult* a0) { return NativeState.To<int>(Hit(a0).Get("Group")); }
		internal static int TVCollisionResult_GetCollisionBone(CTVCollisionResult* a0) { return Hit(a0).Get("Bone") == null ? -1 : NativeState.To<int>(Hit(a0).Get("Bone")); }
		internal static int TVCollisionResult_GetCollisionLandscapeChunk(CTVCollisionResult* a0) { return Hit(a0).Get("Chunk") == null ? -1 : NativeState.To<int>(Hit(a0).Get("Chunk")); }
		/// <summary>The stand-in's object types: 0 nothing, 1 a mesh.</summary>
		internal static cCONST_TV_OBJECT_TYPE TVCollisionResult_GetCollisionObjectType(CTVCollisionResult* a0) { return (cCONST_TV_OBJECT_TYPE)NativeState.To<int>(Hit(a0).Get("ObjectType")); }
	}

	internal static unsafe partial class RalvevexWrapper
	{
		static NObj Of(CTVScene* p) { return NativeState.Of(p, "CTVScene"); }

		internal static CTVMesh* CTVScene_CreateMeshBuilder(CTVScene* a0, sbyte* a1) { return (CTVMesh*)Of(a0).Make("Mesh", "CTVMesh", NativeState.S(a1)); }
		internal static CTVRenderSurface* CTVScene_CreateRenderSurface(CTVScene* a0, int a1, int a2, int a3, CONST_TV_RENDERSURFACEFORMAT a4, sbyte* a5) { return Surface(a0, a1, a2, a3 != 0, a5); }
		internal static CTVRenderSurface* CTVScene_CreateRenderSurfaceEx(CTVScene* a0, int a1, int a2, CONST_TV_RENDERSURFACEFORMAT a3, int a4, int a5, float a6, sbyte* a7) { return Surface(a0, a1, a2, a4 != 0, a7); }
		static CTVRenderSurface* Surface(CTVScene* a0, int w, int h, bool depth, sbyte* name)
		{
			if (w <= 0 || h <= 0) return null;
			IntPtr p = Of(a0).Make("RenderSurface", "CTVRenderSurface", NativeState.S(name));
			NObj rs = NativeState.Of((void*)p, "CTVRenderSurface");
			rs.Set("Width", w);
			rs.Set("Height", h);
			rs.Set("DepthBuffer", depth);
			return (CTVRenderSurface*)p;
		}

		/// <summary>The meshes the scene made that still live.</summary>
		static List<IntPtr> Meshes(CTVScene* a0) { return Of(a0).Objects("Mesh"); }

		internal static void CTVScene_RenderAllMeshes(CTVScene* a0, int a1) { foreach (IntPtr m in Meshes(a0)) Module1.TVMesh_Render((CTVMesh*)m); }
		internal static void CTVScene_RenderAll(CTVScene* a0, int a1, int a2) { CTVScene_RenderAllMeshes(a0, a1); Of(a0).Call("RenderAll", a1, a2); }
		internal static int CTVScene_GetTriangleNumber(CTVScene* a0) { return NativeState.To<int>(Module1.Scene().Get("TriangleNumber")); }
		internal static void CTVScene_DestroyMesh(CTVScene* a0, CTVMesh* a1) { NativeState.Forget(a1); }
		internal static void CTVScene_DestroyAllMeshes(CTVScene* a0) { DestroyAll(a0, "Mesh"); }
		internal static void CTVScene_DestroyAllActors(CTVScene* a0) { DestroyAll(a0, "Actor"); }
		internal static void CTVScene_DestroyAllLandscapes(CTVScene* a0) { DestroyAll(a0, "Landscape"); }
		internal static void CTVScene_DestroyAllMinimeshes(CTVScene* a0) { DestroyAll(a0, "MiniMesh"); }
		internal static void CTVScene_DestroyAllParticleSystems(CTVScene* a0) { DestroyAll(a0, "ParticleSystem"); }

		/// <summary>Drops every object the scene made under a list naming this kind.</summary>
		static void DestroyAll(CTVScene* a0, string kind)
		{
			NObj s = Of(a0);
			foreach (int id in new List<int>(s.Items.Keys))
			{
				KeyValuePair<string, object[]> it = s.Items[id];
				if (it.Key != kind && it.Key != "Create" + kind) continue;
				if (it.Value.Length > 0 && it.Value[0] is IntPtr) NativeState.Forget((void*)(IntPtr)it.Value[0]);
				s.Remove(id);
			}
		}
		internal static void CTVScene_SetCamera(CTVScene* a0, float a1, float a2, float a3, float a4, float a5, float a6) { Module1.SetCamera(Module1.SceneCamera(), a1, a2, a3, a4, a5, a6); }
		internal static CTVCamera* CTVScene_GetCamera(CTVScene* a0) { return Module1.SceneCamera(); }

		/// <summary>
		/// Casts a ray from the scene camera through pixel (x, y) of the main viewport (60 degree
		/// vertical field of view unless the camera's frustum was set) and returns the nearest
		/// enabled mesh whose bounds it meets. The result is always made; IsCollision tells a hit.
		/// </summary>
		internal static CTVCollisionResult* CTVScene_MousePick(CTVScene* a0, int a1, int a2, int a3, CONST_TV_TESTTYPE a4)
		{
			IntPtr rp = NativeState.New("CTVCollisionResult");
			NObj r = NativeState.Of((void*)rp, "CTVCollisionResult");
			r.Set("Collision", false);
			NObj cam = NativeState.Of(Module1.SceneCamera(), "CTVCamera");
			NObj vp = NativeState.Of(Module1.TVEngine_GetViewport(null), "CTVViewport");
			int w = NativeState.To<int>(vp.Get("Width")), h = NativeState.To<int>(vp.Get("Height"));
			if (w <= 0 || h <= 0) return (CTVCollisionResult*)rp;
			float[] pos = Module1.Vec(cam, "Position", 0);
			float[] look = cam.Values("LookAt").Length == 3 ? Module1.Vec(cam, "LookAt", 0) : new[] { pos[0], pos[1], pos[2] + 1 };
			object[] fr = cam.Values("CameraViewFrustum");
			double fov = (fr.Length > 0 ? NativeState.To<float>(fr[0]) : 60f) * Math.PI / 180;
			double[] f = Norm(look[0] - pos[0], look[1] - pos[1], look[2] - pos[2]);
			double[] right = Norm(f[2], 0, -f[0]);        // up (0,1,0) x forward
			double[] up = { f[1] * right[2] - f[2] * right[1], f[2] * right[0] - f[0] * right[2], f[0] * right[1] - f[1] * right[0] };
			double t = Math.Tan(fov / 2);
			double sx = (2.0 * a1 / w - 1) * t * w / h, sy = (1 - 2.0 * a2 / h) * t;
			double[] d = Norm(f[0] + sx * right[0] + sy * up[0], f[1] + sx * right[1] + sy * up[1], f[2] + sx * right[2] + sy * up[2]);
			double best = double.MaxValue;
			foreach (IntPtr m in Meshes(a0))
			{
				if (!Module1.TVMesh_IsEnabled((CTVMesh*)m)) continue;
				NObj mo = NativeState.Of((void*)m, "CTVMesh");
				float[] c = Module1.Vec(mo, "Position", 0), b = Module1.Vec(mo, "Bounds", 0), s = Module1.Vec(mo, "Scale", 1), rot = Module1.Vec(mo, "Rotation", 0);
				// into the mesh's own frame: undo yaw (y), then pitch (x), then roll (z), in degrees
				double[] lo = ToLocal(new double[] { pos[0] - c[0], pos[1] - c[1], pos[2] - c[2] }, rot);
				double[] ld = ToLocal(d, rot);
				int face;
				double hit = RayBox(new[] { (float)lo[0], (float)lo[1], (float)lo[2] }, ld, new float[3], new[] { b[0] * s[0], b[1] * s[1], b[2] * s[2] }, out face);
				if (hit >= 0 && hit < best)
				{
					best = hit;
					r.Set("Collision", true);
					r.Set("Mesh", m);
					r.Set("ObjectType", 1);
					r.Set("Distance", (float)hit);
					r.Set("FaceId", face);
					r.Set("Group", 0);
					r.Set("Impact", (float)(pos[0] + d[0] * hit), (float)(pos[1] + d[1] * hit), (float)(pos[2] + d[2] * hit));
				}
			}
			return (CTVCollisionResult*)rp;
		}

		static double[] ToLocal(double[] v, float[] rotDeg)
		{
			v = Rotate(v, 1, -rotDeg[1]);
			v = Rotate(v, 0, -rotDeg[0]);
			return Rotate(v, 2, -rotDeg[2]);
		}

		/// <summary>Rotates v about axis 0 (x), 1 (y) or 2 (z) by deg degrees, left-handed as Direct3D.</summary>
		static double[] Rotate(double[] v, int axis, double deg)
		{
			double a = deg * Math.PI / 180, cs = Math.Cos(a), sn = Math.Sin(a);
			int i = (axis + 1) % 3, j = (axis + 2) % 3;
			double[] r = (double[])v.Clone();
			r[i] = v[i] * cs - v[j] * sn;
			r[j] = v[i] * sn + v[j] * cs;
			if (axis == 1) { r[i] = v[i] * cs + v[j] * sn; r[j] = -v[i] * sn + v[j] * cs; }
			return r;
		}

		static double[] Norm(double x, double y, double z)
		{
			double l = Math.Sqrt(x * x + y * y + z * z);
			return l == 0 ? new double[] { 0, 0, 1 } : new[] { x / l, y / l, z / l };
		}

		/// <summary>Slab test of a ray against a box (centre c, half sizes e): distance to the
		/// entry point, or -1; face is 0..5 for -x, +x, -y, +y, -z, +z.</summary>
		static double RayBox(float[] o, double[] d, float[] c, float[] e, out int face)
		{
			double tmin = double.MinValue, tmax = double.MaxValue;
			face = -1;
			for (int i = 0; i < 3; i++)
			{
				double lo = c[i] - e[i] - o[i], hi = c[i] + e[i] - o[i];
				if (Math.Abs(d[i]) < 1e-12)
				{
					if (lo > 0 || hi < 0) return -1;
					continue;
				}
				double t1 = lo / d[i], t2 = hi / d[i];
				int f1 = 2 * i, f2 = 2 * i + 1;
				if (t1 > t2) { double x = t1; t1 = t2; t2 = x; int y = f1; f1 = f2; f2 = y; }
				if (t1 > tmin) { tmin = t1; face = f1; }
				if (t2 < tmax) tmax = t2;
				if (tmin > tmax) return -1;
			}
			if (tmax < 0) return -1;
			return tmin < 0 ? 0 : tmin;
		}
	}
}

namespace RALVEVEX
{
	internal unsafe partial class Module1
	{
		/// <summary>Another viewport on a window of its own, sized to it; null without a window.</summary>
		internal static CTVViewport* TVEngine_CreateViewport(CTVEngine* a0, HWND__* a1, sbyte* a2)
		{
			Control c = Control.FromHandle((IntPtr)a1);
			if (c == null) return null;
			IntPtr p = Engine(a0).Make("Viewport", "CTVViewport", NativeState.S(a2));
			NObj vp = NativeState.Of((void*)p, "CTVViewport");
			vp.Set("HWND", (IntPtr)a1);
			vp.Set("Width", c.ClientSize.Width);
			vp.Set("Height", c.ClientSize.Height);
			return (CTVViewport*)p;
		}

		/// <summary>The number of a texture or material by its name, -1 if there is none.</summary>
		internal static int CTVGlobals_GetTex(CTVGlobals* a0, sbyte* a1) { return NativeState.Of(null, "CTVTextureFactory").FindByName(NativeState.S(a1)); }
		internal static int CTVGlobals_GetMat(CTVGlobals* a0, sbyte* a1) { return NativeState.Of(null, "CTVMaterialFactory").FindByName(NativeState.S(a1)); }
		internal static int TVMesh_GetEntityIndex(CTVMesh* a0) { return *(int*)((byte*)a0 + 4); }
	}
}
