namespace RALVEVEX
{
	// The public enums of the engine API that the first commit lacks. Only the members the wrapper
	// names are given; their values are chosen here (the published values are not in the repo), and
	// the engine stand-in's cCONST_TV_* twins use the same values, so the wrapper's casts keep them.

	public enum CONST_TV_ACTORMODE { }
	public enum CONST_TV_ANGLE { }
	public enum CONST_TV_ATTRACTORVELOCITYPOWER { }
	public enum CONST_TV_BILLBOARDTYPE { }
	public enum CONST_TV_BLENDEX { }
	public enum CONST_TV_BLENDINGMODE { }
	public enum CONST_TV_COLORKEY { }
	public enum CONST_TV_CULLING { }
	public enum CONST_TV_DEPTHBUFFER { }
	public enum CONST_TV_DEPTHBUFFERFORMAT { }
	public enum CONST_TV_DETAILMAP_MODE { }
	public enum CONST_TV_EMITTERSHAPE { }
	public enum CONST_TV_EMITTERTYPE { }
	public enum CONST_TV_FOG { }
	public enum CONST_TV_FOGTYPE { }
	public enum CONST_TV_IMAGEFORMAT { TV_FILE_DDS = 0, }
	public enum CONST_TV_KEY { }
	public enum CONST_TV_LANDSAVE { }
	public enum CONST_TV_LANDSCAPE_AFFINE { }
	public enum CONST_TV_LANDSCAPE_HEIGHTMAP { }
	public enum CONST_TV_LANDSCAPE_HOLETYPE { }
	public enum CONST_TV_LANDSCAPE_PRECISION { PRECISION_128 = 128, }
	public enum CONST_TV_LIGHTINGMODE { }
	public enum CONST_TV_LIGHTSHADOW { }
	public enum CONST_TV_LIGHTTYPE { }
	public enum CONST_TV_MULTISAMPLE_TYPE { }
	public enum CONST_TV_NODETYPE { }
	public enum CONST_TV_OBJECT_TYPE { }
	public enum CONST_TV_PARTICLECHANGE { }
	public enum CONST_TV_PATHTYPE { }
	public enum CONST_TV_PHYSICSBODY_BOUNDING { BD_MESH = 0, }
	public enum CONST_TV_PHYSICS_FRICTION { }
	public enum CONST_TV_PHYSICS_SOLVER { }
	public enum CONST_TV_PRIMITIVETYPE { }
	public enum CONST_TV_RENDERMODE { }
	public enum CONST_TV_RENDERSURFACEFORMAT { TV_RENDERSURFACE_A8R8G8B8 = 0, TV_TEXTUREFORMAT_HDR_FLOAT16 = 1, }
	public enum CONST_TV_RENDERSURFACE_DEPTHBUFFERMODE { TV_RENDERSURFACE_EXTRADEPTHBUFFER = 0, }
	public enum CONST_TV_SHADEMODE { }
	public enum CONST_TV_SHADERMODEL { }
	public enum CONST_TV_TESTTYPE { TV_TESTTYPE_OBB = 0, }
	public enum CONST_TV_TEXGENRESOLUTION { }
	public enum CONST_TV_TEXTUREFILTER { }
}
namespace RALVEVEX
{
	/// <summary>A plane as TVGlobals.TVPlane builds it: normal (a, b, c) and distance d.</summary>
	public struct TV_PLANE
	{
		public TV_3DVECTOR Normal;
		public float Dist;
	}

	public struct TV_4DVECTOR
	{
		public float x, y, z, w;
	}
}
