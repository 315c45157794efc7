/*
 * Holds VProject's native I_VProject pointer, the shorter MakeNewReport overloads and a combined
 * finalize-suppressing dispose. Each shorter overload fills in any omitted arguments with
 * client-side location, read-only lock, forward-only direction and null binds. It then forwards to
 * the seven-argument overload for the same key type, either a report name string or a uint report
 * index. All the overloads are virtual, so a subclass that overrides the seven-argument form
 * changes what every shorter form does.
 */
using System;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using fbl;
using fbl.vsql;
using V4NET;

namespace V4NET
{
	public partial class VProject : IVProject, IDisposable
	{
		unsafe private I_VProject* mpProject;
		public virtual IVReport MakeNewReport(string inReportName, IVDatabase inDataSource, string inQuery)
		{
			// Example: MakeNewReport("r", db, q) becomes MakeNewReport("r", db, q, kClientSide,
			// kReadOnly, kForwardOnly, null).
			return this.MakeNewReport(inReportName, inDataSource, inQuery, EVCursorLocation.kClientSide, EVLockType.kReadOnly, EVCursorDirection.kForwardOnly, null);
		}

		public virtual IVReport MakeNewReport(string inReportName, IVDatabase inDataSource, string inQuery, EVCursorLocation inCursorLocation)
		{
			// Only the cursor location comes from the caller here; lock type and direction still
			// fall back to kReadOnly and kForwardOnly.
			return this.MakeNewReport(inReportName, inDataSource, inQuery, inCursorLocation, EVLockType.kReadOnly, EVCursorDirection.kForwardOnly, null);
		}

		public virtual IVReport MakeNewReport(string inReportName, IVDatabase inDataSource, string inQuery, EVCursorLocation inCursorLocation, EVLockType inLockType)
		{
			return this.MakeNewReport(inReportName, inDataSource, inQuery, inCursorLocation, inLockType, EVCursorDirection.kForwardOnly, null);
		}

		public virtual IVReport MakeNewReport(string inReportName, IVDatabase inDataSource, string inQuery, EVCursorLocation inCursorLocation, EVLockType inLockType, EVCursorDirection inDirection)
		{
			// The six-argument form only adds null binds, so passing binds means calling the
			// seven-argument overload directly.
			return this.MakeNewReport(inReportName, inDataSource, inQuery, inCursorLocation, inLockType, inDirection, null);
		}

		public virtual IVReport MakeNewReport(uint inReportIndex, IVDatabase inDataSource, string inQuery)
		{
			// Index-based overloads use the same defaults as the name-based ones, so a report
			// chosen by uint index gets the same cursor settings.
			return this.MakeNewReport(inReportIndex, inDataSource, inQuery, EVCursorLocation.kClientSide, EVLockType.kReadOnly, EVCursorDirection.kForwardOnly, null);
		}

		public virtual IVReport MakeNewReport(uint inReportIndex, IVDatabase inDataSource, string inQuery, EVCursorLocation inCursorLocation)
		{
			return this.MakeNewReport(inReportIndex, inDataSource, inQuery, inCursorLocation, EVLockType.kReadOnly, EVCursorDirection.kForwardOnly, null);
		}

		public virtual IVReport MakeNewReport(uint inReportIndex, IVDatabase inDataSource, string inQuery, EVCursorLocation inCursorLocation, EVLockType inLockType)
		{
			return this.MakeNewReport(inReportIndex, inDataSource, inQuery, inCursorLocation, inLockType, EVCursorDirection.kForwardOnly, null);
		}

		public virtual IVReport MakeNewReport(uint inReportIndex, IVDatabase inDataSource, string inQuery, EVCursorLocation inCursorLocation, EVLockType inLockType, EVCursorDirection inDirection)
		{
			return this.MakeNewReport(inReportIndex, inDataSource, inQuery, inCursorLocation, inLockType, inDirection, null);
		}


		/// <summary>
		/// Finalization is suppressed first, so the runtime will not run this object's finalizer
		/// after Dispose has run here.
		/// </summary>
		public void SuppressFinalizeAndDispose()
		{
			System.GC.SuppressFinalize(this);
			// Dispose is called after the finalizer has been suppressed, so this object's
			// finalizer will not run even if Dispose throws.
			this.Dispose();
		}
	}
}
