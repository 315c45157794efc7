/*
 * Defines the value types passed to and from the native engine: quaternion, color, 3D and 2D
 * vectors, and vertex. Each is a plain set of public float fields with component-wise arithmetic
 * operators. Static constructors fill common constants such as Identity, White or Zero once,
 * before the type is first used. The two pointer constructors copy fields out of native cTV_
 * structs at fixed 4-byte offsets, so the field order here must match that native layout.
 */
using System;
using System.Security.Permissions;
using RALVEVEX;

namespace RALVEVEX
{
	[Serializable]
	public struct TV_3DQUATERNION
	{
		/// <summary>
		/// These statics are ordinary writable fields, not constants, so assigning to one changes
		/// the value that every later user of the type sees.
		/// </summary>
		public static TV_3DQUATERNION One;

		public static TV_3DQUATERNION Zero;

		public static TV_3DQUATERNION Identity;

		public float x;

		public float y;

		public float z;

		public float w;

		static TV_3DQUATERNION()
		{
			// Identity puts 1 in w, the last field, with x, y and z all zero.
			TV_3DQUATERNION tV_3DQUATERNION = new TV_3DQUATERNION(1f, 1f, 1f, 1f);
			One = tV_3DQUATERNION;
			tV_3DQUATERNION = new TV_3DQUATERNION(0f, 0f, 0f, 0f);
			Zero = tV_3DQUATERNION;
			tV_3DQUATERNION = new TV_3DQUATERNION(0f, 0f, 0f, 1f);
			Identity = tV_3DQUATERNION;
		}

		public TV_3DQUATERNION(float fX, float fY, float fZ, float fW)
		{
			x = fX;
			y = fY;
			z = fZ;
			w = fW;
		}

		public static TV_3DQUATERNION operator+(TV_3DQUATERNION a, float fScale)
		{
			return new TV_3DQUATERNION(a.x * fScale, a.y * fScale, a.z * fScale, a.w * fScale);
		}

		/// <summary>
		/// Scales all four components, for example 2f * (1,2,3,4) gives (2,4,6,8); only the
		/// scalar-first form is declared, so q * 2f does not compile.
		/// </summary>
		public static TV_3DQUATERNION operator*(float fScale, TV_3DQUATERNION a)
		{
			return new TV_3DQUATERNION(a.x * fScale, a.y * fScale, a.z * fScale, a.w * fScale);
		}

		/// <summary>
		/// Plain float division, so a zero divisor yields infinities or NaN in every component
		/// rather than an exception.
		/// </summary>
		public static TV_3DQUATERNION operator/(TV_3DQUATERNION a, float fScale)
		{
			return new TV_3DQUATERNION(a.x / fScale, a.y / fScale, a.z / fScale, a.w / fScale);
		}
	}

	[Serializable]
	public struct TV_COLOR
	{
		/// <summary>
		/// Like the quaternion constants, these colors are writable statics shared by all users,
		/// set once by the static constructor.
		/// </summary>
		public static TV_COLOR White;

		public static TV_COLOR Zero;

		public static TV_COLOR Red;

		public static TV_COLOR Yellow;

		public static TV_COLOR Blue;

		public static TV_COLOR Green;

		public static TV_COLOR Purple;

		public static TV_COLOR Cyan;

		public float r;

		public float g;

		public float b;

		public float a;

		static TV_COLOR()
		{
			TV_COLOR tV_COLOR = new TV_COLOR(1f, 1f, 1f, 1f);
			White = tV_COLOR;
			tV_COLOR = new TV_COLOR(0f, 0f, 0f, 0f);
			Zero = tV_COLOR;
			tV_COLOR = new TV_COLOR(1f, 0f, 0f, 1f);
			Red = tV_COLOR;
			tV_COLOR = new TV_COLOR(1f, 1f, 0f, 1f);
			Yellow = tV_COLOR;
			tV_COLOR = new TV_COLOR(0f, 0f, 1f, 1f);
			Blue = tV_COLOR;
			tV_COLOR = new TV_COLOR(0f, 1f, 0f, 1f);
			Green = tV_COLOR;
			tV_COLOR = new TV_COLOR(1f, 0f, 1f, 1f);
			Purple = tV_COLOR;
			tV_COLOR = new TV_COLOR(0f, 1f, 1f, 1f);
			Cyan = tV_COLOR;
		}

		public TV_COLOR(float fRed, float fGreen, float fBlue, float fAlpha)
		{
			r = fRed;
			g = fGreen;
			b = fBlue;
			a = fAlpha;
		}

		/// <summary>
		/// Packs the color as 0xAARRGGBB by scaling each channel to 0..255, truncating, and keeping
		/// the low 8 bits. For Red (1,0,0,1), alpha and red each become 255, giving 0xFFFF0000,
		/// which is -65536 as an int. Out-of-range channels wrap instead of clamping: 1.5 gives 382
		/// &amp; 0xFF = 126.
		/// </summary>
		public int GetIntColor()
		{
			return (((int)(a * 255.0) & 0xFF) << 24) | (((int)(r * 255.0) & 0xFF) << 16) | (((int)(g * 255.0) & 0xFF) << 8) | (((int)(b * 255.0) & 0xFF) << 0);
		}

		public static TV_COLOR operator-(TV_COLOR a, TV_COLOR b)
		{
			return new TV_COLOR(a.r - b.r, a.g - b.g, a.b - b.b, a.a - b.a);
		}

		public static TV_COLOR operator+(TV_COLOR a, TV_COLOR b)
		{
			return new TV_COLOR(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a);
		}

		public static TV_COLOR operator*(float fScale, TV_COLOR a)
		{
			return new TV_COLOR(a.r * fScale, a.g * fScale, a.b * fScale, a.a * fScale);
		}

		public static TV_COLOR operator*(TV_COLOR a, float fScale)
		{
			return new TV_COLOR(a.r * fScale, a.g * fScale, a.b * fScale, a.a * fScale);
		}

		/// <summary>
		/// Multiplies channel by channel, so White * c returns c unchanged and Zero * c returns
		/// Zero.
		/// </summary>
		public static TV_COLOR operator*(TV_COLOR a, TV_COLOR b)
		{
			return new TV_COLOR(a.r * b.r, a.g * b.g, a.b * b.b, a.a * b.a);
		}

		public static TV_COLOR operator/(TV_COLOR a, float fScale)
		{
			return new TV_COLOR(a.r / fScale, a.g / fScale, a.b / fScale, a.a / fScale);
		}
	}

	[Serializable]
	public struct TV_3DVECTOR
	{
		public float x;

		public float y;

		public float z;

		public static TV_3DVECTOR One;

		public static TV_3DVECTOR Zero;

		public TV_3DVECTOR(float fX, float fY, float fZ)
		{
			x = fX;
			y = fY;
			z = fZ;
		}

		/// <summary>
		/// Copies three floats from byte offsets 0, 4 and 8, so vec must be non-null and point to
		/// at least 12 readable bytes laid out as x, y, z.
		/// </summary>
		public unsafe TV_3DVECTOR(cTV_3DVECTOR* vec)
		{
			x = *(float*)(void*)vec;
			y = *(float*)(void*)((nint)vec + 4);
			z = *(float*)(void*)((nint)vec + 8);
		}

		static TV_3DVECTOR()
		{
			TV_3DVECTOR tV_3DVECTOR = new TV_3DVECTOR(1f, 1f, 1f);
			One = tV_3DVECTOR;
			tV_3DVECTOR = new TV_3DVECTOR(0f, 0f, 0f);
			Zero = tV_3DVECTOR;
		}

		public static TV_3DVECTOR operator-(TV_3DVECTOR a, TV_3DVECTOR b)
		{
			return new TV_3DVECTOR(a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static TV_3DVECTOR operator+(TV_3DVECTOR a, TV_3DVECTOR b)
		{
			return new TV_3DVECTOR(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		/// <summary>
		/// Returns the dot product rather than a vector; for example (1,2,3) * (4,5,6) = 4 + 10 +
		/// 18 = 32.
		/// </summary>
		public static float operator*(TV_3DVECTOR a, TV_3DVECTOR b)
		{
			return a.x * b.x + a.y * b.y + a.z * b.z;
		}

		public static TV_3DVECTOR operator*(float fScale, TV_3DVECTOR a)
		{
			return new TV_3DVECTOR(a.x * fScale, a.y * fScale, a.z * fScale);
		}

		public static TV_3DVECTOR operator*(TV_3DVECTOR a, float fScale)
		{
			return new TV_3DVECTOR(a.x * fScale, a.y * fScale, a.z * fScale);
		}

		/// <summary>
		/// Zero as divisor gives infinities or NaN, as with the other division operators.
		/// </summary>
		public static TV_3DVECTOR operator/(TV_3DVECTOR a, float fScale)
		{
			return new TV_3DVECTOR(a.x / fScale, a.y / fScale, a.z / fScale);
		}
	}

	[Serializable]
	public struct TV_2DVECTOR
	{
		public float x;

		public float y;

		public static TV_2DVECTOR Zero;

		public static TV_2DVECTOR One;

		static TV_2DVECTOR()
		{
			TV_2DVECTOR tV_2DVECTOR = new TV_2DVECTOR(0f, 0f);
			Zero = tV_2DVECTOR;
			tV_2DVECTOR = new TV_2DVECTOR(1f, 1f);
			One = tV_2DVECTOR;
		}

		public TV_2DVECTOR(float fX, float fY)
		{
			x = fX;
			y = fY;
		}

		public static TV_2DVECTOR operator-(TV_2DVECTOR a, TV_2DVECTOR b)
		{
			return new TV_2DVECTOR(a.x - b.x, a.y - b.y);
		}

		public static TV_2DVECTOR operator+(TV_2DVECTOR a, TV_2DVECTOR b)
		{
			return new TV_2DVECTOR(a.x + b.x, a.y + b.y);
		}

		/// <summary>
		/// Dot product of the two vectors, e.g. (3,4) * (3,4) = 25, which is the squared length.
		/// </summary>
		public static float operator*(TV_2DVECTOR a, TV_2DVECTOR b)
		{
			return a.x * b.x + a.y * b.y;
		}

		public static TV_2DVECTOR operator*(float fScale, TV_2DVECTOR a)
		{
			return new TV_2DVECTOR(a.x * fScale, a.y * fScale);
		}

		public static TV_2DVECTOR operator*(TV_2DVECTOR a, float fScale)
		{
			return new TV_2DVECTOR(a.x * fScale, a.y * fScale);
		}

		public static TV_2DVECTOR operator/(TV_2DVECTOR a, float fScale)
		{
			return new TV_2DVECTOR(a.x / fScale, a.y / fScale);
		}
	}

	[Serializable]
	public struct TV_SVERTEX
	{
		public float x;

		public float y;

		public float z;

		public float nx;

		public float ny;

		public float nz;

		public float tu;

		public float tv;

		/// <summary>
		/// Reads eight consecutive floats at offsets 0 through 28, so the native vertex must store
		/// position, normal and texture coordinates in exactly that order with no padding between
		/// them.
		/// </summary>
		public unsafe TV_SVERTEX(cTV_SVERTEX* sv)
		{
			x = *(float*)(void*)sv;
			y = *(float*)(void*)((nint)sv + 4);
			z = *(float*)(void*)((nint)sv + 8);
			nx = *(float*)(void*)((nint)sv + 12);
			ny = *(float*)(void*)((nint)sv + 16);
			nz = *(float*)(void*)((nint)sv + 20);
			tu = *(float*)(void*)((nint)sv + 24);
			tv = *(float*)(void*)((nint)sv + 28);
		}
	}
}
