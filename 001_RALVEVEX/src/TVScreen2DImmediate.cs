/*
 * Wraps a native 2D immediate-mode drawing object in a managed class that forwards every call
 * through one raw pointer. The class owns that pointer. SetCorePointer destroys any pointer
 * already held before storing the new one, and Dispose destroys it and clears the field. The
 * shorter overloads of each drawing method fill the trailing native arguments with fixed values,
 * so callers supply only as many colours and texture coordinates as they need. Managed enums are
 * cast to their native counterparts, shader wrappers are unwrapped to their core pointers, and
 * file names become a temporary native string that is freed after the call.
 */
namespace RALVEVEX
{
	using System;
	using System.Runtime.InteropServices;


	public class TVScreen2DImmediate : IDisposable
	{
		/// <summary>
		/// The native object every member forwards to. It is null until SetCorePointer is called
		/// and again after Dispose. No member except the pointer setters and disposal checks it, so
		/// a core pointer must be set before any drawing or settings call.
		/// </summary>
		private unsafe CTVScreen2DImmediate* pScreen2DImmediate;

		/// <summary>
		/// Hands ownership of pCore to this wrapper. Whatever pointer was held before is destroyed
		/// first, so passing the pointer already stored here would destroy it and then keep it.
		/// </summary>
		unsafe public void SetCorePointer(CTVScreen2DImmediate* pCore) 
		{
		   // Releases the previous native object through its deleting destructor with argument 1u,
		   // the same call Dispose_Renamed uses. A null field skips this, so the first assignment
		   // deletes nothing.
		   if (pScreen2DImmediate != null) pScreen2DImmediate->__delDtor(1u);
		   pScreen2DImmediate = pCore;
		}
		
		/// <summary>
		/// Returns the held pointer without giving up ownership. The caller must not destroy it,
		/// because this wrapper destroys it on Dispose or on the next SetCorePointer.
		/// </summary>
		unsafe public CTVScreen2DImmediate* GetCorePointer()
		{
			return pScreen2DImmediate;
		}

		/// <summary>
		/// Reads the index member of the native struct directly rather than through a native method
		/// call.
		/// </summary>
		unsafe public int GetIndex()
		{
			return pScreen2DImmediate->index;
		}

		/// <summary>
		/// Writes straight into the native struct's index member. No range or uniqueness check
		/// happens on this side.
		/// </summary>
		unsafe public void SetIndex(int iIndex)
		{
			pScreen2DImmediate->index = iIndex;
		}

		/// <summary>
		/// The shortest overload passes a step of 12 and a colour of -1. The longer overloads
		/// replace these one at a time, so Draw_FilledEllipse(x, y, rx, ry, 24) sends 24 and -1.
		/// </summary>
		unsafe public void Draw_FilledEllipse(float x, float y, float radiusX, float radiusY)
		{
			pScreen2DImmediate->Draw_FilledEllipse(x, y, radiusX, radiusY, 12, -1);
		}

		unsafe public void Draw_FilledEllipse(float x, float y, float radiusX, float radiusY, int step)
		{
			pScreen2DImmediate->Draw_FilledEllipse(x, y, radiusX, radiusY, step, -1);
		}

		/// <summary>
		/// The full form passes every argument through unchanged.
		/// </summary>
		unsafe public void Draw_FilledEllipse(float x, float y, float radiusX, float radiusY, int step, int color)
		{
			pScreen2DImmediate->Draw_FilledEllipse(x, y, radiusX, radiusY, step, color);
		}

		/// <summary>
		/// Follows the same defaults as the filled version: step 12 and colour -1 unless the caller
		/// gives them.
		/// </summary>
		unsafe public void Draw_Ellipse(float x, float y, float radiusX, float radiusY)
		{
			pScreen2DImmediate->Draw_Ellipse(x, y, radiusX, radiusY, 12, -1);
		}

		unsafe public void Draw_Ellipse(float x, float y, float radiusX, float radiusY, int step)
		{
			pScreen2DImmediate->Draw_Ellipse(x, y, radiusX, radiusY, step, -1);
		}

		unsafe public void Draw_Ellipse(float x, float y, float radiusX, float radiusY, int step, int color)
		{
			pScreen2DImmediate->Draw_Ellipse(x, y, radiusX, radiusY, step, color);
		}

		/// <summary>
		/// Circle overloads use the same step default of 12 and colour default of -1 as the ellipse
		/// overloads.
		/// </summary>
		unsafe public void Draw_Circle(float x, float y, float radius)
		{
			pScreen2DImmediate->Draw_Circle(x, y, radius, 12, -1);
		}

		unsafe public void Draw_Circle(float x, float y, float radius, int step)
		{
			pScreen2DImmediate->Draw_Circle(x, y, radius, step, -1);
		}

		unsafe public void Draw_Circle(float x, float y, float radius, int step, int color)
		{
			pScreen2DImmediate->Draw_Circle(x, y, radius, step, color);
		}

		/// <summary>
		/// Without a colour argument, -1 is passed as the single colour.
		/// </summary>
		unsafe public void Draw_Triangle(float x1, float y1, float x2, float y2, float x3, float y3)
		{
			pScreen2DImmediate->Draw_Triangle(x1, y1, x2, y2, x3, y3, -1);
		}

		unsafe public void Draw_Triangle(float x1, float y1, float x2, float y2, float x3, float y3, int color)
		{
			pScreen2DImmediate->Draw_Triangle(x1, y1, x2, y2, x3, y3, color);
		}

		/// <summary>
		/// Two corner points plus one colour. The four-argument form passes -1 for the colour.
		/// </summary>
		unsafe public void Draw_Box(float x1, float y1, float x2, float y2)
		{
			pScreen2DImmediate->Draw_Box(x1, y1, x2, y2, -1);
		}

		unsafe public void Draw_Box(float x1, float y1, float x2, float y2, int color)
		{
			pScreen2DImmediate->Draw_Box(x1, y1, x2, y2, color);
		}

		/// <summary>
		/// The native call takes four colours and four texture coordinates. This shortest form
		/// sends colours -1, -2, -2, -2 and coordinates 0, 0, 1, 1.
		/// </summary>
		unsafe public void Draw_Texture(int tex, float x1, float y1, float x2, float y2)
		{
			pScreen2DImmediate->Draw_Texture(tex, x1, y1, x2, y2, -1, -2, -2, -2, 0, 0, 1, 1);
		}

		unsafe public void Draw_Texture(int tex, float x1, float y1, float x2, float y2, int color1)
		{
			pScreen2DImmediate->Draw_Texture(tex, x1, y1, x2, y2, color1, -2, -2, -2, 0, 0, 1, 1);
		}

		/// <summary>
		/// Each longer overload replaces the next default in order. For example, giving color1 = 5
		/// and color2 = 7 sends colours 5, 7, -2, -2 and coordinates 0, 0, 1, 1.
		/// </summary>
		unsafe public void Draw_Texture(int tex, float x1, float y1, float x2, float y2, int color1, int color2)
		{
			pScreen2DImmediate->Draw_Texture(tex, x1, y1, x2, y2, color1, color2, -2, -2, 0, 0, 1, 1);
		}

		unsafe public void Draw_Texture(int tex, float x1, float y1, float x2, float y2, int color1, int color2, int color3)
		{
			pScreen2DImmediate->Draw_Texture(tex, x1, y1, x2, y2, color1, color2, color3, -2, 0, 0, 1, 1);
		}

		unsafe public void Draw_Texture(int tex, float x1, float y1, float x2, float y2, int color1, int color2, int color3, int color4)
		{
			pScreen2DImmediate->Draw_Texture(tex, x1, y1, x2, y2, color1, color2, color3, color4, 0, 0, 1, 1);
		}

		/// <summary>
		/// Once all four colours are given, the coordinates are filled from the left. Here tu1 is
		/// supplied and 0, 1, 1 complete tv1, tu2 and tv2.
		/// </summary>
		unsafe public void Draw_Texture(int tex, float x1, float y1, float x2, float y2, int color1, int color2, int color3, int color4, float tu1)
		{
			pScreen2DImmediate->Draw_Texture(tex, x1, y1, x2, y2, color1, color2, color3, color4, tu1, 0, 1, 1);
		}

		unsafe public void Draw_Texture(int tex, float x1, float y1, float x2, float y2, int color1, int color2, int color3, int color4, float tu1, float tv1)
		{
			pScreen2DImmediate->Draw_Texture(tex, x1, y1, x2, y2, color1, color2, color3, color4, tu1, tv1, 1, 1);
		}

		unsafe public void Draw_Texture(int tex, float x1, float y1, float x2, float y2, int color1, int color2, int color3, int color4, float tu1, float tv1, float tu2)
		{
			pScreen2DImmediate->Draw_Texture(tex, x1, y1, x2, y2, color1, color2, color3, color4, tu1, tv1, tu2, 1);
		}

		/// <summary>
		/// The full form forwards all thirteen arguments as given.
		/// </summary>
		unsafe public void Draw_Texture(int tex, float x1, float y1, float x2, float y2, int color1, int color2, int color3, int color4, float tu1, float tv1, float tu2, float tv2)
		{
			pScreen2DImmediate->Draw_Texture(tex, x1, y1, x2, y2, color1, color2, color3, color4, tu1, tv1, tu2, tv2);
		}

		/// <summary>
		/// Only a texture, a position and an optional colour. The colour defaults to -1.
		/// </summary>
		unsafe public void Draw_Sprite(int tex, float x, float y)
		{
			pScreen2DImmediate->Draw_Sprite(tex, x, y, -1);
		}

		unsafe public void Draw_Sprite(int tex, float x, float y, int color)
		{
			pScreen2DImmediate->Draw_Sprite(tex, x, y, color);
		}

		/// <summary>
		/// Uses the same colour and coordinate defaults as Draw_Texture (-1, -2, -2, -2 and 0, 0,
		/// 1, 1). The extra arguments are a width, a height and an angle in place of a second
		/// corner.
		/// </summary>
		unsafe public void Draw_TextureRotated(int tex, float x, float y, float width, float height, float angle)
		{
			pScreen2DImmediate->Draw_TextureRotated(tex, x, y, width, height, angle, -1, -2, -2, -2, 0, 0, 1, 1);
		}

		unsafe public void Draw_TextureRotated(int tex, float x, float y, float width, float height, float angle, int color1)
		{
			pScreen2DImmediate->Draw_TextureRotated(tex, x, y, width, height, angle, color1, -2, -2, -2, 0, 0, 1, 1);
		}

		unsafe public void Draw_TextureRotated(int tex, float x, float y, float width, float height, float angle, int color1, int color2)
		{
			pScreen2DImmediate->Draw_TextureRotated(tex, x, y, width, height, angle, color1, color2, -2, -2, 0, 0, 1, 1);
		}

		unsafe public void Draw_TextureRotated(int tex, float x, float y, float width, float height, float angle, int color1, int color2, int color3)
		{
			pScreen2DImmediate->Draw_TextureRotated(tex, x, y, width, height, angle, color1, color2, color3, -2, 0, 0, 1, 1);
		}

		/// <summary>
		/// With all four colours given, the coordinates still default to 0, 0, 1, 1.
		/// </summary>
		unsafe public void Draw_TextureRotated(int tex, float x, float y, float width, float height, float angle, int color1, int color2, int color3, int color4)
		{
			pScreen2DImmediate->Draw_TextureRotated(tex, x, y, width, height, angle, color1, color2, color3, color4, 0, 0, 1, 1);
		}

		unsafe public void Draw_TextureRotated(int tex, float x, float y, float width, float height, float angle, int color1, int color2, int color3, int color4, float tu1)
		{
			pScreen2DImmediate->Draw_TextureRotated(tex, x, y, width, height, angle, color1, color2, color3, color4, tu1, 0, 1, 1);
		}

		unsafe public void Draw_TextureRotated(int tex, float x, float y, float width, float height, float angle, int color1, int color2, int color3, int color4, float tu1, float tv1)
		{
			pScreen2DImmediate->Draw_TextureRotated(tex, x, y, width, height, angle, color1, color2, color3, color4, tu1, tv1, 1, 1);
		}

		unsafe public void Draw_TextureRotated(int tex, float x, float y, float width, float height, float angle, int color1, int color2, int color3, int color4, float tu1, float tv1, float tu2)
		{
			pScreen2DImmediate->Draw_TextureRotated(tex, x, y, width, height, angle, color1, color2, color3, color4, tu1, tv1, tu2, 1);
		}

		/// <summary>
		/// The full form forwards all fourteen arguments unchanged.
		/// </summary>
		unsafe public void Draw_TextureRotated(int tex, float x, float y, float width, float height, float angle, int color1, int color2, int color3, int color4, float tu1, float tv1, float tu2, float tv2)
		{
			pScreen2DImmediate->Draw_TextureRotated(tex, x, y, width, height, angle, color1, color2, color3, color4, tu1, tv1, tu2, tv2);
		}

		/// <summary>
		/// Two colours are forwarded. When the caller omits them, the first defaults to -1 and the
		/// second to -2.
		/// </summary>
		unsafe public void Draw_Line(float x, float y, float x1, float y1)
		{
			pScreen2DImmediate->Draw_Line(x, y, x1, y1, -1, -2);
		}

		unsafe public void Draw_Line(float x, float y, float x1, float y1, int color1)
		{
			pScreen2DImmediate->Draw_Line(x, y, x1, y1, color1, -2);
		}

		unsafe public void Draw_Line(float x, float y, float x1, float y1, int color1, int color2)
		{
			pScreen2DImmediate->Draw_Line(x, y, x1, y1, color1, color2);
		}

		/// <summary>
		/// Takes two points with a z component each and uses the same two colour defaults as
		/// Draw_Line. How depth is handled is set separately through Settings_Set3DLineParameters.
		/// </summary>
		unsafe public void Draw_Line3D(float x, float y, float z, float x1, float y1, float z1)
		{
			pScreen2DImmediate->Draw_Line3D(x, y, z, x1, y1, z1, -1, -2);
		}

		unsafe public void Draw_Line3D(float x, float y, float z, float x1, float y1, float z1, int color1)
		{
			pScreen2DImmediate->Draw_Line3D(x, y, z, x1, y1, z1, color1, -2);
		}

		unsafe public void Draw_Line3D(float x, float y, float z, float x1, float y1, float z1, int color1, int color2)
		{
			pScreen2DImmediate->Draw_Line3D(x, y, z, x1, y1, z1, color1, color2);
		}

		/// <summary>
		/// Unlike most other shapes here, even the first colour defaults to -2, so the shortest
		/// form sends -2, -2, -2.
		/// </summary>
		unsafe public void Draw_FilledTriangle(float x1, float y1, float x2, float y2, float x3, float y3)
		{
			pScreen2DImmediate->Draw_FilledTriangle(x1, y1, x2, y2, x3, y3, -2, -2, -2);
		}

		/// <summary>
		/// The colours supplied fill from the first corner onward, and any not supplied stay -2.
		/// </summary>
		unsafe public void Draw_FilledTriangle(float x1, float y1, float x2, float y2, float x3, float y3, int color1)
		{
			pScreen2DImmediate->Draw_FilledTriangle(x1, y1, x2, y2, x3, y3, color1, -2, -2);
		}

		unsafe public void Draw_FilledTriangle(float x1, float y1, float x2, float y2, float x3, float y3, int color1, int color2)
		{
			pScreen2DImmediate->Draw_FilledTriangle(x1, y1, x2, y2, x3, y3, color1, color2, -2);
		}

		unsafe public void Draw_FilledTriangle(float x1, float y1, float x2, float y2, float x3, float y3, int color1, int color2, int color3)
		{
			pScreen2DImmediate->Draw_FilledTriangle(x1, y1, x2, y2, x3, y3, color1, color2, color3);
		}

		/// <summary>
		/// Uses the same defaults as Draw_Circle: step 12 and colour -1.
		/// </summary>
		unsafe public void Draw_FilledCircle(float x, float y, float radius)
		{
			pScreen2DImmediate->Draw_FilledCircle(x, y, radius, 12, -1);
		}

		unsafe public void Draw_FilledCircle(float x, float y, float radius, int step)
		{
			pScreen2DImmediate->Draw_FilledCircle(x, y, radius, step, -1);
		}

		unsafe public void Draw_FilledCircle(float x, float y, float radius, int step, int color)
		{
			pScreen2DImmediate->Draw_FilledCircle(x, y, radius, step, color);
		}

		/// <summary>
		/// Up to four colours are passed. The shortest form sends -1 followed by three -2 values,
		/// matching the colour defaults of Draw_Texture.
		/// </summary>
		unsafe public void Draw_FilledBox(float x1, float y1, float x2, float y2)
		{
			pScreen2DImmediate->Draw_FilledBox(x1, y1, x2, y2, -1, -2, -2, -2);
		}

		unsafe public void Draw_FilledBox(float x1, float y1, float x2, float y2, int color1)
		{
			pScreen2DImmediate->Draw_FilledBox(x1, y1, x2, y2, color1, -2, -2, -2);
		}

		unsafe public void Draw_FilledBox(float x1, float y1, float x2, float y2, int color1, int color2)
		{
			pScreen2DImmediate->Draw_FilledBox(x1, y1, x2, y2, color1, color2, -2, -2);
		}

		unsafe public void Draw_FilledBox(float x1, float y1, float x2, float y2, int color1, int color2, int color3)
		{
			pScreen2DImmediate->Draw_FilledBox(x1, y1, x2, y2, color1, color2, color3, -2);
		}

		unsafe public void Draw_FilledBox(float x1, float y1, float x2, float y2, int color1, int color2, int color3, int color4)
		{
			pScreen2DImmediate->Draw_FilledBox(x1, y1, x2, y2, color1, color2, color3, color4);
		}

		/// <summary>
		/// Forwards the recording index unchanged. No check is made that the index came from
		/// Action_RecordEnd or that it was not deleted.
		/// </summary>
		unsafe public void Draw_Recorded(int lIndex)
		{
			pScreen2DImmediate->Draw_Recorded(lIndex);
		}

		/// <summary>
		/// This overload always passes false for the tiling flag.
		/// </summary>
		unsafe public void Load_Background(String sFilename)
		{
			// Makes a native char copy of the managed string for the duration of the call.
			sbyte* chrpsFilename = Module1.ConvertStringToChar(sFilename);
			// The native call is made even if the conversion returned null.
			pScreen2DImmediate->Load_Background(chrpsFilename, false);
			// The buffer is freed only after the native call returns, so the core must not keep
			// the pointer beyond the call.
			if (chrpsFilename != null) 
			{
				// Released with the module's matching delete helper, and the local is cleared
				// afterwards.
				Module1.delete(chrpsFilename);
				chrpsFilename = null;
			}
		}

		/// <summary>
		/// Same conversion and cleanup as the overload above, but the caller chooses the tiling
		/// flag.
		/// </summary>
		unsafe public void Load_Background(String sFilename, [MarshalAs(UnmanagedType.U1)] bool bTiling)
		{
			sbyte* chrpsFilename = Module1.ConvertStringToChar(sFilename);
			pScreen2DImmediate->Load_Background(chrpsFilename, bTiling);
			if (chrpsFilename != null) 
			{
				Module1.delete(chrpsFilename);
				chrpsFilename = null;
			}
		}

		/// <summary>
		/// Forwards with no arguments. Whether anything is drawn depends on what Load_Background
		/// stored in the core.
		/// </summary>
		unsafe public void Draw_Background()
		{
			pScreen2DImmediate->Draw_Background();
		}

		/// <summary>
		/// Forwards to the core. Nothing on this side tracks whether a background was loaded.
		/// </summary>
		unsafe public void Delete_Background()
		{
			pScreen2DImmediate->Delete_Background();
		}

		unsafe public void Settings_SetClamping([MarshalAs(UnmanagedType.U1)] bool bEnable)
		{
			pScreen2DImmediate->Settings_SetClamping(bEnable);
		}

		/// <summary>
		/// Without an explicit reference value, 128 is passed as alpharef.
		/// </summary>
		unsafe public void Settings_SetAlphaTest([MarshalAs(UnmanagedType.U1)] bool bEnable)
		{
			pScreen2DImmediate->Settings_SetAlphaTest(bEnable, 128);
		}

		/// <summary>
		/// alpharef is forwarded without any range check.
		/// </summary>
		unsafe public void Settings_SetAlphaTest([MarshalAs(UnmanagedType.U1)] bool bEnable, int alpharef)
		{
			pScreen2DImmediate->Settings_SetAlphaTest(bEnable, alpharef);
		}

		/// <summary>
		/// The managed enum is converted to the native enum by a plain value cast, so the two enums
		/// must keep the same numeric values for each member.
		/// </summary>
		unsafe public void Settings_SetAlphaBlending([MarshalAs(UnmanagedType.U1)] bool bEnable, CONST_TV_BLENDINGMODE eBlendingmode)
		{
			cCONST_TV_BLENDINGMODE _arg1__cCONST_TV_BLENDINGMODE = (cCONST_TV_BLENDINGMODE)(eBlendingmode);
			pScreen2DImmediate->Settings_SetAlphaBlending(bEnable, _arg1__cCONST_TV_BLENDINGMODE);
		}

		unsafe public void Settings_SetAlphaBlendingEx([MarshalAs(UnmanagedType.U1)] bool bEnable, CONST_TV_BLENDEX eSrcBlend, CONST_TV_BLENDEX eDestBlend)
		{
			// Source and destination modes are cast separately in the same way, relying on
			// matching numeric values, and passed in source-then-destination order.
			cCONST_TV_BLENDEX _arg1__cCONST_TV_BLENDEX = (cCONST_TV_BLENDEX)(eSrcBlend);
			cCONST_TV_BLENDEX _arg2__cCONST_TV_BLENDEX = (cCONST_TV_BLENDEX)(eDestBlend);
			pScreen2DImmediate->Settings_SetAlphaBlendingEx(bEnable, _arg1__cCONST_TV_BLENDEX, _arg2__cCONST_TV_BLENDEX);
		}

		unsafe public void Settings_SetTextureFilter(CONST_TV_TEXTUREFILTER eTextureFilter)
		{
			// A value cast like the blending settings, so the managed and native filter enums must
			// stay numerically aligned.
			cCONST_TV_TEXTUREFILTER _arg0__cCONST_TV_TEXTUREFILTER = (cCONST_TV_TEXTUREFILTER)(eTextureFilter);
			pScreen2DImmediate->Settings_SetTextureFilter(_arg0__cCONST_TV_TEXTUREFILTER);
		}

		unsafe public void Settings_SetAutoDrawBackground([MarshalAs(UnmanagedType.U1)] bool bEnable)
		{
			// Forwards the flag to the core.
			pScreen2DImmediate->Settings_SetAutoDrawBackground(bEnable);
		}

		/// <summary>
		/// Returns the core's int result unchanged.
		/// </summary>
		unsafe public int Action_RecordEnd()
		{
			return pScreen2DImmediate->Action_RecordEnd();
		}

		/// <summary>
		/// Starts a recording in the core. The wrapper keeps no state of its own about whether a
		/// recording is open.
		/// </summary>
		unsafe public void Action_RecordStart()
		{
			pScreen2DImmediate->Action_RecordStart();
		}

		/// <summary>
		/// Forwards to the core. The wrapper does not check that Action_Begin2D was called first.
		/// </summary>
		unsafe public void Action_End2D()
		{
			pScreen2DImmediate->Action_End2D();
		}

		/// <summary>
		/// Forwards to the core. Pairing with Action_End2D is left to the caller.
		/// </summary>
		unsafe public void Action_Begin2D()
		{
			pScreen2DImmediate->Action_Begin2D();
		}

		/// <summary>
		/// The bool result is marshalled as a single byte, matching the U1 attribute used on the
		/// bool parameters throughout this class.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		unsafe public bool Draw_RollOver(int iTextureOver, int iTextureNormal, float fLeft, float fTop, float fRight, float fBottom)
		{
			return pScreen2DImmediate->Draw_RollOver(iTextureOver, iTextureNormal, fLeft, fTop, fRight, fBottom);
		}

		/// <summary>
		/// Separate rectangles are forwarded for where the texture is drawn and for the mouse test
		/// area, in texture-then-mouse order.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		unsafe public bool Draw_RollOverEx(int iTextureOver, int iTextureNormal, float fTextureLeft, float fTextureTop, float fTextureRight, float fTextureBottom, float fMouseLeft, float fMouseTop, float fMouseRight, float fMouseBottom)
		{
			return pScreen2DImmediate->Draw_RollOverEx(iTextureOver, iTextureNormal, fTextureLeft, fTextureTop, fTextureRight, fTextureBottom, fMouseLeft, fMouseTop, fMouseRight, fMouseBottom);
		}

		/// <summary>
		/// Forwards the depth-testing flag that applies to lines drawn with Draw_Line3D.
		/// </summary>
		unsafe public void Settings_Set3DLineParameters([MarshalAs(UnmanagedType.U1)] bool bUseDepthTesting)
		{
			pScreen2DImmediate->Settings_Set3DLineParameters(bUseDepthTesting);
		}

		/// <summary>
		/// A null shader wrapper is allowed and becomes a null native pointer.
		/// </summary>
		unsafe public void Draw_FullscreenQuadWithShader(TVShader pShader, float fTULeft, float fTVTop, float fTURight, float fTUBottom)
		{
			CTVShader* _arg0__CTVShader = null;
			if (pShader != null)
			{
				// Takes the shader's pointer without transferring ownership. The TVShader object
				// still owns and destroys it.
				_arg0__CTVShader = pShader.GetCorePointer();
			}
			// Both optional texture layers default to 0 in this overload.
			pScreen2DImmediate->Draw_FullscreenQuadWithShader(_arg0__CTVShader, fTULeft, fTVTop, fTURight, fTUBottom, 0, 0);
		}

		unsafe public void Draw_FullscreenQuadWithShader(TVShader pShader, float fTULeft, float fTVTop, float fTURight, float fTUBottom, int iOptionalTextureLayer0)
		{
			CTVShader* _arg0__CTVShader = null;
			if (pShader != null)
			{
				_arg0__CTVShader = pShader.GetCorePointer();
			}
			// Only the second texture layer defaults to 0 here.
			pScreen2DImmediate->Draw_FullscreenQuadWithShader(_arg0__CTVShader, fTULeft, fTVTop, fTURight, fTUBottom, iOptionalTextureLayer0, 0);
		}

		unsafe public void Draw_FullscreenQuadWithShader(TVShader pShader, float fTULeft, float fTVTop, float fTURight, float fTUBottom, int iOptionalTextureLayer0, int iOptionalTextureLayer1)
		{
			CTVShader* _arg0__CTVShader = null;
			if (pShader != null)
			{
				_arg0__CTVShader = pShader.GetCorePointer();
			}
			pScreen2DImmediate->Draw_FullscreenQuadWithShader(_arg0__CTVShader, fTULeft, fTVTop, fTURight, fTUBottom, iOptionalTextureLayer0, iOptionalTextureLayer1);
		}

		/// <summary>
		/// Without a colour, -1 is passed, the same default as the other single-colour shapes.
		/// </summary>
		unsafe public void Draw_Point(float fX, float fY)
		{
			pScreen2DImmediate->Draw_Point(fX, fY, -1);
		}

		unsafe public void Draw_Point(float fX, float fY, int iColor)
		{
			pScreen2DImmediate->Draw_Point(fX, fY, iColor);
		}

		/// <summary>
		/// Colour defaults to -1 and both scale factors default to 1. Each longer overload replaces
		/// the defaults from the left.
		/// </summary>
		unsafe public void Draw_SpriteScaled(int iTexture, float fX, float fY)
		{
			pScreen2DImmediate->Draw_SpriteScaled(iTexture, fX, fY, -1, 1, 1);
		}

		unsafe public void Draw_SpriteScaled(int iTexture, float fX, float fY, int iColor)
		{
			pScreen2DImmediate->Draw_SpriteScaled(iTexture, fX, fY, iColor, 1, 1);
		}

		/// <summary>
		/// When only fScaleX is given, fScaleY stays at 1, so Draw_SpriteScaled(t, x, y, c, 2)
		/// sends scales 2 and 1.
		/// </summary>
		unsafe public void Draw_SpriteScaled(int iTexture, float fX, float fY, int iColor, float fScaleX)
		{
			pScreen2DImmediate->Draw_SpriteScaled(iTexture, fX, fY, iColor, fScaleX, 1);
		}

		unsafe public void Draw_SpriteScaled(int iTexture, float fX, float fY, int iColor, float fScaleX, float fScaleY)
		{
			pScreen2DImmediate->Draw_SpriteScaled(iTexture, fX, fY, iColor, fScaleX, fScaleY);
		}

		/// <summary>
		/// Forwards the index to the core without any check.
		/// </summary>
		unsafe public void Action_RecordDelete(int iRecordIndex)
		{
			pScreen2DImmediate->Action_RecordDelete(iRecordIndex);
		}

		unsafe public CONST_TV_TEXTUREFILTER Settings_GetTextureFilter()
		{
			// The reverse of the setter's cast: the native enum value is cast back to the managed
			// enum by number.
			cCONST_TV_TEXTUREFILTER __ret = pScreen2DImmediate->Settings_GetTextureFilter();
			return (CONST_TV_TEXTUREFILTER)(__ret);
		}

		/// <summary>
		/// Like Draw_TextureRotated, but with two extra arguments, fCenterX and fCenterY. It uses
		/// the same colour and coordinate defaults.
		/// </summary>
		unsafe public void Draw_TextureRotatedEx(int iTexture, float fX, float fY, float fWidth, float fHeight, float fAngle, float fCenterX, float fCenterY)
		{
			pScreen2DImmediate->Draw_TextureRotatedEx(iTexture, fX, fY, fWidth, fHeight, fAngle, fCenterX, fCenterY, -1, -2, -2, -2, 0, 0, 1, 1);
		}

		unsafe public void Draw_TextureRotatedEx(int iTexture, float fX, float fY, float fWidth, float fHeight, float fAngle, float fCenterX, float fCenterY, int color1)
		{
			pScreen2DImmediate->Draw_TextureRotatedEx(iTexture, fX, fY, fWidth, fHeight, fAngle, fCenterX, fCenterY, color1, -2, -2, -2, 0, 0, 1, 1);
		}

		unsafe public void Draw_TextureRotatedEx(int iTexture, float fX, float fY, float fWidth, float fHeight, float fAngle, float fCenterX, float fCenterY, int color1, int color2)
		{
			pScreen2DImmediate->Draw_TextureRotatedEx(iTexture, fX, fY, fWidth, fHeight, fAngle, fCenterX, fCenterY, color1, color2, -2, -2, 0, 0, 1, 1);
		}

		unsafe public void Draw_TextureRotatedEx(int iTexture, float fX, float fY, float fWidth, float fHeight, float fAngle, float fCenterX, float fCenterY, int color1, int color2, int color3)
		{
			pScreen2DImmediate->Draw_TextureRotatedEx(iTexture, fX, fY, fWidth, fHeight, fAngle, fCenterX, fCenterY, color1, color2, color3, -2, 0, 0, 1, 1);
		}

		unsafe public void Draw_TextureRotatedEx(int iTexture, float fX, float fY, float fWidth, float fHeight, float fAngle, float fCenterX, float fCenterY, int color1, int color2, int color3, int color4)
		{
			pScreen2DImmediate->Draw_TextureRotatedEx(iTexture, fX, fY, fWidth, fHeight, fAngle, fCenterX, fCenterY, color1, color2, color3, color4, 0, 0, 1, 1);
		}

		unsafe public void Draw_TextureRotatedEx(int iTexture, float fX, float fY, float fWidth, float fHeight, float fAngle, float fCenterX, float fCenterY, int color1, int color2, int color3, int color4, float tu1)
		{
			pScreen2DImmediate->Draw_TextureRotatedEx(iTexture, fX, fY, fWidth, fHeight, fAngle, fCenterX, fCenterY, color1, color2, color3, color4, tu1, 0, 1, 1);
		}

		unsafe public void Draw_TextureRotatedEx(int iTexture, float fX, float fY, float fWidth, float fHeight, float fAngle, float fCenterX, float fCenterY, int color1, int color2, int color3, int color4, float tu1, float tv1)
		{
			pScreen2DImmediate->Draw_TextureRotatedEx(iTexture, fX, fY, fWidth, fHeight, fAngle, fCenterX, fCenterY, color1, color2, color3, color4, tu1, tv1, 1, 1);
		}

		unsafe public void Draw_TextureRotatedEx(int iTexture, float fX, float fY, float fWidth, float fHeight, float fAngle, float fCenterX, float fCenterY, int color1, int color2, int color3, int color4, float tu1, float tv1, float tu2)
		{
			pScreen2DImmediate->Draw_TextureRotatedEx(iTexture, fX, fY, fWidth, fHeight, fAngle, fCenterX, fCenterY, color1, color2, color3, color4, tu1, tv1, tu2, 1);
		}

		/// <summary>
		/// The full form forwards all sixteen arguments unchanged.
		/// </summary>
		unsafe public void Draw_TextureRotatedEx(int iTexture, float fX, float fY, float fWidth, float fHeight, float fAngle, float fCenterX, float fCenterY, int color1, int color2, int color3, int color4, float tu1, float tv1, float tu2, float tv2)
		{
			pScreen2DImmediate->Draw_TextureRotatedEx(iTexture, fX, fY, fWidth, fHeight, fAngle, fCenterX, fCenterY, color1, color2, color3, color4, tu1, tv1, tu2, tv2);
		}

		/// <summary>
		/// Same shader handling as Draw_FullscreenQuadWithShader: null becomes a null pointer, and
		/// both texture layers default to 0.
		/// </summary>
		unsafe public void Draw_QuadWithShader(TVShader pShader, float fX1, float fY1, float fX2, float fY2, float fTu1, float fTv1, float fTu2, float fTv2)
		{
			CTVShader* _arg0__CTVShader = null;
			if (pShader != null)
			{
				_arg0__CTVShader = pShader.GetCorePointer();
			}
			pScreen2DImmediate->Draw_QuadWithShader(_arg0__CTVShader, fX1, fY1, fX2, fY2, fTu1, fTv1, fTu2, fTv2, 0, 0);
		}

		unsafe public void Draw_QuadWithShader(TVShader pShader, float fX1, float fY1, float fX2, float fY2, float fTu1, float fTv1, float fTu2, float fTv2, int iOptionalTextureLayer0)
		{
			CTVShader* _arg0__CTVShader = null;
			if (pShader != null)
			{
				_arg0__CTVShader = pShader.GetCorePointer();
			}
			pScreen2DImmediate->Draw_QuadWithShader(_arg0__CTVShader, fX1, fY1, fX2, fY2, fTu1, fTv1, fTu2, fTv2, iOptionalTextureLayer0, 0);
		}

		/// <summary>
		/// The full form forwards both texture layers unchanged.
		/// </summary>
		unsafe public void Draw_QuadWithShader(TVShader pShader, float fX1, float fY1, float fX2, float fY2, float fTu1, float fTv1, float fTu2, float fTv2, int iOptionalTextureLayer0, int iOptionalTextureLayer1)
		{
			CTVShader* _arg0__CTVShader = null;
			if (pShader != null)
			{
				_arg0__CTVShader = pShader.GetCorePointer();
			}
			pScreen2DImmediate->Draw_QuadWithShader(_arg0__CTVShader, fX1, fY1, fX2, fY2, fTu1, fTv1, fTu2, fTv2, iOptionalTextureLayer0, iOptionalTextureLayer1);
		}

		/// <summary>
		/// Destroys the native object and clears the field. Because the field is cleared, a second
		/// Dispose finds null and destroys nothing.
		/// </summary>
		unsafe private void Dispose_Renamed()
		{
		   // The same deleting-destructor call SetCorePointer uses for a pointer it replaces.
		   if (pScreen2DImmediate != null) pScreen2DImmediate->__delDtor(1u);
		   // Clearing the field means any later call that dereferences pScreen2DImmediate meets a
		   // null pointer.
		   pScreen2DImmediate = null;
		}

		/// <summary>
		/// Releases the native object only when disposing is true. With false, this method leaves
		/// the pointer untouched.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing) 
			{
				Dispose_Renamed();
			}
		}

		/// <summary>
		/// Releases the native object and tells the garbage collector that no finalization is
		/// needed for this instance.
		/// </summary>
		unsafe public void Dispose()
		{
			Dispose(true);	
			// Comes after Dispose(true), so finalization is suppressed only once the native object
			// has been released.
			System.GC.SuppressFinalize(this);
		}

	} // class TVScreen2DImmediate

} // namespace RALVEVEX
