/*
 * Wraps one native CTVTextureFactory object in a managed class, so callers can load, create, save,
 * lock, query and delete textures using managed strings, bools and enums instead of native types.
 * The class holds a single raw pointer. SetCorePointer installs it, and almost every public method
 * forwards through it to the native method of the same name. Each string argument is converted to
 * an sbyte buffer with Module1.ConvertStringToChar, the native call is made, and each buffer is
 * then released with Module1.Delete before the native result is returned unchanged. Shorter
 * overloads fill trailing native parameters with fixed defaults, managed enums are cast to their
 * native counterparts by numeric value, and Dispose or a later SetCorePointer deletes the held
 * native object.
 */
using System;

namespace RALVEVEX
{ 
	/// <summary>
	/// Every forwarding method below dereferences pTextureFactory directly. A live native object
	/// must therefore be installed with SetCorePointer before any of them is called, and none of
	/// them may be called after Dispose has cleared the pointer. The wrapper keeps no other state:
	/// texture ids, cycle indices, lock state and device contexts all live on the native side and
	/// pass through as plain ints and bools.
	/// </summary>
	public class TVTextureFactory : IDisposable
	{
		/// <summary>
		/// The native object this wrapper owns. As an unsafe pointer field it starts as null.
		/// SetCorePointer deletes it when it is replaced, and ReleaseCore deletes it on Dispose and
		/// sets it back to null.
		/// </summary>
		private unsafe CTVTextureFactory* pTextureFactory; 

		/// <summary>
		/// Takes ownership of pCore. Any native object already held is deleted with
		/// CTVTextureFactory.Delete before the new pointer is stored, so no other code may keep
		/// using the old pointer afterwards. Passing null deletes the current object and leaves the
		/// wrapper empty, and the forwarding methods then cannot be used until a new pointer is
		/// set.
		/// </summary>
		unsafe public void SetCorePointer(CTVTextureFactory* pCore) 
		{	
			if (pTextureFactory != null)
				CTVTextureFactory.Delete(pTextureFactory);
			pTextureFactory = pCore;
		}

		/// <summary>
		/// Hands out the raw pointer without giving up ownership. The wrapper still deletes the
		/// object on Dispose or on the next SetCorePointer, so callers must neither delete it
		/// themselves nor hold on to it past either of those points.
		/// </summary>
		unsafe public CTVTextureFactory* GetCorePointer() 
		{
			return pTextureFactory;
		}  

        /// <summary>
        /// Index get and set are pure pass-throughs. The wrapper stores no copy, so GetIndex always
        /// reads the current native value.
        /// </summary>
        unsafe public int GetIndex()
        {
            return pTextureFactory->GetIndex();
        }

        unsafe public void SetIndex(int iIndex)
        {
            pTextureFactory->SetIndex(iIndex);
        }
		 
		/// <summary>
		/// Loads with every optional native argument defaulted: a null texture name, -1 for both
		/// width and height, TV_COLORKEY_NO, and true for filter-and-stretch. For example,
		/// LoadTexture(path) becomes pTextureFactory-&gt;LoadTexture(buffer, null, -1, -1,
		/// TV_COLORKEY_NO, true), and the native int is returned as it is.
		/// </summary>
		unsafe public int LoadTexture(string sFilename)		
		{
                // The converted buffer has to stay alive for the whole native call, which is why
                // it is deleted only after that call has returned.
                sbyte* SFilename = Module1.ConvertStringToChar(sFilename); 
                int ReturnValue = pTextureFactory->LoadTexture(SFilename, null, -1, -1, cCONST_TV_COLORKEY.TV_COLORKEY_NO, true);
                // When the conversion yields a null pointer, no delete is attempted. Otherwise the
                // buffer is released and the local cleared, so the pointer cannot be reused by
                // mistake later in the method.
                if(SFilename != null) {
                        Module1.Delete(SFilename);
                        SFilename = null;
                }
		 return ReturnValue;
		}

		/// <summary>
		/// Like the one-argument form, but sTextureName is converted too and passed as the name
		/// buffer. Both buffers are released after the call, the name first and then the filename.
		/// </summary>
		unsafe public int LoadTexture(string sFilename, string sTextureName)		
		{
                sbyte* SFilename = Module1.ConvertStringToChar(sFilename);
                sbyte* STextureName = Module1.ConvertStringToChar(sTextureName); 
                int ReturnValue = pTextureFactory->LoadTexture(SFilename, STextureName, -1, -1, cCONST_TV_COLORKEY.TV_COLORKEY_NO, true);
                if(STextureName != null) {
                        Module1.Delete(STextureName);
                        STextureName = null;
                }
                if(SFilename != null) {
                        Module1.Delete(SFilename);
                        SFilename = null;
                }
		 return ReturnValue;
		}

        /// <summary>
        /// Takes the width from the caller and keeps -1 for the height. For example,
        /// LoadTexture(path, name, 256) forwards (path, name, 256, -1, TV_COLORKEY_NO, true).
        /// </summary>
        unsafe public int LoadTexture(string sFilename, string sTextureName, int iWidth)
		{
                sbyte* SFilename = Module1.ConvertStringToChar(sFilename);
                sbyte* STextureName = Module1.ConvertStringToChar(sTextureName); 
                int ReturnValue = pTextureFactory->LoadTexture(SFilename, STextureName, iWidth, -1, cCONST_TV_COLORKEY.TV_COLORKEY_NO, true);
                if(STextureName != null) {
                        Module1.Delete(STextureName);
                        STextureName = null;
                }
                if(SFilename != null) {
                        Module1.Delete(SFilename);
                        SFilename = null;
                }
		 return ReturnValue;
		}

        /// <summary>
        /// Both dimensions now come from the caller. Colour key and filter-and-stretch still
        /// default to TV_COLORKEY_NO and true.
        /// </summary>
        unsafe public int LoadTexture(string sFilename, string sTextureName, int iWidth, int iHeight)
		{
                sbyte* SFilename = Module1.ConvertStringToChar(sFilename);
                sbyte* STextureName = Module1.ConvertStringToChar(sTextureName); 
                int ReturnValue = pTextureFactory->LoadTexture(SFilename, STextureName, iWidth, iHeight, cCONST_TV_COLORKEY.TV_COLORKEY_NO, true);
                if(STextureName != null) {
                        Module1.Delete(STextureName);
                        STextureName = null;
                }
                if(SFilename != null) {
                        Module1.Delete(SFilename);
                        SFilename = null;
                }
		 return ReturnValue;
		}

        unsafe public int LoadTexture(string sFilename, string sTextureName, int iWidth, int iHeight, CONST_TV_COLORKEY eColorKey)
		{
                sbyte* SFilename = Module1.ConvertStringToChar(sFilename);
                sbyte* STextureName = Module1.ConvertStringToChar(sTextureName); 
                // The cast from CONST_TV_COLORKEY to cCONST_TV_COLORKEY keeps the underlying
                // number only. The two enums must therefore hold identical values member for
                // member, or the native side receives a different key than the caller named.
                int ReturnValue = pTextureFactory->LoadTexture(SFilename, STextureName, iWidth, iHeight, (cCONST_TV_COLORKEY)eColorKey, true);
                if(STextureName != null) {
                        Module1.Delete(STextureName);
                        STextureName = null;
                }
                if(SFilename != null) {
                        Module1.Delete(SFilename);
                        SFilename = null;
                }
		 return ReturnValue;
		}

        /// <summary>
        /// The full overload forwards every argument, with only the string conversion and the enum
        /// cast in between. Each shorter LoadTexture overload above is this call with its trailing
        /// values fixed.
        /// </summary>
        unsafe public int LoadTexture(string sFilename, string sTextureName, int iWidth, int iHeight, CONST_TV_COLORKEY eColorKey, bool bFilterAndStretch)
		{
                sbyte* SFilename = Module1.ConvertStringToChar(sFilename);
                sbyte* STextureName = Module1.ConvertStringToChar(sTextureName); 
                int ReturnValue = pTextureFactory->LoadTexture(SFilename, STextureName, iWidth, iHeight, (cCONST_TV_COLORKEY)eColorKey, bFilterAndStretch);
                if(STextureName != null) {
                        Module1.Delete(STextureName);
                        STextureName = null;
                }
                if(SFilename != null) {
                        Module1.Delete(SFilename);
                        SFilename = null;
                }
		 return ReturnValue;
		}

		/// <summary>
		/// Bump loads use their own defaults: a null name, -1 for width and height, false for the
		/// filter flag, and 32.0f in the position that the six-argument overload exposes as
		/// fAmplitude. For example, LoadBumpTexture(path) forwards (buffer, null, -1, -1, false,
		/// 32.0f).
		/// </summary>
		unsafe public int LoadBumpTexture(string sFilename)		
		{
                sbyte* SFilename = Module1.ConvertStringToChar(sFilename); 
                int ReturnValue = pTextureFactory->LoadBumpTexture(SFilename, null, -1, -1, false, 32.0f);
                if(SFilename != null) {
                        Module1.Delete(SFilename);
                        SFilename = null;
                }
		 return ReturnValue;
		}

		/// <summary>
		/// Adds the texture name buffer. Size, filter and amplitude stay at their defaults, and
		/// both buffers are released after the native call returns.
		/// </summary>
		unsafe public int LoadBumpTexture(string sFilename, string sTextureName)		
		{
                sbyte* SFilename = Module1.ConvertStringToChar(sFilename);
                sbyte* STextureName = Module1.ConvertStringToChar(sTextureName); 
                int ReturnValue = pTextureFactory->LoadBumpTexture(SFilename, STextureName, -1, -1, false, 32.0f);
                if(STextureName != null) {
                        Module1.Delete(STextureName);
                        STextureName = null;
                }
                if(SFilename != null) {
                        Module1.Delete(SFilename);
                        SFilename = null;
                }
		 return ReturnValue;
		}

        /// <summary>
        /// The width comes from the caller, while the height stays -1, the filter stays false and
        /// the amplitude stays 32.0f.
        /// </summary>
        unsafe public int LoadBumpTexture(string sFilename, string sTextureName, int iWidth)
		{
                sbyte* SFilename = Module1.ConvertStringToChar(sFilename);
                sbyte* STextureName = Module1.ConvertStringToChar(sTextureName); 
                int ReturnValue = pTextureFactory->LoadBumpTexture(SFilename, STextureName, iWidth, -1, false, 32.0f);
                if(STextureName != null) {
                        Module1.Delete(STextureName);
                        STextureName = null;
                }
                if(SFilename != null) {
                        Module1.Delete(SFilename);
                        SFilename = null;
                }
		 return ReturnValue;
		}

        /// <summary>
        /// Both dimensions are supplied. The filter flag is still false and the amplitude still
        /// 32.0f.
        /// </summary>
        unsafe public int LoadBumpTexture(string sFilename, string sTextureName, int iWidth, int iHeight)
		{
                sbyte* SFilename = Module1.ConvertStringToChar(sFilename);
                sbyte* STextureName = Module1.ConvertStringToChar(sTextureName); 
                int ReturnValue = pTextureFactory->LoadBumpTexture(SFilename, STextureName, iWidth, iHeight, false, 32.0f);
                if(STextureName != null) {
                        Module1.Delete(STextureName);
                        STextureName = null;
                }
                if(SFilename != null) {
                        Module1.Delete(SFilename);
                        SFilename = null;
                }
		 return ReturnValue;
		}

        /// <summary>
        /// Only the amplitude still defaults to 32.0f in this overload.
        /// </summary>
        unsafe public int LoadBumpTexture(string sFilename, string sTextureName, int iWidth, int iHeight, bool bTextureFilter)
		{
                sbyte* SFilename = Module1.ConvertStringToChar(sFilename);
                sbyte* STextureName = Module1.ConvertStringToChar(sTextureName); 
                int ReturnValue = pTextureFactory->LoadBumpTexture(SFilename, STextureName, iWidth, iHeight, bTextureFilter, 32.0f);
                if(STextureName != null) {
                        Module1.Delete(STextureName);
                        STextureName = null;
                }
                if(SFilename != null) {
                        Module1.Delete(SFilename);
                        SFilename = null;
                }
		 return ReturnValue;
		}

        /// <summary>
        /// All six values are forwarded unchanged. The two string buffers are released afterwards
        /// in the same order as in the other loaders.
        /// </summary>
        unsafe public int LoadBumpTexture(string sFilename, string sTextureName, int iWidth, int iHeight, bool bTextureFilter, float fAmplitude)
		{
                sbyte* SFilename = Module1.ConvertStringToChar(sFilename);
                sbyte* STextureName = Module1.ConvertStringToChar(sTextureName); 
                int ReturnValue = pTextureFactory->LoadBumpTexture(SFilename, STextureName, iWidth, iHeight, bTextureFilter, fAmplitude);
                if(STextureName != null) {
                        Module1.Delete(STextureName);
                        STextureName = null;
                }
                if(SFilename != null) {
                        Module1.Delete(SFilename);
                        SFilename = null;
                }
		 return ReturnValue;
		}

		/// <summary>
		/// Volume loads take no size arguments. Their defaults are a null name, TV_COLORKEY_NO and
		/// false for the filter flag, so LoadVolumeTexture(path) forwards (buffer, null,
		/// TV_COLORKEY_NO, false).
		/// </summary>
		unsafe public int LoadVolumeTexture(string sFilename)		
		{
                sbyte* SFilename = Module1.ConvertStringToChar(sFilename); 
                int ReturnValue = pTextureFactory->LoadVolumeTexture(SFilename, null, cCONST_TV_COLORKEY.TV_COLORKEY_NO, false);
                if(SFilename != null) {
                        Module1.Delete(SFilename);
                        SFilename = null;
                }
		 return ReturnValue;
		}

		/// <summary>
		/// Adds the converted name. The colour key and filter remain TV_COLORKEY_NO and false.
		/// </summary>
		unsafe public int LoadVolumeTexture(string sFilename, string sTextureName)		
		{
                sbyte* SFilename = Module1.ConvertStringToChar(sFilename);
                sbyte* STextureName = Module1.ConvertStringToChar(sTextureName); 
                int ReturnValue = pTextureFactory->LoadVolumeTexture(SFilename, STextureName, cCONST_TV_COLORKEY.TV_COLORKEY_NO, false);
                if(STextureName != null) {
                        Module1.Delete(STextureName);
                        STextureName = null;
                }
                if(SFilename != null) {
                        Module1.Delete(SFilename);
                        SFilename = null;
                }
		 return ReturnValue;
		}

        /// <summary>
        /// The colour key is cast to the native enum by numeric value, and the filter flag still
        /// defaults to false.
        /// </summary>
        unsafe public int LoadVolumeTexture(string sFilename, string sTextureName, CONST_TV_COLORKEY eColorKey)		
		{
                sbyte* SFilename = Module1.ConvertStringToChar(sFilename);
                sbyte* STextureName = Module1.ConvertStringToChar(sTextureName); 
                int ReturnValue = pTextureFactory->LoadVolumeTexture(SFilename, STextureName, (cCONST_TV_COLORKEY)eColorKey, false);
                if(STextureName != null) {
                        Module1.Delete(STextureName);
                        STextureName = null;
                }
                if(SFilename != null) {
                        Module1.Delete(SFilename);
                        SFilename = null;
                }
		 return ReturnValue;
		}

        /// <summary>
        /// The full volume overload forwards every value, and the two buffers are released after
        /// the call.
        /// </summary>
        unsafe public int LoadVolumeTexture(string sFilename, string sTextureName, CONST_TV_COLORKEY eColorKey, bool bTextureFilter)		
		{
                sbyte* SFilename = Module1.ConvertStringToChar(sFilename);
                sbyte* STextureName = Module1.ConvertStringToChar(sTextureName); 
                int ReturnValue = pTextureFactory->LoadVolumeTexture(SFilename, STextureName, (cCONST_TV_COLORKEY)eColorKey, bTextureFilter);
                if(STextureName != null) {
                        Module1.Delete(STextureName);
                        STextureName = null;
                }
                if(SFilename != null) {
                        Module1.Delete(SFilename);
                        SFilename = null;
                }
		 return ReturnValue;
		}

		/// <summary>
		/// Cube loads take a single size. The defaults are -1 for the size, TV_COLORKEY_NO and
		/// false for filtering, so LoadCubeTexture(path, name) forwards (path, name, -1,
		/// TV_COLORKEY_NO, false).
		/// </summary>
		unsafe public int LoadCubeTexture(string sFilename)		
		{
                sbyte* SFilename = Module1.ConvertStringToChar(sFilename); 
                int ReturnValue = pTextureFactory->LoadCubeTexture(SFilename, null, -1, cCONST_TV_COLORKEY.TV_COLORKEY_NO, false);
                if(SFilename != null) {
                        Module1.Delete(SFilename);
                        SFilename = null;
                }
		 return ReturnValue;
		}

		unsafe public int LoadCubeTexture(string sFilename, string sTextureName)		
		{
                sbyte* SFilename = Module1.ConvertStringToChar(sFilename);
                sbyte* STextureName = Module1.ConvertStringToChar(sTextureName); 
                int ReturnValue = pTextureFactory->LoadCubeTexture(SFilename, STextureName, -1, cCONST_TV_COLORKEY.TV_COLORKEY_NO, false);
                if(STextureName != null) {
                        Module1.Delete(STextureName);
                        STextureName = null;
                }
                if(SFilename != null) {
                        Module1.Delete(SFilename);
                        SFilename = null;
                }
		 return ReturnValue;
		}

        /// <summary>
        /// The cube size comes from the caller, while the colour key and filter are still
        /// defaulted.
        /// </summary>
        unsafe public int LoadCubeTexture(string sFilename, string sTextureName, int iCubeSize)		
		{
                sbyte* SFilename = Module1.ConvertStringToChar(sFilename);
                sbyte* STextureName = Module1.ConvertStringToChar(sTextureName); 
                int ReturnValue = pTextureFactory->LoadCubeTexture(SFilename, STextureName, iCubeSize, cCONST_TV_COLORKEY.TV_COLORKEY_NO, false);
                if(STextureName != null) {
                        Module1.Delete(STextureName);
                        STextureName = null;
                }
                if(SFilename != null) {
                        Module1.Delete(SFilename);
                        SFilename = null;
                }
		 return ReturnValue;
		}

        /// <summary>
        /// The colour key is cast by numeric value, and filtering still defaults to false.
        /// </summary>
        unsafe public int LoadCubeTexture(string sFilename, string sTextureName, int iCubeSize, CONST_TV_COLORKEY eColorKey)		
		{
                sbyte* SFilename = Module1.ConvertStringToChar(sFilename);
                sbyte* STextureName = Module1.ConvertStringToChar(sTextureName); 
                int ReturnValue = pTextureFactory->LoadCubeTexture(SFilename, STextureName, iCubeSize, (cCONST_TV_COLORKEY)eColorKey, false);
                if(STextureName != null) {
                        Module1.Delete(STextureName);
                        STextureName = null;
                }
                if(SFilename != null) {
                        Module1.Delete(SFilename);
                        SFilename = null;
                }
		 return ReturnValue;
		}

        /// <summary>
        /// The full cube overload forwards all five values unchanged apart from the enum cast.
        /// </summary>
        unsafe public int LoadCubeTexture(string sFilename, string sTextureName, int iCubeSize, CONST_TV_COLORKEY eColorKey, bool bTextureFilter)		
		{
                sbyte* SFilename = Module1.ConvertStringToChar(sFilename);
                sbyte* STextureName = Module1.ConvertStringToChar(sTextureName); 
                int ReturnValue = pTextureFactory->LoadCubeTexture(SFilename, STextureName, iCubeSize, (cCONST_TV_COLORKEY)eColorKey, bTextureFilter);
                if(STextureName != null) {
                        Module1.Delete(STextureName);
                        STextureName = null;
                }
                if(SFilename != null) {
                        Module1.Delete(SFilename);
                        SFilename = null;
                }
		 return ReturnValue;
		}

		/// <summary>
		/// DUDV loads default to a null name, -1 for width and height, 32.0f for the amplitude and
		/// true for bMipMapDecrease. For example, LoadDUDVTexture(path) forwards (buffer, null, -1,
		/// -1, 32.0f, true).
		/// </summary>
		unsafe public int LoadDUDVTexture(string sFilename)		
		{
            sbyte* SFilename = Module1.ConvertStringToChar(sFilename);
            int ReturnValue = pTextureFactory->LoadDUDVTexture(SFilename, null, -1, -1, 32.0f, true);
            if (SFilename != null)
            {
                Module1.Delete(SFilename);
                SFilename = null;
            }
		 return ReturnValue;
		}

		/// <summary>
		/// Adds the name buffer to the defaulted DUDV call. Both buffers are released after it
		/// returns.
		/// </summary>
		unsafe public int LoadDUDVTexture(string sFilename, string sTextureName)		
		{
            sbyte* SFilename = Module1.ConvertStringToChar(sFilename);
            sbyte* STextureName = Module1.ConvertStringToChar(sTextureName);
            int ReturnValue = pTextureFactory->LoadDUDVTexture(SFilename, STextureName, -1, -1, 32.0f, true);
            if (STextureName != null)
            {
                Module1.Delete(STextureName);
                STextureName = null;
            }
            if (SFilename != null)
            {
                Module1.Delete(SFilename);
                SFilename = null;
            }
		 return ReturnValue;
		}

        /// <summary>
        /// The width comes from the caller and the height stays -1. The amplitude and mip-map flag
        /// keep 32.0f and true.
        /// </summary>
        unsafe public int LoadDUDVTexture(string sFilename, string sTextureName, int iWidth)
        {
            sbyte* SFilename = Module1.ConvertStringToChar(sFilename);
            sbyte* STextureName = Module1.ConvertStringToChar(sTextureName);
            int ReturnValue = pTextureFactory->LoadDUDVTexture(SFilename, STextureName, iWidth, -1, 32.0f, true);
            if (STextureName != null)
            {
                Module1.Delete(STextureName);
                STextureName = null;
            }
            if (SFilename != null)
            {
                Module1.Delete(SFilename);
                SFilename = null;
            }
            return ReturnValue;
        }


        /// <summary>
        /// Both sizes are supplied, and the amplitude and mip-map flag are still defaulted.
        /// </summary>
        unsafe public int LoadDUDVTexture(string sFilename, string sTextureName, int iWidth, int iHeight)
        {
            sbyte* SFilename = Module1.ConvertStringToChar(sFilename);
            sbyte* STextureName = Module1.ConvertStringToChar(sTextureName);
            int ReturnValue = pTextureFactory->LoadDUDVTexture(SFilename, STextureName, iWidth, iHeight, 32.0f, true);
            if (STextureName != null)
            {
                Module1.Delete(STextureName);
                STextureName = null;
            }
            if (SFilename != null)
            {
                Module1.Delete(SFilename);
                SFilename = null;
            }
            return ReturnValue;
        }


        /// <summary>
        /// The amplitude is supplied, and only bMipMapDecrease stays at its default of true.
        /// </summary>
        unsafe public int LoadDUDVTexture(string sFilename, string sTextureName, int iWidth, int iHeight, float fAmplitude)
        {
            sbyte* SFilename = Module1.ConvertStringToChar(sFilename);
            sbyte* STextureName = Module1.ConvertStringToChar(sTextureName);
            int ReturnValue = pTextureFactory->LoadDUDVTexture(SFilename, STextureName, iWidth, iHeight, fAmplitude, true);
            if (STextureName != null)
            {
                Module1.Delete(STextureName);
                STextureName = null;
            }
            if (SFilename != null)
            {
                Module1.Delete(SFilename);
                SFilename = null;
            }
            return ReturnValue;
        }



        /// <summary>
        /// The full DUDV overload forwards every argument, and the name and filename buffers are
        /// released afterwards.
        /// </summary>
        unsafe public int LoadDUDVTexture(string sFilename, string sTextureName, int iWidth, int iHeight, float fAmplitude, bool bMipMapDecrease)
        {
            sbyte* SFilename = Module1.ConvertStringToChar(sFilename);
            sbyte* STextureName = Module1.ConvertStringToChar(sTextureName);
            int ReturnValue = pTextureFactory->LoadDUDVTexture(SFilename, STextureName, iWidth, iHeight, fAmplitude, bMipMapDecrease);
            if (STextureName != null)
            {
                Module1.Delete(STextureName);
                STextureName = null;
            }
            if (SFilename != null)
            {
                Module1.Delete(SFilename);
                SFilename = null;
            }
            return ReturnValue;
        }



		/// <summary>
		/// Alpha loads have only size options. Both sizes default to -1 and the name to null, so
		/// the call forwards (buffer, null, -1, -1).
		/// </summary>
		unsafe public int LoadAlphaTexture(string sFilename)		
		{
            sbyte* SFilename = Module1.ConvertStringToChar(sFilename);
            int ReturnValue = pTextureFactory->LoadAlphaTexture(SFilename, null, -1, -1);
            if (SFilename != null)
            {
                Module1.Delete(SFilename);
                SFilename = null;
            }
		 return ReturnValue;
		}

		/// <summary>
		/// Adds the name buffer, and both sizes remain -1.
		/// </summary>
		unsafe public int LoadAlphaTexture(string sFilename, string sTextureName)		
		{
            sbyte* SFilename = Module1.ConvertStringToChar(sFilename);
            sbyte* STextureName = Module1.ConvertStringToChar(sTextureName);
            int ReturnValue = pTextureFactory->LoadAlphaTexture(SFilename, STextureName, -1, -1);
            if (STextureName != null)
            {
                Module1.Delete(STextureName);
                STextureName = null;
            }
            if (SFilename != null)
            {
                Module1.Delete(SFilename);
                SFilename = null;
            }
		 return ReturnValue;
		}

        /// <summary>
        /// The width comes from the caller and the height stays -1.
        /// </summary>
        unsafe public int LoadAlphaTexture(string sFilename, string sTextureName, int iWidth)
        {
            sbyte* SFilename = Module1.ConvertStringToChar(sFilename);
            sbyte* STextureName = Module1.ConvertStringToChar(sTextureName);
            int ReturnValue = pTextureFactory->LoadAlphaTexture(SFilename, STextureName, iWidth, -1);
            if (STextureName != null)
            {
                Module1.Delete(STextureName);
                STextureName = null;
            }
            if (SFilename != null)
            {
                Module1.Delete(SFilename);
                SFilename = null;
            }
            return ReturnValue;
        }


        /// <summary>
        /// Both sizes come from the caller. Apart from converting and releasing the two strings,
        /// nothing else happens here.
        /// </summary>
        unsafe public int LoadAlphaTexture(string sFilename, string sTextureName, int iWidth, int iHeight)
        {
            sbyte* SFilename = Module1.ConvertStringToChar(sFilename);
            sbyte* STextureName = Module1.ConvertStringToChar(sTextureName);
            int ReturnValue = pTextureFactory->LoadAlphaTexture(SFilename, STextureName, iWidth, iHeight);
            if (STextureName != null)
            {
                Module1.Delete(STextureName);
                STextureName = null;
            }
            if (SFilename != null)
            {
                Module1.Delete(SFilename);
                SFilename = null;
            }
            return ReturnValue;
        }



        /// <summary>
        /// Casts the managed mode to cCONST_TV_TEXTUREMODE by numeric value and returns the native
        /// int as it is.
        /// </summary>
        unsafe public int SetTextureMode(CONST_TV_TEXTUREMODE eTextureMode) 		
		{
			return pTextureFactory->SetTextureMode((cCONST_TV_TEXTUREMODE)eTextureMode);
		}

        /// <summary>
        /// Saves as TV_IMAGE_BMP when no format is given. The filename buffer is released after the
        /// call, and the native bool is returned.
        /// </summary>
        unsafe public bool SaveTexture(int iTextureID, string sFilename) 		
		{
            sbyte* SFilename = Module1.ConvertStringToChar(sFilename);
            bool ReturnValue = pTextureFactory->SaveTexture(iTextureID, SFilename, cCONST_TV_IMAGEFORMAT.TV_IMAGE_BMP);
            if (SFilename != null)
            {
                Module1.Delete(SFilename);
                SFilename = null;
            }
		 return ReturnValue;
		}


        /// <summary>
        /// The format is cast to cCONST_TV_IMAGEFORMAT by numeric value, so the managed and native
        /// image-format enums must keep the same values.
        /// </summary>
        unsafe public bool SaveTexture(int iTextureID, string sFilename, CONST_TV_IMAGEFORMAT eImageFormat) 		
		{
            sbyte* SFilename = Module1.ConvertStringToChar(sFilename);
			bool ReturnValue = pTextureFactory->SaveTexture(iTextureID, SFilename, (cCONST_TV_IMAGEFORMAT)eImageFormat);
            if (SFilename != null)
            {
                Module1.Delete(SFilename);
                SFilename = null;
            }
		 return ReturnValue;
		}


        /// <summary>
        /// Forwards the id unchanged. The wrapper keeps no list of ids, so there is nothing on the
        /// managed side to update.
        /// </summary>
        unsafe public void DeleteTexture(int lTexture) 		
		{
			pTextureFactory->DeleteTexture(lTexture);
		}

        /// <summary>
        /// This and the next three queries read straight from the native object. Nothing is cached,
        /// so each call returns whatever the native side reports at that moment.
        /// </summary>
        unsafe public int GetUsedTextureMemory() 		
		{
			return pTextureFactory->GetUsedTextureMemory();
		}

        unsafe public int GetFreeTextureMemory() 		
		{
			return pTextureFactory->GetFreeTextureMemory();
		}

        unsafe public int GetTextureCount() 		
		{
			return pTextureFactory->GetTextureCount();
		}

        unsafe public int GetActiveCount() 		
		{
			return pTextureFactory->GetActiveCount();
		}

        /// <summary>
        /// Omitted flags are filled from the left. The binormal flip defaults to true, and the
        /// invert and tangent flags default to false. So ConvertNormalMap(id) forwards (id, true,
        /// false, false), and ConvertNormalMap(id, false) forwards (id, false, false, false).
        /// </summary>
        unsafe public void ConvertNormalMap(int iTexture)		
		{
			pTextureFactory->ConvertNormalMap(iTexture, true, false, false);
		}

        unsafe public void ConvertNormalMap(int iTexture, bool bFlipBinormalToDirectX)		
		{
			pTextureFactory->ConvertNormalMap(iTexture, bFlipBinormalToDirectX, false, false);
		}

        unsafe public void ConvertNormalMap(int iTexture, bool bFlipBinormalToDirectX, bool bInvertNormals)		
		{
			pTextureFactory->ConvertNormalMap(iTexture, bFlipBinormalToDirectX, bInvertNormals, false);
		}

        unsafe public void ConvertNormalMap(int iTexture, bool bFlipBinormalToDirectX, bool bInvertNormals, bool bFlipTangent)		
		{
			pTextureFactory->ConvertNormalMap(iTexture, bFlipBinormalToDirectX, bInvertNormals, bFlipTangent);
		} 

        /// <summary>
        /// With no argument this passes true for bDeleteRendersurfacesToo. Callers who want false
        /// must use the one-argument overload.
        /// </summary>
        unsafe public void DeleteAllTextures() 		
		{
			pTextureFactory->DeleteAllTextures(true);
		}

        unsafe public void DeleteAllTextures(bool bDeleteRendersurfacesToo) 		
		{
			pTextureFactory->DeleteAllTextures(bDeleteRendersurfacesToo);
		}

        /// <summary>
        /// Casts the storage mode to cCONST_TV_TEXTUREPATHSTORAGE by numeric value and forwards it.
        /// </summary>
        unsafe public void SetTexturePathStorage(CONST_TV_TEXTUREPATHSTORAGE eTexPathStorage) 		
		{
			pTextureFactory->SetTexturePathStorage((cCONST_TV_TEXTUREPATHSTORAGE)eTexPathStorage);
		}

		/// <summary>
		/// Only the new name needs converting, and the two texture ids go straight through. The
		/// name buffer is released before the native int result is returned.
		/// </summary>
		unsafe public int AddAlphaChannel(int iSourceTexture, int iAlphaTexture, string sNewTextureName)		
		{
            sbyte* SNewTextureName = Module1.ConvertStringToChar(sNewTextureName);
            int ReturnValue = pTextureFactory->AddAlphaChannel(iSourceTexture, iAlphaTexture, SNewTextureName);
            if (SNewTextureName != null)
            {
                Module1.Delete(SNewTextureName);
                SNewTextureName = null;
            }
		 return ReturnValue;
		}

        /// <summary>
        /// Omitting bLooping passes true.
        /// </summary>
        unsafe public void SetCycleProperties(int iCycleIndex, float fSpeed) 		
		{
			pTextureFactory->SetCycleProperties(iCycleIndex, fSpeed, true);
		}

        unsafe public void SetCycleProperties(int iCycleIndex, float fSpeed, bool bLooping) 		
		{
			pTextureFactory->SetCycleProperties(iCycleIndex, fSpeed, bLooping);
		}

        /// <summary>
        /// Forwards the cycle index unchanged. No cycle state is held here.
        /// </summary>
        unsafe public void ResetCycle(int iCycleIndex) 		
		{
			pTextureFactory->ResetCycle(iCycleIndex);
		}

		
		 /// <summary>
		 /// Passes false for bReadOnly by default. The wrapper tracks no lock state, so pairing
		 /// this with UnlockTexture on the same id is up to the caller.
		 /// </summary>
		 unsafe public bool LockTexture(int iTextureToLock)		
		{
			return pTextureFactory->LockTexture(iTextureToLock, false);
		}

		
		 unsafe public bool LockTexture(int iTextureToLock, bool bReadOnly)		
		{
			return pTextureFactory->LockTexture(iTextureToLock, bReadOnly);
		}

		 /// <summary>
		 /// Coordinates and colour are handed over as plain ints with no conversion.
		 /// </summary>
		 unsafe public void SetPixel(int iLockedTexture, int iX, int iY, int iColor)		
		{
			pTextureFactory->SetPixel(iLockedTexture, iX, iY, iColor);
		}

		 /// <summary>
		 /// Returns the native int unchanged.
		 /// </summary>
		 unsafe public int GetPixel(int iLockedTexture, int iX, int iY)		
		{
			return pTextureFactory->GetPixel(iLockedTexture, iX, iY);
		}

		 /// <summary>
		 /// Defaults bRebuildMipmap to false. Use the two-argument form to pass true.
		 /// </summary>
		 unsafe public void UnlockTexture(int iTextureToLock)		
		{
			pTextureFactory->UnlockTexture(iTextureToLock, false);
		}

        unsafe public void UnlockTexture(int iTextureToLock, bool bRebuildMipmap)		
		{
			pTextureFactory->UnlockTexture(iTextureToLock, bRebuildMipmap);
		}

		/// <summary>
		/// Defaults bRegenMipmaps to false.
		/// </summary>
		unsafe public void ReleaseTextureDC(int iTextureID)		
		{
			pTextureFactory->ReleaseTextureDC(iTextureID, false);
		}

        unsafe public void ReleaseTextureDC(int iTextureID, bool bRegenMipmaps)
		{
			pTextureFactory->ReleaseTextureDC(iTextureID, bRegenMipmaps);
		}

        /// <summary>
        /// The native int result is returned as it is. The wrapper keeps no record of it.
        /// </summary>
        unsafe public int GetTextureDC(int iTextureID)
        {
			return pTextureFactory->GetTextureDC(iTextureID);
		}

        /// <summary>
        /// Forwards the id and returns the native count unchanged.
        /// </summary>
        unsafe public int GetTextureRefCount(int iTextureID)
        {
			return pTextureFactory->GetTextureRefCount(iTextureID);
		}

        /// <summary>
        /// Casts the format to cCONST_TV_RENDERSURFACEFORMAT by numeric value. The name buffer is
        /// released after the call.
        /// </summary>
        unsafe public int CreateTextureEx(int iWidth, int iHeight, CONST_TV_RENDERSURFACEFORMAT eFormat, string sTextureName)
		{
            sbyte* STextureName = Module1.ConvertStringToChar(sTextureName);
            int ReturnValue = pTextureFactory->CreateTextureEx(iWidth, iHeight, (cCONST_TV_RENDERSURFACEFORMAT)eFormat, STextureName);
            if (STextureName != null)
            {
                Module1.Delete(STextureName);
                STextureName = null;
            }
		 return ReturnValue;
		}

        /// <summary>
        /// When alpha and name are not given, this passes true for bHasAlpha and a null name. For
        /// example, CreateTexture(128, 64) forwards (128, 64, true, null).
        /// </summary>
        unsafe public int CreateTexture(int iWidth, int iHeight)
		{
			return pTextureFactory->CreateTexture(iWidth, iHeight, true, null);
		}

        unsafe public int CreateTexture(int iWidth, int iHeight, bool bHasAlpha)
		{
			return pTextureFactory->CreateTexture(iWidth, iHeight, bHasAlpha, null);
		}

        /// <summary>
        /// The name is converted for this call only and released before the result is returned.
        /// </summary>
        unsafe public int CreateTexture(int iWidth, int iHeight, bool bHasAlpha, string sTextureName)
        {
            sbyte* STextureName = Module1.ConvertStringToChar(sTextureName);
            int ReturnValue = pTextureFactory->CreateTexture(iWidth, iHeight, bHasAlpha, STextureName);
            if (STextureName != null)
            {
                Module1.Delete(STextureName);
                STextureName = null;
            }
            return ReturnValue;
        }

        /// <summary>
        /// Passes a null name, so no conversion or release is needed.
        /// </summary>
        unsafe public int CreateAlphaTexture(int iWidth, int iHeight)
		{
			return pTextureFactory->CreateAlphaTexture(iWidth, iHeight, null);
		}

        unsafe public int CreateAlphaTexture(int iWidth, int iHeight, string sTextureName)
        {
            sbyte* STextureName = Module1.ConvertStringToChar(sTextureName);
            int ReturnValue = pTextureFactory->CreateAlphaTexture(iWidth, iHeight, STextureName);
            if (STextureName != null)
            {
                Module1.Delete(STextureName);
                STextureName = null;
            }
            return ReturnValue;
        }

		/// <summary>
		/// Forwards the locked texture, the coordinates and the alpha as plain ints.
		/// </summary>
		unsafe public void SetPixelAlpha(int iLockedTexture, int iX, int iY, int alpha)		
		{
			pTextureFactory->SetPixelAlpha(iLockedTexture, iX, iY, alpha);
		}

        /// <summary>
        /// Keyframe set and get and cycle destruction all forward the cycle index unchanged.
        /// </summary>
        unsafe public void SetCycleKeyframe(int iCycleIndex, float fKeyFrame)
        {
			pTextureFactory->SetCycleKeyframe(iCycleIndex, fKeyFrame);
		}

        unsafe public float GetCycleKeyframe(int iCycleIndex)
        {
			return pTextureFactory->GetCycleKeyframe(iCycleIndex);
		}

        unsafe public void DestroyTextureCycle(int iCycleIndex)
        {
			pTextureFactory->DestroyTextureCycle(iCycleIndex);
		}

        /// <summary>
        /// Converts the name for the lookup and releases the buffer before returning the native
        /// bool.
        /// </summary>
        unsafe public bool TextureExists(string sName)
        {
            sbyte* SName = Module1.ConvertStringToChar(sName);
            bool ReturnValue = pTextureFactory->TextureExists(SName);
            if (SName != null)
            {
                Module1.Delete(SName);
                SName = null;
            }
            return ReturnValue;
        }

        /// <summary>
        /// Defaults bReplaceTextureWithSameName to false.
        /// </summary>
        unsafe public void SetTextureSharing(bool bEnable)
        {
            pTextureFactory->SetTextureSharing(bEnable, false);
        }

        unsafe public void SetTextureSharing(bool bEnable, bool bReplaceTextureWithSameName)
        {
            pTextureFactory->SetTextureSharing(bEnable, bReplaceTextureWithSameName);
        }

        unsafe public void ForceTextureLoading(bool bEnable)
        {
            pTextureFactory->ForceTextureLoading(bEnable);
        }

        /// <summary>
        /// Converts both the function string and the function name. The texture type defaults to
        /// TV_TEXTURETYPE_2D and the texture name to null, and iDepth is forwarded even with that
        /// 2D default. Both buffers are released after the call.
        /// </summary>
        unsafe public int CreateProceduralTexture(string sProceduralFunctionString, string sFunctionName, int iWidth, int iHeight, int iDepth)
		{
            sbyte* SProceduralFunctionString = Module1.ConvertStringToChar(sProceduralFunctionString);
            sbyte* SFunctionName = Module1.ConvertStringToChar(sFunctionName);
            int ReturnValue = pTextureFactory->CreateProceduralTexture(SProceduralFunctionString, SFunctionName, iWidth, iHeight, iDepth, cCONST_TV_TEXTURETYPE.TV_TEXTURETYPE_2D, null);
            if (SFunctionName != null)
            {
                Module1.Delete(SFunctionName);
                SFunctionName = null;
            }
            if (SProceduralFunctionString != null)
            {
                Module1.Delete(SProceduralFunctionString);
                SProceduralFunctionString = null;
            }
		 return ReturnValue;
		}

        /// <summary>
        /// The texture type is cast to cCONST_TV_TEXTURETYPE by numeric value, and the texture name
        /// is still null.
        /// </summary>
        unsafe public int CreateProceduralTexture(string sProceduralFunctionString, string sFunctionName, int iWidth, int iHeight, int iDepth, CONST_TV_TEXTURETYPE eTextureType)
		{
            sbyte* SProceduralFunctionString = Module1.ConvertStringToChar(sProceduralFunctionString);
            sbyte* SFunctionName = Module1.ConvertStringToChar(sFunctionName);
            int ReturnValue = pTextureFactory->CreateProceduralTexture(SProceduralFunctionString, SFunctionName, iWidth, iHeight, iDepth, (cCONST_TV_TEXTURETYPE)eTextureType, null);
            if (SFunctionName != null)
            {
                Module1.Delete(SFunctionName);
                SFunctionName = null;
            }
            if (SProceduralFunctionString != null)
            {
                Module1.Delete(SProceduralFunctionString);
                SProceduralFunctionString = null;
            }
		 return ReturnValue;
		}

        /// <summary>
        /// Converts three buffers and releases them in reverse order of conversion: the name, then
        /// the function name, then the function string.
        /// </summary>
        unsafe public int CreateProceduralTexture(string sProceduralFunctionString, string sFunctionName, int iWidth, int iHeight, int iDepth, CONST_TV_TEXTURETYPE eTextureType, string sTextureName)
        {
            sbyte* SProceduralFunctionString = Module1.ConvertStringToChar(sProceduralFunctionString);
            sbyte* SFunctionName = Module1.ConvertStringToChar(sFunctionName);
            sbyte* STextureName = Module1.ConvertStringToChar(sTextureName);
            int ReturnValue =
                pTextureFactory->CreateProceduralTexture(SProceduralFunctionString, SFunctionName, iWidth, iHeight, iDepth, (cCONST_TV_TEXTURETYPE)eTextureType, STextureName);
            if (STextureName != null)
            {
                Module1.Delete(STextureName);
                STextureName = null;
            }
            if (SFunctionName != null)
            {
                Module1.Delete(SFunctionName);
                SFunctionName = null;
            }
            if (SProceduralFunctionString != null)
            {
                Module1.Delete(SProceduralFunctionString);
                SProceduralFunctionString = null;
            }
            return ReturnValue;
        }

        /// <summary>
        /// Uses the same defaults as CreateProceduralTexture, but hands the first converted string
        /// to the native CreateProceduralTextureFromFile instead.
        /// </summary>
        unsafe public int CreateProceduralTextureFromFile(string sFunctionDataSource, string sFunctionName, int iWidth, int iHeight, int iDepth)
        {
            sbyte* SFunctionDataSource = Module1.ConvertStringToChar(sFunctionDataSource);
            sbyte* SFunctionName = Module1.ConvertStringToChar(sFunctionName);
            int ReturnValue = pTextureFactory->CreateProceduralTextureFromFile(SFunctionDataSource, SFunctionName, iWidth, iHeight, iDepth, cCONST_TV_TEXTURETYPE.TV_TEXTURETYPE_2D, null);
            if (SFunctionName != null)
            {
                Module1.Delete(SFunctionName);
                SFunctionName = null;
            }
            if (SFunctionDataSource != null)
            {
                Module1.Delete(SFunctionDataSource);
                SFunctionDataSource = null;
            }
            return ReturnValue;
        }


        /// <summary>
        /// The texture type is cast by numeric value, and the name is still null.
        /// </summary>
        unsafe public int CreateProceduralTextureFromFile(string sFunctionDataSource, string sFunctionName, int iWidth, int iHeight, int iDepth, CONST_TV_TEXTURETYPE eTextureType)
        {
            sbyte* SFunctionDataSource = Module1.ConvertStringToChar(sFunctionDataSource);
            sbyte* SFunctionName = Module1.ConvertStringToChar(sFunctionName);
            int ReturnValue = pTextureFactory->CreateProceduralTextureFromFile(SFunctionDataSource, SFunctionName, iWidth, iHeight, iDepth, (cCONST_TV_TEXTURETYPE)eTextureType, null);
            if (SFunctionName != null)
            {
                Module1.Delete(SFunctionName);
                SFunctionName = null;
            }
            if (SFunctionDataSource != null)
            {
                Module1.Delete(SFunctionDataSource);
                SFunctionDataSource = null;
            }
            return ReturnValue;
        }


        /// <summary>
        /// Converts and later releases all three strings, in the same order as the full
        /// CreateProceduralTexture overload.
        /// </summary>
        unsafe public int CreateProceduralTextureFromFile(string sFunctionDataSource, string sFunctionName, int iWidth, int iHeight, int iDepth, CONST_TV_TEXTURETYPE eTextureType, string sTextureName)
        {
            sbyte* SFunctionDataSource = Module1.ConvertStringToChar(sFunctionDataSource);
            sbyte* SFunctionName = Module1.ConvertStringToChar(sFunctionName);
            sbyte* STextureName = Module1.ConvertStringToChar(sTextureName);
            int ReturnValue =
                pTextureFactory->CreateProceduralTextureFromFile(SFunctionDataSource, SFunctionName, iWidth, iHeight, iDepth, (cCONST_TV_TEXTURETYPE)eTextureType, STextureName);
            if (STextureName != null)
            {
                Module1.Delete(STextureName);
                STextureName = null;
            }
            if (SFunctionName != null)
            {
                Module1.Delete(SFunctionName);
                SFunctionName = null;
            }
            if (SFunctionDataSource != null)
            {
                Module1.Delete(SFunctionDataSource);
                SFunctionDataSource = null;
            }
            return ReturnValue;
        }


        /// <summary>
        /// Defaults the amplitude to 32.0f, the same value the bump and DUDV loaders use when
        /// theirs is omitted.
        /// </summary>
        unsafe public int CreateNormalMap(int iHeightmapTexture)
        {
			return pTextureFactory->CreateNormalMap(iHeightmapTexture, 32.0f);
		}

        unsafe public int CreateNormalMap(int iHeightmapTexture, float fAmplitude)
        {
			return pTextureFactory->CreateNormalMap(iHeightmapTexture, fAmplitude);
		}

        /// <summary>
        /// Forwards with no arguments.
        /// </summary>
        unsafe public void DumpAllToDebug()
        {
			pTextureFactory->DumpAllToDebug();
		}

        /// <summary>
        /// Returns nothing. The name buffer is released once the native SetTextureName call has
        /// returned.
        /// </summary>
        unsafe public void SetTextureName(int iTextureID, string sNewTextureName)
        {
            sbyte* SNewTextureName = Module1.ConvertStringToChar(sNewTextureName);
            pTextureFactory->SetTextureName(iTextureID, SNewTextureName);
            if (SNewTextureName != null)
            {
                Module1.Delete(SNewTextureName);
                SNewTextureName = null;
            }
        }

        /// <summary>
        /// Looks up by the converted name, releases the buffer, then returns the native int result.
        /// </summary>
        unsafe public int GetTextureByName(string TextureName)
        {
            sbyte* STextureName = Module1.ConvertStringToChar(TextureName);
            int ReturnValue = pTextureFactory->GetTextureByName(STextureName);
            if (STextureName != null)
            {
                Module1.Delete(STextureName);
                STextureName = null;
            }
            return ReturnValue;
        }

        /// <summary>
        /// Deletes the owned native object if one is held, then sets the field to null. A second
        /// call, or a second Dispose, therefore finds null and does nothing.
        /// </summary>
        unsafe private void ReleaseCore() 
        {
            if (pTextureFactory != null)
                CTVTextureFactory.Delete(pTextureFactory);
            pTextureFactory = null;
        }

        /// <summary>
        /// Only the disposing path releases the native object, and a call with false does nothing
        /// here. An override should call this base method so that the release still happens.
        /// </summary>
        protected virtual void Dispose(bool Disposing)
        {
            if (Disposing)
                ReleaseCore();
        }

        /// <summary>
        /// Releases the native object and suppresses finalization. Afterwards pTextureFactory is
        /// null, and the forwarding methods must not be called until SetCorePointer installs a new
        /// object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
	} 

}
