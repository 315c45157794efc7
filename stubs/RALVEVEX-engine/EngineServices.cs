// Stands in for the native engine's maths library, package (archive) files, path files, input
// devices, texture lookups and pixels, and physics bodies: real maths, real zip archives on disk,
// key and mouse state taken from the engine's window, bodies with their masses.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Windows.Forms;

namespace RALVEVEX
{
	internal unsafe partial class Module1
	{
		// ---- maths library

		internal static float TVMathLibrary_GetDistance2D(CTVMathLibrary* a0, float a1, float a2, float a3, float a4) { return (float)Math.Sqrt((a3 - a1) * (a3 - a1) + (a4 - a2) * (a4 - a2)); }
		internal static float TVMathLibrary_GetDistance3D(CTVMathLibrary* a0, float a1, float a2, float a3, float a4, float a5, float a6) { return (float)Math.Sqrt((a4 - a1) * (a4 - a1) + (a5 - a2) * (a5 - a2) + (a6 - a3) * (a6 - a3)); }
		/// <summary>Heading of direction (x, z) in degrees, 0 along +z, 90 along +x, in [0, 360).</summary>
		internal static float TVMathLibrary_Direction2Ang(CTVMathLibrary* a0, float a1, float a2)
		{
			double a = Math.Atan2(a1, a2) * 180 / Math.PI;
			return (float)(a < 0 ? a + 360 : a);
		}
		internal static float TVMathLibrary_Deg2Rad(CTVMathLibrary* a0, float a1) { return (float)(a1 * Math.PI / 180); }
		internal static float TVMathLibrary_Rad2Deg(CTVMathLibrary* a0, float a1) { return (float)(a1 * 180 / Math.PI); }
		internal static float TVMathLibrary_ATan2(CTVMathLibrary* a0, float a1, float a2) { return (float)Math.Atan2(a1, a2); }
		internal static float TVMathLibrary_ASin(CTVMathLibrary* a0, float a1) { return (float)Math.Asin(a1); }
		internal static float TVMathLibrary_ACos(CTVMathLibrary* a0, float a1) { return (float)Math.Acos(a1); }
		internal static float TVMathLibrary_ATan(CTVMathLibrary* a0, float a1) { return (float)Math.Atan(a1); }

		// ---- package files: zip archives; -1 as package means the last one opened or created

		sealed class Package { public string Path; public Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase); public string Password; }

		static Package Pack(CTVPackage* p, int id)
		{
			NObj o = NativeState.Of(p, "CTVPackage");
			if (id < 0) id = NativeState.To<int>(o.Get("Current"));
			object[] v = o.Item(id);
			return v == null ? null : (Package)v[0];
		}

		static int OpenPack(CTVPackage* p, Package pk)
		{
			NObj o = NativeState.Of(p, "CTVPackage");
			int id = o.Add("Package", pk, pk.Path);
			o.Set("Current", id);
			return id;
		}

		/// <summary>Starts a new, empty archive; it is written on ClosePackage.</summary>
		internal static int TVPackage_CreatePackage(CTVPackage* a0, sbyte* a1)
		{
			string path = NativeState.S(a1);
			if (string.IsNullOrEmpty(path)) return -1;
			return OpenPack(a0, new Package { Path = path });
		}

		/// <summary>Reads an archive from disk; -1 if it is missing or not an archive.</summary>
		internal static int TVPackage_OpenPackage(CTVPackage* a0, sbyte* a1)
		{
			string path = NativeState.S(a1);
			if (string.IsNullOrEmpty(path) || !File.Exists(path)) return -1;
			Package pk = new Package { Path = path };
			try
			{
				using (ZipArchive z = ZipFile.OpenRead(path))
					foreach (ZipArchiveEntry e in z.Entries)
						using (Stream s = e.Open())
						using (MemoryStream m = new MemoryStream())
						{
							s.CopyTo(m);
							pk.Files[e.FullName] = m.ToArray();
						}
			}
			catch (InvalidDataException) { return -1; }
			return OpenPack(a0, pk);
		}

		/// <summary>Writes the archive to its file and closes it.</summary>
		internal static void TVPackage_ClosePackage(CTVPackage* a0, int a1)
		{
			NObj o = NativeState.Of(a0, "CTVPackage");
			if (a1 < 0) a1 = NativeState.To<int>(o.Get("Current"));
			Package pk = Pack(a0, a1);
			if (pk == null) return;
			Save(pk);
			o.Remove(a1);
		}

		internal static void TVPackage_CloseAllPackages(CTVPackage* a0)
		{
			NObj o = NativeState.Of(a0, "CTVPackage");
			foreach (int id in new List<int>(o.Items.Keys)) TVPackage_ClosePackage(a0, id);
		}

		static void Save(Package pk)
		{
			using (FileStream f = File.Create(pk.Path))
			using (ZipArchive z = new ZipArchive(f, ZipArchiveMode.Create))
				foreach (KeyValuePair<string, byte[]> kv in pk.Files)
					using (Stream s = z.CreateEntry(kv.Key).Open())
						s.Write(kv.Value, 0, kv.Value.Length);
		}

		/// <summary>Copies a file from disk into the archive under the given name.</summary>
		internal static bool TVPackage_AddFile(CTVPackage* a0, sbyte* a1, sbyte* a2, int a3)
		{
			Package pk = Pack(a0, a3);
			string src = NativeState.S(a1), name = NativeState.S(a2);
			if (pk == null || src == null || !File.Exists(src)) return false;
			pk.Files[string.IsNullOrEmpty(name) ? Path.GetFileName(src) : name] = File.ReadAllBytes(src);
			return true;
		}

		internal static bool TVPackage_FileExists(CTVPackage* a0, sbyte* a1, int a2) { Package pk = Pack(a0, a2); return pk != null && pk.Files.ContainsKey(NativeState.S(a1) ?? ""); }

		internal static bool TVPackage_ExtractFile(CTVPackage* a0, sbyte* a1, sbyte* a2, int a3)
		{
			Package pk = Pack(a0, a3);
			byte[] data;
			if (pk == null || !pk.Files.TryGetValue(NativeState.S(a1) ?? "", out data) || NativeState.S(a2) == null) return false;
			File.WriteAllBytes(NativeState.S(a2), data);
			return true;
		}

		/// <summary>Extracts the file to the temporary folder and gives that path ("" if absent).</summary>
		internal static sbyte* TVPackage_GetFile(CTVPackage* a0, sbyte* a1, int a2)
		{
			string name = NativeState.S(a1) ?? "";
			string dest = Path.Combine(Path.GetTempPath(), "ralvevex-pkg", name);
			Directory.CreateDirectory(Path.GetDirectoryName(dest));
			return NativeState.Str(TVPackage_ExtractFile(a0, a1, NativeState.Str(dest), a2) ? dest : "");
		}

		/// <summary>The file's bytes as text.</summary>
		internal static sbyte* TVPackage_GetFileBuffer(CTVPackage* a0, sbyte* a1, int a2)
		{
			Package pk = Pack(a0, a2);
			byte[] data;
			if (pk == null || !pk.Files.TryGetValue(NativeState.S(a1) ?? "", out data)) return NativeState.Str("");
			return NativeState.Str(Encoding.Default.GetString(data));
		}

		internal static int TVPackage_GetFileIndex(CTVPackage* a0, sbyte* a1, int a2)
		{
			Package pk = Pack(a0, a2);
			if (pk == null) return -1;
			return new List<string>(pk.Files.Keys).FindIndex(k => string.Equals(k, NativeState.S(a1), StringComparison.OrdinalIgnoreCase));
		}

		internal static int TVPackage_GetFileCount(CTVPackage* a0, int a1) { Package pk = Pack(a0, a1); return pk == null ? 0 : pk.Files.Count; }
		internal static sbyte* TVPackage_GetFileName(CTVPackage* a0, int a1, int a2) { Package pk = Pack(a0, a1); List<string> k = pk == null ? new List<string>() : new List<string>(pk.Files.Keys); return NativeState.Str(a2 >= 0 && a2 < k.Count ? k[a2] : ""); }
		internal static int TVPackage_GetFileSize(CTVPackage* a0, int a1, int a2) { Package pk = Pack(a0, a1); List<byte[]> v = pk == null ? new List<byte[]>() : new List<byte[]>(pk.Files.Values); return a2 >= 0 && a2 < v.Count ? v[a2].Length : -1; }
		internal static bool TVPackage_RemoveFile(CTVPackage* a0, sbyte* a1, int a2) { Package pk = Pack(a0, a2); return pk != null && pk.Files.Remove(NativeState.S(a1) ?? ""); }
		/// <summary>The password is kept with the package; files added while it is set count as protected.</summary>
		internal static void TVPackage_SetArchivePassword(CTVPackage* a0, sbyte* a1, int a2) { Package pk = Pack(a0, a2); if (pk != null) pk.Password = NativeState.S(a1); }
		internal static bool TVPackage_GetFileProtected(CTVPackage* a0, int a1, int a2) { Package pk = Pack(a0, a1); return pk != null && !string.IsNullOrEmpty(pk.Password) && a2 >= 0 && a2 < pk.Files.Count; }

		// ---- path files: a text file of type, looping flag and nodes

		internal static void SavePath(CTVPath* a0, sbyte* a1)
		{
			NObj o = NativeState.Of(a0, "CTVPath");
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("TVPATH " + NativeState.To<int>(o.Get("PathType")) + " " + (NativeState.To<bool>(o.Get("PathLooping")) ? 1 : 0));
			foreach (object n in o.Values("Nodes")) sb.AppendLine((string)n);
			File.WriteAllText(NativeState.S(a1), sb.ToString());
		}

		internal static bool LoadPath(CTVPath* a0, sbyte* a1)
		{
			string file = NativeState.S(a1);
			if (file == null || !File.Exists(file)) return false;
			string[] lines = File.ReadAllLines(file);
			if (lines.Length == 0 || !lines[0].StartsWith("TVPATH ")) return false;
			string[] head = lines[0].Split(' ');
			NObj o = NativeState.Of(a0, "CTVPath");
			o.Set("PathType", (cCONST_TV_PATHTYPE)int.Parse(head[1], CultureInfo.InvariantCulture));
			o.Set("PathLooping", head.Length > 2 && head[2] == "1");
			List<object> nodes = new List<object>();
			for (int i = 1; i < lines.Length; i++) if (lines[i].Trim().Length > 0) nodes.Add(lines[i].Trim());
			o.Props["Nodes"] = nodes.ToArray();
			return true;
		}

		internal static int GetPathNodeCount(CTVPath* a0) { return NativeState.Of(a0, "CTVPath").Values("Nodes").Length; }

		// ---- input: key and mouse state of the engine's window

		static readonly HashSet<int> keysDown = new HashSet<int>();
		static readonly HashSet<int> buttonsDown = new HashSet<int>();

		/// <summary>
		/// Listens to the window the engine started on. Key numbers are the Windows virtual-key
		/// codes (System.Windows.Forms.Keys); mouse buttons are 0 left, 1 right, 2 middle.
		/// </summary>
		internal static bool CTVInputEngine_Initialize(CTVInputEngine* a0, bool a1, bool a2)
		{
			object hwnd = NativeState.Of(null, "CTVEngine").Get("HWND");
			Control c = hwnd == null ? null : Control.FromHandle((IntPtr)hwnd);
			if (c == null) return false;
			NObj o = NativeState.Of(a0, "CTVInputEngine");
			if (a1 && !NativeState.To<bool>(o.Get("Keyboard")))
			{
				c.KeyDown += (s, e) => keysDown.Add((int)e.KeyCode);
				c.KeyUp += (s, e) => keysDown.Remove((int)e.KeyCode);
				o.Set("Keyboard", true);
			}
			if (a2 && !NativeState.To<bool>(o.Get("Mouse")))
			{
				c.MouseDown += (s, e) => buttonsDown.Add(Button(e.Button));
				c.MouseUp += (s, e) => buttonsDown.Remove(Button(e.Button));
				o.Set("Mouse", true);
			}
			return true;
		}

		static int Button(MouseButtons b) { return b == MouseButtons.Left ? 0 : b == MouseButtons.Right ? 1 : b == MouseButtons.Middle ? 2 : 3; }

		internal static bool CTVInputEngine_IsKeyPressed(CTVInputEngine* a0, cCONST_TV_KEY a1) { return keysDown.Contains((int)a1); }
		internal static bool CTVInputEngine_IsMouseButtonPressed(CTVInputEngine* a0, int a1) { return buttonsDown.Contains(a1); }
		/// <summary>The character a key types without shift: letters lower case, digits, space, 0 for others.</summary>
		internal static int CTVInputEngine_GetASCIIFromKey(CTVInputEngine* a0, cCONST_TV_KEY a1)
		{
			int k = (int)a1;
			if (k >= (int)Keys.A && k <= (int)Keys.Z) return 'a' + k - (int)Keys.A;
			if (k >= (int)Keys.D0 && k <= (int)Keys.D9) return '0' + k - (int)Keys.D0;
			if (k >= (int)Keys.NumPad0 && k <= (int)Keys.NumPad9) return '0' + k - (int)Keys.NumPad0;
			if (k == (int)Keys.Space) return ' ';
			if (k == (int)Keys.Enter) return '\r';
			return 0;
		}

		// ---- physics bodies

		static NObj Physics(CTVPhysics* p) { return NativeState.Of(p, "CTVPhysics"); }
		internal static void TVPhysics_Initialize(CTVPhysics* a0) { Physics(a0).Set("Initialized", true); }
		/// <summary>A new body of the given mass; -1 before Initialize or for a negative mass.</summary>
		internal static int TVPhysics_CreateBody(CTVPhysics* a0, float a1)
		{
			NObj o = Physics(a0);
			if (!NativeState.To<bool>(o.Get("Initialized")) || a1 < 0) return -1;
			int id = o.Add("Body", a1);
			o.SetAt("BodyMass", id, a1);
			return id;
		}
		internal static int TVPhysics_GetBodyCount(CTVPhysics* a0) { return Physics(a0).Count("Body"); }
		internal static void TVPhysics_SetBodyPosition(CTVPhysics* a0, int a1, float a2, float a3, float a4) { Physics(a0).SetAt("BodyPosition", a1, a2, a3, a4); }
	}

	public unsafe partial struct CTVTextureFactory
	{
		public bool TextureExists(sbyte* a0) { return NativeState.Of(Self(), "CTVTextureFactory").FindByName(NativeState.S(a0)) >= 0; }
		public void DeleteTexture(int a0) { NativeState.Of(Self(), "CTVTextureFactory").Remove(a0); }
	}
}

namespace RALVEVEX
{
	/// <summary>
	/// Lights are numbered slots, as in Direct3D: setting anything on light i defines it, and it
	/// stays defined until deleted; a defined light is active once enabled.
	/// </summary>
	internal unsafe partial class Module1
	{
		static SortedSet<int> Lights(NObj o)
		{
			SortedSet<int> ids = new SortedSet<int>();
			foreach (string k in o.Props.Keys)
			{
				int i = k.IndexOf('#');
				if (k.StartsWith("Light") && i > 0) ids.Add(int.Parse(k.Substring(i + 1), CultureInfo.InvariantCulture));
			}
			return ids;
		}

		static NObj LightEngine(CTVLightEngine* p) { return NativeState.Of(p, "CTVLightEngine"); }

		internal static int TVLightEngine_GetCount(CTVLightEngine* a0) { return Lights(LightEngine(a0)).Count; }
		internal static int TVLightEngine_GetActiveCount(CTVLightEngine* a0) { int n = 0; foreach (int i in Lights(LightEngine(a0))) if (TVLightEngine_IsLightActive(a0, i)) n++; return n; }
		internal static bool TVLightEngine_IsLightEnabled(CTVLightEngine* a0, int a1) { return NativeState.To<bool>(LightEngine(a0).GetAt("Light", a1)); }
		internal static bool TVLightEngine_IsLightActive(CTVLightEngine* a0, int a1) { return Lights(LightEngine(a0)).Contains(a1) && TVLightEngine_IsLightEnabled(a0, a1); }
		/// <summary>Removes the light; gives how many lights are left.</summary>
		internal static int TVLightEngine_DeleteLight(CTVLightEngine* a0, int a1)
		{
			NObj o = LightEngine(a0);
			foreach (string k in new List<string>(o.Props.Keys))
				if (k.StartsWith("Light") && k.EndsWith("#" + a1.ToString(CultureInfo.InvariantCulture))) o.Props.Remove(k);
			return Lights(o).Count;
		}
		internal static int TVLightEngine_DeleteAllLights(CTVLightEngine* a0)
		{
			NObj o = LightEngine(a0);
			int n = Lights(o).Count;
			foreach (string k in new List<string>(o.Props.Keys))
				if (k.StartsWith("Light") && k.IndexOf('#') > 0) o.Props.Remove(k);
			return n;
		}
	}
}

namespace RALVEVEX
{
	/// <summary>Screen fades and flashes run for the given number of milliseconds of engine time.</summary>
	internal unsafe partial class Module1
	{
		static NObj Effects(CTVGraphicEffect* p) { return NativeState.Of(p, "CTVGraphicEffect"); }
		internal static void CTVGraphicEffect_FadeIn(CTVGraphicEffect* a0, float a1) { Effects(a0).Set("FadeEnd", clock.ElapsedMilliseconds + (long)a1); }
		internal static void CTVGraphicEffect_FadeOut(CTVGraphicEffect* a0, float a1) { Effects(a0).Set("FadeEnd", clock.ElapsedMilliseconds + (long)a1); }
		internal static void CTVGraphicEffect_Flash(CTVGraphicEffect* a0, float a1, float a2, float a3, float a4) { Effects(a0).Set("FlashEnd", clock.ElapsedMilliseconds + (long)a4); }
		internal static bool CTVGraphicEffect_IsFadeFinished(CTVGraphicEffect* a0) { object e = Effects(a0).Get("FadeEnd"); return e == null || clock.ElapsedMilliseconds >= (long)e; }
		internal static bool CTVGraphicEffect_IsFlashFinished(CTVGraphicEffect* a0) { object e = Effects(a0).Get("FlashEnd"); return e == null || clock.ElapsedMilliseconds >= (long)e; }
	}
}

namespace RALVEVEX
{
	public unsafe partial struct CTVTextureFactory
	{
		/// <summary>Loads an image file as a texture named by the name given (else by the file);
		/// -1 if the file is not there.</summary>
		public int LoadTexture(sbyte* a0, sbyte* a1, int a2, int a3, cCONST_TV_COLORKEY a4, bool a5)
		{
			string file = NativeState.S(a0);
			if (file == null || !File.Exists(file)) return -1;
			return NativeState.Of(Self(), "CTVTextureFactory").Add("Texture", NativeState.S(a1) ?? file, file, a2, a3, a4, a5);
		}

		/// <summary>The texture's pixels (ARGB): read from the image file it was loaded from, else
		/// blank at the width and height it was created with; kept from the first use on.</summary>
		int[,] Pixels(int id)
		{
			NObj o = NativeState.Of(Self(), "CTVTextureFactory");
			int[,] px = o.GetAt("Pixels", id) as int[,];
			object[] it = o.Item(id);
			if (px != null || it == null) return px;
			string file = Array.Find(it, v => v is string && File.Exists((string)v)) as string;
			if (file == null) px = new int[NativeState.To<int>(it[0]), NativeState.To<int>(it[1])];
			else using (Bitmap b = new Bitmap(file))
			{
				px = new int[b.Width, b.Height];
				for (int x = 0; x < b.Width; x++) for (int y = 0; y < b.Height; y++) px[x, y] = b.GetPixel(x, y).ToArgb();
			}
			o.SetAt("Pixels", id, px);
			return px;
		}

		public int GetPixel(int a0, int a1, int a2) { return Pixels(a0)[a1, a2]; }
		public void SetPixel(int a0, int a1, int a2, int a3) { Pixels(a0)[a1, a2] = a3; }
		public void SetPixelAlpha(int a0, int a1, int a2, int a3) { int[,] px = Pixels(a0); px[a1, a2] = px[a1, a2] & 0xFFFFFF | a3 << 24; }
	}
}
