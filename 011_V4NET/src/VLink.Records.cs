using System;
using System.Linq;
using fbl;
using FBL;

namespace V4NET
{
	unsafe public partial class VLink
	{
		public VLink(I_Link* inLink, bool inBeRegistered)
		{
			__setInternalPointer_Link(inLink, inBeRegistered);
		}

		internal LinkData D => Wrap.Bound(mpLink)->D;

		public virtual void __setInternalPointer_Link(I_Link* inLink, bool inBeRegistered)
		{
			mpLink = inLink;
			// Only a registered wrapper is written into the link data. An unregistered wrapper
			// leaves whatever wrapper is already there.
			if (inLink != null && inBeRegistered) inLink->D.Wrapper = this;
		}

		public virtual int ID => D.ID;
		public virtual bool IsTemporary => D.Temporary;
		/// <summary>
		/// Every link here has exactly two branches: 1 is the left table and 2 is the right table.
		/// </summary>
		public virtual ushort BranchCount => 2;
		public virtual string Name { get => D.Name; set => D.Rename(value); }
		/// <summary>
		/// Changing OnDelete or OnUpdate saves the link at once. The Owner setter only assigns and
		/// does not save.
		/// </summary>
		public virtual EVOnDelete OnDelete { get => D.OnDelete; set { D.OnDelete = value; D.Save(); } }
		public virtual EVOnUpdate OnUpdate { get => D.OnUpdate; set { D.OnUpdate = value; D.Save(); } }
		public virtual IVTable Owner { get => Wrap.Table(D.Owner); set => D.Owner = Wrap.Of(value); }
		public virtual EVLinkKind Kind => D.Kind;
		/// <summary>
		/// Size is the number of left/right pairs in the link.
		/// </summary>
		public virtual ulong Size => (ulong)D.Pairs().Count;

		/// <summary>SQLite writes each change at once: nothing is held back to flush.</summary>
		public virtual void Flush() { }
		public virtual void Flush(bool inFlushTables) { }

		public virtual bool IsBetween(IVTable inTableA, IVTable inTableB) => D.IsBetween(Wrap.Of(inTableA), Wrap.Of(inTableB));

		public virtual IVTable Table(uint inIndex) =>
			inIndex == 1 ? Wrap.Table(D.Left) : inIndex == 2 ? Wrap.Table(D.Right) : throw new VException(VStatus.kNotFound, "A link has branches 1 and 2 only");

		/// <summary>inKeys holds the left and the right RecID.</summary>
		public virtual bool IsLinked(uint[] inKeys) => D.Pairs().Any(p => p.Key == inKeys[0] && p.Value == inKeys[1]);

		public virtual uint CountLinked(uint inRecID, IVTable inTableA, IVTable inTableB) => CountLinked(inRecID, inTableA, inTableB, EVRecursionDirection.kFromParentToChild);
		public virtual uint CountLinked(uint inRecID, IVTable inTableA, IVTable inTableB, EVRecursionDirection inRecursionDirection) =>
			(uint)D.Linked(inRecID, Wrap.Of(inTableA), inRecursionDirection).Count;

		public virtual IVArraySet FindLinked(uint inRecID, IVTable inTableA, IVTable inTableB) => FindLinked(inRecID, inTableA, inTableB, EVRecursionDirection.kFromParentToChild);
		public virtual IVArraySet FindLinked(uint inRecID, IVTable inTableA, IVTable inTableB, EVRecursionDirection inRecursionDirection) =>
			Wrap.ArraySet(new SetData(false, D.Linked(inRecID, Wrap.Of(inTableA), inRecursionDirection)));

		public virtual IVBitSet FindLinkedAsBitSet(IVSet inSet, IVTable inTableA, IVTable inTableB) => FindLinkedAsBitSet(inSet, inTableA, inTableB, EVRecursionDirection.kFromParentToChild);
		public virtual IVBitSet FindLinkedAsBitSet(IVSet inSet, IVTable inTableA, IVTable inTableB, EVRecursionDirection inRecursionDirection) =>
			Wrap.BitSet(new SetData(true, D.LinkedToSet(Wrap.Of(inSet).Items, Wrap.Of(inTableA), inRecursionDirection)));

		public virtual IVArraySet FindExclusivelyLinked(uint inRecID, IVTable inTableA, IVTable inTableB) =>
			FindExclusivelyLinked(inRecID, inTableA, inTableB, EVRecursionDirection.kFromParentToChild);
		public virtual IVArraySet FindExclusivelyLinked(uint inRecID, IVTable inTableA, IVTable inTableB, EVRecursionDirection inRecursionDirection) =>
			Wrap.ArraySet(new SetData(false, D.Exclusively(inRecID, Wrap.Of(inTableA), inRecursionDirection)));

		public virtual IVBitSet FindAllLinked(IVTable inTableA, IVTable inTableB) => FindAllLinked(inTableA, inTableB, EVRecursionDirection.kFromParentToChild);
		public virtual IVBitSet FindAllLinked(IVTable inTableA, IVTable inTableB, EVRecursionDirection inRecursionDirection)
		{
			TableData a = Wrap.Of(inTableA);
			// The search starts from every record ID of table A, not from a selection.
			return Wrap.BitSet(new SetData(true, D.LinkedToSet(a.AllIds(), a, inRecursionDirection)));
		}

		/// <summary>
		/// inKeys[0] is the left RecID and inKeys[1] is the right one. An array shorter than two
		/// throws IndexOutOfRangeException.
		/// </summary>
		public virtual void LinkRecords(uint[] inKeys) => D.Link(inKeys[0], inKeys[1]);
		public virtual void UnlinkRecords(uint[] inKeys) => D.Unlink(inKeys[0], inKeys[1]);
		public virtual void UnlinkRecords(uint inRecID, IVTable inTableA) => UnlinkRecords(inRecID, inTableA, EVRecursionDirection.kFromParentToChild);
		public virtual void UnlinkRecords(uint inRecID, IVTable inTableA, EVRecursionDirection inRecursionDirection) =>
			D.UnlinkAll(inRecID, Wrap.Of(inTableA), inRecursionDirection);

		public virtual void DeleteLinkedRecords(uint inRecID, IVTable inTableA) => DeleteLinkedRecords(inRecID, inTableA, EVRecursionDirection.kFromParentToChild);
		public virtual void DeleteLinkedRecords(uint inRecID, IVTable inTableA, EVRecursionDirection inRecursionDirection)
		{
			TableData a = Wrap.Of(inTableA);
			// The IDs are gathered before any deletion. They are then deleted from the opposite
			// table: Right when A is Left, else Left. For a link from a table to itself, both
			// sides are the same table.
			var linked = D.Linked(inRecID, a, inRecursionDirection);
			(a == D.Left && (a != D.Right || inRecursionDirection == EVRecursionDirection.kFromParentToChild) ? D.Right : D.Left).DeleteIds(linked);
		}

		public virtual void DeleteAllLinkedRecords(IVTable inTableA) => DeleteAllLinkedRecords(inTableA, EVRecursionDirection.kFromParentToChild);
		public virtual void DeleteAllLinkedRecords(IVTable inTableA, EVRecursionDirection inRecursionDirection)
		{
			TableData a = Wrap.Of(inTableA);
			// This follows the same side rule as DeleteLinkedRecords, but starts from every record
			// of A.
			var linked = D.LinkedToSet(a.AllIds(), a, inRecursionDirection);
			(a == D.Left && (a != D.Right || inRecursionDirection == EVRecursionDirection.kFromParentToChild) ? D.Right : D.Left).DeleteIds(linked);
		}
	}

	public partial class VLink2
	{
		public virtual EVLinkType LeftType => D.LeftType;
		public virtual EVLinkType RightType => D.RightType;

		/// <summary>Adds the pairs of one or two source links to this link.</summary>
		public virtual void CopyLinksFrom(IVLink2 inSourceLink1, IVLink2 inSourceLink2)
		{
			// inSourceLink1 is required and inSourceLink2 may be null.
			D.CopyFrom(Wrap.Of(inSourceLink1));
			if (inSourceLink2 != null) D.CopyFrom(Wrap.Of(inSourceLink2));
		}

		public virtual void CopyLinksTo(IVLink2 inDestinationLink1, IVLink2 inDestinationLink2)
		{
			// Either destination may be null, and both destinations receive the same pairs from
			// this link.
			if (inDestinationLink1 != null) Wrap.Of(inDestinationLink1).CopyFrom(D);
			if (inDestinationLink2 != null) Wrap.Of(inDestinationLink2).CopyFrom(D);
		}
	}
}
