/*
 * Declares a link between tables: its identity, size and delete and update rules, calls that count
 * or find records linked through it, and calls that link, unlink or delete linked records. The
 * count, find and delete calls each have an overload that adds an EVRecursionDirection. IVLink2
 * adds typed link ends and copying of links between link objects. The hidden region hands out and
 * replaces the native link pointer, and its setter also takes a registration flag.
 */
using System;
using FBL;
using System.Runtime.InteropServices;

namespace V4NET
{
	/// <summary>
	/// Summary description for Link.
	/// </summary>
	/// 
	public unsafe interface IVLink : IDisposable
	{
		int ID { get;}
		bool IsTemporary { [return:MarshalAs(UnmanagedType.U1)] get;}

		ushort BranchCount { get;}

		string Name { get; set;}

		EVOnDelete OnDelete { get; set;}
		EVOnUpdate OnUpdate { get; set;}

		IVTable Owner { get; set; }

		EVLinkKind Kind { get; }
		ulong Size { get; }

		void Flush();
		void Flush([MarshalAs(UnmanagedType.U1)] bool inFlushTables);

		[return:MarshalAs(UnmanagedType.U1)] 
		bool IsBetween(IVTable inTableA, IVTable inTableB);
		IVTable Table(uint inIndex);

		[return:MarshalAs(UnmanagedType.U1)] 
		bool IsLinked(uint[]  inKeys);

		uint CountLinked(uint inRecID, IVTable inTableA, IVTable inTableB);
		uint CountLinked(uint inRecID, IVTable inTableA, IVTable inTableB, EVRecursionDirection inRecursionDirection);

		IVArraySet FindLinked(uint inRecID, IVTable inTableA, IVTable inTableB);
		IVArraySet FindLinked(uint inRecID, IVTable inTableA, IVTable inTableB, EVRecursionDirection inRecursionDirection);

		IVBitSet FindLinkedAsBitSet(IVSet inSet, IVTable inTableA, IVTable inTableB);
		IVBitSet FindLinkedAsBitSet(IVSet inSet, IVTable inTableA, IVTable inTableB, EVRecursionDirection inRecursionDirection);

		IVArraySet FindExclusivelyLinked(uint inRecID, IVTable inTableA, IVTable inTableB);
		IVArraySet FindExclusivelyLinked(uint inRecID, IVTable inTableA, IVTable inTableB, EVRecursionDirection inRecursionDirection);


		IVBitSet FindAllLinked(IVTable inTableA, IVTable inTableB);
		IVBitSet FindAllLinked(IVTable inTableA, IVTable inTableB, EVRecursionDirection inRecursionDirection);

		/// <summary>
		/// LinkRecords, IsLinked and the array form of UnlinkRecords take record IDs as a uint
		/// array, while the other record calls take a single inRecID alongside a table.
		/// </summary>
		void LinkRecords(uint[] inKeys);

		void UnlinkRecords(uint inRecID, IVTable inTableA);
		void UnlinkRecords(uint inRecID, IVTable inTableA, EVRecursionDirection inRecursionDirection);
		void UnlinkRecords(uint[] inKeys);

		void DeleteLinkedRecords(uint inRecID, IVTable inTableA);
		void DeleteLinkedRecords(uint inRecID, IVTable inTableA, EVRecursionDirection inRecursionDirection);
		void DeleteAllLinkedRecords(IVTable inTableA);
		void DeleteAllLinkedRecords(IVTable inTableA, EVRecursionDirection inRecursionDirection);

		#region Hidden interface
		unsafe fbl.I_Link * __getInternalPointer_Link();
		/// <summary>
		/// inBeRegistered is marshalled as one byte, like the other bool members of these
		/// interfaces.
		/// </summary>
		unsafe void __setInternalPointer_Link(fbl.I_Link * inLink, [MarshalAs(UnmanagedType.U1)]bool inBeRegistered);
		#endregion
	}

	/// <summary>
	/// IVLink2 only extends IDisposable, not IVLink, so an object must implement both to offer the
	/// full set of link calls.
	/// </summary>
	public unsafe interface IVLink2 : IDisposable
	{
		EVLinkType LeftType {get;}
		EVLinkType RightType {get;}

		void CopyLinksFrom(IVLink2 inSourceLink1);
		void CopyLinksFrom(IVLink2 inSourceLink1, IVLink2 inSourceLink2);
		void CopyLinksTo(IVLink2 inDestinationLink1, IVLink2 inDestinationLink2);
	}

}
