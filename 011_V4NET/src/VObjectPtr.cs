/*
 * Makes a field that also acts as a link. The class derives from VField but implements IVLink and
 * IVLink2 by forwarding every member except the constructor and Dispose to a VLink2 held in
 * mpVNETLink. The constructor leaves that reference null, so until it is assigned, any forwarding
 * member without a null check throws NullReferenceException. Only LinkRecords(uint[]) and the
 * UnlinkRecords overloads taking a key array or a record ID and table skip the call when it is
 * null. Overloads that omit a recursion direction either pass kFromParentToChild or call the
 * link's own shorter overload.
 */
using System;
using fbl;
using fbl.vsql;
using System.Runtime.InteropServices;

namespace V4NET
{
	unsafe public partial class VObjectPtr : VField, IVLink, IVLink2, IVObjectPtr
	{
		/// <summary>
		/// The VLink2 that does the link work. Dispose neither disposes nor clears it.
		/// </summary>
		protected VLink2 mpVNETLink;

		//---------------------------------------------------------------------------
		//   VObjectPtr
		//---------------------------------------------------------------------------
		public VObjectPtr()
		{
			// Starts null, and most forwarding members need it set before use.
			mpVNETLink = null;
		}//VObjectPtr

		//------------------------------------------------------------------------ 
		//   Dispose
		//------------------------------------------------------------------------ 
		public override void Dispose()
		{
		}//Dispose

		//------------------------------------------------------------------------
		//   ID
		//------------------------------------------------------------------------
		public override int ID
		{
			// Overrides the VField ID so that it reports the ID of the wrapped link.
			get
			{
				return mpVNETLink.ID;
			}
		}

		//------------------------------------------------------------------------
		//   IsTemporary
		//------------------------------------------------------------------------
		public virtual bool IsTemporary
		{
			// MarshalAs U1 makes the bool cross as one byte.
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return mpVNETLink.IsTemporary;
			}
		}

		//------------------------------------------------------------------------
		//   BranchCount
		//------------------------------------------------------------------------
		public virtual UInt16 BranchCount
		{
			get
			{
				return mpVNETLink.BranchCount;
			}
		}

		//------------------------------------------------------------------------
		//   Name
		//------------------------------------------------------------------------
		public override string Name
		{
			// Both the getter and the setter go to the link and replace the VField Name, so this
			// object's name is the link's name.
			get
			{
				return mpVNETLink.Name;
			}
			set
			{
				mpVNETLink.Name = value; ;
			}
		}

		//------------------------------------------------------------------------
		//   OnDelete
		//------------------------------------------------------------------------
		public virtual EVOnDelete OnDelete
		{
			// Read from and written to the link, with no copy kept in this field.
			get
			{
				return mpVNETLink.OnDelete;
			}
			set
			{
				mpVNETLink.OnDelete = value;
			}
		}

		//------------------------------------------------------------------------
		//   OnUpdate
		//------------------------------------------------------------------------
		public virtual EVOnUpdate OnUpdate
		{
			// Like OnDelete, this lives only on the wrapped link.
			get
			{
				return mpVNETLink.OnUpdate;
			}
			set
			{
				mpVNETLink.OnUpdate = value;
			}
		}

		//------------------------------------------------------------------------
		//   Owner
		//------------------------------------------------------------------------
		public virtual IVTable Owner
		{
			get
			{
				// The owning table is read from and set on the link, not stored here.
				return mpVNETLink.Owner;
			}
			set
			{
				mpVNETLink.Owner = value;
			}
		}

		//------------------------------------------------------------------------
		//   Kind
		//------------------------------------------------------------------------
		public virtual EVLinkKind Kind
		{
			get
			{
				return mpVNETLink.Kind;
			}
		}

		//------------------------------------------------------------------------
		//   Size
		//------------------------------------------------------------------------
		public virtual UInt64 Size
		{
			get
			{
				return mpVNETLink.Size;
			}
		}

		//------------------------------------------------------------------------
		//   Flush
		//------------------------------------------------------------------------
		public virtual void Flush()
		{
			// The parameterless Flush also flushes tables by passing true.
			mpVNETLink.Flush(true);
		}

		public virtual void Flush([MarshalAs(UnmanagedType.U1)] bool inFlushTables)
		{
			mpVNETLink.Flush(inFlushTables);
		}

		//------------------------------------------------------------------------
		//   IsBetween
		//------------------------------------------------------------------------
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool IsBetween(IVTable inTableA, IVTable inTableB)
		{
			// Forwards both tables unchanged, in the given order.
			return mpVNETLink.IsBetween(inTableA, inTableB);
		}

		//------------------------------------------------------------------------
		//   Table
		//------------------------------------------------------------------------
		public virtual IVTable Table(uint inIndex)
		{
			// The index is passed on unchecked.
			return mpVNETLink.Table(inIndex);
		}
		//------------------------------------------------------------------------ 
		//   IsLinked
		//------------------------------------------------------------------------ 
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool IsLinked(uint[] inKeys)
		{
			// The key array is forwarded as given, null included.
			return mpVNETLink.IsLinked(inKeys);
		}//IsLinked

		//------------------------------------------------------------------------
		//   CountLinked
		//------------------------------------------------------------------------
		public virtual uint CountLinked(uint inRecID, IVTable inTableA, IVTable inTableB)
		{
			// Without a direction this calls the link's three-argument CountLinked, so the link
			// picks the default. FindLinkedAsBitSet is different because it fixes
			// kFromParentToChild here.
			return mpVNETLink.CountLinked(inRecID, inTableA, inTableB);
		}

		public virtual uint CountLinked(uint inRecID, IVTable inTableA, IVTable inTableB, EVRecursionDirection inRecursionDirection)
		{
			return mpVNETLink.CountLinked(inRecID, inTableA, inTableB, inRecursionDirection);
		}

		//------------------------------------------------------------------------
		//   FindLinked
		//------------------------------------------------------------------------
		public virtual IVArraySet FindLinked(uint inRecID, IVTable inTableA, IVTable inTableB)
		{
			// Like CountLinked, this leaves the default direction to the link's three-argument
			// overload.
			return mpVNETLink.FindLinked(inRecID, inTableA, inTableB);
		}

		public virtual IVArraySet FindLinked(uint inRecID, IVTable inTableA, IVTable inTableB, EVRecursionDirection inRecursionDirection)
		{
			return mpVNETLink.FindLinked(inRecID, inTableA, inTableB, inRecursionDirection);
		}

		//------------------------------------------------------------------------
		//   FindLinkedAsBitSet
		//------------------------------------------------------------------------
		public virtual IVBitSet FindLinkedAsBitSet(IVSet inSet, IVTable inTableA, IVTable inTableB)
		{
			// Fixes the direction to kFromParentToChild instead of using a shorter link overload.
			return mpVNETLink.FindLinkedAsBitSet(inSet, inTableA, inTableB, EVRecursionDirection.kFromParentToChild);
		}

		public virtual IVBitSet FindLinkedAsBitSet(IVSet inSet, IVTable inTableA, IVTable inTableB, EVRecursionDirection inRecursionDirection)
		{
			return mpVNETLink.FindLinkedAsBitSet(inSet, inTableA, inTableB, inRecursionDirection);
		}

		//------------------------------------------------------------------------
		//   FindExclusivelyLinked
		//------------------------------------------------------------------------
		public virtual IVArraySet FindExclusivelyLinked(uint inRecID, IVTable inTableA, IVTable inTableB)
		{
			// Supplies kFromParentToChild explicitly, as FindLinkedAsBitSet does.
			return mpVNETLink.FindExclusivelyLinked(inRecID, inTableA, inTableB, EVRecursionDirection.kFromParentToChild);
		}

		public virtual IVArraySet FindExclusivelyLinked(uint inRecID, IVTable inTableA, IVTable inTableB, EVRecursionDirection inRecursionDirection)
		{
			return mpVNETLink.FindExclusivelyLinked(inRecID, inTableA, inTableB, inRecursionDirection);
		}

		//------------------------------------------------------------------------
		//   FindAllLinked
		//------------------------------------------------------------------------
		public virtual IVBitSet FindAllLinked(IVTable inTableA, IVTable inTableB)
		{
			// Calls the link's two-argument form, so the default direction comes from the link.
			return mpVNETLink.FindAllLinked(inTableA, inTableB);
		}

		public virtual IVBitSet FindAllLinked(IVTable inTableA, IVTable inTableB, EVRecursionDirection inRecursionDirection)
		{
			return mpVNETLink.FindAllLinked(inTableA, inTableB, inRecursionDirection);
		}

		//------------------------------------------------------------------------
		//   LinkRecords
		//------------------------------------------------------------------------
		public virtual void LinkRecords(uint inLeft, uint inRight)
		{
			// Packs the two record IDs into a two-element key array, left first; for example,
			// LinkRecords(5, 9) forwards { 5, 9 }. Unlike the array overload, this one does not
			// check mpVNETLink for null.
			mpVNETLink.LinkRecords(new uint[] { inLeft, inRight });
		}

		public virtual void LinkRecords(uint[] inKeys)
		{
			// Without a link the call does nothing.
			if (mpVNETLink != null)
				mpVNETLink.LinkRecords(inKeys);
		}

		//------------------------------------------------------------------------
		//   UnlinkRecords
		//------------------------------------------------------------------------
		public virtual void UnlinkRecords(uint inLeft, uint inRight)
		{
			// Uses the same packing as LinkRecords(left, right): UnlinkRecords(5, 9) passes { 5, 9
			// }, with no null check on the link.
			mpVNETLink.UnlinkRecords(new uint[] { inLeft, inRight });
		}

		public virtual void UnlinkRecords(uint inRecID, IVTable inTableA)
		{
			// Fills in kFromParentToChild and skips the call when there is no link.
			if (mpVNETLink != null)
				mpVNETLink.UnlinkRecords(inRecID, inTableA, EVRecursionDirection.kFromParentToChild);
		}

		public virtual void UnlinkRecords(uint inRecID, IVTable inTableA, EVRecursionDirection inRecursionDirection)
		{
			if (mpVNETLink != null)
				mpVNETLink.UnlinkRecords(inRecID, inTableA, inRecursionDirection);
		}

		public virtual void UnlinkRecords(uint[] inKeys)
		{
			// Skips the call when no link is set, like the other key-array and record overloads.
			if (mpVNETLink != null)
				mpVNETLink.UnlinkRecords(inKeys);
		}

		//------------------------------------------------------------------------
		//   DeleteLinkedRecords
		//------------------------------------------------------------------------
		public virtual void DeleteLinkedRecords(uint inRecID, IVTable inTableA)
		{
			// The default direction is kFromParentToChild. There is no null check, so calling this
			// before mpVNETLink is set throws.
			mpVNETLink.DeleteLinkedRecords(inRecID, inTableA, EVRecursionDirection.kFromParentToChild);
		}

		public virtual void DeleteLinkedRecords(uint inRecID, IVTable inTableA,
												EVRecursionDirection inRecursionDirection)
		{
			mpVNETLink.DeleteLinkedRecords(inRecID, inTableA, inRecursionDirection);
		}

		//------------------------------------------------------------------------
		//   DeleteAllLinkedRecords
		//------------------------------------------------------------------------
		public virtual void DeleteAllLinkedRecords(IVTable inTableA)
		{
			// Defaults to kFromParentToChild with no null check, as DeleteLinkedRecords does.
			mpVNETLink.DeleteAllLinkedRecords(inTableA, EVRecursionDirection.kFromParentToChild);
		}

		public virtual void DeleteAllLinkedRecords(IVTable inTableA, EVRecursionDirection inRecursionDirection)
		{
			mpVNETLink.DeleteAllLinkedRecords(inTableA, inRecursionDirection);
		}

		//------------------------------------------------------------------------
		//   __getInternalPointer_Link
		//------------------------------------------------------------------------
		public virtual unsafe I_Link *__getInternalPointer_Link()
		{
			// Returns the native pointer held by the wrapped VLink2, not one stored in this field.
			return mpVNETLink.__getInternalPointer_Link();
		}

		public virtual unsafe void __setInternalPointer_Link(I_Link *inLink, [MarshalAs(UnmanagedType.U1)] bool inBeRegistered)
		{
			// Replaces the native link inside the existing VLink2. mpVNETLink must already be set,
			// because this does not create one.
			mpVNETLink.__setInternalPointer_Link(inLink, inBeRegistered);
		}

		//------------------------------------------------------------------------
		//   LeftType
		//------------------------------------------------------------------------
		public virtual EVLinkType LeftType
		{
			get
			{
				// Both link side types come straight from the wrapped link.
				return mpVNETLink.LeftType;
			}
		}

		//------------------------------------------------------------------------
		//   RightType
		//------------------------------------------------------------------------
		public virtual EVLinkType RightType
		{
			get
			{
				return mpVNETLink.RightType;
			}
		}

		//------------------------------------------------------------------------
		//   CopyLinksFrom
		//------------------------------------------------------------------------
		public virtual void CopyLinksFrom(IVLink2 inSourceLink1)
		{
			// Calls the link's two-source form directly with null as the second source.
			mpVNETLink.CopyLinksFrom(inSourceLink1, null);
		}

		public virtual void CopyLinksFrom(IVLink2 inSourceLink1, IVLink2 inSourceLink2)
		{
			mpVNETLink.CopyLinksFrom(inSourceLink1, inSourceLink2);
		}

		//------------------------------------------------------------------------
		//   CopyLinksTo
		//------------------------------------------------------------------------
		public virtual void CopyLinksTo(IVLink2 inDestinationLink1, IVLink2 inDestinationLink2)
		{
			// Both destinations are passed as given, null included.
			mpVNETLink.CopyLinksTo(inDestinationLink1, inDestinationLink2);
		}

	}//VObjectPtr
}
