// Stands in for the C runtime and C++/CLI start-up support that the mixed-mode engine module links
// in (operator new/delete, str*/wcs*, the at-exit lists, the module's start-up flags and lock).
// Module1's start-up code that uses these is not called by any wrapper; @new/delete and the string
// functions are, and they really allocate, copy and free.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace RALVEVEX
{
	/// <summary>Per-module start-up state of the C runtime.</summary>
	internal enum __enative_startup_state { __uninitialized, __initializing, __initialized }

	/// <summary>The C++/CLI module support types the start-up code names.</summary>
	internal static class CrtImplementationDetails
	{
		[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct LanguageSupport { int handle; }
		internal static class Progress { internal enum State { NotStarted, Started, Finished } }
		internal sealed class ThisModule { }
	}

	/// <summary>A gcroot slot: four bytes holding a GCHandle.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct GcRoot { int handle; }

	internal partial class Module1
	{
		static readonly HashSet<IntPtr> heap = new HashSet<IntPtr>();

		/// <summary>Native operator new: zeroed memory that delete frees.</summary>
		internal unsafe static void* @new(uint size)
		{
			IntPtr p = Marshal.AllocHGlobal((int)Math.Max(size, 1u));
			byte* b = (byte*)p;
			for (uint i = 0; i < size; i++) b[i] = 0;
			lock (heap) heap.Add(p);
			return (void*)p;
		}

		/// <summary>Native operator delete: frees what @new gave and ignores null; the object's
		/// engine state goes with it.</summary>
		internal unsafe static void delete(void* p)
		{
			if (p == null) return;
			bool mine;
			lock (heap) mine = heap.Remove((IntPtr)p);
			NativeState.Forget(p);
			if (mine) Marshal.FreeHGlobal((IntPtr)p);
		}

		internal unsafe static void Delete(void* p) { delete(p); }

		internal unsafe static uint strlen(sbyte* s) { uint n = 0; while (s[n] != 0) n++; return n; }
		internal unsafe static sbyte* strcpy(sbyte* d, sbyte* s) { uint i = 0; do d[i] = s[i]; while (s[i++] != 0); return d; }
		internal unsafe static uint wcslen(char* s) { uint n = 0; while (s[n] != 0) n++; return n; }
		internal unsafe static char* wcscpy(char* d, char* s) { uint i = 0; do d[i] = s[i]; while (s[i++] != 0); return d; }

		// C runtime start-up and exit state
		internal static uint __native_dllmain_reason = uint.MaxValue;
		internal static uint __native_vcclrit_reason = uint.MaxValue;
		internal static __enative_startup_state __native_startup_state;
		internal unsafe static delegate*<void>* __onexitbegin_app_domain, __onexitend_app_domain, __onexitbegin_m, __onexitend_m;
		internal static uint __exit_list_size_app_domain, __exit_list_size_m;
		internal static int uninitialized, initialized, initializeCount, lockRefCount;
		internal static bool defaultDomainInitialized, uninitializationNeeded, nativeInitialized, isDefaultDomain, adg;
		internal static CrtImplementationDetails.Progress.State acf, ack, acp, acs;
		internal unsafe static void* lockHandle;
		static object lockObject;
		static readonly List<Action> exitCallbacks = new List<Action>();

		internal unsafe static void* _encode_pointer(void* p) { return p; }
		internal static void _cexit() { }
		internal static void _app_exit_callback() { _exit_callback(); }
		internal static void _exit_callback() { lock (exitCallbacks) { foreach (Action a in exitCallbacks) a(); exitCallbacks.Clear(); } }
		/// <summary>Whether the module runs in the default domain (first start-up branch).</summary>
		internal static bool aep() { return AppDomain.CurrentDomain.IsDefaultAppDomain(); }
		/// <summary>Whether the module runs in another domain (second start-up branch).</summary>
		internal static bool aeq() { return !AppDomain.CurrentDomain.IsDefaultAppDomain(); }
		internal static void InitializeDefaultDomain() { defaultDomainInitialized = true; }
		internal unsafe static void InitializeCore(CrtImplementationDetails.LanguageSupport* support) { initialized = 1; uninitializationNeeded = true; }
		internal static void afk() { __native_startup_state = __enative_startup_state.__uninitialized; }
		internal static void StoreLockObject(object value) { lockObject = value; }
		internal static object GetLockObject() { return lockObject; }
		internal static void ClearLockObject() { lockObject = null; }
		internal static void ThrowModuleLoadException(string message, Exception inner) { throw new TypeInitializationException(message, inner); }
		internal static void ThrowNestedModuleLoadException(Exception inner, Exception teardown) { throw new AggregateException(inner, teardown); }
		internal static void RegisterUnloadHandler(EventHandler handler) { AppDomain.CurrentDomain.DomainUnload += handler; }
	}
}
