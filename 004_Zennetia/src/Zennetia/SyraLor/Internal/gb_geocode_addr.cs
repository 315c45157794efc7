/*
 * Mirrors the native geocode address record field by field. Text fields are held as pointers to
 * native strings and coordinates as unsigned integers. Clone builds a deep copy by re-encoding
 * each string with StringUtil.ToNativeUtf8 rather than sharing pointers. Key builds a text
 * identity from the numbers and the resolved strings. Cleanup frees the string pointers through
 * NativeMemory and zeroes them. Clone leaves street_offset, the intersection coordinates,
 * file_type and the bounds fields at their defaults.
 */
using System;
using System.Runtime.InteropServices;
using Support;
using Zennetia.SyraLor;

using gb_hWnd = System.IntPtr;
using gb_hGraph = System.IntPtr;
using System.Linq;
using Zennetia.SyraLor.Serialization;

namespace Zennetia.SyraLor.Internal
{
	[MakeNativeStruct("geocode_addr_gen.h", "geocode_addr", "geocode_addr")]
	public struct gb_geocode_addr
	{
		/// <summary>
		/// Clone does not copy this field, and Key does not include it.
		/// </summary>
		internal SyraLor.FeatureInfo street_offset;

		public int file_no;
		public int number;
		public int min_number;
		public int max_number;
		public int match_type;
		/// <summary>
		/// Gives how many strings lie back to back at subregions; Clone and Key both read exactly
		/// this many.
		/// </summary>
		public int subregion_count;

		[CustomNativeType("const utf8char*")]
		public IntPtr street;

		[CustomNativeType("MoreNameInfo")]
		internal MoreNameInformation parsing;

		internal int basenameLen;
		internal int basenameLoc;
		internal int hasNameInfo;

		[CustomNativeType("const utf8char*")]
		public IntPtr city;
		[CustomNativeType("char*")]
		public IntPtr state;
		[CustomNativeType("const char*")]
		public IntPtr state_short;
		[CustomNativeType("const char*")]
		public IntPtr county;
		[CustomNativeType("const utf8char*")]
		public IntPtr subregions;
		[CustomNativeType("const char*")]
		public IntPtr post_code;
		[CustomNativeType("char*")]
		public IntPtr post_code_suffix;

		public int zip;
		public uint lat;
		public uint lon;
		public uint intersect_lat;
		public uint intersect_lon;
		public int country;
		public int isShortState;
		[CustomNativeType("int")]
		internal CountryFileStructure file_type;
		internal int hasBounds;
		internal uint boundsBottom;
		internal uint boundsLeft;
		internal uint boundsTop;
		internal uint boundsRight;

		internal SyraLor.LatLon LatLon
		{
			get
			{
				// lon is passed as x and lat as y.
				return SyraLor.LatLon.FromXY(this.lon, this.lat);
			}
		}

		internal gb_geocode_addr Clone()
		{
			return new gb_geocode_addr
			{
				file_no = this.file_no,
				number = this.number,
				min_number = this.min_number,
				max_number = this.max_number,
				match_type = this.match_type,
				subregion_count = this.subregion_count,
				street = gb_geocode_addr.CloneString(this.street),
				city = gb_geocode_addr.CloneString(this.city),
				county = gb_geocode_addr.CloneString(this.county),
				state = gb_geocode_addr.CloneString(this.state),
				state_short = gb_geocode_addr.CloneString(this.state_short),
				country = this.country,
				subregions = gb_geocode_addr.cloneConsecutiveStrings(this.subregions, this.subregion_count),
				post_code = gb_geocode_addr.CloneString(this.post_code),
				post_code_suffix = gb_geocode_addr.CloneString(this.post_code_suffix),
				zip = this.zip,
				lat = this.lat,
				lon = this.lon,
				isShortState = this.isShortState,
                parsing = this.parsing,
			    basenameLen = this.basenameLen,
			    basenameLoc = this.basenameLoc,
			    hasNameInfo = this.hasNameInfo
			};
		}

		internal string Key
		{
			get
			{
				// Fields are joined with '|' and subregions with ','. For example, number 12 with
				// range 10..20 starts as "12|10|20|". Records that differ only in file_no,
				// match_type, zip, country or coordinates produce the same Key.
				return string.Join("|", new[]
				{
					this.number.ToString(),
					min_number.ToString(),
					max_number.ToString(),
					StringUtil.ResolveSyraLorString(street),
					StringUtil.ResolveSyraLorString(city),
					StringUtil.ResolveSyraLorString(county),
					StringUtil.ResolveSyraLorString(state),
					StringUtil.ResolveSyraLorString(state_short),
					string.Join(",", GBMarshalHelper.gb_address.ExtractConsecutiveNativeStrings((uint)subregion_count, subregions)),
					StringUtil.ResolveSyraLorString(post_code),
					StringUtil.ResolveSyraLorString(post_code_suffix)
				});
			}
		}

		private static IntPtr CloneString(IntPtr parent)
		{
			IntPtr result = IntPtr.Zero;
			// A zero pointer stays zero. Otherwise the text is resolved to a managed string and
			// re-encoded, so the copy points at what ToNativeUtf8 returns rather than at the
			// source buffer.
			if (parent != IntPtr.Zero)
			{
				result = StringUtil.ToNativeUtf8(StringUtil.ResolveSyraLorString(parent));
			}
			return result;
		}

		private static IntPtr cloneConsecutiveStrings(IntPtr parent, int count)
		{
			string[] nativeStrings = GBMarshalHelper.gb_address.ExtractConsecutiveNativeStrings((uint)count, parent);
			// Rejoining with '\0' restores the back-to-back layout: {"A", "B"} becomes "A\0B".
			string joined = string.Join("\0", nativeStrings);

			return StringUtil.ToNativeUtf8(joined);
		}

		internal void Cleanup()
		{
			// Each FreeGlobal call unregisters the pointer from NativeAllocations and then
			// releases it.
			NativeMemory.FreeGlobal(street);
			NativeMemory.FreeGlobal(city);
			NativeMemory.FreeGlobal(state);
			NativeMemory.FreeGlobal(state_short);
			NativeMemory.FreeGlobal(county);
			NativeMemory.FreeGlobal(post_code);
			NativeMemory.FreeGlobal(post_code_suffix);
			NativeMemory.FreeGlobal(subregions);
			// Zeroing keeps the freed addresses out of later use by this instance. Because the
			// struct is a value type, other copies of it still hold the old pointers.
			street = IntPtr.Zero;
			city = IntPtr.Zero;
			state = IntPtr.Zero;
			state_short = IntPtr.Zero;
			county = IntPtr.Zero;
			post_code = IntPtr.Zero;
			post_code_suffix = IntPtr.Zero;
			subregions = IntPtr.Zero;
		}
	}
}
