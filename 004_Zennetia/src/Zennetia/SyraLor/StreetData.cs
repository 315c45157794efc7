/*
 * Groups the street segments that share a searched name, addressed as offsets into one data file
 * given by FileId, and lazily loads their names, postcode and region levels, geometry and
 * house-number ranges through native calls. FindStreet adds one segment at a time and either files
 * it as its own entry in individualStreets or merges it into an entry with the same name, city and
 * state key; FilterByRegion then drops entries outside the search region. Names, zip data, the
 * loaded Street list, the center point and the last house-number lookup are cached in fields, and
 * adding offsets clears or re-keys those caches. Location and intersection queries need exactly
 * one individual street and throw otherwise. The nested AddressRange and MileMarkerRange structs
 * normalise number and mile ranges, and DDGCGeocodeAddress wraps a single house-number hit as a
 * geocode result.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Addresses;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Repositories;
using Zennetia.SyraLor.Util;

namespace Zennetia.SyraLor
{
	/// <summary>
	/// Results sort through CompareTo, which combines the first name with the kind of name match.
	/// </summary>
	public class StreetData : IComparable, ISearchResult
	{
		/// <summary>
		/// Loaded from streetOffsets by EnsureStreets and rebuilt whenever its count differs from
		/// the offset count; element 0 drives the center point and the fallback zip in
		/// GetZipForNumber.
		/// </summary>
		internal List<Street> Streets;
		/// <summary>
		/// When set, LoadZipInfo also asks the native side for number ranges per postcode and name,
		/// and replaces postcodes with postcode-plus-number strings.
		/// </summary>
		internal bool MatchAddressText;//Whether to include the address ranges (used heavily for drilldown).
		/// <summary>
		/// LatLon.Empty means the center point has not been computed; EnsureLocation fills it
		/// together with centerLink.
		/// </summary>
		private LatLon location;
		private StreetLink centerLink;

		/// <summary>
		/// The native parity codes 1, 2 and 3 read in GetAddressRanges map to Odd, Even and
		/// Straight, so these values differ from the native codes.
		/// </summary>
		public enum NumberType
		{
			Straight = 0, Odd = 1, Even = 2
		}

		/// <summary>
		/// Compared with the value from GetSideOfStreetForNumber; any other value, None included,
		/// makes GetZipForNumber try the next offset.
		/// </summary>
		private enum ZipSide
		{
			Left = 0,
			Right = 1,
			None = 4
		}

		/// <summary>
		/// Read by pointer from the buffer returned by CreateFeature; GetAddressRanges stops at the
		/// first record whose Parity is 0.
		/// </summary>
		internal struct RawAddressRecord
		{
			public int Start;
			public int End;
			public byte Parity;
		}

		/// <summary>
		/// Holds a value of fullNames, not a key; while it is null, PrimaryNames returns every key.
		/// </summary>
		private string matchedName; //Name that we found a match on.
		internal bool IsPlaceholder;
		/// <summary>
		/// Combined with each offset into a FeatureInfo for every native query, so all offsets must
		/// belong to this one file.
		/// </summary>
		internal uint FileId;
		/// <summary>
		/// Its count is compared with Streets.Count in EnsureStreets and with cachedStreetCount in
		/// the number cache, so adding an offset invalidates both.
		/// </summary>
		private Set<uint> streetOffsets = new Set<uint>();
		/// <summary>
		/// Holds the left and right zip of every segment; LoadZipInfo reads one zip record per
		/// entry.
		/// </summary>
		internal Set<uint> zipCodes = new Set<uint>();
		/// <summary>
		/// Optional. A Level of zero or more indexes regionSets; a negative Level indexes
		/// subregionSets at -1 - Level, so -1 gives 0 and -2 gives 1. When null, region filtering
		/// is skipped and mile marker lookups return empty results.
		/// </summary>
		private readonly Support.Region2 region;
		internal Support.AutocompleteQuery.QueryCandidate ParentContext; //Drilldown search was for.
		/// <summary>
		/// House number being searched, -1 for none; CreateSubStreet copies it into every sub
		/// street so they test the same number.
		/// </summary>
		internal int Index = -1;
		/// <summary>
		/// Set by FilterByRegion when no individual street lies in the region; in that case the
		/// current streets are kept.
		/// </summary>
		internal bool IsNotFound;
		/// <summary>
		/// A postcode-plus-number string is kept in LoadZipInfo only when it starts with this
		/// prefix after spaces are removed and the string is upper-cased, so the prefix must
		/// already be in that form.
		/// </summary>
		internal string SearchPrefix;
		/// <summary>
		/// Keyed by GetStreetKey; a count of exactly one makes this StreetData singular.
		/// </summary>
		private Dictionary<string, StreetData> individualStreets = new Dictionary<string, StreetData>(); //Dictionary used to seperate this into multiple streets
		/// <summary>
		/// The text entered to get this result
		/// </summary>
		public string SearchText = string.Empty;
		/// <summary>
		/// After the first exact hit of a searched name, each later hit for that name adds its full
		/// name here; LoadNames only adds to this set.
		/// </summary>
		private readonly Set<string> matchedFullNames = new Set<string>();

		private string[] regionNames; //Array of regions.
		private string[] subregionNames; //Array of subregions.
		/// <summary>
		/// Each index collects every distinct name seen at that level across all zips, while
		/// regionNames keeps one chosen name per level.
		/// </summary>
		private Set<string>[] regionSets; //Array of states, regions.
		private Set<string>[] subregionSets; //Array of postcodes,towns.
		private Set<string> postcodes; //Collection of postcodes
		private Set<AddressRange> addressRanges; //Collection of addess ranges(used only if MatchAddressText is true).

		/// <summary>
		/// The key is the resolved name string and the value is the part cut out by the native
		/// start and length; null means the names must be reloaded.
		/// </summary>
		private Dictionary<string, string> fullNames;//Dictionary of names to full names.

		/// <summary>
		/// True if a searched name was matched, or if no names were searched.
		/// </summary>
		private bool hasMatch;

		private int minAddress = int.MaxValue; //Minimum address for this Street.
		private int maxAddress = int.MinValue; //Maximum address for this street. 
		/// <summary>
		/// ComputeAddressBounds clears this when there are no ranges, so the min and max stay at
		/// their sentinels and the native query is not repeated.
		/// </summary>
		private bool rangesAvailable = true; //Is true until something has found out the min/max.

		/// <summary>
		/// The five cache fields below hold the last GetPointForNumber result and are valid only
		/// while cachedNumber equals the query and cachedStreetCount equals streetOffsets.Count;
		/// ShouldReplaceForNumber also writes to them.
		/// </summary>
		private int cachedNumber;//Cache for GetLocationForNumber. Last query.
		private int cachedStreetCount;//Cache for GetLocationForNumber. Last Count of slots.
		private FeatureInfo cachedFeature; //Cache for GetLocationForNumber. Containing streetlink.
		private LatLon cachedPoint = LatLon.Empty; //Cache for GetLocationForNumber. Last result.
		private int cachedLinkIndex = -1; //Cache for GetLocationForNumber. Index of Containing streetlink.

		/// <summary>
		/// Set to true by AddAsNewStreet for each entry split off by name.
		/// </summary>
		internal bool IsDerived;

		/// <summary>
		/// OR-ed into NameKinds; LoadNames sets Exact when a searched name is found at a word
		/// start.
		/// </summary>
		[Flags]
		internal enum NameMatchFlags
		{
			None = 0x0,
			Exact = 0x1,
			Partial = 0x2,
			InRegion = 0x4
		}
		/// <summary>
		/// CompareTo weighs the difference of these flags ten times, so a result with a higher flag
		/// value sorts ahead of any plain name order.
		/// </summary>
		internal NameMatchFlags NameKinds;
		private string[] searchedNames;

		/// <summary>
		/// names may be null, which means no name filter; LoadNames then reports a match only when
		/// no name was matched.
		/// </summary>
		internal StreetData(Country country, string[] names, Support.Region2 searchRegion)
		{
			Country = country;
			SearchedNames = names;
			region = searchRegion;
		}

		internal string[] SearchedNames
		{
			get { return searchedNames; }
			private set { searchedNames = value; }
		}
		/// <summary>
		/// Passed through unchanged into the GeocodeResult built by ToGeocodeResult.
		/// </summary>
		private Zennetia.SyraLor.Addresses.IAddressData rawAddress;
		internal Zennetia.SyraLor.Addresses.IAddressData RawAddress
		{
			get { return rawAddress; }
			set { rawAddress = value; }
		}

		private Country country;
		/// <summary>
		/// The country that this exists in.
		/// </summary>
		public Country Country
		{
			get { return country; }
			private set { country = value; }
		}
		
		/// <summary>
		/// Gets the name of this StreetData (without type).
		/// </summary>
		internal string DisplayName { get { return matchedName ?? PrimaryNames[0]; } }

		/// <summary>
		/// Returns a GeocodeResult for a StreetData.
		/// </summary>
		/// <returns>The G result.</returns>
		public Zennetia.SyraLor.Addresses.IGeocodeResult ToGeocodeResult()
		{
			// Min and max numbers come from the address ranges; the postcode is filled only when
			// exactly one exists. The location field is used as it stands, without EnsureLocation,
			// so it holds whatever was computed or set earlier.
			Zennetia.SyraLor.Addresses.StructuredAddressData address = new Zennetia.SyraLor.Addresses.StructuredAddressData()
			{
				Building = string.Empty,
				Unit = string.Empty,
				StreetNumber = string.Empty,
				MinStreetNumber = MinAddress.ToString(),
				MaxStreetNumber = MaxAddress.ToString(),
				StreetNames = new[] { CollatedName },
				Subregions = Subregions2,
				City = City,
				Regions = Regions,
				PostCode = Postcodes.Length == 1 ? Postcodes[0] : string.Empty,
				Country = Country,
				Location = location,
			};
			return new Zennetia.SyraLor.Addresses.GeocodeResult(RawAddress, address);
		}

		[Unobfuscated]
		internal string[] PrimaryNames
		{
			get
			{
				// Keys whose full value equals matchedName are kept, then narrowed to those for
				// which ContainsNormalized holds with some searched name. Example: with "Main
				// Street" and "Main St" mapping to "Main", "High Street" mapping to "High", and
				// matchedName "Main", the result is "Main Street" and "Main St".
				if (fullNames == null) LoadNames();
				if (matchedName == null) return ArrayUtils.ToArray(fullNames.Keys);
				KeyValuePair<string, string>[] lGoodKeys =
					ArrayUtils.FindAll(
						ArrayUtils.ToArray(fullNames),
						delegate(KeyValuePair<string, string> pCurrent) { return pCurrent.Value == matchedName; });
				if (!ArrayUtils.IsNullOrEmpty(SearchedNames))
				{
					lGoodKeys = ArrayUtils.FindAll(lGoodKeys, pCurrent => ArrayUtils.Exists(SearchedNames, pSearchName => StringUtil.ContainsNormalized(pSearchName, pCurrent.Key)));
				}
				return ArrayUtils.ConvertAll(lGoodKeys, pCurrent => pCurrent.Key);
			}
		}

		/// <summary>
		/// Returns a snapshot array, so later changes to the dictionary do not show in it.
		/// </summary>
		public StreetData[] IndividualStreets
		{
			get { return ArrayUtils.ToArray(individualStreets.Values); }
		}

		[Unobfuscated]
		internal int NumberOfIndividualStreets
		{
			get
			{
				return individualStreets.Count;
			}
		}

		/// <summary>
		/// Returns this unchanged when there is at most one offset or no subregion level. Otherwise
		/// it groups segments into connected paths: a single path only moves its middle segment to
		/// the front, and several paths each become a separate StreetData.
		/// </summary>
		internal StreetData[] SplitByConnectivity()
		{
			// Reading SubregionSets loads the zip information if it is not loaded yet.
			if (streetOffsets.Count <= 1 || SubregionSets.Length <= 0)
			{
				return new[] { this };
			}

			EnsureStreets();
			Dictionary<int, List<uint>> lIndices = BuildConnectedPaths();
			if (lIndices.Count <= 1)
			{
				MoveMiddleStreetFirst(lIndices);
				return new[] { this };
			}
			return CreateSplitStreets(lIndices);
		}

		/// <summary>
		/// Walks the segments in order while pointToStreet maps every point seen so far to its
		/// segment. A segment that touches none of them starts a new path id; otherwise it joins
		/// the path of one touched segment, and the paths of the other touched segments are folded
		/// into that path and removed. Returns path id mapped to the ordered offsets.
		/// </summary>
		private Dictionary<int, List<uint>> BuildConnectedPaths()
		{
			Dictionary<LatLon, uint> lPtToStreet = new Dictionary<LatLon, uint>();
			Dictionary<uint, int> lIndexToPath = new Dictionary<uint, int>();
			Dictionary<int, List<uint>> lPaths = new Dictionary<int, List<uint>>();
			int lPathCount = 0;

			foreach (var lCurrent in Streets)
			{
				uint lCurrentIndex = lCurrent.FeatureInfo.offset;
				LatLon[] lPoints = lCurrent.Points;
				Set<uint> lCloseStreets = FindConnectedStreets(lPoints, lPtToStreet);
				// An offset of 0 from Any() is treated as no connected segment, which starts a new
				// path.
				uint lClosestIndex = lCloseStreets.Any();
				int lStreetPath;
				if (lClosestIndex == 0)
				{
					lStreetPath = lPathCount;
					lPathCount++;
				}
				else
				{
					lStreetPath = lIndexToPath[lClosestIndex];
				}
				lIndexToPath[lCurrentIndex] = lStreetPath;
				if (lClosestIndex == 0)
				{
					//We don't know about this street
					lPaths.Add(lStreetPath, new List<uint>(new[] { lCurrentIndex }));
				}
				else
				{
					//We do know this street, add to the existing path.
					lCloseStreets.Remove(lClosestIndex);
					//lCloseStreets is now all the streets this is connected to.
					MergePaths(lPaths[lStreetPath], new[] { lCurrentIndex },
					                                  lClosestIndex, lCurrentIndex);
					// Each remaining touched segment whose path differs is re-pointed to this
					// path, and its offsets are spliced in next to the current segment.
					foreach (uint lOtherIndex in lCloseStreets)
					{
						int lOtherPathId = lIndexToPath[lOtherIndex];
						if (lStreetPath != lOtherPathId)
						{
							//Here we need to make all those streets be a part of this one.
							foreach (uint lUpdateIndex in lPaths[lOtherPathId])
							{
								lIndexToPath[lUpdateIndex] = lStreetPath;
							}
							MergePaths(lPaths[lStreetPath], lPaths[lOtherPathId], lCurrentIndex, lOtherIndex);
							lPaths.Remove(lOtherPathId);
						}
					}
				}
				//Add each point in the street to the dictionary.
				foreach (LatLon lNewPoint in lCurrent.Points)
				{
					// Points are registered only after the lookup, so a segment never finds
					// itself.
					lPtToStreet[lNewPoint] = lCurrentIndex;
				}
			}
			return lPaths;
		}

		/// <summary>
		/// Splices other into target so that the two joining segments end up next to each other.
		/// Missing indices count as position 0, and other is reversed when both positions are zero
		/// or both are non-zero. Example: target [A,B] joined at A and other [C,D] joined at C
		/// gives [D,C,A,B]; target [A,B] joined at B and other [C] gives [A,B,C].
		/// </summary>
		private void MergePaths(List<uint> target, IList<uint> other,
		                                                 uint targetIndex, uint otherIndex)
		{
			int lTargetPosition = Math.Max(target.IndexOf(targetIndex), 0);
			int lOtherPosition = Math.Max(other.IndexOf(otherIndex), 0);
			var lReversedOther = new List<uint>(other);
			if (!((lTargetPosition == 0) ^ (lOtherPosition == 0)))
			{
				lReversedOther.Reverse();
			}
			if (lTargetPosition > 0)
			{
				// A non-zero position inserts after the joining element rather than before it.
				lTargetPosition++;
			}
			target.InsertRange(lTargetPosition, lReversedOther);
		}

		/// <summary>
		/// Collects the segments that share an exact point with this one. For each end point that
		/// is not shared exactly, it also adds segments with a point nearby. points needs at least
		/// one element.
		/// </summary>
		private Set<uint> FindConnectedStreets(IList<LatLon> points,
		                                                      Dictionary<LatLon, uint> pointToStreet)
		{
			Set<uint> lValue = new Set<uint>();
			foreach (LatLon lCurrent in points)
			{
				if (pointToStreet.ContainsKey(lCurrent))
				{
					lValue.Add(pointToStreet[lCurrent]);
				}
			}
			if (!pointToStreet.ContainsKey(points[0]))
			{
				// Segments already found are passed as the exclusion set, so only new ones are
				// searched for.
				lValue.AddRange(FindNearbyStreets(points[0], pointToStreet, lValue));
			}
			if (!pointToStreet.ContainsKey(points[points.Count - 1]))
			{
				lValue.AddRange(
					FindNearbyStreets(points[points.Count - 1], pointToStreet,
					                              lValue));
			}
			
			return lValue;
		}

		/// <summary>
		/// Scans every known point linearly, so the cost grows with the number of points seen so
		/// far.
		/// </summary>
		private Set<uint> FindNearbyStreets(LatLon point, Dictionary<LatLon, uint> pointToStreet, Set<uint> exclude)
		{
			Set<uint> lValue = new Set<uint>();
			foreach (LatLon lCurrentPoint in pointToStreet.Keys)
			{
				if (!exclude.Contains(pointToStreet[lCurrentPoint]))
				{
					double lDistance = MathUtil.SquaredApproxDistance(point, lCurrentPoint); //Distance squared.
					if (lDistance < 22500) //i.e. the actual distance is less than 150 meters.
					{
						lValue.Add(pointToStreet[lCurrentPoint]);
					}
				}
			}
			return lValue;
		}


		/// <summary>
		/// Called with at most one path. The offset at index Count/2 of that path is moved to the
		/// front of Streets; for [A,B,C,D] that is C. The zip info is then reloaded, because
		/// GetZipForNumber uses Streets[0] when no positive number is searched, and location is
		/// reset so EnsureLocation recomputes it from the new first segment.
		/// </summary>
		private void MoveMiddleStreetFirst(Dictionary<int, List<uint>> paths)
		{
			foreach (List<uint> lCurrentList in paths.Values)
			{
				int lHalfCount = lCurrentList.Count/2;
				int lMiddleIndex = Streets.FindIndex(pCurrent => pCurrent.FeatureInfo.offset == lCurrentList[lHalfCount]);
				if (lMiddleIndex > 0)
				{
					Street lMiddle = Streets[lMiddleIndex];
					Streets.RemoveAt(lMiddleIndex);
					Streets.Insert(0, lMiddle);
					LoadZipInfo();
				}
				location = LatLon.Empty;
				return;
			}
		}

		private StreetData[] CreateSplitStreets(Dictionary<int, List<uint>> paths)
		{
			// True when no number is searched or this street cannot place it; then every path is
			// kept, otherwise only paths that can place Index.
			bool lUpdate = Index < 0 || !GetPointForNumber(Index).IsValid;
			List<StreetData> lValue = new List<StreetData>();
			foreach (List<uint> lCurrentList in paths.Values)
			{
				// The middle offset is put first in the list given to CreateSubStreet, e.g.
				// [A,B,C] becomes [B,A,C].
				int lHalfCount = lCurrentList.Count/2;
				if (lHalfCount > 0)
				{
					uint lCurrentValue = lCurrentList[lHalfCount];
					lCurrentList.RemoveAt(lHalfCount);
					lCurrentList.Insert(0, lCurrentValue);
				}
				uint[] lCurrentSet = lCurrentList.ToArray();
				StreetData lNewStreetData = CreateSubStreet(lCurrentSet, delegate(StreetData pCurrentData) { return lUpdate || pCurrentData.GetPointForNumber(Index).IsValid; });
				if (lNewStreetData != null)
				{
					string lPrimaryName = GetStreetKey(lNewStreetData);
					// Each split result lists only itself, which makes it singular.
					lNewStreetData.individualStreets[lPrimaryName] = lNewStreetData;
					lNewStreetData.SearchText = SearchText;
					lNewStreetData.SearchedNames = SearchedNames;
					lValue.Add(lNewStreetData);
				}
			}
			return lValue.ToArray();
		}


		/// <summary>
		/// Adds the segment with no extra filter.
		/// </summary>
		internal StreetData FindStreet(uint offset)
		{
			return FindStreet(offset, null);
		}

		/// <summary>
		/// Builds a one-segment sub street and rejects it when its names miss the search or the
		/// filter refuses it. Returns the new sub street when it becomes its own entry, and null
		/// when it is rejected, dropped for the number or merged into an existing entry with the
		/// same key.
		/// </summary>
		internal StreetData FindStreet(uint offset, Func<StreetData, bool> filter)
		{
			uint[] lArray = {offset};
			StreetData lStreetData = CreateSubStreet(lArray, delegate { return true; });
			lStreetData.LoadNames();

			if (!lStreetData.HasMatch || (filter != null && !filter(lStreetData)))
			{
				return null;
			}

			string lKey = GetStreetKey(lStreetData);
			bool foundMatchingZip;
			// With a searched number, this may keep the existing entry and drop the new segment,
			// or replace the entry.
			bool updateBecauseSameName = ShouldReplaceForNumber(lKey, offset, out foundMatchingZip);
			if (foundMatchingZip)
				return null;

			//Since the StreetData is valid, add it to our list of indexes.
			streetOffsets.Add(offset);
			StreetData lBackValue = null;
			if (!individualStreets.ContainsKey(lKey) || updateBecauseSameName)
			{
				//Create a new dictionary index for it under the primary name.
				lBackValue = AddAsNewStreet(lStreetData, lKey);
			}
			else
			{
				//If we already have a version of this street with the same name,
				//then we merge it.
				MergeIntoExisting(lStreetData, offset,
				                                                 lKey);
			}
			// The sub street lists only itself, so it stays singular whether or not it became an
			// entry.
			lStreetData.individualStreets[lKey] = lStreetData;
			//Reset Cached values.
			fullNames = null;
			regionNames = null;
			// May replace individualStreets, streetOffsets and zipCodes with the entries in the
			// region.
			FilterByRegion();
			return lBackValue;
		}

		/// <summary>
		/// Replaces any entry under key. The location is reset so it is recomputed, and the
		/// searched names are narrowed to the first primary name so that later name loads match
		/// only that name.
		/// </summary>
		private StreetData AddAsNewStreet(StreetData streetData, string key)
		{
			individualStreets[key] = streetData;
			streetData.location = LatLon.Empty;
			streetData.centerLink = null;
			streetData.MatchAddressText = MatchAddressText;
			streetData.SearchPrefix = SearchPrefix;
			streetData.IsDerived = true;

			//These are the specific names we want.
			streetData.SearchedNames = new string[] { streetData.PrimaryNames[0] };
			return streetData;
		}

		/// <summary>
		/// Adds the offset and the segment's two zips to the existing entry with this key,
		/// reassigning the parameter to that entry.
		/// </summary>
		private void MergeIntoExisting(StreetData streetData, uint offset, string key)
		{
			uint lLeftZip = streetData.Streets[0].LeftZip;
			uint lRightZip = streetData.Streets[0].RightZip;
			streetData = individualStreets[key];
			streetData.streetOffsets.Add(offset);
			streetData.zipCodes.Add(lLeftZip);
			streetData.zipCodes.Add(lRightZip);

			//Cached information no longer valid.
			streetData.regionNames = null;
			streetData.LoadZipInfo();
		}

		/// <summary>
		/// Returns whether the new street should replace the existing one with the same key.
		/// </summary>
		/// <returns><c>true</c> if the existing street should be replaced, <c>false</c> otherwise.</returns>
		/// <param name="key">Key of the street.</param>
		/// <param name="offset">Offset of the new street.</param>
		/// <param name="keepExisting">Set to <c>true</c> if the existing street should be kept.</param>
		private bool ShouldReplaceForNumber(string key, uint offset, out bool keepExisting)
		{
			bool lValue = false;
			keepExisting = false;
			//Check to see if it has numbers on it.
			if (Index >= 0 && individualStreets.ContainsKey(key))
			{
				StreetData lData = individualStreets[key];
				bool lFromGoodZip = lData.GetPointForNumber(Index).IsValid;
				LatLon lPointFromGoodZip = lData.GetPointAlongStreet(Index,
				                                                                   offset);
				bool lFromBadZip = lPointFromGoodZip.IsValid;
				if (lFromGoodZip && !lFromBadZip)
				{
					//We want to keep the old streetdata.
					keepExisting = true;
					return false;
				}
				lValue = lFromGoodZip && lFromBadZip;
				if (lFromBadZip)
				{
					lData.cachedPoint = lPointFromGoodZip;
				}
				lData.cachedStreetCount++;
			}
			return lValue;
		}


		/// <summary>
		/// The sub street shares country, searched names, region, parent context, Index and file.
		/// accept runs before any Street is loaded, so a rejection costs no street queries. The
		/// zips of all loaded segments are then collected.
		/// </summary>
		private StreetData CreateSubStreet(uint[] offsets, Func<StreetData, bool> accept)
		{
			StreetData lNewStreetData = new StreetData(Country, SearchedNames, region) { ParentContext = ParentContext, Index = Index };
			lNewStreetData.FileId = FileId;
			lNewStreetData.streetOffsets.AddRange(offsets);
			if (!accept(lNewStreetData))
				return null;
			lNewStreetData.EnsureStreets();
			foreach (Street lStreet in lNewStreetData.Streets)
			{
				lNewStreetData.zipCodes.Add(lStreet.LeftZip);
				lNewStreetData.zipCodes.Add(lStreet.RightZip);
			}
			return lNewStreetData;
		}

		/// <summary>
		/// Keeps the individual streets whose name set at the region level contains the region
		/// name. With no survivors, only IsNotFound is set. Otherwise the dictionary, offsets and
		/// zips are rebuilt from the survivors.
		/// </summary>
		private void FilterByRegion()
		{
			if (region == null)
				return;

			StreetData[] lCloseZips = ArrayUtils.FindAll(ArrayUtils.ToArray(individualStreets.Values), pCurrentData =>
				{
					// Loads the region and subregion sets that the test below reads.
					pCurrentData.LoadZipInfo();
					if (region.Level < 0)
					{
						return pCurrentData.subregionSets[-1 - region.Level].Contains(region.Name);
					}
					return pCurrentData.regionSets[region.Level].Contains(region.Name);
				});
			if (lCloseZips.Length == 0)
			{
				//There is still something wrong. It does not contain the correct zip, but we have nothing better.
				IsNotFound = true;
			}
			else
			{
				individualStreets = new Dictionary<string, StreetData>();
				streetOffsets.Clear();
				zipCodes.Clear();
				foreach (StreetData lCloseZip in lCloseZips)
				{
					individualStreets[GetStreetKey(lCloseZip)] = lCloseZip;
					streetOffsets.AddRange(lCloseZip.streetOffsets);
					zipCodes.AddRange(lCloseZip.zipCodes);
				}
			}
		}

		/// <summary>
		/// Joined without separators; for example, the name "Main St", city "Riverton" and state
		/// "North" give "Main StRivertonNorth".
		/// </summary>
		private static string GetStreetKey(StreetData streetData)
		{
			return streetData.PrimaryNames[0] + streetData.City + streetData.State;
		}

		public Street[] GetStreetObjects()
		{
			EnsureStreets();
			return Streets.ToArray();
		}

		/// <summary>
		/// Reloads every segment whenever the counts differ, so an order set by
		/// MoveMiddleStreetFirst lasts only until the offset count changes.
		/// </summary>
		private void EnsureStreets()
		{
			if (Streets == null || Streets.Count != streetOffsets.Count)
			{
				Streets = new List<Street>();
				foreach (uint lOffset in streetOffsets)
				{
					FeatureInfo lStreetInfo = new FeatureInfo() { file = FileId, offset = lOffset };
					Streets.Add(GBMarshalHelper.QueryStreet(lStreetInfo));
				}
			}
		}

		/// <summary>
		/// These zip-level accessors load the zip information once, using a null regionNames as the
		/// trigger.
		/// </summary>
		internal string[] Subregions2
		{
			get
			{
				EnsureZipInfo();
				return subregionNames;
			}
		}

		internal string[] Regions
		{
			get
			{
				EnsureZipInfo();
				return regionNames;
			}
		}

		internal Set<string>[] RegionSets
		{
			get
			{
				EnsureZipInfo();
				return regionSets;
			}
		}

		internal Set<string>[] SubregionSets
		{
			get
			{
				EnsureZipInfo();
				return subregionSets;
			}
		}

		private void EnsureZipInfo()
		{
			if (regionNames == null)
			{
				LoadZipInfo();
			}
		}

		/// <summary>
		/// The first zip read while regionNames is null sets one name per level and one-element
		/// sets; later zips are merged through MergeZipNames. regionNames is not reset here, so
		/// callers null it to force a rebuild. Every zip needs at least as many levels as the first
		/// one.
		/// </summary>
		private void LoadZipInfo()
		{
			postcodes = new Set<string>();
			if (MatchAddressText)
			{
				addressRanges = new Set<AddressRange>();
			}
			foreach (uint lCurrentZip in zipCodes)
			{
				GBMarshalHelper.FakeZip lZip = GBMarshalHelper.ReadFakeZipCached(FileId, (int)lCurrentZip);
				if (regionNames == null)
				{
					regionNames = lZip.Regions;
					subregionNames = lZip.Subregions;
					regionSets = new Set<string>[lZip.Regions.Length];
					subregionSets = new Set<string>[lZip.Subregions.Length];
					for (int i = 0; i < regionNames.Length; i++)
					{
						regionSets[i] = new Set<string>();
						regionSets[i].Add(lZip.Regions[i]);
					}
					for (int i = 0; i < subregionNames.Length; i++)
					{
						subregionSets[i] = new Set<string>();
						subregionSets[i].Add(lZip.Subregions[i]);
					}
				}
				else
				{
					MergeZipNames(lCurrentZip, lZip.Regions, ref regionNames, ref regionSets);
					MergeZipNames(lCurrentZip, lZip.Subregions, ref subregionNames, ref subregionSets);
				}

				postcodes.Add(lZip.Postcode);
			}
			if (MatchAddressText)
			{
				//Linked Ranges.
				Set<string> lRangeLinked = new Set<string>();
				// Each postcode and name is passed to the native range enumerator as an allocated
				// ANSI string that is freed in a finally block.
				foreach (string lPostcode in postcodes)
				{
					// The postcode string is freed after all names, the name string in the inner
					// finally block.
					IntPtr lPostcodePtr = Support.NativeMemory.AllocAnsiString(lPostcode);
					try
					{
					foreach (string lName in Names)
					{
						IntPtr lNamePtr = Support.NativeMemory.AllocAnsiString(lName);
						try
						{
							// An exception inside the callback is stored and rethrown once the
							// native call has returned, so it is raised in managed code.
							Exception lCallbackError = null;
							Support.NativeBindings.ForEachPostcodeRange(lPostcodePtr, lNamePtr, (int)FileId,
							                                                               (int)Country,
							                                                               delegate(int pMin, int pMax, IntPtr pNumber, int pNumberLength)
								                                                               {
								                                                               	try
								                                                               	{
								                                                               		if (pNumber != IntPtr.Zero)
								                                                               		{
								                                                               			string lNumber = Support.NativeMemory.ReadAnsiString(pNumber, pNumberLength);
								                                                               			string lRange = lPostcode + lNumber;
								                                                               			// Example: with SearchPrefix "AB12", postcode "AB1
								                                                               			// 2" plus number "7" gives "AB127" after spaces are
								                                                               			// removed, which starts with the prefix and is kept.
								                                                               			if (SearchPrefix != null && lRange.Replace(" ", string.Empty).ToUpper().IndexOf(SearchPrefix) != 0)
								                                                               			{
								                                                               				return;
								                                                               			}
								                                                               			// Every native range is stored as Straight; the
								                                                               			// AddressRange constructor swaps the ends if they
								                                                               			// are reversed.
								                                                               			addressRanges.Add(new AddressRange(pMin, pMax,
								                                                               			                                   NumberType.Straight));
								                                                               			lRangeLinked.Add(lRange);
								                                                               		}
								                                                               	}
								                                                               	catch (Exception e)
								                                                               	{
								                                                               		lCallbackError = e;
								                                                               	}
							                                                               });
							if (lCallbackError != null)
							{
								throw lCallbackError;
							}
						}
						finally
						{
							Support.NativeMemory.FreeGlobal(lNamePtr);
						}
					}
					}
					finally
					{
						Support.NativeMemory.FreeGlobal(lPostcodePtr);
					}
				}
				// Postcodes are replaced only when some range matched, so an empty result keeps
				// the plain postcodes.
				if (lRangeLinked.Count > 0)
				{
					postcodes = lRangeLinked;
				}
			}
		}

		/// <summary>
		/// Adds the names of a zip to the sets, and takes a differing name over
		/// when the zip is the one holding the searched number or the name matches the search.
		/// </summary>
		/// <param name="zip">Index of current zip.</param>
		/// <param name="current">Current Set.</param>
		/// <param name="total">Total Set.</param>
		/// <param name="sets">Sets of all names found at each level.</param>
		private void MergeZipNames(uint zip, string[] current, ref string[] total, ref Set<string>[] sets)
		{
			for (int i = 0; i < total.Length; i++)
			{
				sets[i].Add(current[i]);
				//Should check distances here.
				if (current[i] != total[i])
				{
					uint lNumberZip = GetZipForNumber();
					if (zip != lNumberZip)
					{
						if (ParentContext == null || zipCodes.Contains(lNumberZip))
						{
							continue;
						}
						if (!ArrayUtils.Any(ParentContext.Words, pWord => current[i].StartsWith(pWord)))
						{
							continue;
						}
					}
					total[i] = current[i];
				}
			}
		}

		/// <summary>
		/// With a positive Index, returns the zip on the side of the first offset that reports Left
		/// or Right for the number. Otherwise it returns the left zip of the first loaded Street.
		/// Returns 0 when neither applies.
		/// </summary>
		private uint GetZipForNumber()
		{
			if (Index > 0)
			{
				foreach (uint lCurrentStreetIndex in streetOffsets)
				{
					FeatureInfo lInfo = new FeatureInfo() { file = FileId, offset = lCurrentStreetIndex };
					switch ((ZipSide)Support.SyraLorNativeMethods.GetSideOfStreetForNumber(lInfo, (uint)Index))
					{
						case ZipSide.Left:
							return GBMarshalHelper.QueryStreet(lInfo).LeftZip;
						case ZipSide.Right:
							return GBMarshalHelper.QueryStreet(lInfo).RightZip;
					}
				}
			}
			else
			{
				if (Streets != null && Streets.Count > 0)
				{
					return Streets[0].LeftZip;
				}
			}
			return 0;
		}

		public string CollatedName
		{
			get { return GetCollatedName(); }
		}

		/// <summary>
		/// Lists every key, whether or not it matched the search.
		/// </summary>
		public string[] Names
		{
			get
			{
				if (fullNames == null)
					LoadNames();
				return ArrayUtils.ToArray(fullNames.Keys);
			}
		}
		/// <summary>
		/// True if a searched name was matched, or if no names were searched.
		/// </summary>
		internal bool HasMatch
		{
			// Names are loaded on first use, and hasMatch is set during that load.
			get
			{
				if (fullNames == null)
					LoadNames();
				return hasMatch;
			}
		}

		/// <summary>
		/// Used to get new names from an already created street data.
		/// </summary>
		/// <param name="names">The names to search for.</param>
		internal void SetSearchNames(string[] names)
		{
			// Reloads right away so that matchedName and hasMatch reflect the new names.
			SearchedNames = names;
			LoadNames();
		}

		/// <summary>
		/// For each offset the native side returns names with start and length values; the full
		/// name is the UTF-8 byte slice [start, start+len) of the resolved name. Example: "North
		/// Main Street" with start 6 and length 4 gives "Main". Empty names are skipped, and a
		/// later segment overwrites an equal key.
		/// </summary>
		private void LoadNames()
		{
			fullNames = new Dictionary<string, string>();
			foreach (uint lCurrentIndex in streetOffsets)
			{
				FeatureInfo lStreetInfo = new FeatureInfo() { file = FileId, offset = lCurrentIndex };
				GBMarshalHelper.Names names = new GBMarshalHelper.Names();
				names.Init();
				Support.NativeBindings.GetFeatureNames(lStreetInfo, ref names);
				string[] lNames = new string[names.len.Length];
				string[] lFullNames = new string[names.len.Length];

				for (int i = 0; i < names.len.Length; i++)
				{
					lNames[i] = StringUtil.ResolveSyraLorString(names.name[i]);
					byte[] lBytes = Encoding.UTF8.GetBytes(lNames[i]);
					byte[] lResult = new byte[names.len[i]];
					Array.Copy(lBytes, (int)names.start[i], lResult, 0, names.len[i]);

					lFullNames[i] = Encoding.UTF8.GetString(lResult, 0, lResult.Length);
				}
				for (int i = 0; i < lNames.Length; i++)
				{
					if (!string.IsNullOrEmpty(lNames[i]))
					{
						fullNames[lNames[i]] = lFullNames[i];
					}
				}
			}
			// Reset so that a reload with different searched names starts without an earlier
			// match.
			matchedName = null;
			if (SearchedNames != null)
			{
				foreach (string lOriginalName in SearchedNames)
				{
					bool lFoundExact = false;
					string lTarget = lOriginalName;
					StringUtil.NormalizeInPlace(ref lTarget);
					lTarget = lTarget.ToUpper();
					// Both sides are normalized and upper-cased, and an occurrence counts at
					// position 0 or after one of the split characters. Returning false stops the
					// scan of that name; later searched names can overwrite matchedName.
					foreach (string lName in fullNames.Keys)
					{
						string lCurrentCleaned = lName;
						StringUtil.NormalizeInPlace(ref lCurrentCleaned);
						lCurrentCleaned = lCurrentCleaned.ToUpper();

						StringUtil.ForEachOccurrence(lTarget, lCurrentCleaned, pPosition =>
							{
								if (pPosition != -1 && (pPosition == 0 || ArrayUtils.Contains(DrillDownGeoCoder.SplitChars, lName[pPosition - 1])))
								{
									if (lFoundExact)
									{
										matchedFullNames.Add(fullNames[lName]);
										return false;
									}
									matchedName = fullNames[lName];
									NameKinds |= NameMatchFlags.Exact;
									SearchText = lTarget;
									lFoundExact = true;
									return false;
								}
								return true;
							});
					}
				}

			}
			// True when a name matched and names were searched, or when nothing was searched and
			// nothing matched; searched names with no hit give false.
			hasMatch = (matchedName == null) == (SearchedNames == null);
		}

		internal Set<string> MatchedNames
		{
			get
			{
				// Reloads on every read, so the set reflects the current SearchedNames.
				LoadNames();
				return matchedFullNames;
			}
		}

		/// <summary>
		/// Returns the full name parts, one per key, so equal parts can repeat.
		/// </summary>
		internal string[] NameValues
		{
			get
			{
				if (fullNames == null)
					LoadNames();
				return ArrayUtils.ToArray(fullNames.Values);
			}
		}

		private List<LatLon> GetIntersectionPoints()
		{
			List<LatLon> lValue = new List<LatLon>();
			EnsureStreets();
			foreach (Street lStreet in Streets)
			{
				lValue.AddRange(lStreet.GetIntersections());
			}
			return lValue;
		}

		/// <summary>
		/// Finds all streets that intersect with this one.
		/// </summary>
		/// <returns>List of Cross Streets.</returns>
		public List<StreetData> GetCrossStreets()
		{
			// The two lookup dictionaries are shared across all segments of this street; each
			// returned pair becomes a cross-street result placed at its intersection.
			EnsureStreets();
			List<Support.CrossStreetPair> lStreetPoints = new List<Support.CrossStreetPair>();
			List<StreetData> lValue = new List<StreetData>();
			Dictionary<string, Support.CrossStreetPair> lFirstLookup = new Dictionary<string, Support.CrossStreetPair>();
			Dictionary<string, Support.CrossStreetPair> lSecondLookup = new Dictionary<string, Support.CrossStreetPair>();
			foreach (Street lCurrentStreet in Streets)
			{
				lStreetPoints = lCurrentStreet.GetCrossStreetData(lFirstLookup, lSecondLookup);
			}
			foreach (Support.CrossStreetPair lStreetPoint in lStreetPoints)
			{
				lValue.Add(CreateCrossStreet(lStreetPoint.Street, lStreetPoint.Intersection));
			}
			return lValue;
		}

		/// <summary>
		/// Gets the intersection on this street closest to the given position.
		/// </summary>
		/// <returns>The closest intersection.</returns>
		/// <param name="position">Position.</param>
		public LatLon GetClosestIntersection(LatLon position)
		{
			// Linear scan for the minimum distance in meters; returns LatLon.Empty when there are
			// no intersections, and throws unless singular.
			EnsureSingular();
			List<LatLon> lCrossingPoints = GetIntersectionPoints();

			LatLon lClosest = LatLon.Empty;
			double lClosestDistance = double.MaxValue;

			foreach (LatLon lCurrentPoint in lCrossingPoints)
			{
				double lDistance = lCurrentPoint.DistanceTo(position, DistanceUnit.METERS);
				if (lDistance < lClosestDistance)
				{
					lClosestDistance = lDistance;
					lClosest = lCurrentPoint;
				}
			}
			return lClosest;
		}

		/// <summary>
		/// With no searched names, the name check in FindStreet passes, and the intersection stays
		/// as the location, so GetLocation returns it instead of a midpoint. The empty postcode set
		/// is reloaded on first read because it is smaller than zipCodes.
		/// </summary>
		private StreetData CreateCrossStreet(Street street, LatLon intersection)
		{
			StreetData lNewStreetData = new StreetData(Country, null, region);
			lNewStreetData.FileId = street.FeatureInfo.file;
			lNewStreetData.zipCodes = new Set<uint>();
			lNewStreetData.zipCodes.Add(street.LeftZip);
			lNewStreetData.location = intersection;
			lNewStreetData.LoadNames();
			lNewStreetData.FindStreet(street.FeatureInfo.offset);
			lNewStreetData.postcodes = new Set<string>();
			return lNewStreetData;
		}

		/// <summary>
		/// Gets all the postcodes that this StreetData shows ups on.
		/// </summary>
		/// <returns>The postcodes.</returns>
		public string[] Postcodes
		{
			get
			{
				// Reloads when postcodes is missing or smaller than the zip set.
				if (postcodes == null || postcodes.Count < zipCodes.Count)
				{
					LoadZipInfo();
				}
				// With a positive number and several postcodes, only the postcode of the zip
				// holding the number is returned.
				if (Index > 0 && postcodes.Count > 1)
				{
					uint lCurrentZip = GetZipForNumber();
					GBMarshalHelper.FakeZip lZip = GBMarshalHelper.ReadFakeZipCached(FileId, (int)lCurrentZip);
					return new[] { lZip.Postcode };
				}
				return postcodes.ToArray();
			}
		}

		/// <summary>
		/// Gets the maximum address of this Street.
		/// </summary>
		public int MaxAddress
		{
			// Both bounds are computed together on first read; with no ranges they stay at
			// int.MinValue and int.MaxValue.
			get
			{
				if (maxAddress == int.MinValue && rangesAvailable)
				{
					ComputeAddressBounds();
				}
				return maxAddress;
			}
		}
		/// <summary>
		/// Gets the minimum address of this StreetData.
		/// </summary>
		public int MinAddress
		{
			get
			{
				if (minAddress == int.MaxValue && rangesAvailable)
				{
					ComputeAddressBounds();
				}
				return minAddress;
			}
		}

		/// <summary>
		/// Example: ranges odd 1-9 and even 2-10 give a min of 1 and a max of 10.
		/// </summary>
		private void ComputeAddressBounds()
		{
			minAddress = int.MaxValue;
			maxAddress = int.MinValue;
			AddressRange[] lRanges = GetAddressRanges();
			if (lRanges.Length == 0)  //Don't bother trying to find these. 
				rangesAvailable = false;
			foreach (AddressRange lRange in lRanges)
			{
				minAddress = Math.Min(lRange.Min, minAddress);
				maxAddress = Math.Max(lRange.Max, maxAddress);
			}
		}

		/// <summary>
		/// Returns the formatted address of this StreetData, without a house number.
		/// </summary>
		/// <returns>The string.</returns>
		public override string ToString()
		{
			// Formats through the default formatter with an empty house number, holding the
			// instance lock.
			lock (this)
			{
				Zennetia.SyraLor.Addresses.IGeocodeResult lResult = ToGeocodeResult();
				Zennetia.SyraLor.Addresses.IStructuredAddressData lAddress = lResult.FoundAddress;
				return Zennetia.SyraLor.Addresses.AddressFormatter.Default.GetLongLineForm(lAddress, string.Empty);
			}
		}

		/// <summary>
		/// Gets a collective name for the StreetData, e.g. A/Town/B.
		/// </summary>
		/// <returns>The collated name.</returns>
		private string GetCollatedName()
		{
			// Example: with display name "Main" and primary names "North Main", "Main Street" and
			// "Main Road", the prefixes are {North} and the sorted suffixes are {Road, Street},
			// giving "North Main Road/Street".
			Set<string> lPrefixes = new Set<string>();
			Set<string> lSuffixes = new Set<string>();
			int count = DisplayName.Length;
			string lEndSpace = null;
			string lFirstSpace = null;
			CollectAffixes(lPrefixes, lSuffixes, count, ref lFirstSpace, ref lEndSpace);
			string[] lPrefixesStr = lPrefixes.ToArray();
			string[] lSuffixesStr = lSuffixes.ToArray();
			Array.Sort(lPrefixesStr);
			Array.Sort(lSuffixesStr);

			// More than one alternative always gets a separating space, even when the names had
			// none.
			if (lPrefixesStr.Length > 1)
			{
				lFirstSpace = " ";
			}
			if (lSuffixesStr.Length > 1)
			{
				lEndSpace = " ";
			}

			string[] lFinalList = { String.Join("/", lPrefixesStr), lFirstSpace, DisplayName, lEndSpace, String.Join("/", lSuffixesStr) };
			// Joined with no separator, and null or empty pieces are dropped so that missing
			// affixes leave no gaps.
			string sFinalString = string.Empty;

			return String.Join(sFinalString, ArrayUtils.FindAll(lFinalList, pCurrent => !String.IsNullOrEmpty(pCurrent)));
		}

		/// <summary>
		/// Collects the text before and after the display name in the primary names.
		/// </summary>
		/// <param name="prefixes">Receives the text before the display name.</param>
		/// <param name="suffixes">Receives the text after the display name.</param>
		/// <param name="nameLength">Length of the display name.</param>
		/// <param name="prefixSpace">Set to a space if a prefix is separated by one.</param>
		/// <param name="suffixSpace">Set to a space if a suffix is separated by one.</param>
		private void CollectAffixes(Set<string> prefixes, Set<string> suffixes, int nameLength,
			ref string prefixSpace, ref string suffixSpace)
		{
			// Without searched names only the first primary name is used; otherwise every primary
			// name containing the display name is used.
			if (SearchedNames == null)
			{
				CollectAffixes(prefixes, suffixes, nameLength, ref prefixSpace, ref suffixSpace, PrimaryNames[0]);
			}
			else
			{
				foreach (string lPrimaryName in PrimaryNames)
				{
					if (lPrimaryName.IndexOf(DisplayName) >= 0)
					CollectAffixes(prefixes, suffixes, nameLength, ref prefixSpace, ref suffixSpace, lPrimaryName);
				}
			}
		}

		private void CollectAffixes(Set<string> prefixes, Set<string> suffixes, int nameLength,
		                                               ref string prefixSpace, ref string suffixSpace, string name)
		{
			// Uses the first occurrence of the display name. When the name equals the display
			// name, neither branch runs.
			int lIndex = name.IndexOf(DisplayName);
			if (lIndex != 0)
			{
				string lBeginning = name.Substring(0, lIndex);
				if(lBeginning[lBeginning.Length-1] == ' ')
				{
					prefixSpace = " ";
				}
				prefixes.Add(lBeginning.Trim());
			}
			if (lIndex + nameLength < name.Length)
			{
				string lEnd = name.Substring(lIndex + nameLength);
				if(lEnd[0] == ' ')
				{
					suffixSpace = " ";
				}
				suffixes.Add(lEnd.Trim());
			}
		}

		/// <summary>
		/// Repeats the affix collection only to check whether any prefix exists.
		/// </summary>
		internal bool HasNamePrefix
		{
			get
			{
				Set<string> lPrefixes = new Set<string>();
				Set<string> lSuffixes = new Set<string>();
				int count = DisplayName.Length;
				string lEndSpace = null;
				string lFirstSpace = null;
				CollectAffixes(lPrefixes, lSuffixes, count, ref lFirstSpace, ref lEndSpace);
				return lPrefixes.Count > 0;
			}
		}

		/// <summary>
		/// Repeats the affix collection only to check whether any suffix exists.
		/// </summary>
		internal bool HasNameSuffix
		{
			get
			{
				Set<string> lPrefixes = new Set<string>();
				Set<string> lSuffixes = new Set<string>();
				int count = DisplayName.Length;
				string lEndSpace = null;
				string lFirstSpace = null;
				CollectAffixes(lPrefixes, lSuffixes, count, ref lFirstSpace, ref lEndSpace);
				return lSuffixes.Count > 0;
			}
		}

		public string Suburb
		{
			get
			{
				if (Subregions2.Length == 0)
					return null;
				return Subregions2[0];
			}
		}

		/// <summary>
		/// The first region level is the city and the last is the state; with one level both are
		/// the same.
		/// </summary>
		public string City { get { return Regions[0]; } }

		public string State { get { return Regions[Regions.Length - 1]; } }

		[Obsolete("ToStringNoNumber is deprecated. Use ToString or AddressFormatter instead.")]
		public string ToStringNoNumber()
		{
			List<string> lValues = new List<string>();
			lValues.Add(GetCollatedName());
			if (Subregions2 != null)
				for (int i = 0; i < Subregions2.Length; i++)
				{
					if (SubregionSets[i].Count == 1)
					{
						lValues.Add(Subregions2[i]);
					}
				}
			for(int i = 0; i < Regions.Length; i++)
			{
				if(RegionSets[i].Count == 1 && lValues[lValues.Count-1] != Regions[i])
				{
					lValues.Add(Regions[i]);
				}
			}

			if(Postcodes.Length < 4)
			{
				lValues.AddRange(Postcodes);
			}
			return String.Join(", ", ArrayUtils.FindAll(lValues.ToArray(), pCurrent => !String.IsNullOrEmpty(pCurrent)));
		}

		/// <summary>
		/// Gets the centerpoint of a StreetData.
		/// </summary>
		/// <returns>The location.</returns>
		public LatLon GetLocation()
		{
			EnsureLocation();
			return location;
		}

		internal StreetLink GetCenterLink()
		{
			EnsureLocation();
			return centerLink;
		}

		/// <summary>
		/// The center is the middle point of the first segment: an odd point count gives the exact
		/// middle, and an even count gives the halfway point between the two middle points (for 4
		/// points, between index 1 and 2). The center link is the last link, searched backwards,
		/// that contains points[Length/2].
		/// </summary>
		private void EnsureLocation()
		{
			EnsureSingular();
			if (location == LatLon.Empty)
			{
				EnsureStreets();
				LatLon[] lPoints = Streets[0].Points;
				LatLon lFinal = lPoints[lPoints.Length/2];
				location = lPoints.Length%2 == 0 ? MathUtil.Interpolate(lPoints[lPoints.Length / 2 - 1], lFinal, 0.5) : lFinal;
				StreetLink[] lLinks = Streets[0].Links;
				for (int i = lLinks.Length - 1; i >= 0; i--)
				{
					if(ArrayUtils.Contains(lLinks[i].Points, lFinal)){
						centerLink = lLinks[i];
						break;
					}
				}
			}
		}

		/// <summary>
		/// Location, center link and closest intersection need exactly one entry, because each
		/// entry can lie in a different place.
		/// </summary>
		public bool IsSingular { get { return individualStreets.Count == 1; } }
		private void EnsureSingular()
		{
			if (!IsSingular)
			{
				throw new StreetAmbiguousException("Please call Individual Streets and retrieve data from those streets instead");
			}
		}

		/// <summary>
		/// Finds the address on the road that has the given mile marker.
		/// </summary>
		/// <param name="mileMarkerNumber">Mile marker number.</param>
		/// <returns>The address that most closely matches the mile marker.</returns>
		public GeocodeAddress GetAddressForMileMarker(float mileMarkerNumber)
		{
			// Needs a region; returns the first entry from the locator, or an empty reverse
			// address if there is none.
			GeocodeAddress lResult = new Support.GeocodeAddressReverse();
			string lStreetName = CollatedName;
			if (region == null)
			{
				return lResult;
			}

			List<Support.MileMarkerLocator.MileMarkerEntry> lNearbyAddresses = Support.MileMarkerLocator.FindMileMarkers(Repository.CurrentThreadRepository, Country, lStreetName, region.Name,
				mileMarkerNumber);
			foreach (Support.MileMarkerLocator.MileMarkerEntry lMileNearby in lNearbyAddresses)
			{
				return new Support.GeocodeAddressReverse(lMileNearby, mileMarkerNumber);
			}
			return lResult;
		}

		/// <summary>
		/// Retrieves the mile markers on the road this StreetData presents.
		/// </summary>
		/// <returns>The mile marker ranges.</returns>
		public MileMarkerRange[] GetMileMarkerRanges()
		{
			// Without a region the result is an empty array.
			if (region == null)
			{
				return new MileMarkerRange[0];
			}
			return Support.MileMarkerLocator.GetMileMarkerRanges(Repository.CurrentThreadRepository, Country, CollatedName,
			                          region.Name);
		}

		[JSONSerializable]
		[Unobfuscated]
		public struct MileMarkerRange
		{
			/// <summary>
			/// The ends are ordered and then clamped at zero; for example, (5, -2) becomes [0, 5].
			/// </summary>
			public MileMarkerRange(double startMile, double endMile)
				: this()
			{
				StartMile = Math.Min(startMile, endMile);
				EndMile = Math.Max(startMile, endMile);
				StartMile = Math.Max(0, StartMile);
				EndMile = Math.Max(0, EndMile);
			}

			public double StartMile { get; set; }
			public double EndMile { get; set; }
			
			/// <summary>
			/// Determines if it's valid.
			/// </summary>
			/// <returns><c>true</c>, if the range is valid, <c>false</c> otherwise.</returns>
			public bool IsValid()
			{
				// A zero-length range such as [3, 3] is not valid.
				return StartMile >= 0 && EndMile > StartMile;
			}

			public override string ToString()
			{
				return string.Format("[{0, 1:F2}, {1, 1:F2}]", StartMile, EndMile);
			}

			public bool Equals(MileMarkerRange other)
			{
				return StartMile == other.StartMile && EndMile == other.EndMile;
			}

			/// <summary>
			/// Returns true if both ranges partially overlap (ie if one range can be used to extend the other).
			/// </summary>
			/// <param name="other">The other range.</param>
			/// <returns>true if both ranges overlap in some way.</returns>
			public bool Overlaps(MileMarkerRange other)
			{
				// Touching ranges do not count: [0,2] and [2,4] give false here, and AdjacentTo
				// covers that case, though only in the direction where this range ends where the
				// other starts.
				return (other.StartMile <= StartMile && StartMile < other.EndMile)
					  || (other.StartMile < EndMile && EndMile < other.EndMile)
					  || (StartMile <= other.StartMile && other.StartMile < EndMile)
					  || (StartMile < other.EndMile && other.EndMile < EndMile);
			}

			public bool AdjacentTo(MileMarkerRange other)
			{
				return EndMile == other.StartMile;
			}
		}

		[JSONSerializable]
		private class DDGCGeocodeAddress : GeocodeAddress
		{
			/// <summary>
			/// Index into street of the name shown as Street.
			/// </summary>
			[Serialize]
			private readonly int displayname;
			[Serialize]
			private readonly string[] street;
			[Serialize]
			private readonly string city;
			[Serialize] 
			private readonly string region;
			[Serialize]
			private readonly string[] subregions;
			[Serialize]
			public override string PostalCode { get; internal set; }

			private static Dictionary<string, string[]> __langToFieldMapping;

			/// <summary>
			/// A displayname outside the bounds of street, negative values included, falls back to
			/// 0.
			/// </summary>
			public DDGCGeocodeAddress(string[] street, int displayname, string city, string region, string[] subregions, string postcode)
			{
				this.street = street;
				this.displayname = displayname;
				if(displayname < 0 || displayname >= street.Length)
				{
					this.displayname = 0;
				}
				this.city = city;
				this.region = region;
				this.subregions = subregions;
				PostalCode = postcode;
				Confidence = 1.0f;
			}

			static DDGCGeocodeAddress()
			{
				__langToFieldMapping = new Dictionary<string, string[]>();
				__langToFieldMapping["en"] = new[] { "street", "city", "region", "postcode" };
				__langToFieldMapping["es"] = new[] { "calle", "ciudad", "estado", "caigo del poste" };
				__langToFieldMapping["ms"] = new[] { "jalan", "bandar", "rantau", "poskod" };
				__langToFieldMapping["zh"] = new[] { "街头", "城市", "地区", "邮政编码" };
				__langToFieldMapping["jp"] = new[] { "街路", "市", "域", "郵便番号" };
				__langToFieldMapping["fr"] = new[] { "rue", "ville", "région", "code postal" };
			}

			/// <summary>
			/// Unknown language codes throw instead of falling back to a default.
			/// </summary>
			public override string[] GetFields(string lang)
			{
				if (__langToFieldMapping.ContainsKey(lang))
				{
					return __langToFieldMapping[lang];
				}
				throw new UnexpectedArgumentException("Unrecognized language code");
			}

			public override string Street
			{
				get { return street[displayname]; }
			}
			 
			public override string City
			{
				get { return city; }
			}

			public override string Region
			{
				get { return region; }
			}

			public override string[] Subregions
			{
				get { return subregions ?? (new string[0]); }
			}

			/// <summary>
			/// Moves the display name to the front and keeps the rest in order; for example,
			/// [A,B,C] with displayname 2 gives [C,A,B].
			/// </summary>
			private string[] GetOrderedStreetNames()
			{
				string[] lNames = street;
				if (street.Length > 0 && displayname != 0)
				{
					List<string> lList = new List<string>();
					lList.AddRange(street);
					string lCurrent = street[displayname];
					lList.RemoveAt(displayname);
					lList.Insert(0, lCurrent);
					lNames = lList.ToArray();
				}
				return lNames;
			}

			public override Zennetia.SyraLor.Addresses.IGeocodeResult ToGeocodeResult()
			{
				string[] lNames = GetOrderedStreetNames();
				Zennetia.SyraLor.Addresses.StructuredAddressData address = new Zennetia.SyraLor.Addresses.StructuredAddressData()
				{
					Building = string.Empty,
					Unit = string.Empty,
					StreetNumber = Number.ToString(),
					MinStreetNumber = MinNumber.ToString(),
					MaxStreetNumber = MaxNumber.ToString(),
					StreetNames = lNames,
					Subregions = Subregions,
					City = City,
					Regions = new[]{ Region },
					PostCode = PostalCode,
					Country = Country,
					Location = Location,
				};
				return new Zennetia.SyraLor.Addresses.GeocodeResult(RawAddress, address);
			}
		}

		/// <summary>
		/// The display index is the first street name that is also a primary name of this
		/// StreetData. The min and max numbers are read from the fields as they are, without
		/// computing the bounds.
		/// </summary>
		private StreetData.DDGCGeocodeAddress CreateGeocodeAddress(Street street, Address address, LatLon streetLocation, int number)
		{
			return new StreetData.DDGCGeocodeAddress(street.Names, ArrayUtils.FindIndex(street.Names, pName => ArrayUtils.Contains(PrimaryNames, pName)), address.City,
			                                         address.Region, address.SubRegions, address.PostalCode)
			{
				Location = streetLocation,
				Country = address.Country,
				MatchType = GeoCodeMatch.MATCH_STREET,
				MaxNumber = maxAddress,
				MinNumber = minAddress,
				Number = number,
				Confidence = 1.0f,
				RawAddress = address.RawAddress,
			};
		}

		/// <summary>
		/// Gets the address locations for a house number on this StreetData.
		/// </summary>
		/// <returns>The address location.</returns>
		/// <param name="number">Number.</param>
		public List<GeocodeAddress> GetAddressLocation(int number)
		{
			// Returns one result for each segment that can place the number, reverse-geocoded for
			// city, region and postcode; the list is empty when no segment can.
			lock (this)
			{
				List<GeocodeAddress> lValue = new List<GeocodeAddress>();
				FeatureInfo lCurrentInfo = new FeatureInfo() {file = FileId};
				foreach(uint lStreetIndex in streetOffsets) {
					lCurrentInfo.offset = lStreetIndex;
					int lReturnIndex;
					LatLon lStreetPoint = GBMarshalHelper.GetPointAlongLinkFromNumber(lCurrentInfo, number, out lReturnIndex);
					if (lStreetPoint.IsValid)
					{
						Street lCurrent = GBMarshalHelper.QueryStreet(lCurrentInfo);
						Address lAddress = GeoCoder.ReverseGeoCode(lStreetPoint);
						lValue.Add(CreateGeocodeAddress(lCurrent, lAddress, lStreetPoint, number));
					}
				}
				return lValue;
			}
		}

		internal LatLon GetPointForNumber(int number)
		{
			// Checked outside the lock; a repeated call with the same number and an unchanged
			// offset count returns the cached point without any native calls.
			if (number == cachedNumber &&  streetOffsets.Count == cachedStreetCount)
				return cachedPoint;
			LatLon lValue = LatLon.Empty;
			lock (this)
			{

				// Set before the loop so that GetPointAlongStreet records the link index of each
				// offset it tries.
				cachedNumber = number;
				FeatureInfo lCurrentInfo = new FeatureInfo() { file = FileId };
				foreach (uint lOffset in streetOffsets)
				{
					lCurrentInfo.offset = lOffset;
					LatLon lStreetPoint = GetPointAlongStreet(lCurrentInfo, number);
					if (lStreetPoint.IsValid)
					{
						lValue = lStreetPoint;
						break;
					}
				}
				cachedPoint = lValue;
				cachedStreetCount = streetOffsets.Count;
				// Holds the offset that placed the number, or the last one tried when none did.
				cachedFeature = lCurrentInfo;
			}
			return lValue;
		}

		private LatLon GetPointAlongStreet(int number, uint offset)
		{
			FeatureInfo lCurrentInfo = new FeatureInfo() { file = FileId, offset = offset };
			return GetPointAlongStreet(lCurrentInfo, number);
		}

		private LatLon GetPointAlongStreet(FeatureInfo info, int number)
		{
			int lReturnIndex;
			LatLon lStreetPoint = GBMarshalHelper.GetPointAlongLinkFromNumber(info, number, out lReturnIndex);
			// The link index is stored only for the number currently cached, so lookups for other
			// numbers leave it unchanged.
			if (number == cachedNumber)
			{				
				cachedLinkIndex = lReturnIndex;
			}
			return lStreetPoint;
		}

		/// <summary>
		/// For a positive number, refreshes the cache if needed and returns the link at the cached
		/// index. Otherwise it falls back to the center link, which requires a singular street.
		/// </summary>
		internal StreetLink GetLinkForNumber(int number)
		{
			if (number > 0)
			{
				//Check whether we need to update the cache before queriying it.
				if (number != cachedNumber ||
				    streetOffsets.Count != cachedStreetCount)
				{
					GetPointForNumber(number);
				}
				//Only get cache result if the information still exists. (would be odd if it didn't, but just in case).
				if (cachedLinkIndex >= 0)
				{
					return LocalStreetLink.GetStreetLink(cachedFeature, (uint)cachedLinkIndex);
				}
			}
			return GetCenterLink();
		}

		/// <summary>
		/// Returns the address ranges for this StreetData.
		/// </summary>
		/// <returns>The address ranges.</returns>
		public AddressRange[] GetAddressRanges()
		{
			// Each offset yields a native buffer of records, read until Parity is 0 and released
			// afterwards. Ranges with both ends 0 are skipped, and the rest are trimmed to their
			// parity.
			unsafe
			{
				List<AddressRange> lValues = new List<AddressRange>();
				FeatureInfo lCurrentInfo = new FeatureInfo() { file = FileId };
				lock (this)
				{
					foreach (uint lStreetIndex in streetOffsets)
					{
						lCurrentInfo.offset = lStreetIndex;

						IntPtr lRanges = Support.NativeBindings.CreateFeature(lCurrentInfo);

						for (RawAddressRecord* lCurrentRange =
							(RawAddressRecord*)(lRanges);
							lCurrentRange->Parity != 0; lCurrentRange++)
						{
							int lMin = Math.Min(lCurrentRange->Start,
							                    lCurrentRange->End);
							int lMax = Math.Max(lCurrentRange->Start,
							                    lCurrentRange->End);

							NumberType lType;
							switch (lCurrentRange->Parity)
							{
								case 1:
									lType = NumberType.Odd;
									break;
								case 2:
									lType = NumberType.Even;
									break;
								case 3:
									lType = NumberType.Straight;
									break;
								default:
									throw new InvalidAddressParityException("Invalid address parity value");
							}

							if (lMin != 0 || lMax != 0)
							{
								AddressRange lRange = new AddressRange(lMin, lMax, lType);
								lRange.FixAddressInformation();
								lValues.Add(lRange);
							}
						}

						Support.NativeBindings.DestroyFeature(lRanges);
					}
				    return lValues.ToArray();
				}
			}			
		}

		/// <summary>
		/// The argument must be a StreetData. Example: if this result has Exact and the other has
		/// no flag, (0 - 1) * 10 is added to the name comparison, placing this result first.
		/// </summary>
		public int CompareTo(object obj)
		{
			lock (this)
			{
				StreetData lOther = (StreetData) obj;
				return (Names[0].CompareTo(lOther.Names[0])) +
				              ((int)lOther.NameKinds - (int)NameKinds)*10;
			}
		}

		/// <summary>
		/// Determines whether one of the names of this street data contains the query
		/// at its beginning or at the start of a word.
		/// </summary>
		/// <returns>True if the query matches.</returns>
		/// <param name="query">Query.</param>
		public bool MatchesQuery(string query)
		{
			// Only the first occurrence in each name is tested, and the test is case-sensitive.
			foreach(string lName in Names)
			{
				int lIndex = lName.IndexOf(query);
				if(lIndex == 0)
				{
					 return true;
				}
				else if(lIndex > 0 && lName[lIndex -1] == ' ')
				{
					return true;
				}
			}
			return false;
		}

		[Unobfuscated]
		[JSONSerializable]
		public struct AddressRange : IComparable<AddressRange>
		{
			[Serialize(StartAtVersion = "3.5.2.8")]
			private int min;
			[Serialize(StartAtVersion = "3.5.2.8")]
			private int max;
			[Serialize(StartAtVersion = "3.5.2.8")]
			private NumberType type;

			/// <summary>
			/// Reversed ends are swapped, so Min is never above Max.
			/// </summary>
			internal AddressRange(int min, int max, NumberType type)
			{
				if (min > max)
				{
					this.max = min;
					this.min = max;
				}
				else
				{
					this.min = min;
					this.max = max;
				}
				this.type = type;
			}

			/// <summary>
			/// Gets the lower end of the range.
			/// </summary>
			/// <value>The minimum address.</value>
			public int Min
			{
				get { return min; }
			}

			/// <summary>
			/// Gets the upper limit of the address range.
			/// </summary>
			/// <value>The max address.</value>
			public int Max
			{
				get { return max; }
			}

			/// <summary>
			/// Gets the type of the address range e.g. Odd or even.
			/// </summary>
			/// <value>The type.</value>
			public NumberType Type
			{
				get { return type; }
			}

			/// <summary>
			/// Makes the range consistant, e.g. a range from 2(even) to 9 becomes 4-8.
			/// </summary>
			internal void FixAddressInformation()
			{
				// An end of the wrong parity is moved inward by one. For example, Odd 2-9 becomes
				// 3-9 and Even 3-9 becomes 4-8.
				if (min > max)
				{
					int lHold = min;
					min = max;
					max = lHold;
				}
				if (type != NumberType.Straight)
				{
					if ((type == NumberType.Even) ^ (min % 2 == 0)) 
						min++;
					if ((type == NumberType.Even) ^ (max % 2 == 0)) 
						max--;
				}
			}

			/// <summary>
			/// Opposite parities and disjoint spans never intersect. A single number also fails
			/// against a typed range of the other parity; for example, Straight 5-5 against Even
			/// 2-10 gives false.
			/// </summary>
			internal bool Intersects(AddressRange other)
			{
				if ((other.Type == NumberType.Even && Type == NumberType.Odd) || (other.Type == NumberType.Odd && Type == NumberType.Even))
				{
					return false;
				}
				if (other.Min > Max || other.Max < min)
				{
					return false;
				}
				if (other.Min == other.Max && (((other.Min%2 == 0) ^ (type == NumberType.Even)) && (type != NumberType.Straight)))
				{
					return false;
				}
				if (min == max && (((min % 2 == 0) ^ (other.type == NumberType.Even)) && (other.Type != NumberType.Straight)))
				{
					return false;
				}
				return true;
			}

			public override string ToString()
			{
				string lBack = string.Empty;
				bool lFirst = true;
				switch (type)
				{
					case NumberType.Straight:
						if (min == max)
						{
							return min.ToString();
						}
						return min + " - " + max;
					case NumberType.Odd:
					case NumberType.Even:
						// Lists at most four numbers from min in steps of two. Even 2-10 gives "2,
						// 4, 6, 8, 10", and Even 2-20 gives "2, 4, 6, 8... 20".
						for (int i = min; i <= Math.Min(min + 6, max); i += 2)
						{
							if (lFirst)
								lFirst = false;
							else
								lBack += ", ";
							lBack += i;
						}
						if (min + 8 == max)
						{
							lBack += ", " + max;
						}
						else if (min + 8 < max)
						{
							lBack += "... " + max;
						}
						return lBack;

					default:
						throw new InternalGeoCoderException(string.Format("Got type {0}", type));
				}
			}


			/// <summary>
			/// Compares the display strings, so the order is textual, not numeric; "10 - 20" sorts
			/// before "9".
			/// </summary>
			public int CompareTo(AddressRange other)
			{
				return ToString().CompareTo(other.ToString());
			}
			/// <summary>
			/// Single number 0, Straight.
			/// </summary>
			internal static AddressRange Empty { get { return new AddressRange(0, 0, NumberType.Straight); } }
		}
	}
}
