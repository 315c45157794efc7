/*
 * Defines small internal enumerations for modes, search levels, cache stages, route options,
 * response states, priorities and numbered error codes. Several members are aliases that share a
 * value with another member, and only SearchFlags is marked as a bit set.
 */
using System;

namespace Support
{
	internal enum ValueMode
	{
		Unset = 0,
		Primary = 1,
		Secondary = 2
	}

	internal enum SearchLevel
	{
		Coarse = 0,
		Standard = 1,
		Fine = 2,
		// The names the string B-tree searches are called with.
		Prefix = Coarse,
		Exact = Standard,
		All = 3
	}

	internal enum CacheStage
	{
		None = 0,
		Loading = 1,
		Loaded = 2
	}

	internal enum RouteOptions
	{
		Fastest = 1,
		Shortest = 2,
		AvoidTolls = 4,
		AvoidHighways = 5,
		Economical = 3
	}

	internal enum ResponseStatus
	{
		Ok = 0,
		Pending = 1,
		Partial = 2,
		Timeout = 3,
		NoResults = 4,
		Cancelled = 5,
		/// <summary>
		/// Unknown is -1, outside the 0 to 5 range of the other members, so it never collides with
		/// a real status.
		/// </summary>
		Unknown = -1
	}

	internal enum Category2
	{
		None = 0,
		Kind1 = 1,
		Kind2 = 2,
		Kind3 = 3,
		Kind4 = 4,
		/// <summary>
		/// Start, Middle and End share the values 1 to 3 with Kind1 to Kind3, so turning such a
		/// value into text may give either name.
		/// </summary>
		Start = Kind1, Middle = Kind2, End = Kind3 // the label anchors LabelCommand reads
	}

	[Flags]
	internal enum SearchFlags
	{
		None = 0,
		Flag1 = 1,
		Flag2 = 2,
		Flag3 = 4
	}

	internal enum ToggleState
	{
		Off = 0,
		On = 1
	}

	internal enum Priority
	{
		Low = 0,
		Normal = 1,
		High = 2
	}

	internal enum Precision
	{
		Exact = 0,
		Approximate = 1,
		Rough = 2
	}

	internal enum Toggle
	{
		Disabled = 0,
		Enabled = 1
	}

	internal enum Choice
	{
		None = 0,
		First = 1,
		Second = 2
	}

	internal enum ErrorCode
	{
		None = 0,
		/// <summary>
		/// OK is an alias of None, so both names mean 0.
		/// </summary>
		OK = None,
		Code1 = 1,
		Code2 = 2,
		Code3 = 3,
		Code4 = 4,
		Code5 = 5,
		Code6 = 6,
		Code7 = 7,
		Code8 = 8,
		Code9 = 9,
		Code10 = 10,
		Code11 = 11,
		Code12 = 12,
		Code13 = 13,
		Code14 = 14,
		Code15 = 15,
		Code16 = 16,
		Code17 = 17,
		Code18 = 18,
		Code19 = 19,
		Code20 = 20,
		Code21 = 21,
		Code22 = 22,
		Code23 = 23,
		Code24 = 24,
		Code25 = 25,
		Code26 = 26,
		/// <summary>
		/// The numbering jumps from 26 to 100, so no member has the values 27 to 99.
		/// </summary>
		Code100 = 100,
		Code101 = 101
	}
}
