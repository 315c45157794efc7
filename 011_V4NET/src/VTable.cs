/*
 * Managed table over a native I_Table pointer, which is null after the parameterless constructor.
 * The field-creation overloads here build no fields themselves: each one fills defaults and
 * forwards to a longer overload, some of them in a chain. The defaults are no flags (fNone), null
 * for a trailing string, false as the third argument of BLOB and picture fields, 0 for numeric
 * extras, and kCascade as the delete rule for object-pointer fields.
 */
using System;
using fbl;
using fbl.vsql;

namespace V4NET
{
	public partial class VTable : IVTable, System.IDisposable
	{
		unsafe private I_Table* mpTable;

		//---------------------------------------------------------------------------
		//   VTable
		//---------------------------------------------------------------------------
		unsafe public VTable()
		{
			mpTable = null;
		}//VTable

		//------------------------------------------------------------------------ 
		//   Dispose
		//------------------------------------------------------------------------ 
		public virtual void Dispose()
		{
		}//Dispose

		//------------------------------------------------------------------------
		//   CreateStringField
		//------------------------------------------------------------------------
		public virtual IVField CreateStringField(string inName, int inMaxLength)
		{
			// For example, CreateStringField("Name", 40) forwards ("Name", 40, fNone, null).
			return CreateStringField(inName, inMaxLength, EVFlag.fNone, null);
		}

		public virtual IVField CreateStringField(string inName, int inMaxLength, EVFlag inFlags)
		{
			return CreateStringField(inName, inMaxLength, inFlags, null);
		}

		//------------------------------------------------------------------------
		//   CreateVarCharField
		//------------------------------------------------------------------------
		public virtual IVField CreateVarCharField(string inName, int inMaxLength)
		{
			// Uses the same defaults as CreateStringField: fNone, then null.
			return CreateVarCharField(inName, inMaxLength, EVFlag.fNone, null);
		}

		public virtual IVField CreateVarCharField(string inName, int inMaxLength, EVFlag inFlags)
		{
			return CreateVarCharField(inName, inMaxLength, inFlags, null);
		}

		//------------------------------------------------------------------------
		//   CreateBLOBField
		//------------------------------------------------------------------------
		public virtual IVField CreateBLOBField(string inName, uint inSegmentSize)
		{
			// The third argument is fixed to false.
			return CreateBLOBField(inName, inSegmentSize, false);
		}

		//------------------------------------------------------------------------
		//   CreatePictureField
		//------------------------------------------------------------------------
		public virtual IVField CreatePictureField(string inName, uint inSegmentSize)
		{
			// Mirrors CreateBLOBField and passes false as the third argument.
			return CreatePictureField(inName, inSegmentSize, false);
		}

		//------------------------------------------------------------------------
		//   CreateTextField
		//------------------------------------------------------------------------
		public virtual IVField CreateTextField(string inName, uint inSegmentSize)
		{
			// Uses fNone and null, as string fields do.
			return CreateTextField(inName, inSegmentSize, EVFlag.fNone, null);
		}

		public virtual IVField CreateTextField(string inName, uint inSegmentSize, EVFlag inFlags)
		{
			return CreateTextField(inName, inSegmentSize, inFlags, null);
		}


		//------------------------------------------------------------------------
		//   CreateObjectPtrField
		//------------------------------------------------------------------------
		public IVField CreateObjectPtrField(string inName, string inLinkName, IVTable inTarget)
		{
			// There are two families, one with a link name and one without. Both default the
			// delete rule to kCascade and the flags to fNone. The link-name overloads are not
			// virtual, so subclasses cannot override them, while the nameless ones can be
			// overridden.
			return CreateObjectPtrField(inName, inLinkName, inTarget, EVOnDelete.kCascade, EVFlag.fNone);
		}

		public virtual IVField CreateObjectPtrField(string inName, IVTable inTarget)
		{
			return CreateObjectPtrField(inName, inTarget, EVOnDelete.kCascade, EVFlag.fNone);
		}

		/// <summary>
		/// Keeps the caller's delete rule and adds fNone.
		/// </summary>
		public IVField CreateObjectPtrField(string inName, string inLinkName, IVTable inTarget, EVOnDelete inOnDeletion)
		{
			return CreateObjectPtrField(inName, inLinkName, inTarget, inOnDeletion, EVFlag.fNone);
		}

		public virtual IVField CreateObjectPtrField(string inName, IVTable inTarget, EVOnDelete inOnDeletion)
		{
			return CreateObjectPtrField(inName, inTarget, inOnDeletion, EVFlag.fNone);
		}

		//------------------------------------------------------------------------
		//   CreateFloatField
		//------------------------------------------------------------------------
		public virtual IVField CreateFloatField(string inName)
		{
			// Each CreateFloatField overload adds one default and calls the next.
			// CreateFloatField("x") goes to ("x", fNone), then ("x", fNone, null), then ("x",
			// fNone, null, 0), and finally ("x", fNone, null, 0, 0).
			return CreateFloatField(inName, EVFlag.fNone);
		}

		public virtual IVField CreateFloatField(string inName, EVFlag inFlags)
		{
			return CreateFloatField(inName, inFlags, null);
		}

		public virtual IVField CreateFloatField(string inName, EVFlag inFlags, string inMethod)
		{
			// Precision defaults to 0.
			return CreateFloatField(inName, inFlags, inMethod, 0);
		}

		public virtual IVField CreateFloatField(string inName, EVFlag inFlags, string inMethod, short inPrecision)
		{
			// This overload passes 0 as the fifth argument.
			return CreateFloatField(inName, inFlags, inMethod, inPrecision, 0);
		}

		//------------------------------------------------------------------------
		//   CreateDoubleField
		//------------------------------------------------------------------------
		public virtual IVField CreateDoubleField(string inName)
		{
			// Follows the same chain as CreateFloatField: fNone, then a null method, then
			// precision 0, then a final 0.
			return CreateDoubleField(inName, EVFlag.fNone);
		}

		public virtual IVField CreateDoubleField(string inName, EVFlag inFlags)
		{
			return CreateDoubleField(inName, inFlags, null);
		}

		public virtual IVField CreateDoubleField(string inName, EVFlag inFlags, string inMethod)
		{
			return CreateDoubleField(inName, inFlags, inMethod, 0);
		}

		public virtual IVField CreateDoubleField(string inName, EVFlag inFlags, string inMethod, short inPrecision)
		{
			return CreateDoubleField(inName, inFlags, inMethod, inPrecision, 0);
		}

		//------------------------------------------------------------------------ 
		//   __getInternalPointer
		//------------------------------------------------------------------------ 
		unsafe public virtual I_Table* __getInternalPointer()
		{
			// Returned as stored; after the parameterless constructor alone, this is null.
			return mpTable;
		}//__getInternalPointer
	}//VTable
}
