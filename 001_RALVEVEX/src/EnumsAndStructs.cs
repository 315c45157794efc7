/*
 * Declares the enumerations and plain data structs shared by the rest of RALVEVEX; there are no
 * methods, only value definitions. Every struct uses sequential layout, so its fields stay in the
 * declared order when marshaled, and the order of fields must not be changed without changing
 * every consumer that depends on those offsets. Most structs are also marked Serializable.
 */
using System;
using System.Runtime.InteropServices;
namespace RALVEVEX
{
  #region ENUMERATIONS
  /// <summary>
  /// Values run 0 to 4 with no gaps, so the default value 0 is TV_TEXTUREMODE_16BITS.
  /// </summary>
  public enum CONST_TV_TEXTUREMODE
  {
    TV_TEXTUREMODE_16BITS = 0,
    TV_TEXTUREMODE_32BITS = 1,
    TV_TEXTUREMODE_COMPRESSED = 2,
    TV_TEXTUREMODE_BETTER = 3,
    TV_TEXTUREMODE_PALETTIZED8BITS = 4,
  }
  public enum CONST_TV_TEXTUREPATHSTORAGE
  {
    TV_TEXTURESTORAGE_PATHFILENAME = 0,
    TV_TEXTURESTORAGE_FILENAMEONLY = 1,
    TV_TEXTURESTORAGE_NAME = 2,
  }
  public enum CONST_TV_TEXTURETYPE
  {
    TV_TEXTURE_DIFFUSEMAP = 0,
    TV_TEXTURE_NORMALMAP = 1,
    TV_TEXTURE_CUBICMAP = 2,
    TV_TEXTURE_RENDERSURFACE = 3,
    TV_TEXTURE_CUBERENDERSURFACE = 4,
    TV_TEXTURE_VOLUMEMAP = 5,
    TV_TEXTURE_DUDVMAP = 6,
    TV_TEXTURE_BUMPMAP = 7,
  }
  public enum CONST_TV_TEXT_DIRECTION
  {
    /// <summary>
    /// Numbering starts at 1, so a zero-initialized field of this type matches no named member.
    /// </summary>
    TV_TEXT_DIRECTION_LEFTRIGHT = 1,
    TV_TEXT_DIRECTION_RIGHTLEFT = 2,
    TV_TEXT_DIRECTION_UPDOWN = 3,
    TV_TEXT_DIRECTION_DOWNUP = 4,
  }
  #region TILEMAP STUFFS
  /// <summary>
  /// Each member is a distinct power of two, so sides combine with bitwise OR; for example TOP |
  /// LEFT is 2 | 8 = 10. A value of 0 means no flag is set.
  /// </summary>
  [Flags]
  public enum CONST_TV_TILEMAP_COLLISION
  {
    TV_TILEMAP_COLLISION_TOP = 2,
    TV_TILEMAP_COLLISION_BOTTOM = 4,
    TV_TILEMAP_COLLISION_LEFT = 8,
    TV_TILEMAP_COLLISION_RIGHT = 16,
    TV_TILEMAP_COLLISION_TOPLEFT_BOTTOMRIGHT = 32,
    TV_TILEMAP_COLLISION_BOTTOMLEFT_TOPRIGHT = 64,
  }

  /// <summary>
  /// Four ints in sequential layout take 16 bytes per tile.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Sequential)]
  public struct TV_TILEMAP_TILE
  {
    public int PartId;
    public int Flip;
    public int Collision;
    public int User;
  }
  #endregion
  /// <summary>
  /// All three members share the value 530, so they compare equal and cannot appear as separate
  /// case labels in one switch.
  /// </summary>
  public enum CONST_TV_VERTEXTYPE
  {
    TV_NON_LIT_VERTEX = 530,
    TV_NORMAL_VERTEX = 530,
    TV_COLOR_VERTEX = 530,
  }
  public enum CONST_TV_WATERMARKPLACE
  {
    TV_WATERMARK_TOPLEFT = 0,
    TV_WATERMARK_BOTTOMRIGHT = 1,
    TV_WATERMARK_TOPRIGHT = 2,
    TV_WATERMARK_BOTTOMLEFT = 3,
  }
  #endregion

  #region STRUCTURES

  [Serializable]
  [StructLayout(LayoutKind.Sequential)]
  public struct TV_COLLISIONRESULT
  {
    public TV_3DVECTOR vCollisionNormal;
    public TV_3DVECTOR vCollisionImpact;
    public float fDistance;
    public float fU;
    public float fV;
    public int iFaceindex;
    public int iGroupIndex;
    /// <summary>
    /// Under default struct marshaling a Boolean field is a 4-byte value, not a single byte.
    /// </summary>
    public Boolean bHasCollided;
    public CONST_TV_OBJECT_TYPE eCollidedObjectType;
    public int iEntityID;
    public int iMeshID;
    public int iLandscapeID;
    public int iBoneID;
    public float fTexU;
    public float fTexV;
  }

  [Serializable]
  [StructLayout(LayoutKind.Sequential)]
  public struct TV_EVENT_PHYSICSCOLLISION
  {
    public TV_3DVECTOR vNormal;
    public TV_3DVECTOR vPosition;
    public float fNormalSpeed;
    public float fTangentSpeed;
    public float fForce;
    public int iBody1;
    public int iBody2;
    public int iMaterial1;
    public int iMaterial2;

  }

  /// <summary>
  /// Unlike TV_JOYSTATE2 this struct is not marked Serializable. Its twelve fields match the first
  /// twelve of TV_JOYSTATE2 in name and order, so they sit at the same offsets.
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
  public struct TV_JOYSTATE
  {
    public int x;
    public int Y;
    public int Z;
    public int RotationX;
    public int RotationY;
    public int rotationz;
    public int Slider0;
    public int Slider1;
    public int PointOfView0;
    public int PointOfView1;
    public int PointOfView2;
    public int PointOfView3;
  }

  [Serializable]
  [StructLayout(LayoutKind.Sequential)]
  public struct TV_JOYSTATE2
  {
    public int x;
    public int Y;
    public int Z;
    public int RotationX;
    public int RotationY;
    public int rotationz;
    public int Slider0;
    public int Slider1;
    public int PointOfView0;
    public int PointOfView1;
    public int PointOfView2;
    public int PointOfView3;

    /// <summary>
    /// Twenty-four more ints follow the shared prefix, giving 36 ints or 144 bytes in total.
    /// </summary>
    public int TorqueX;
    public int TorqueY;
    public int TorqueZ;
    public int ForceX;
    public int ForceY;
    public int ForceZ;
    public int AngularVelocityX;
    public int AngularVelocityY;
    public int AngularVelocityZ;
    public int vx;
    public int vy;
    public int vz;
    public int vslider0;
    public int vslider1;
    public int fslider0;
    public int fslider1;
    public int ax;
    public int ay;
    public int az;
    public int arx;
    public int ary;
    public int arz;
    public int aslider0;
    public int aslider1;
  }

  [Serializable]
  [StructLayout(LayoutKind.Sequential)]
  public struct TV_MODEFORMAT
  {
    public int Width;
    public int Height;
    public int Format;
  }

  [Serializable]
  [StructLayout(LayoutKind.Sequential)]
  public struct TV_PARTICLEEMITTER_KEYFRAME
  {
    /// <summary>
    /// Here fKey comes after the three vectors and the color; in TV_PARTICLE_KEYFRAME it is the
    /// first field.
    /// </summary>
    public TV_3DVECTOR vLocalPosition;
    public TV_3DVECTOR vMainDirection;
    public TV_3DVECTOR vGeneratorBoxSize;
    public TV_COLOR vDefaultColor;
    public float fKey;
    public float fSpeed;
    public float fGeneratorSphereRadius;
    public float fParticleLifeTime;
    public float fPower;

  }
  /// <summary>
  /// Not marked Serializable, unlike the emitter keyframe above.
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
  public struct TV_PARTICLE_KEYFRAME
  {
    public float fKey;
    /// <summary>
    /// Despite its f prefix, this field is a TV_3DVECTOR, not a float.
    /// </summary>
    public TV_3DVECTOR fSize;
    public TV_COLOR cColor;
    public TV_3DVECTOR vRotation;
  }

  [Serializable]
  [StructLayout(LayoutKind.Sequential)]
  public struct TV_POINTAPI
  {
    /// <summary>
    /// Field names keep their mixed case, lowercase x and uppercase Y, and any code that reads them
    /// must use them exactly.
    /// </summary>
    public int x;
    public int Y;
  }

  [Serializable]
  [StructLayout(LayoutKind.Sequential)]
  public struct TV_RASTERSTATUS
  {
    public int inVBlank;
    public int curScanline;
  }


  //--------------------------------------------------------------------------
  // TextureFont related structures

  // Struct that defines a char in a font texture
  [Serializable]
  [StructLayout(LayoutKind.Sequential)]
  public struct TV_TEXTUREFONT_CHAR
  {
    /// <summary>
    /// One int followed by four floats in X1, Y1, X2, Y2 order, 20 bytes per entry.
    /// </summary>
    public int iAsciiChar;
    public float fX1;
    public float fY1;
    public float fX2;
    public float fY2;
  }


  //--------------------------------------------------------------------------
  // Vertex formats related structures

  // Full fledged vertex
  [Serializable]
  [StructLayout(LayoutKind.Sequential)]
  public struct TV_VERTEX_BUMP
  {
    /// <summary>
    /// Fourteen floats, 56 bytes per vertex, in the order x y z, nx ny nz, tx ty tz, bx by bz, tu
    /// tv.
    /// </summary>
    public float x;
    public float y;
    public float z;
    public float nx;
    public float ny;
    public float nz;
    public float tx;
    public float ty;
    public float tz;
    public float bx;
    public float by;
    public float bz;
    public float tu;
    public float tv;
  }

  [Serializable]
  [StructLayout(LayoutKind.Sequential)]
  public struct TV_VERTEX_COLORED
  {
    /// <summary>
    /// Three floats, two ints and two floats give 28 bytes per vertex. The colors are stored as
    /// ints, not as separate channels.
    /// </summary>
    public float x;
    public float y;
    public float z;
    public int iDiffuseColor;
    public int iSpecularColor;
    public float tu;
    public float tv;
  }

  // Struct that defines a vertex element
  [Serializable]
  [StructLayout(LayoutKind.Sequential)]
  public struct TV_VERTEXELEMENT
  {
    /// <summary>
    /// Three ints in the order element, usage, stream, 12 bytes per entry.
    /// </summary>
    public int element;
    public int usage;
    public int stream;
  }

  #endregion
}
