// Stands in for the native engine's own enums (cCONST_TV_*), the twins of the public CONST_TV_*
// enums that the wrapper casts to; members and values as in src/Enums.cs.
namespace RALVEVEX
{
	/// <summary>
	/// Most of these are declared empty, unlike the engine's enums, which name their members, so
	/// only numeric casts fill them.
	/// </summary>
	public enum cCONST_TV_ACTORMODE { }
	public enum cCONST_TV_ANGLE { }
	public enum cCONST_TV_ATTRACTORVELOCITYPOWER { }
	public enum cCONST_TV_BILLBOARDTYPE { }
	public enum cCONST_TV_BLENDEX { }
	public enum cCONST_TV_BLENDINGMODE { }
	public enum cCONST_TV_COLORKEY { TV_COLORKEY_NO = 0, }
	public enum cCONST_TV_CULLING { }
	public enum cCONST_TV_DEPTHBUFFERFORMAT { }
	public enum cCONST_TV_DETAILMAP_MODE { }
	public enum cCONST_TV_EMITTERSHAPE { }
	public enum cCONST_TV_EMITTERTYPE { }
	public enum cCONST_TV_FOG { }
	public enum cCONST_TV_FOGTYPE { }
	public enum cCONST_TV_IMAGEFORMAT { TV_IMAGE_BMP = 0, }
	public enum cCONST_TV_KEY { }
	public enum cCONST_TV_LANDSAVE { }
	public enum cCONST_TV_LANDSCAPE_AFFINE { }
	public enum cCONST_TV_LANDSCAPE_HEIGHTMAP { }
	public enum cCONST_TV_LANDSCAPE_HOLETYPE { }
	public enum cCONST_TV_LANDSCAPE_PRECISION { PRECISION_128 = 128, }
	public enum cCONST_TV_LIGHTINGMODE { LM_EXTREME = 0, }
	public enum cCONST_TV_LIGHTSHADOW { }
	public enum cCONST_TV_LIGHTTYPE { }
	public enum cCONST_TV_MULTISAMPLE_TYPE { }
	public enum cCONST_TV_NODETYPE { }
	public enum cCONST_TV_OBJECT_TYPE { }
	public enum cCONST_TV_PARTICLECHANGE { }
	public enum cCONST_TV_PATHTYPE { }
	public enum cCONST_TV_PHYSICSBODY_BOUNDING { }
	public enum cCONST_TV_PHYSICS_FRICTION { }
	public enum cCONST_TV_PHYSICS_SOLVER { }
	public enum cCONST_TV_PRIMITIVETYPE { }
	public enum cCONST_TV_RENDERSURFACEFORMAT { }
	public enum cCONST_TV_SHADERMODEL { }
	public enum cCONST_TV_TESTTYPE { }
	public enum cCONST_TV_TEXGENRESOLUTION { }
	public enum cCONST_TV_TEXTUREFILTER { }
	public enum cCONST_TV_TEXTUREMODE { }
	public enum cCONST_TV_TEXTUREPATHSTORAGE { }
	public enum cCONST_TV_TEXTURETYPE { TV_TEXTURETYPE_2D = 0, }
	public enum cCONST_TV_WATERMARKPLACE { }
}
