/*
 * Walks native string B-tree leaves for city and street lookups and passes each returned row to a
 * caller-supplied handler. SearchPrefix turns the match level into an upper-bound string. Then,
 * for each suggested leaf code, it calls DoSearchFast repeatedly; DoSearchFast starts a native
 * search when its meta is fresh and pulls rows in batches into a pinned buffer. SearchCallbackMode
 * keeps the leaf list, position and search meta between calls, and an early return leaves them
 * where they stopped. One pinned row buffer is shared by every search on an instance and is freed
 * once, by Dispose or the finalizer.
 */
using System;
using System.Runtime.InteropServices;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Indexes;
namespace Support
{
	internal partial class StringBTreeSearcher :IDisposable
	{
		internal const int NoOffset = -1;

		private bool isDisposed;
		private StringBTreeSearchRow[] rows;
		private GCHandle rowsHandle;

		internal StringBTreeSearcher()
		{
			rows = new StringBTreeSearchRow[10];
			// The array is pinned so native code can write rows straight into it through
			// AddrOfPinnedObject; the field is never reassigned, so the handle stays valid until
			// ReleaseResources frees it.
			rowsHandle = GCHandle.Alloc(rows, GCHandleType.Pinned);
		}

		internal static bool Exists(uint countryIndex, string cityName)
		{
			// Starts the native lookup at NoOffset and counts the city as existing only when the
			// result is positive.
			return NativeBindings.LookupIndex(
				(int) countryIndex,
				cityName,
				NoOffset) > 0;
		}

		private SearchResult DoSearchFast(uint countryIndex, string stateName, string cityName, string streetName,
			int hint, uint maxResults, int maxSearchRange, RowHandler enumerator, ref int runningResultCount, ref StringBTreeSearchMeta meta)
		{
			// A zero EndBLeafOffset marks a fresh meta (as Reset and SearchPrefix create), so the
			// native search is begun only once per meta.
			if (meta.EndBLeafOffset == 0)
				// We haven't done any searching yet - start searching now
				NativeBindings.BeginStringSearch((int)countryIndex, stateName, cityName,
					streetName, hint, maxResults, ref meta);

			int count = int.MaxValue;
			// Another batch is fetched only while the previous one filled the whole buffer and the
			// next leaf is still within range; count starts at int.MaxValue so the first batch
			// always runs.
			while (count >= rows.Length && meta.NextBLeafOffset <= meta.EndBLeafOffset)
			{
				// The native call advances a copy, and meta takes it only after every row of the
				// batch is handled, so an early return leaves meta at the start of that batch.
				StringBTreeSearchMeta copy = meta;
				count = NativeBindings.ContinueStringSearch((int)countryIndex, stateName, ref copy, rowsHandle.AddrOfPinnedObject(), rows.Length);
				for (int i = 0; i < count; i++)
				{
					// The cap is checked before each row against the count the handler last
					// returned, so with maxSearchRange 5 the search stops once the handler reports
					// 6.
					if (runningResultCount > maxSearchRange)
						return SearchResult.TooManyResults;
					SearchResult result;
					runningResultCount = enumerator(rows[i], out result);
					if (result != SearchResult.Searching)
						return result;
				}
				meta = copy;
			}
			return SearchResult.SearchCompleted;
		}

		internal delegate int RowHandler(StringBTreeSearchRow row,  out SearchResult result);

		internal delegate bool ContinueCallback();

		internal partial class SearchCallbackMode
		{
			public int[] Codes;
			public int CodeIndex;
			public uint CurrentOffset;
			public StringBTreeSearchMeta SearchMeta;

			public SearchCallbackMode(Set<int> suggestedBLeaves)
			{
				Codes = suggestedBLeaves.ToArray();
				Reset();
			}

			public void Reset()
			{
				CodeIndex = 0;
				CurrentOffset = 0;
				SearchMeta = new StringBTreeSearchMeta();
			}
		}

		internal SearchResult SearchPrefix(uint countryIndex, string stateName, SearchLevel match, string cityName,
			SearchCallbackMode mode, int maxSearchRange, RowHandler enumerator, ContinueCallback isDone)
		{
			string upperBound;
			// The bound is passed in DoSearchFast's streetName slot; any level other than Coarse,
			// Fine or All uses the city name plus one space.
			if (match == SearchLevel.Coarse)
				upperBound = StringUtil.LexicalIncrement(cityName);
			else if (match == SearchLevel.Fine)
				upperBound = StringUtil.LexicalIncrement(cityName + " ");
			else if (match == SearchLevel.All)
				upperBound = char.MaxValue.ToString();
			else
				upperBound = cityName + " ";

			// Shared by every leaf and offset in this call, so maxSearchRange caps the whole
			// prefix search.
			int running = 0;
			while (mode.CodeIndex < mode.Codes.Length)
			{
				int bleafOffset = mode.Codes[mode.CodeIndex];
				do
				{
					SearchResult result = DoSearchFast(
						countryIndex,
						stateName,
						cityName,
						upperBound,
						bleafOffset,
						mode.CurrentOffset,
						maxSearchRange,
						enumerator,
						ref running,
						ref mode.SearchMeta);

					// A completed pass counts as TooManyResults when the caller's isDone callback
					// reports false.
					if(isDone != null && !isDone() && result == SearchResult.SearchCompleted)
						result = SearchResult.TooManyResults;
					if (result != SearchResult.SearchCompleted)
						return result;

					// Moves to the next offset inside the same leaf; a zero result ends this leaf,
					// and the fresh meta makes the next pass begin a new native search.
					mode.CurrentOffset = NativeBindings.LookupOffset(
						(int)countryIndex,
						stateName,
						bleafOffset,
						mode.CurrentOffset);
					mode.SearchMeta = new StringBTreeSearchMeta();
				} while (mode.CurrentOffset != 0);
				mode.CodeIndex++;
				mode.CurrentOffset = 0;
			}
			return SearchResult.SearchCompleted;
		}

		#region IDisposable Members

		~StringBTreeSearcher()
		{
			ReleaseResources(false);
		}

		public void Dispose()
		{
			ReleaseResources(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void ReleaseResources(bool trustedDisposing)
		{
			// The flag makes the pinned handle be freed once, whether Dispose or the finalizer
			// comes first.
			if (isDisposed) return;
			rowsHandle.Free();
			isDisposed = true;
		}
		#endregion
	}
}
