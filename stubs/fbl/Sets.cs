// Stand-in for the native fbl engine's record sets (Set, BitSet, ArraySet, SetIterator): a bit set is a sorted
// set of record IDs, an array set an ordered list of them.
using System.Collections.Generic;
using System.Linq;
using FBL;

namespace fbl
{
	internal sealed unsafe class SetData
	{
		public readonly bool IsBitSet;
		public readonly List<uint> Items;
		public bool SortedByRecID;
		public readonly Set* Ptr;
		public object Wrapper;

		public SetData(bool inBitSet, IEnumerable<uint> inItems)
		{
			IsBitSet = inBitSet;
			Items = inBitSet ? inItems.Distinct().OrderBy(x => x).ToList() : inItems.ToList();
			SortedByRecID = inBitSet;
			Ptr = Handles.New<Set>(this);
		}

		public BitSet* BitPtr => (BitSet*)Ptr;
		public ArraySet* ArrayPtr => (ArraySet*)Ptr;

		public void Append(uint inValue)
		{
			if (IsBitSet) { int i = Items.BinarySearch(inValue); if (i < 0) Items.Insert(~i, inValue); }
			else { Items.Add(inValue); SortedByRecID = false; }
		}

		public void Remove(uint inValue) => Items.Remove(inValue);
		public bool Include(uint inValue) => IsBitSet ? Items.BinarySearch(inValue) >= 0 : Items.Contains(inValue);
		public SetData Clone() => new SetData(IsBitSet, Items) { SortedByRecID = SortedByRecID };
		public void SortByRecID() { Items.Sort(); SortedByRecID = true; }

		public SetData Union(SetData inOther) => new SetData(IsBitSet, Items.Union(inOther.Items));
		public SetData Intersection(SetData inOther) => new SetData(IsBitSet, Items.Intersect(inOther.Items));
		public SetData Difference(SetData inOther) => new SetData(IsBitSet, Items.Except(inOther.Items));
		public SetData SymmetricDifference(SetData inOther) =>
			new SetData(IsBitSet, Items.Except(inOther.Items).Concat(inOther.Items.Except(Items)));
	}

	internal sealed unsafe class SetIteratorData
	{
		readonly SetData mSet;
		int mPos = -1;
		public readonly SetIterator* Ptr;

		public SetIteratorData(SetData inSet) { mSet = inSet; Ptr = Handles.New<SetIterator>(this); }

		/// <summary>Moves to the first item; 0 when the set is empty.</summary>
		public uint First() { mPos = 0; return Current; }
		/// <summary>Moves to the next item; 0 past the end.</summary>
		public uint Next() { mPos++; return Current; }
		uint Current => mPos >= 0 && mPos < mSet.Items.Count ? mSet.Items[mPos] : 0;
	}
}
