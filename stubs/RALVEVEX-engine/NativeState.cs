// Stands in for the native engine's object store: every engine object the wrapper points at gets
// an entry here with its kind, its index and the values set on it, so what the wrapper sets it can
// read back. A null object pointer (the wrapper's root objects never allocate one) means the one
// engine-wide object of that kind.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;

namespace RALVEVEX
{
	internal sealed unsafe class NObj
	{
		public readonly string Kind;
		public readonly IntPtr Ptr;
		public readonly Dictionary<string, object[]> Props = new Dictionary<string, object[]>();
		public readonly Dictionary<string, int> Calls = new Dictionary<string, int>();
		/// <summary>Numbered items this object made (textures, materials, lights, nodes...): id to
		/// the list they came from and their values; a removed item is gone from here.</summary>
		public readonly SortedDictionary<int, KeyValuePair<string, object[]>> Items = new SortedDictionary<int, KeyValuePair<string, object[]>>();
		int nextId;

		public NObj(string kind, IntPtr ptr) { Kind = kind; Ptr = ptr; }

		public void Set(string key, params object[] values) { Props[key] = values; }

		/// <summary>The first value stored under key, or null when nothing was set.</summary>
		public object Get(string key, params object[] unused)
		{
			object[] v;
			if (Props.TryGetValue(key, out v) && v.Length > 0) return v[0];
			if (key.EndsWith("Count")) return CountLike(key.Substring(0, key.Length - 5));
			if ((key.EndsWith("ByName") || key.EndsWith("FromName")) && unused.Length > 0 && unused[0] is string) return FindByName((string)unused[0]);
			if (key.EndsWith("Name") && unused.Length > 0 && unused[0] is int) return ItemName((int)unused[0]);
			return null;
		}

		public object[] Values(string key)
		{
			object[] v;
			return Props.TryGetValue(key, out v) ? v : new object[0];
		}

		/// <summary>A value set for one numbered item (a material's opacity, a light's colour).</summary>
		public void SetAt(string key, int id, params object[] values) { Props[key + "#" + id] = values; }

		public object GetAt(string key, int id, params object[] unused)
		{
			object[] v;
			if (Props.TryGetValue(key + "#" + id, out v) && v.Length > 0) return v[0];
			if (key.EndsWith("Name")) return ItemName(id);
			return null;
		}

		/// <summary>The value set for the numbered item, else the one set for all of them (-1).</summary>
		public object GetAtOrAll(string key, int id) { return GetAt(key, id) ?? GetAt(key, -1); }

		const string FileHeader = "RALVEVEX-ENGINE-STATE";

		/// <summary>Writes the plain values set on this object (numbers, flags, text) to a file,
		/// one per line, so LoadFrom can give them back.</summary>
		public bool SaveTo(string file)
		{
			if (string.IsNullOrEmpty(file)) return false;
			StringBuilder sb = new StringBuilder(FileHeader + "\n");
			foreach (KeyValuePair<string, object[]> kv in Props)
			{
				List<string> cells = new List<string> { kv.Key };
				bool plain = true;
				foreach (object v in kv.Value)
				{
					if (v is int || v is Enum) cells.Add("i" + Convert.ToInt32(v).ToString(CultureInfo.InvariantCulture));
					else if (v is float) cells.Add("f" + ((float)v).ToString("R", CultureInfo.InvariantCulture));
					else if (v is bool) cells.Add("b" + ((bool)v ? "1" : "0"));
					else if (v is string && ((string)v).IndexOf('\t') < 0 && ((string)v).IndexOf('\n') < 0) cells.Add("s" + v);
					else plain = false;
				}
				if (plain && kv.Key != "Name" && kv.Key != "Owner") sb.Append(string.Join("\t", cells)).Append('\n');
			}
			try { File.WriteAllText(file, sb.ToString()); return true; }
			catch (IOException) { return false; }
			catch (UnauthorizedAccessException) { return false; }
		}

		/// <summary>False if the file is not there. A file SaveTo wrote gives its values back to
		/// this object; any other file (an image, a model) is only taken as read.</summary>
		public bool LoadFrom(string file)
		{
			if (string.IsNullOrEmpty(file) || !File.Exists(file)) return false;
			string[] lines = File.ReadAllLines(file);
			if (lines.Length == 0 || lines[0] != FileHeader) return true;
			for (int i = 1; i < lines.Length; i++)
			{
				string[] cells = lines[i].Split('\t');
				object[] values = new object[cells.Length - 1];
				for (int j = 1; j < cells.Length; j++)
				{
					string c = cells[j].Substring(1);
					switch (cells[j][0])
					{
						case 'i': values[j - 1] = int.Parse(c, CultureInfo.InvariantCulture); break;
						case 'f': values[j - 1] = float.Parse(c, CultureInfo.InvariantCulture); break;
						case 'b': values[j - 1] = c == "1"; break;
						default: values[j - 1] = c; break;
					}
				}
				if (cells[0].Length > 0) Props[cells[0]] = values;
			}
			return true;
		}

		/// <summary>Records a call: its last arguments and how many times it ran.</summary>
		public void Call(string name, params object[] values)
		{
			List<object[]> rec = Get("Recording") as List<object[]>;
			if (rec != null && name.StartsWith("Draw_")) rec.Add(new object[] { name, values });
			Props[name] = values;
			int n;
			Calls.TryGetValue(name, out n);
			Calls[name] = n + 1;
		}

		public int CallCount(string name) { int n; Calls.TryGetValue(name, out n); return n; }

		/// <summary>Adds a numbered item; its number (1, 2, ...) is returned.</summary>
		public int Add(string list, params object[] values)
		{
			Items[++nextId] = new KeyValuePair<string, object[]>(list, values);
			return nextId;
		}

		public bool Remove(int id) { return Items.Remove(id); }

		public int Count() { return Items.Count; }

		public int Count(string list)
		{
			int n = 0;
			foreach (KeyValuePair<string, object[]> it in Items.Values) if (it.Key == list) n++;
			return n;
		}

		/// <summary>How many items came from lists whose name holds stem (all items if none does).</summary>
		public int CountLike(string stem)
		{
			stem = stem.Replace("Active", "").Replace("Global", "");
			int n = 0; bool any = false;
			foreach (KeyValuePair<string, object[]> it in Items.Values)
				if (stem.Length > 0 && it.Key.IndexOf(stem, StringComparison.OrdinalIgnoreCase) >= 0) { n++; any = true; }
			return any ? n : Items.Count;
		}

		/// <summary>The number of the first item made with this name, or -1.</summary>
		public int FindByName(string name)
		{
			foreach (KeyValuePair<int, KeyValuePair<string, object[]>> it in Items)
				if (Array.IndexOf(it.Value.Value, name) >= 0) return it.Key;
			return -1;
		}

		public string ItemName(int id)
		{
			KeyValuePair<string, object[]> it;
			if (!Items.TryGetValue(id, out it)) return null;
			foreach (object v in it.Value) if (v is string) return (string)v;
			return null;
		}

		public object[] Item(int id)
		{
			KeyValuePair<string, object[]> it;
			return Items.TryGetValue(id, out it) ? it.Value : null;
		}

		/// <summary>Makes a new engine object of the given kind, named by the first string given,
		/// and lists it under list.</summary>
		public IntPtr Make(string list, string kind, params object[] values)
		{
			IntPtr p = NativeState.New(kind);
			object[] all = new object[values.Length + 1];
			all[0] = p;
			values.CopyTo(all, 1);
			Add(list, all);
			NObj o = NativeState.Of((void*)p, kind);
			o.Set("Owner", Ptr);
			foreach (object v in values)
				if (v is string) { o.Set("Name", v); break; }
			return p;
		}

		/// <summary>A new object of this kind holding this one's values, named name, else as this one.</summary>
		public IntPtr Duplicate(string name)
		{
			IntPtr p = Make("Duplicate", Kind, name);
			NObj o = NativeState.Of((void*)p, Kind);
			foreach (KeyValuePair<string, object[]> kv in Props)
				if (!o.Props.ContainsKey(kv.Key)) o.Props[kv.Key] = kv.Value;
			return p;
		}

		/// <summary>The object stored under key, made on first use (the engine's own camera,
		/// viewport and the like).</summary>
		public IntPtr GetObj(string key, string kind)
		{
			object v = Get(key);
			if (v is IntPtr && NativeState.Exists((void*)(IntPtr)v)) return (IntPtr)v;
			v = Get("obj:" + key);
			if (v is IntPtr && NativeState.Exists((void*)(IntPtr)v)) return (IntPtr)v;
			IntPtr p = NativeState.New(kind);
			Set("obj:" + key, p);
			return p;
		}

		/// <summary>An object of the kind, found by name: first among those this one made, then
		/// among all live ones; zero if none.</summary>
		public IntPtr FindObj(string name, string kind)
		{
			foreach (IntPtr p in Objects(null))
				if (NativeState.Of((void*)p, null).Get("Name") as string == name) return p;
			NObj o = NativeState.Find(kind, x => x.Get("Name") as string == name);
			return o == null ? IntPtr.Zero : o.Ptr;
		}

		/// <summary>The live objects this one made under list.</summary>
		public List<IntPtr> Objects(string list)
		{
			List<IntPtr> r = new List<IntPtr>();
			foreach (KeyValuePair<string, object[]> it in Items.Values)
				if ((list == null || it.Key == list) && it.Value.Length > 0 && it.Value[0] is IntPtr && NativeState.Exists((void*)(IntPtr)it.Value[0]))
					r.Add((IntPtr)it.Value[0]);
			return r;
		}
	}

	internal static unsafe class NativeState
	{
		static readonly Dictionary<IntPtr, NObj> objects = new Dictionary<IntPtr, NObj>();
		static readonly Dictionary<string, NObj> singletons = new Dictionary<string, NObj>();
		static readonly Dictionary<string, int> counters = new Dictionary<string, int>();
		static readonly Dictionary<string, IntPtr> strings = new Dictionary<string, IntPtr>();

		public static NObj Of(void* p, string kind)
		{
			NObj o;
			if (p == null)
			{
				if (!singletons.TryGetValue(kind, out o)) singletons[kind] = o = new NObj(kind, IntPtr.Zero);
				return o;
			}
			if (!objects.TryGetValue((IntPtr)p, out o)) objects[(IntPtr)p] = o = new NObj(kind, (IntPtr)p);
			return o;
		}

		public static bool Exists(void* p) { return p != null && objects.ContainsKey((IntPtr)p); }

		/// <summary>Allocates a native object with the next index of its kind at the offset the
		/// wrapper reads it from.</summary>
		public static IntPtr New(string kind)
		{
			int n;
			counters.TryGetValue(kind, out n);
			counters[kind] = n + 1;
			byte* p = (byte*)Module1.@new(16);
			*(int*)(p + (kind == "CTVMesh" || kind == "CTVCollisionResult" ? 4 : 0)) = n;
			objects[(IntPtr)p] = new NObj(kind, (IntPtr)p);
			return (IntPtr)p;
		}

		/// <summary>The live object of the kind whose index is i, or zero.</summary>
		public static IntPtr ByIndex(string kind, int i)
		{
			NObj o = Find(kind, x => x.Ptr != IntPtr.Zero && *(int*)((byte*)x.Ptr + (kind == "CTVMesh" || kind == "CTVCollisionResult" ? 4 : 0)) == i);
			return o == null ? IntPtr.Zero : o.Ptr;
		}

		public static NObj Find(string kind, Func<NObj, bool> match)
		{
			foreach (NObj o in objects.Values)
				if (o.Kind == kind && match(o)) return o;
			return null;
		}

		public static IEnumerable<NObj> All(string kind)
		{
			foreach (NObj o in new List<NObj>(objects.Values))
				if (o.Kind == kind) yield return o;
		}

		public static void Forget(void* p)
		{
			if (p != null) objects.Remove((IntPtr)p);
		}

		public static string S(sbyte* p) { return p == null ? null : new string(p); }
		public static string W(char* p) { return p == null ? null : new string(p); }

		/// <summary>A native copy of a string the engine hands out; it stays owned by the engine.</summary>
		public static sbyte* Str(object v)
		{
			string s = v as string ?? (v == null ? "" : Convert.ToString(v, CultureInfo.InvariantCulture));
			IntPtr p;
			if (!strings.TryGetValue(s, out p)) strings[s] = p = Marshal.StringToHGlobalAnsi(s);
			return (sbyte*)p;
		}

		public static char* WStr(object v)
		{
			string s = "\u0001" + (v as string ?? "");
			IntPtr p;
			if (!strings.TryGetValue(s, out p)) strings[s] = p = Marshal.StringToHGlobalUni(s.Substring(1));
			return (char*)p;
		}

		public static void* Ptr(object v, string kind)
		{
			return v is IntPtr ? (void*)(IntPtr)v : null;
		}

		public static T To<T>(object v)
		{
			if (v == null) return default(T);
			if (v is T) return (T)v;
			if (v is IntPtr) v = ((IntPtr)v).ToInt64();
			if (v is string)
			{
				double d;
				if (!double.TryParse((string)v, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return default(T);
				v = d;
			}
			if (v.GetType().IsEnum) v = Convert.ToInt32(v);
			return (T)Convert.ChangeType(v, typeof(T), CultureInfo.InvariantCulture);
		}
	}
}
