// Stands in for the native engine's object classes (CTV*) that the wrapper holds by pointer.
// Each native object here is 16 zeroed bytes from Module1.@new; the wrapper reads its index at the
// offset it uses (+4 for mesh and collision result, +0 for the others), so that is where it sits.
using System.Runtime.InteropServices;

namespace RALVEVEX
{
	[StructLayout(LayoutKind.Explicit, Size = 16)] public unsafe partial struct CTVAI { [FieldOffset(0)] public int index; internal void* Self() { fixed (CTVAI* p = &this) return p; } }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public unsafe partial struct CTVActor { [FieldOffset(0)] public int index; internal void* Self() { fixed (CTVActor* p = &this) return p; } }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public unsafe partial struct CTVAtmosphere { [FieldOffset(0)] public int index; internal void* Self() { fixed (CTVAtmosphere* p = &this) return p; } }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public unsafe partial struct CTVCamera { [FieldOffset(0)] public int index; internal void* Self() { fixed (CTVCamera* p = &this) return p; } }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public unsafe partial struct CTVCameraFactory { [FieldOffset(0)] public int index; internal void* Self() { fixed (CTVCameraFactory* p = &this) return p; } }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public unsafe partial struct CTVCollisionResult { [FieldOffset(4)] public int index; internal void* Self() { fixed (CTVCollisionResult* p = &this) return p; } }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public unsafe partial struct CTVDeviceInfo { [FieldOffset(0)] public int index; internal void* Self() { fixed (CTVDeviceInfo* p = &this) return p; } }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public unsafe partial struct CTVEngine { [FieldOffset(0)] public int iIndex; internal void* Self() { fixed (CTVEngine* p = &this) return p; } }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public unsafe partial struct CTVGameController { [FieldOffset(0)] public int iIndex; internal void* Self() { fixed (CTVGameController* p = &this) return p; } }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public unsafe partial struct CTVGameControllers { [FieldOffset(0)] public int iIndex; internal void* Self() { fixed (CTVGameControllers* p = &this) return p; } }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public unsafe partial struct CTVGlobals { [FieldOffset(0)] public int index; internal void* Self() { fixed (CTVGlobals* p = &this) return p; } }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public unsafe partial struct CTVGraphicEffect { [FieldOffset(0)] public int index; internal void* Self() { fixed (CTVGraphicEffect* p = &this) return p; } }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public unsafe partial struct CTVInputEngine { [FieldOffset(0)] public int index; internal void* Self() { fixed (CTVInputEngine* p = &this) return p; } }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public unsafe partial struct CTVInternalObjects { [FieldOffset(0)] public int index; internal void* Self() { fixed (CTVInternalObjects* p = &this) return p; } }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public unsafe partial struct CTVLandscape { [FieldOffset(0)] public int index; internal void* Self() { fixed (CTVLandscape* p = &this) return p; } }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public unsafe partial struct CTVLightEngine { [FieldOffset(0)] public int index; internal void* Self() { fixed (CTVLightEngine* p = &this) return p; } }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public unsafe partial struct CTVMaterialFactory { [FieldOffset(0)] public int index; internal void* Self() { fixed (CTVMaterialFactory* p = &this) return p; } }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public unsafe partial struct CTVMathLibrary { [FieldOffset(0)] public int index; internal void* Self() { fixed (CTVMathLibrary* p = &this) return p; } }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public unsafe partial struct CTVMesh { [FieldOffset(4)] public int index; internal void* Self() { fixed (CTVMesh* p = &this) return p; } }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public unsafe partial struct CTVMiniMesh { [FieldOffset(0)] public int index; internal void* Self() { fixed (CTVMiniMesh* p = &this) return p; } }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public unsafe partial struct CTVNode { [FieldOffset(0)] public int index; internal void* Self() { fixed (CTVNode* p = &this) return p; } }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public unsafe partial struct CTVPackage { [FieldOffset(0)] public int index; internal void* Self() { fixed (CTVPackage* p = &this) return p; } }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public unsafe partial struct CTVParticleSystem { [FieldOffset(0)] public int index; internal void* Self() { fixed (CTVParticleSystem* p = &this) return p; } }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public unsafe partial struct CTVPath { [FieldOffset(0)] public int index; internal void* Self() { fixed (CTVPath* p = &this) return p; } }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public unsafe partial struct CTVPhysics { [FieldOffset(0)] public int index; internal void* Self() { fixed (CTVPhysics* p = &this) return p; } }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public unsafe partial struct CTVRenderSurface { [FieldOffset(0)] public int index; internal void* Self() { fixed (CTVRenderSurface* p = &this) return p; } }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public unsafe partial struct CTVScene { [FieldOffset(0)] public int index; internal void* Self() { fixed (CTVScene* p = &this) return p; } }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public unsafe partial struct CTVScreen2DImmediate { [FieldOffset(0)] public int index; internal void* Self() { fixed (CTVScreen2DImmediate* p = &this) return p; } }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public unsafe partial struct CTVScreen2DText { [FieldOffset(0)] public int index; internal void* Self() { fixed (CTVScreen2DText* p = &this) return p; } }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public unsafe partial struct CTVShader { [FieldOffset(0)] public int index; internal void* Self() { fixed (CTVShader* p = &this) return p; } }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public unsafe partial struct CTVTextureFactory { [FieldOffset(0)] public int index; internal void* Self() { fixed (CTVTextureFactory* p = &this) return p; } }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public unsafe partial struct CTVViewport { [FieldOffset(0)] public int index; internal void* Self() { fixed (CTVViewport* p = &this) return p; } }
}
