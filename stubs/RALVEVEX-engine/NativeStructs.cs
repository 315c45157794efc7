// Stands in for the native engine's plain data types (cTV_* structs, D3DX half float, Win32 and
// Direct3D handles) with the sizes and field offsets the wrapper writes at (see Module1.ClearLight).
using System.Runtime.InteropServices;

namespace RALVEVEX
{
	[StructLayout(LayoutKind.Sequential)] public struct cTV_3DVECTOR { public float x, y, z; }
	[StructLayout(LayoutKind.Sequential)] public struct cTV_COLOR { public float r, g, b, a; }
	[StructLayout(LayoutKind.Sequential)] public struct cTV_SVERTEX { public float x, y, z, nx, ny, nz, tu, tv; }
	/// <summary>96 bytes: position (0), direction (12), diffuse (24), ambient (40), specular (56), range and attenuation (72-83), attenuation vector (84).</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct cTV_LIGHT
	{
		public cTV_3DVECTOR position, direction;
		public cTV_COLOR diffuse, ambient, specular;
		public float range, falloff, theta;
		public cTV_3DVECTOR attenuation;
	}
	/// <summary>The native twin of TV_COLLISIONRESULT: normal (0), impact (12), then the scalar fields.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct cTV_COLLISIONRESULT
	{
		public cTV_3DVECTOR vCollisionNormal, vCollisionImpact;
		public float fDistance, fU, fV;
		public int iFaceindex, iGroupIndex, bHasCollided, eCollidedObjectType, iEntityID, iMeshID, iLandscapeID, iBoneID;
		public float fTexU, fTexV;
	}
	[StructLayout(LayoutKind.Sequential, Size = 2)] public struct D3DXFLOAT16 { public ushort value; }
	/// <summary>A window handle as the engine sees it: only its address is used.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 4)] public struct HWND__ { public int unused; }
	/// <summary>A Direct3D texture as the engine sees it: only its address is used.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 4)] public struct IDirect3DBaseTexture9 { public int unused; }
}
