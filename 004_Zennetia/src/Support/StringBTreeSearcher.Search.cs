using Zennetia.SyraLor;

namespace Support
{
	/// <summary>
	/// The form the region lookup and the drill-down geocoder call the string B-tree search in:
	/// by file id and index name.
	/// </summary>
	internal partial class StringBTreeSearcher
	{
		internal static bool IndexExists(uint fileId, string indexName)
		{
			return Exists(fileId, indexName);
		}

		internal SearchResult Search(uint fileId, string indexName, SearchLevel level, string text,
			SearchCallbackMode mode, int maxSearchRange, RowHandler enumerator, ContinueCallback isDone)
		{
			return SearchPrefix(fileId, indexName, level, text, mode, maxSearchRange, enumerator, isDone);
		}

		internal partial class SearchCallbackMode
		{
			/// <summary>Starts the codes again for the next query text.</summary>
			public void ResetQuery()
			{
				Reset();
			}
		}
	}
}
