using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Support;
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor
{
    /// <summary>
    /// Mirrors of the native syralor structs and the managed side of the native queries: each
    /// query wrapper calls the matching NativeBindings wrapper and marshals what comes back into
    /// the managed feature classes.
    /// </summary>
    internal static unsafe partial class GBMarshalHelper
    {
        #region Native struct mirrors

        /// <summary>A string of the map data: a handle resolved through the native string table.</summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct gb_string
        {
            public IntPtr stringId;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct gb_name_info
        {
            public int hasNameInfo;
            public MoreNameInformation mno;
            public int baseLoc;
            public int baseLen;
        }

        /// <summary>A street record as the native lookup hands it out: up to eight names, delta coded points.</summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct gb_street
        {
            public FeatureInfo offset;
            public int flags;
            public uint flags2;
            public uint num_links;
            public uint num_points;
            public uint leftzip;
            public uint rightzip;
            public IntPtr points;
            public gb_string names0, names1, names2, names3, names4, names5, names6, names7;
            public uint nameid0, nameid1, nameid2, nameid3, nameid4, nameid5, nameid6, nameid7;
            public gb_name_info Names0_info, Names1_info, Names2_info, Names3_info, Names4_info, Names5_info, Names6_info, Names7_info;
        }

        /// <summary>An address as the native reverse geocoder and link queries fill it.</summary>
        [StructLayout(LayoutKind.Sequential)]
        internal partial struct gb_address
        {
            public FeatureInfo offset;
            public FeatureInfo street_offset;
            public uint file_type;
            public int street_number;
            public int country;
            public int zip_code;
            public IntPtr street_name;
            public IntPtr street;
            public IntPtr city;
            public IntPtr state;
            public IntPtr region;
            public IntPtr post_code;
            public int subregion_count;
            public IntPtr subregions;
            public int region_count;
            public IntPtr regions;
            public int name_count;
            public IntPtr names;
            public IntPtr name_infos;

            internal string PrimaryName
            {
                get { return StringUtil.ResolveSyraLorString(street_name); }
            }

            internal string City
            {
                get { return StringUtil.ResolveSyraLorString(city); }
            }

            internal string[] Regions
            {
                get { return ExtractConsecutiveNativeStrings((uint)region_count, regions); }
            }

            internal string[] SubRegions
            {
                get { return ExtractConsecutiveNativeStrings((uint)subregion_count, subregions); }
            }

            /// <summary>
            /// Reads count zero-terminated UTF-8 strings that lie one after another from ptr.
            /// </summary>
            internal static string[] ExtractConsecutiveNativeStrings(uint count, IntPtr ptr)
            {
                // A null ptr gives count empty strings.
                var result = new string[count];
                for (int i = 0; i < count; i++)
                    result[i] = StringUtil.FromNativeUtf8Advance(ptr, out ptr);
                return result;
            }
        }

        /// <summary>What the native side knows of the edge a location was matched on.</summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct GbEdgeInfo
        {
            public FeatureInfo link;
            public uint linkNo;
            public int pointNo;
            public LatLon snapped;
            public int distance;
            public uint flags;
            public uint speed;
            public int heading;
        }

        /// <summary>The names of one feature: their strings and the byte range of the full name in each.</summary>
        internal struct Names
        {
            public gb_string[] name;
            public uint[] start;
            public int[] len;

            internal void Init()
            {
                name = new gb_string[MaxNames];
                start = new uint[MaxNames];
                len = new int[MaxNames];
            }

            internal const int MaxNames = 8;
        }

        /// <summary>Street search parameters handed to the native street search.</summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct gb_searchStreetParams
        {
            public uint file;
            public IntPtr name;
            public IntPtr zips;
            public int numZips;
            public uint maxResults;
            public IntPtr handle;
        }

        /// <summary>A fake zip: a postcode with the region and subregion names it stands for.</summary>
        internal class FakeZip
        {
            public string Postcode;
            public string[] Regions;
            public string[] Subregions;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct NativeList
        {
            public long count;
            public IntPtr* items;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct NativeFeature
        {
            public int type;
            public FeatureInfo info;
            public uint flags;
            public ulong link;
            public IntPtr name;
            public IntPtr data;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct NativeLineString
        {
            public uint num_points;
            public LatLon* points;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct NativeLine
        {
            public IntPtr* polylines;
            public long count;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct NativePolygon
        {
            public NativeList rings;
        }

        internal enum ReverseGeocodeMode
        {
            Simple = 0,
            Full = 1,
            SearchCore = 2
        }

        /// <summary>Arguments of the native full reverse geocode.</summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct ReverseGeocodeInteropArgs
        {
            public LatLon location;
            public ReverseGeocodeMode mode;
            public int maxDistance;
            public int heading;
            public uint mask;
        }

        /// <summary>The mode the route code reverse geocodes its stops with.</summary>
        internal const ReverseGeocodeMode DefaultSearchCoreParams = ReverseGeocodeMode.SearchCore;

        #endregion

        #region Callbacks

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void FailDelegate(IntPtr message);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate IntPtr ExtractStackDelegate();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void PostcodeCallback(int min, int max, IntPtr number, int numberLength);

        // The delegates handed to native code are kept here so the collector never frees them
        // while they are registered.
        private static FailDelegate failHandler;
        private static ExtractStackDelegate stackExtractor;
        private static IntPtr lastStack;

        /// <summary>A native failure becomes the load error that every native call rethrows.</summary>
        internal static void InitFailHandler()
        {
            failHandler = OnNativeFailure;
            NativeBindings.SetFailHandler(failHandler);
        }

        /// <summary>Lets the native side ask for the managed stack of the calling thread.</summary>
        internal static void InitStackExtractor()
        {
            stackExtractor = ExtractStack;
            NativeBindings.SetStackExtractor(stackExtractor);
        }

        private static void OnNativeFailure(IntPtr message)
        {
            string text = message == IntPtr.Zero ? "Native failure." : StringUtil.FromNativeUtf8(message);
            Settings.LoadError = new Exceptions.InternalFailureException(text);
        }

        private static IntPtr ExtractStack()
        {
            if (lastStack != IntPtr.Zero)
                Marshal.FreeHGlobal(lastStack);
            lastStack = StringUtil.ToNativeUtf8(Environment.StackTrace);
            return lastStack;
        }

        #endregion

        #region Allocation and list marshalling

        /// <summary>Memory from a native allocator; it lives as long as the allocator does.</summary>
        internal static void* Alloc(IntPtr alloc, int size)
        {
            return NativeBindings.AllocateFromAllocator(alloc, size).ToPointer();
        }

        internal static NativeList ToNativeList<T>(IntPtr alloc, IEnumerable<T> items, Func<T, IntPtr> convert)
        {
            var pointers = new List<IntPtr>();
            foreach (T item in items)
                pointers.Add(convert(item));
            var list = new NativeList();
            list.count = pointers.Count;
            list.items = (IntPtr*)Alloc(alloc, IntPtr.Size * Math.Max(1, pointers.Count));
            for (int i = 0; i < pointers.Count; i++)
                list.items[i] = pointers[i];
            return list;
        }

        internal static T[] MarshalList<T>(NativeList list, Func<IntPtr, T> convert)
        {
            var result = new T[list.count];
            for (long i = 0; i < list.count; i++)
                result[i] = convert(list.items[i]);
            return result;
        }

        /// <summary>
        /// Decodes delta coded points: the first point is absolute (after the given base), each
        /// following one is stored as a signed 16-bit difference to the one before, or as a full
        /// 32-bit difference when wide is set.
        /// </summary>
        internal static LatLon[] DeDeltaPoints(ref IntPtr points, uint count, uint baseX, uint baseY, bool wide)
        {
            var result = new LatLon[count];
            if (count == 0 || points == IntPtr.Zero)
                return result;
            byte* p = (byte*)points.ToPointer();
            uint x = baseX + *(uint*)p;
            uint y = baseY + *(uint*)(p + 4);
            p += 8;
            result[0] = LatLon.FromXY(x, y);
            for (int i = 1; i < count; i++)
            {
                if (wide)
                {
                    x = (uint)(x + *(int*)p);
                    y = (uint)(y + *(int*)(p + 4));
                    p += 8;
                }
                else
                {
                    x = (uint)(x + *(short*)p);
                    y = (uint)(y + *(short*)(p + 2));
                    p += 4;
                }
                result[i] = LatLon.FromXY(x, y);
            }
            return result;
        }

        #endregion

    }
}
