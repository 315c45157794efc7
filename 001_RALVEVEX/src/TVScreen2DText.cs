/*
 * Wraps a native text-rendering object held through an unmanaged pointer and forwards font
 * creation, drawing, lookup, save/load and deletion to matching Module1 functions. A method that
 * takes a string converts it to a native buffer with Module1.ConvertStringToChar (or
 * ConvertStringToCharUnicode), passes that buffer with the core pointer, then frees it with
 * Module1.delete before returning the native result unchanged. Shorter overloads fill the missing
 * arguments with fixed defaults: font id 0, scales 1f, ClearType off, texture included or loaded,
 * default texture 0. The wrapper owns the pointer, so replacing it or disposing deletes the old
 * native object. The forwarding calls use the pointer without a null check, so SetCorePointer must
 * run first.
 */
using System;
using System.Runtime.InteropServices;
namespace RALVEVEX
{
	public class TVScreen2DText : IDisposable
	{
		/// <summary>
		/// Owned native object; null means none is attached. SetCorePointer and ReleaseCore are the
		/// only places that delete it.
		/// </summary>
		private unsafe CTVScreen2DText* pScreen2DText;

		/// <summary>
		/// Deletes any native object already held before taking ownership of pCore, so callers must
		/// not delete the old object themselves.
		/// </summary>
		public unsafe void SetCorePointer(CTVScreen2DText* pCore)
		{
			if (pScreen2DText != null)
			{
				CTVScreen2DText* ptr = pScreen2DText;
				if (ptr != null)
				{
					Module1.DeleteScreen2DText(ptr, 1u);
				}
			}
			pScreen2DText = pCore;
		}

		public unsafe CTVScreen2DText* GetCorePointer()
		{
			return pScreen2DText;
		}

		/// <summary>
		/// Reads the first four bytes of the native object as an int, so the pointer must be
		/// non-null.
		/// </summary>
		public unsafe int GetIndex()
		{
			return *(int*)pScreen2DText;
		}

		/// <summary>
		/// Writes the same leading int that GetIndex reads.
		/// </summary>
		public unsafe void SetIndex(int iIndex)
		{
			*(int*)pScreen2DText = iIndex;
		}

		/// <summary>
		/// Both names are converted up front and freed after the native call, in reverse order of
		/// allocation; the int from the native create call is returned as is.
		/// </summary>
		public unsafe int NormalFont_Create(string sUserFont, string sFontName, int iSize, [MarshalAs(UnmanagedType.U1)] bool bBold, [MarshalAs(UnmanagedType.U1)] bool bUnderlined, [MarshalAs(UnmanagedType.U1)] bool bItalic)
		{
			sbyte* ptr2;
			sbyte* ptr = Module1.ConvertStringToChar(sUserFont);
			ptr2 = Module1.ConvertStringToChar(sFontName);
			// The native call reads the buffers, so it must run before either one is freed.
			int num = Module1.TVScreen2DText_NormalFont_Create(pScreen2DText, ptr, ptr2, iSize, bBold, bUnderlined, bItalic);
			if (ptr2 != null)
			{
				Module1.delete(ptr2);
				ptr2 = null;
			}
			if (ptr != null)
			{
				Module1.delete(ptr);
				ptr = null;
			}
			return num;
		}

		/// <summary>
		/// Uses font 0 when no font is given.
		/// </summary>
		public unsafe void NormalFont_DrawText(string sText, float x, float y, int iColor)
		{
			sbyte* ptr = Module1.ConvertStringToChar(sText);
			Module1.TVScreen2DText_NormalFont_DrawText(pScreen2DText, ptr, x, y, iColor, 0);
			if (ptr != null)
			{
				Module1.delete(ptr);
				ptr = null;
			}
		}

		/// <summary>
		/// Same as the four-argument overload but with an explicit normal-font id.
		/// </summary>
		public unsafe void NormalFont_DrawText(string sText, float x, float y, int iColor, int iNFont)
		{
			sbyte* ptr = Module1.ConvertStringToChar(sText);
			Module1.TVScreen2DText_NormalFont_DrawText(pScreen2DText, ptr, x, y, iColor, iNFont);
			if (ptr != null)
			{
				Module1.delete(ptr);
				ptr = null;
			}
		}

		/// <summary>
		/// Passes false for ClearType antialiasing; the next overload exposes that flag.
		/// </summary>
		public unsafe int TextureFont_Create(string sUserFont, string sFontName, int iSize, [MarshalAs(UnmanagedType.U1)] bool bBold, [MarshalAs(UnmanagedType.U1)] bool bUnderlined, [MarshalAs(UnmanagedType.U1)] bool bItalic, [MarshalAs(UnmanagedType.U1)] bool bInternational)
		{
			sbyte* ptr2;
			sbyte* ptr = Module1.ConvertStringToChar(sUserFont);
			ptr2 = Module1.ConvertStringToChar(sFontName);
			int num = Module1.TVScreen2DText_TextureFont_Create(pScreen2DText, ptr, ptr2, iSize, bBold, bUnderlined, bItalic, bInternational, false);
			if (ptr2 != null)
			{
				Module1.delete(ptr2);
				ptr2 = null;
			}
			if (ptr != null)
			{
				Module1.delete(ptr);
				ptr = null;
			}
			return num;
		}

		public unsafe int TextureFont_Create(string sUserFont, string sFontName, int iSize, [MarshalAs(UnmanagedType.U1)] bool bBold, [MarshalAs(UnmanagedType.U1)] bool bUnderlined, [MarshalAs(UnmanagedType.U1)] bool bItalic, [MarshalAs(UnmanagedType.U1)] bool bInternational, [MarshalAs(UnmanagedType.U1)] bool bUseClearTypeAntialiasing)
		{
			sbyte* ptr2;
			sbyte* ptr = Module1.ConvertStringToChar(sUserFont);
			ptr2 = Module1.ConvertStringToChar(sFontName);
			int num = Module1.TVScreen2DText_TextureFont_Create(pScreen2DText, ptr, ptr2, iSize, bBold, bUnderlined, bItalic, bInternational, bUseClearTypeAntialiasing);
			if (ptr2 != null)
			{
				Module1.delete(ptr2);
				ptr2 = null;
			}
			if (ptr != null)
			{
				Module1.delete(ptr);
				ptr = null;
			}
			return num;
		}

		public unsafe void TextureFont_DrawBillboardText(string sText, float x, float y, float z, int iColor)
		{
			sbyte* ptr = Module1.ConvertStringToChar(sText);
			// Defaults to font 0 and a scale of 1f on both axes.
			Module1.TVScreen2DText_TextureFont_DrawBillboardText(pScreen2DText, ptr, x, y, z, iColor, 0, 1f, 1f);
			if (ptr != null)
			{
				Module1.delete(ptr);
				ptr = null;
			}
		}

		public unsafe void TextureFont_DrawBillboardText(string sText, float x, float y, float z, int iColor, int iFontID)
		{
			sbyte* ptr = Module1.ConvertStringToChar(sText);
			Module1.TVScreen2DText_TextureFont_DrawBillboardText(pScreen2DText, ptr, x, y, z, iColor, iFontID, 1f, 1f);
			if (ptr != null)
			{
				Module1.delete(ptr);
				ptr = null;
			}
		}

		/// <summary>
		/// Only the X scale is given; Y stays at 1f.
		/// </summary>
		public unsafe void TextureFont_DrawBillboardText(string sText, float x, float y, float z, int iColor, int iFontID, float fBillboardScaleX)
		{
			sbyte* ptr = Module1.ConvertStringToChar(sText);
			Module1.TVScreen2DText_TextureFont_DrawBillboardText(pScreen2DText, ptr, x, y, z, iColor, iFontID, fBillboardScaleX, 1f);
			if (ptr != null)
			{
				Module1.delete(ptr);
				ptr = null;
			}
		}

		public unsafe void TextureFont_DrawBillboardText(string sText, float x, float y, float z, int iColor, int iFontID, float fBillboardScaleX, float fBillboardScaleY)
		{
			sbyte* ptr = Module1.ConvertStringToChar(sText);
			Module1.TVScreen2DText_TextureFont_DrawBillboardText(pScreen2DText, ptr, x, y, z, iColor, iFontID, fBillboardScaleX, fBillboardScaleY);
			if (ptr != null)
			{
				Module1.delete(ptr);
				ptr = null;
			}
		}

		/// <summary>
		/// Uses texture font 0 when no font is given.
		/// </summary>
		public unsafe void TextureFont_DrawText(string sText, float x, float y, int iColor)
		{
			sbyte* ptr = Module1.ConvertStringToChar(sText);
			Module1.TVScreen2DText_TextureFont_DrawText(pScreen2DText, ptr, x, y, iColor, 0);
			if (ptr != null)
			{
				Module1.delete(ptr);
				ptr = null;
			}
		}

		public unsafe void TextureFont_DrawText(string sText, float x, float y, int iColor, int iTFont)
		{
			sbyte* ptr = Module1.ConvertStringToChar(sText);
			Module1.TVScreen2DText_TextureFont_DrawText(pScreen2DText, ptr, x, y, iColor, iTFont);
			if (ptr != null)
			{
				Module1.delete(ptr);
				ptr = null;
			}
		}

		/// <summary>
		/// Draws at scale 1f on both axes with font 0, matching the later overloads with their
		/// defaults filled in.
		/// </summary>
		public unsafe void TextureFont_DrawTextScaled(string sText, float x, float y, int iColor)
		{
			sbyte* ptr = Module1.ConvertStringToChar(sText);
			Module1.TVScreen2DText_TextureFont_DrawTextScaled(pScreen2DText, ptr, x, y, iColor, 1f, 1f, 0);
			if (ptr != null)
			{
				Module1.delete(ptr);
				ptr = null;
			}
		}

		/// <summary>
		/// For example, fScaleX 2 gives the native call 2, 1f, 0.
		/// </summary>
		public unsafe void TextureFont_DrawTextScaled(string sText, float x, float y, int iColor, float fScaleX)
		{
			sbyte* ptr = Module1.ConvertStringToChar(sText);
			Module1.TVScreen2DText_TextureFont_DrawTextScaled(pScreen2DText, ptr, x, y, iColor, fScaleX, 1f, 0);
			if (ptr != null)
			{
				Module1.delete(ptr);
				ptr = null;
			}
		}

		public unsafe void TextureFont_DrawTextScaled(string sText, float x, float y, int iColor, float fScaleX, float fScaleY)
		{
			sbyte* ptr = Module1.ConvertStringToChar(sText);
			Module1.TVScreen2DText_TextureFont_DrawTextScaled(pScreen2DText, ptr, x, y, iColor, fScaleX, fScaleY, 0);
			if (ptr != null)
			{
				Module1.delete(ptr);
				ptr = null;
			}
		}

		public unsafe void TextureFont_DrawTextScaled(string sText, float x, float y, int iColor, float fScaleX, float fScaleY, int iTFont)
		{
			sbyte* ptr = Module1.ConvertStringToChar(sText);
			Module1.TVScreen2DText_TextureFont_DrawTextScaled(pScreen2DText, ptr, x, y, iColor, fScaleX, fScaleY, iTFont);
			if (ptr != null)
			{
				Module1.delete(ptr);
				ptr = null;
			}
		}

		/// <summary>
		/// No string is passed, so nothing is allocated or freed.
		/// </summary>
		public unsafe int TextureFont_GetTexture(int iFontId)
		{
			return Module1.TVScreen2DText_TextureFont_GetTexture(pScreen2DText, iFontId);
		}

		/// <summary>
		/// Forwards only; no managed state is kept about which fonts exist.
		/// </summary>
		public unsafe void Font_DeleteAll()
		{
			Module1.TVScreen2DText_Font_DeleteAll(pScreen2DText);
		}

		/// <summary>
		/// iIndex is passed straight through without any range check here.
		/// </summary>
		public unsafe void Font_Delete(int iIndex)
		{
			Module1.TVScreen2DText_Font_Delete(pScreen2DText, iIndex);
		}

		/// <summary>
		/// Passes false for bUseScreen2D.
		/// </summary>
		public unsafe void Action_BeginText()
		{
			Module1.TVScreen2DText_Action_BeginText(pScreen2DText, false);
		}

		public unsafe void Action_BeginText([MarshalAs(UnmanagedType.U1)] bool bUseScreen2D)
		{
			Module1.TVScreen2DText_Action_BeginText(pScreen2DText, bUseScreen2D);
		}

		/// <summary>
		/// Neither begin call nor this end call tracks state on the managed side, so nothing here
		/// checks that they are paired.
		/// </summary>
		public unsafe void Action_EndText()
		{
			Module1.TVScreen2DText_Action_EndText(pScreen2DText);
		}

		/// <summary>
		/// Returns whatever int the native lookup yields; not-found handling is left to the native
		/// side.
		/// </summary>
		public unsafe int NormalFont_GetFontByName(string sFontName)
		{
			sbyte* ptr = Module1.ConvertStringToChar(sFontName);
			int num = Module1.TVScreen2DText_NormalFont_GetFontByName(pScreen2DText, ptr);
			if (ptr != null)
			{
				Module1.delete(ptr);
				ptr = null;
			}
			return num;
		}

		public unsafe int TextureFont_GetFontByName(string sFontName)
		{
			sbyte* ptr = Module1.ConvertStringToChar(sFontName);
			int num = Module1.TVScreen2DText_TextureFont_GetFontByName(pScreen2DText, ptr);
			if (ptr != null)
			{
				Module1.delete(ptr);
				ptr = null;
			}
			return num;
		}

		/// <summary>
		/// Uses a wide-char buffer instead of sbyte; unlike the other draw calls there is no
		/// overload that defaults the font.
		/// </summary>
		public unsafe void NormalFont_DrawTextUnicode(string sUnicodeText, float x, float y, int iColor, int iNFont)
		{
			char* ptr = Module1.ConvertStringToCharUnicode(sUnicodeText);
			Module1.TVScreen2DText_NormalFont_DrawTextUnicode(pScreen2DText, ptr, x, y, iColor, iNFont);
			if (ptr != null)
			{
				Module1.delete(ptr);
				ptr = null;
			}
		}

		/// <summary>
		/// Includes the texture by default by passing true.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool TextureFont_Save(int iTextureFontID, string sDataSource)
		{
			sbyte* ptr = Module1.ConvertStringToChar(sDataSource);
			// The native bool result is returned only after the path buffer is freed.
			bool flag = Module1.TVScreen2DText_TextureFont_Save(pScreen2DText, iTextureFontID, ptr, true);
			if (ptr != null)
			{
				Module1.delete(ptr);
				ptr = null;
			}
			return flag;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool TextureFont_Save(int iTextureFontID, string sDataSource, [MarshalAs(UnmanagedType.U1)] bool bIncludeTexture)
		{
			sbyte* ptr = Module1.ConvertStringToChar(sDataSource);
			bool flag = Module1.TVScreen2DText_TextureFont_Save(pScreen2DText, iTextureFontID, ptr, bIncludeTexture);
			if (ptr != null)
			{
				Module1.delete(ptr);
				ptr = null;
			}
			return flag;
		}

		/// <summary>
		/// Loads the texture and uses default texture 0.
		/// </summary>
		public unsafe int TextureFont_Load(string sDataSource)
		{
			sbyte* ptr = Module1.ConvertStringToChar(sDataSource);
			int num = Module1.TVScreen2DText_TextureFont_Load(pScreen2DText, ptr, true, 0);
			if (ptr != null)
			{
				Module1.delete(ptr);
				ptr = null;
			}
			return num;
		}

		/// <summary>
		/// Keeps default texture 0 and lets the caller choose whether the texture is loaded.
		/// </summary>
		public unsafe int TextureFont_Load(string sDataSource, [MarshalAs(UnmanagedType.U1)] bool bLoadTexture)
		{
			sbyte* ptr = Module1.ConvertStringToChar(sDataSource);
			int num = Module1.TVScreen2DText_TextureFont_Load(pScreen2DText, ptr, bLoadTexture, 0);
			if (ptr != null)
			{
				Module1.delete(ptr);
				ptr = null;
			}
			return num;
		}

		public unsafe int TextureFont_Load(string sDataSource, [MarshalAs(UnmanagedType.U1)] bool bLoadTexture, int iDefaultTexture)
		{
			sbyte* ptr = Module1.ConvertStringToChar(sDataSource);
			int num = Module1.TVScreen2DText_TextureFont_Load(pScreen2DText, ptr, bLoadTexture, iDefaultTexture);
			if (ptr != null)
			{
				Module1.delete(ptr);
				ptr = null;
			}
			return num;
		}

		/// <summary>
		/// Deletes the owned native object in the same way SetCorePointer does, then clears the
		/// field.
		/// </summary>
		private unsafe void ReleaseCore()
		{
			if (pScreen2DText != null)
			{
				CTVScreen2DText* ptr = pScreen2DText;
				if (ptr != null)
				{
					Module1.DeleteScreen2DText(ptr, 1u);
				}
			}
			// Resetting to null makes a second Dispose call a no-op, because the null check above
			// then skips the delete.
			pScreen2DText = (CTVScreen2DText*)0;
		}

		/// <summary>
		/// With disposing false nothing is released. This class declares no finalizer, so the
		/// native object is freed only through Dispose() or by replacing it with SetCorePointer.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				ReleaseCore();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			// The native object has already been released at this point, so finalization is
			// suppressed.
			GC.SuppressFinalize(this);
		}
	}
}
