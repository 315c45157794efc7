/*
 * Wraps Marshal's HGlobal and CoTask calls so that each block allocated here is registered with
 * NativeAllocations and is unregistered just before it is freed. The two ANSI readers only copy
 * native text into managed strings and register nothing.
 */
using System;
using System.Runtime.InteropServices;

namespace Support
{
	internal class NativeMemory
	{
		public static string ReadAnsiString(IntPtr pointer, int length)
		{
			return Marshal.PtrToStringAnsi(pointer, length);
		}

		public static string ReadAnsiString(IntPtr pointer)
		{
			return Marshal.PtrToStringAnsi(pointer);
		}

		internal static IntPtr AllocAnsiString(string value)
		{
			IntPtr intPtr = Marshal.StringToHGlobalAnsi(value);
			NativeAllocations.Register(intPtr);
			return intPtr;
		}

		internal static IntPtr AllocGlobal(int size)
		{
			IntPtr intPtr = Marshal.AllocHGlobal(size);
			NativeAllocations.Register(intPtr);
			return intPtr;
		}

		/// <summary>
		/// Use this only for blocks from AllocGlobal or AllocAnsiString; CoTask blocks go to
		/// FreeCoTask instead.
		/// </summary>
		internal static void FreeGlobal(IntPtr pointer)
		{
			NativeAllocations.Unregister(pointer);
			Marshal.FreeHGlobal(pointer);
		}

		internal static IntPtr AllocCoTask(int size)
		{
			IntPtr intPtr = Marshal.AllocCoTaskMem(size);
			NativeAllocations.Register(intPtr);
			return intPtr;
		}

		internal static void FreeCoTask(IntPtr pointer)
		{
			NativeAllocations.Unregister(pointer);
			Marshal.FreeCoTaskMem(pointer);
		}
	}
}
