/*
 * Exposes raw native engine handles through one owned internal-objects pointer: the 3D device,
 * Direct3D, the input devices, meshes, textures and the back buffer. It also lets callers place
 * Direct3D 9 textures into engine texture slots or register new ones by name. Getters return the
 * native pointer wrapped in an IntPtr with no wrapper or ownership attached, so each handle stays
 * valid only as long as the engine object behind it. Setters and shader calls pass their pointers
 * straight through to Module1.
 */
using System;
using System.Runtime.InteropServices;


namespace RALVEVEX
{
    public class TVInternalObjects : IDisposable
    {
        /// <summary>
        /// Owned native object. SetCorePointer and Dispose delete it through DeleteInternalObjects.
        /// </summary>
        private unsafe CTVInternalObjects* pInternalObjects;

        unsafe public void SetCorePointer(CTVInternalObjects* pCore)
        {
            if (pInternalObjects != null)
            {
                CTVInternalObjects* pDel = pInternalObjects;
                if (pDel != null)
                    Module1.DeleteInternalObjects(pDel, 1u);
            }
            pInternalObjects = pCore;
        }
        unsafe public CTVInternalObjects* GetCorePointer()
        {
            return pInternalObjects;
        }

        unsafe public Int32 GetIndex()
        {
            return *((int*)pInternalObjects);
        }
        unsafe public void SetIndex(Int32 iIndex)
        {
            *((int*)pInternalObjects) = iIndex;
        }

/// <summary>
/// A null native result becomes IntPtr.Zero, and this wrapper never releases the returned handle.
/// </summary>
unsafe public IntPtr GetDevice3D()
{
	return new IntPtr(Module1.CTVInternalObjects_GetDevice3D( pInternalObjects ));
}


unsafe public IntPtr GetDirect3D()
{
	return new IntPtr(Module1.CTVInternalObjects_GetDirect3D( pInternalObjects ));
}


unsafe public IntPtr GetD3DMesh(Int32 meshId)
{
	return new IntPtr(Module1.CTVInternalObjects_GetD3DMesh( pInternalObjects , meshId ));
}


unsafe public IntPtr GetTexture(Int32 id)
{
	return new IntPtr(Module1.CTVInternalObjects_GetTexture( pInternalObjects , id ));
}


unsafe public IntPtr GetBackBuffer()
{
	return new IntPtr(Module1.CTVInternalObjects_GetBackBuffer( pInternalObjects ));
}


/// <summary>
/// Lets callers without pointer types pass a boxed pointer. System.Reflection.Pointer.Unbox yields
/// the raw address, which is cast to IDirect3DBaseTexture9* and sent to the same native SetTexture
/// as the overload below.
/// </summary>
unsafe public void SetTextureEx(Int32 iTextureID, System.Reflection.Pointer Pointer)
{
	IDirect3DBaseTexture9* tmp_pBaseTexture = (IDirect3DBaseTexture9*) System.Reflection.Pointer.Unbox( Pointer );
	Module1.CTVInternalObjects_SetTexture( pInternalObjects , iTextureID, tmp_pBaseTexture );
}

unsafe public void SetTexture(Int32 iTextureID, IDirect3DBaseTexture9* pBaseTexture)
{
	Module1.CTVInternalObjects_SetTexture( pInternalObjects , iTextureID, pBaseTexture );
}


/// <summary>
/// Cube and volume textures go to separate native setters, although all three take an
/// IDirect3DBaseTexture9*. The wrapper does not check which kind of texture was passed.
/// </summary>
unsafe public void SetCubeTexture(Int32 iTextureID, IDirect3DBaseTexture9* pBaseTexture)
{
	Module1.CTVInternalObjects_SetCubeTexture( pInternalObjects , iTextureID, pBaseTexture );
}


unsafe public void SetVolumeTexture(Int32 iTextureID, IDirect3DBaseTexture9* pBaseTexture)
{
	Module1.CTVInternalObjects_SetVolumeTexture( pInternalObjects , iTextureID, pBaseTexture );
}

unsafe public IntPtr GetDirectInput()
{
	return new IntPtr(Module1.CTVInternalObjects_GetDirectInput( pInternalObjects ));
}


unsafe public IntPtr GetKeyboardDevice()
{
	return new IntPtr(Module1.CTVInternalObjects_GetKeyboardDevice( pInternalObjects ));
}


unsafe public IntPtr GetMouseDevice()
{
	return new IntPtr(Module1.CTVInternalObjects_GetMouseDevice( pInternalObjects ));
}

/// <summary>
/// Begins pass 0 when no pass is given. A null pShader is sent as a null pointer, as it is in
/// Shader_End.
/// </summary>
unsafe public void Shader_Begin(TVShader pShader)
{
	CTVShader* P_pShader = null;
	if (pShader != null) {
		P_pShader = pShader.GetCorePointer();
	}
	Module1.CTVInternalObjects_Shader_Begin( pInternalObjects , P_pShader, 0 );
}

unsafe public void Shader_Begin(TVShader pShader, Int32 iPass)
{
	CTVShader* P_pShader = null;
	if (pShader != null) {
		P_pShader = pShader.GetCorePointer();
	}
	Module1.CTVInternalObjects_Shader_Begin( pInternalObjects , P_pShader, iPass );
}


unsafe public void Shader_End(TVShader pShader)
{
	CTVShader* P_pShader = null;
	if (pShader != null) {
		P_pShader = pShader.GetCorePointer();
	}
	Module1.CTVInternalObjects_Shader_End( pInternalObjects , P_pShader );
}


/// <summary>
/// The name buffer is freed after the native call, and the engine's Int32 result is returned as is.
/// </summary>
unsafe public Int32 RegisterTexture(IDirect3DBaseTexture9* pTexture, String sTextureName)
{
	sbyte* tmp_sTextureName = Module1.ConvertStringToChar(sTextureName);
	
	Int32 iReturnValue;
	iReturnValue = Module1.CTVInternalObjects_RegisterTexture( pInternalObjects , pTexture, tmp_sTextureName );
	if (tmp_sTextureName != null) {Module1.@delete(tmp_sTextureName); tmp_sTextureName = null;}
	return iReturnValue;
}


unsafe public void UpdateD3DMesh(Int32 iMeshIndex)
{
	Module1.CTVInternalObjects_UpdateD3DMesh( pInternalObjects , iMeshIndex );
}


/// <summary>
/// Clearing the pointer after the delete makes any later Dispose skip DeleteInternalObjects.
/// </summary>
unsafe void cleanup()
{
	if (pInternalObjects != null)
	{
		CTVInternalObjects* pDel = pInternalObjects;
		if (pDel != null)
			Module1.DeleteInternalObjects(pDel, 1u);
	}
	pInternalObjects = null;
}

protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] Boolean iDisposing)
{
    if (iDisposing)
    {
        cleanup();
	}
}

public void Dispose()
{
	Dispose(true);
    GC.SuppressFinalize(this);
}

    }
}
