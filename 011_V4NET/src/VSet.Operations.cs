using System;
using fbl;
using FBL;

namespace V4NET
{
	public abstract unsafe partial class VSet
	{
		protected VSet(Set* inSet)
		{
			InitWithSet(inSet);
		}

		internal SetData D => Wrap.Bound(mpSet)->D;

		public virtual void __setInternalPointer(Set* inSet) => mpSet = inSet;
		/// <summary>
		/// Dispose only clears the pointer and does not touch the set data.
		/// </summary>
		public virtual void Dispose() => mpSet = null;

		public virtual uint Count => (uint)D.Items.Count;
		/// <summary>
		/// Setting true sorts the items. Setting false only clears the flag and leaves the current
		/// order as it is.
		/// </summary>
		public virtual bool IsSortedByRecID { get => D.SortedByRecID; set { if (value) D.SortByRecID(); else D.SortedByRecID = false; } }
		public virtual bool IsEmpty => D.Items.Count == 0;
		public virtual void Append(uint inValue) => D.Append(inValue);
		public virtual void Remove(uint inValue) => D.Remove(inValue);
		public virtual bool Include(uint inValue) => D.Include(inValue);
		public virtual VSetIterator MakeNewIterator() => new VSetIterator(new SetIteratorData(D).Ptr);
		public virtual void SortByRecID() => D.SortByRecID();
	}

	public unsafe partial class VBitSet
	{
		/// <summary>
		/// Each result is a new VBitSet wrapping its own SetData.
		/// </summary>
		public override IVSet Clone() => new VBitSet(D.Clone().BitPtr);
		public virtual IVBitSet Union(IVBitSet inSet) => new VBitSet(D.Union(Wrap.Of(inSet)).BitPtr);
		public virtual IVBitSet Intersection(IVBitSet inSet) => new VBitSet(D.Intersection(Wrap.Of(inSet)).BitPtr);
		public virtual IVBitSet Difference(IVBitSet inSet) => new VBitSet(D.Difference(Wrap.Of(inSet)).BitPtr);
		public virtual IVBitSet SymmetricDifference(IVBitSet inSet) => new VBitSet(D.SymmetricDifference(Wrap.Of(inSet)).BitPtr);
	}

	public unsafe partial class VArraySet
	{
		public override IVSet Clone() => new VArraySet(D.Clone().ArrayPtr);

		/// <summary>inIndex is 1-based.</summary>
		public virtual void ItemAt(uint inIndex, uint inValue) => D.Items[Index(inIndex)] = inValue;
		public virtual uint ItemAt(uint inIndex) => D.Items[Index(inIndex)];
		/// <summary>
		/// This converts a 1-based index to 0-based: 1 gives 0 and Count gives Count-1. Both 0 and
		/// values past Count throw kWrongArgument.
		/// </summary>
		int Index(uint inIndex) => inIndex >= 1 && inIndex <= D.Items.Count ? (int)inIndex - 1 : throw new VException(VStatus.kWrongArgument, "No item " + inIndex);

		public virtual IVArraySet Union(IVArraySet inSet) => new VArraySet(D.Union(Wrap.Of(inSet)).ArrayPtr);
		public virtual IVArraySet Intersection(IVArraySet inSet) => new VArraySet(D.Intersection(Wrap.Of(inSet)).ArrayPtr);
		public virtual IVArraySet Difference(IVArraySet inSet) => new VArraySet(D.Difference(Wrap.Of(inSet)).ArrayPtr);
		public virtual IVArraySet SymmetricDifference(IVArraySet inSet) => new VArraySet(D.SymmetricDifference(Wrap.Of(inSet)).ArrayPtr);
	}

	public unsafe partial class VSetIterator
	{
		public VSetIterator(SetIterator* inIter) { mpIter = inIter; }
		/// <summary>
		/// Dispose only clears the iterator pointer.
		/// </summary>
		public virtual void Dispose() => mpIter = null;

		/// <summary>The first item of the set; 0 when it is empty.</summary>
		public virtual uint FirstItem() => Wrap.Bound(mpIter)->D.First();
		/// <summary>The next item; 0 past the last.</summary>
		public virtual uint NextItem() => Wrap.Bound(mpIter)->D.Next();
	}
}
