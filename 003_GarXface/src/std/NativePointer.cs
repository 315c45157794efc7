/*
 * Declares an 8-byte sequential struct for a native pointer. Its static Assign method passes both
 * NativePointer pointers, in the same order, to pClSTL.AssignPtrToPtr.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using Microsoft.VisualC;
namespace std
{
	[StructLayout(LayoutKind.Sequential, Size=8)]
	[MiscellaneousBits(64), NativeCppClass]
	[DebugInfoInPDB]
	internal struct NativePointer
	{
		[SpecialName]
		public unsafe static void Assign(NativePointer* d, NativePointer* t)
		{
			pClSTL.AssignPtrToPtr(d, t);
		}
	}
}
