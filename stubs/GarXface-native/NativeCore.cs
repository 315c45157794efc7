// Stand-in for the native core of GarXface4 (the C++ half of the mixed-mode assembly): memory,
// text and list plumbing used by the native record types. Records live in HGlobal memory; text
// fields hold HGlobal ANSI copies; lists keep their items in a managed list reached through a
// GCHandle stored as a full pointer, so the layout works with 32- and 64-bit pointers.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace GarXface4
{
    /// <summary>Raw native memory (zero-filled allocation).</summary>
    internal static unsafe class Memory
    {
        internal static void* New(uint size)
        {
            IntPtr p = Marshal.AllocHGlobal((int)size);
            byte* b = (byte*)p;
            for (uint i = 0; i < size; i++) b[i] = 0;
            return (void*)p;
        }

        internal static void Delete(void* p)
        {
            if (p != null) Marshal.FreeHGlobal((IntPtr)p);
        }
    }

    /// <summary>ANSI text fields: each field owns its own copy.</summary>
    internal static unsafe class NText
    {
        static readonly IntPtr s_empty = Marshal.AllocHGlobal(1);
        static readonly Dictionary<string, int> s_ids = new Dictionary<string, int>();
        static readonly List<IntPtr> s_interned = new List<IntPtr> { IntPtr.Zero };

        static NText() { *(byte*)s_empty = 0; }

        internal static sbyte* Get(IntPtr field)
        {
            return (sbyte*)(field == IntPtr.Zero ? s_empty : field);
        }

        internal static void Set(ref IntPtr field, sbyte* value)
        {
            IntPtr copy = Dup((IntPtr)value);
            Free(ref field);
            field = copy;
        }

        internal static IntPtr Dup(IntPtr text)
        {
            if (text == IntPtr.Zero) return IntPtr.Zero;
            return Marshal.StringToHGlobalAnsi(Marshal.PtrToStringAnsi(text));
        }

        internal static void Free(ref IntPtr field)
        {
            if (field != IntPtr.Zero) Marshal.FreeHGlobal(field);
            field = IntPtr.Zero;
        }

        internal static IntPtr From(string s)
        {
            return s == null ? IntPtr.Zero : Marshal.StringToHGlobalAnsi(s);
        }

        internal static string Str(IntPtr field)
        {
            return field == IntPtr.Zero ? "" : Marshal.PtrToStringAnsi(field);
        }

        /// <summary>Names kept in 32-bit slots (copied by value) are interned and never freed.</summary>
        internal static int Intern(sbyte* value)
        {
            string s = value == null ? "" : new string(value);
            lock (s_ids)
            {
                int id;
                if (!s_ids.TryGetValue(s, out id))
                {
                    id = s_interned.Count;
                    s_interned.Add(Marshal.StringToHGlobalAnsi(s));
                    s_ids[s] = id;
                }
                return id;
            }
        }

        internal static sbyte* Interned(int id)
        {
            lock (s_ids)
                return Get(id > 0 && id < s_interned.Count ? s_interned[id] : IntPtr.Zero);
        }
    }

    /// <summary>How a list creates, copies and destroys its records.</summary>
    internal sealed unsafe class ElemKind
    {
        internal readonly uint Size;
        internal readonly Action<IntPtr> Construct;
        internal readonly Action<IntPtr, IntPtr> Copy;
        internal readonly Action<IntPtr> Destruct;

        internal ElemKind(uint size, Action<IntPtr> construct, Action<IntPtr, IntPtr> copy, Action<IntPtr> destruct)
        {
            Size = size; Construct = construct; Copy = copy; Destruct = destruct;
        }

        internal IntPtr Clone(IntPtr src)
        {
            IntPtr p = (IntPtr)Memory.New(Size);
            Construct(p);
            if (src != IntPtr.Zero) Copy(p, src);
            return p;
        }

        internal void Release(IntPtr p)
        {
            Destruct(p);
            Memory.Delete((void*)p);
        }

        internal static ElemKind Plain<T>() where T : unmanaged
        {
            return new ElemKind((uint)sizeof(T), p => *(T*)p = default(T), (d, s) => *(T*)d = *(T*)s, p => { });
        }
    }

    /// <summary>The items of one native list; the list owns copies of what is added.</summary>
    internal sealed class ListStore
    {
        internal readonly ElemKind Kind;
        internal readonly List<IntPtr> Items = new List<IntPtr>();
        internal ListStore(ElemKind kind) { Kind = kind; }
    }

    /// <summary>Base of every native list: one handle slot to the item store.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct GxList
    {
        internal IntPtr handle;

        internal static T* Create<T>(ElemKind kind) where T : unmanaged
        {
            GxList* l = (GxList*)Memory.New((uint)sizeof(GxList));
            l->handle = GCHandle.ToIntPtr(GCHandle.Alloc(new ListStore(kind)));
            return (T*)l;
        }

        /// <summary>Builds a list in memory the caller provides (the Create/Destroy pairs of Module1).</summary>
        internal static GxList* Init(GxList* l, ElemKind kind)
        {
            l->handle = GCHandle.ToIntPtr(GCHandle.Alloc(new ListStore(kind)));
            return l;
        }

        internal static void Dispose(GxList* l)
        {
            if (l == null || l->handle == IntPtr.Zero) return;
            Clear(l);
            GCHandle.FromIntPtr(l->handle).Free();
            l->handle = IntPtr.Zero;
        }

        internal static void Destroy(GxList* l)
        {
            if (l == null || l->handle == IntPtr.Zero) return;
            Clear(l);
            GCHandle.FromIntPtr(l->handle).Free();
            l->handle = IntPtr.Zero;
            Memory.Delete(l);
        }

        internal static ListStore Store(GxList* l)
        {
            return (ListStore)GCHandle.FromIntPtr(l->handle).Target;
        }

        internal static uint Size(GxList* l) { return (uint)Store(l).Items.Count; }

        internal static void* At(GxList* l, uint index)
        {
            List<IntPtr> items = Store(l).Items;
            if (index >= (uint)items.Count) global::Module1.HandleGxExceptions(NativeError.IndexOutOfRange);
            return (void*)items[(int)index];
        }

        internal static void* Insert(GxList* l, uint index, void* item)
        {
            ListStore s = Store(l);
            if (index > (uint)s.Items.Count) global::Module1.HandleGxExceptions(NativeError.IndexOutOfRange);
            IntPtr p = s.Kind.Clone((IntPtr)item);
            s.Items.Insert((int)index, p);
            return (void*)p;
        }

        internal static void* Add(GxList* l, void* item) { return Insert(l, Size(l), item); }

        internal static void Erase(GxList* l, uint index)
        {
            ListStore s = Store(l);
            if (index >= (uint)s.Items.Count) global::Module1.HandleGxExceptions(NativeError.IndexOutOfRange);
            IntPtr p = s.Items[(int)index];
            s.Items.RemoveAt((int)index);
            s.Kind.Release(p);
        }

        internal static void Clear(GxList* l)
        {
            ListStore s = Store(l);
            foreach (IntPtr p in s.Items) s.Kind.Release(p);
            s.Items.Clear();
        }

        /// <summary>Replaces the items of dst by copies of the items of src.</summary>
        internal static void Assign(GxList* dst, GxList* src)
        {
            if (dst == src) return;
            Clear(dst);
            foreach (IntPtr p in Store(src).Items) Add(dst, (void*)p);
        }
    }

    /// <summary>The GX_ERR codes the native core returns (mapped by Module1.HandleGxExceptions).</summary>
    internal static class NativeError
    {
        internal const int DeviceOpenError = 768, CheckSum = 769, UnexpectedProtocolValue = 770,
            IndexOutOfRange = 771, DeviceIOError = 772, DeviceAlreadyOpen = 773, DeviceNotOpen = 774,
            ProtocolCapabilitiesNotSet = 775, DeviceNotResponding = 776, InvalidProtocolCapability = 777,
            UnsupportedDataType = 784;
    }

    /// <summary>The common header of GX records (copied as a whole by GxObject assignment).</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct GxObject
    {
        internal int type;
        internal int flags;
    }

    public partial struct WaypointList { internal GxList list; }
    public partial struct TrackpointList { internal GxList list; }
    public partial struct TrackLogList { internal GxList list; }
    public partial struct RouteList { internal GxList list; }
    public partial struct LapDataList { internal GxList list; }
    public partial struct RunDataList { internal GxList list; }
    public partial struct WorkoutList { internal GxList list; }
    public partial struct WorkoutOccuranceList { internal GxList list; }
    public partial struct CourseList { internal GxList list; }
    public partial struct CoursePointList { internal GxList list; }
    public partial struct FlightBookRecordList { internal GxList list; }
    public partial struct WaypointCategoryList { internal GxList list; }
    public partial struct ComPortNameList { internal GxList list; }
    public partial struct UsbDeviceNameList { internal GxList list; }
}
