/*
 * CacheNode is a doubly linked list entry holding a key, a value and the time it was last
 * accessed. CacheNodeEnumerator wraps a dictionary enumerator whose values are CacheNode objects
 * and yields each node's Value in place of the node, passing keys through unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Support
{
	class CacheNodeEnumerator : IDictionaryEnumerator
	{
		private IDictionaryEnumerator cEnumerator;

		#region Constructor
		internal CacheNodeEnumerator(IDictionaryEnumerator oEnumerator)
		{
			cEnumerator = oEnumerator;
		}
		#endregion

		#region IDictionaryEnumerator Members

		#region Entry
		public DictionaryEntry Entry
		{
			get
			{
				DictionaryEntry cEntry = cEnumerator.Entry;
				// A value that is not a CacheNode throws InvalidCastException here and in Value.
				return new DictionaryEntry(cEntry.Key, ((CacheNode) cEntry.Value).Value);
			}
		}
		#endregion

		#region Key
		public object Key
		{
			get
			{
				return cEnumerator.Key;
			}
		}
		#endregion

		#region Value
		public object Value
		{
			get
			{
				return ((CacheNode) cEnumerator.Value).Value;
			}
		}
		#endregion

		#endregion

		#region IEnumerator Members

		#region Current
		public object Current
		{
			get
			{
				// Returns the unwrapped entry boxed, so a non-generic foreach sees stored values
				// rather than nodes.
				return Entry;
			}
		}
		#endregion

		#region MoveNext
		public bool MoveNext()
		{
			return cEnumerator.MoveNext();
		}
		#endregion

		#region Reset
		public void Reset()
		{
			cEnumerator.Reset();
		}

		#endregion

		#endregion
	}

	class CacheNode
	{
		public CacheNode Previous;
		public CacheNode Next;
		public DateTime LastAccessed;
		public object Key;
		public object Value;

		#region Constructor
		public CacheNode(object oKey, object oObject, DateTime oTime)
		{
			Key = oKey;
			Value = oObject;
			LastAccessed = oTime;
		}
		#endregion
	}
}
