/*
 * Keeps one shared stack of EventHandler callbacks and runs them when the current AppDomain raises
 * DomainUnload or ProcessExit. The static constructor creates the lock object before the single
 * instance, and that instance's private constructor subscribes SingletonDomainUnload to both
 * events. AddHandler pushes callbacks and SingletonDomainUnload walks the stack, both while
 * holding the same lock.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Security;
using System.Security.Permissions;
using System.Threading;

namespace CrtImplementationDetails
{
	internal class ModuleUninitializer : Stack	
	{
		[SecuritySafeCritical]
		internal void AddHandler(EventHandler handler)
		{
			bool gotLock = false;
			// Calling PrepareConstrainedRegions before the try puts the lock-releasing finally in
			// a constrained region; gotLock is set only if Enter takes the lock, so Exit runs only
			// when it was taken.
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
				Monitor.Enter(@lock, ref gotLock);
				// PrepareDelegate readies the handler for use in a constrained region before it is
				// stored.
				RuntimeHelpers.PrepareDelegate(handler);
				Push(handler);
			}
			finally
			{
				if (gotLock)
				{
					Monitor.Exit(@lock);
				}
			}
		}


		[SecurityCritical]
		static ModuleUninitializer()
		{
			@lock = new object();
			_ModuleUninitializer = new ModuleUninitializer();
		}

		static object @lock;
		internal static ModuleUninitializer _ModuleUninitializer;


		[SecuritySafeCritical]
		private ModuleUninitializer()
		{
			EventHandler handler = new EventHandler(SingletonDomainUnload);
			AppDomain.CurrentDomain.DomainUnload += handler;
			AppDomain.CurrentDomain.ProcessExit += handler;
		}

		[PrePrepareMethod, SecurityCritical]
		private void SingletonDomainUnload(object source, EventArgs arguments)
		{
			bool gotLock = false;
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
				Monitor.Enter(@lock, ref gotLock);
				// Enumerating a Stack yields the newest item first, so callbacks run in reverse
				// order of registration.
				IEnumerator enumerator = GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						((EventHandler)enumerator.Current)(source, arguments);
					}
				}
				finally
				{
					IDisposable disposable = enumerator as IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
				}
			}
			finally
			{
				if (gotLock)
				{
					Monitor.Exit(@lock);
				}
			}
		}	
	}

}
