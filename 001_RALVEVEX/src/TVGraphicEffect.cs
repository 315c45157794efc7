/*
 * Forwards screen effects from one owned native graphic-effect object to Module1 functions: gamma,
 * fades, flashes, glow, depth of field, HDR and motion blur. The wrapper keeps no state besides
 * pGraphicEffect, so any order the Init, Start, End, Update and Draw calls need is not checked
 * here. Managed mesh, render-surface and camera arguments are reduced to their core pointers, and
 * a null wrapper is passed on as a null pointer. Overloads with fewer arguments fill in fixed
 * defaults and call the same native functions.
 */
using System;
using System.Runtime.InteropServices;


namespace RALVEVEX
{
    public class TVGraphicEffect : IDisposable
    {
        /// <summary>
        /// Owned native object. It is deleted when SetCorePointer replaces it and when the wrapper
        /// is disposed.
        /// </summary>
        private unsafe CTVGraphicEffect* pGraphicEffect;

        /// <summary>
        /// The old object is deleted through DeleteGraphicEffect before pCore is stored, so handing
        /// over a new pointer ends the previous one.
        /// </summary>
        unsafe public void SetCorePointer(CTVGraphicEffect* pCore)
        {
            if (pGraphicEffect != null)
            {
                CTVGraphicEffect* pDel = pGraphicEffect;
                if (pDel != null)
                    Module1.DeleteGraphicEffect(pDel, 1u);
            }
            pGraphicEffect = pCore;
        }
        unsafe public CTVGraphicEffect* GetCorePointer()
        {
            return pGraphicEffect;
        }

        /// <summary>
        /// Reads the first Int32 of the native object, and SetIndex writes it. Both need a pointer
        /// to be set, because the dereference is unchecked.
        /// </summary>
        unsafe public Int32 GetIndex()
        {
            return *((int*)pGraphicEffect);
        }
        unsafe public void SetIndex(Int32 iIndex)
        {
            *((int*)pGraphicEffect) = iIndex;
        }

unsafe public void ChangeGamma(Single gamma)
{
	Module1.CTVGraphicEffect_ChangeGamma( pGraphicEffect , gamma );
}


unsafe public void AdvancedGamma(Single RedGamma, Single GreenGamma, Single BlueGamma)
{
	Module1.CTVGraphicEffect_AdvancedGamma( pGraphicEffect , RedGamma, GreenGamma, BlueGamma );
}

/// <summary>
/// Passes a fixed speed of 2000. FadeOut() uses the same value, and Flash(r, g, b) uses 500.
/// </summary>
unsafe public void FadeIn()
{
	Module1.CTVGraphicEffect_FadeIn( pGraphicEffect, 2000 );
}

unsafe public void FadeIn(Single speed)
{
	Module1.CTVGraphicEffect_FadeIn( pGraphicEffect , speed );
}


unsafe public void FadeOut()
{
	Module1.CTVGraphicEffect_FadeOut( pGraphicEffect, 2000 );
}

unsafe public void FadeOut(Single speed)
{
	Module1.CTVGraphicEffect_FadeOut( pGraphicEffect , speed );
}


unsafe public void Flash(Single r, Single g, Single b)
{
	Module1.CTVGraphicEffect_Flash( pGraphicEffect, r, g, b, 500 );
}
unsafe public void Flash(Single r, Single g, Single b, Single fSpeed)
{
	Module1.CTVGraphicEffect_Flash( pGraphicEffect , r, g, b, fSpeed );
}


unsafe public void InstantFlash(Single r, Single g, Single b, Single fFlashFactor)
{
	Module1.CTVGraphicEffect_InstantFlash( pGraphicEffect , r, g, b, fFlashFactor );
}


unsafe public void StopFade()
{
	Module1.CTVGraphicEffect_StopFade( pGraphicEffect );
}


unsafe public void StopFlash()
{
	Module1.CTVGraphicEffect_StopFlash( pGraphicEffect );
}

[return: MarshalAs(UnmanagedType.U1)]
unsafe public Boolean IsFlashFinished()
{
	return Module1.CTVGraphicEffect_IsFlashFinished( pGraphicEffect );
}


[return: MarshalAs(UnmanagedType.U1)]
unsafe public Boolean IsFadeFinished()
{
	return Module1.CTVGraphicEffect_IsFadeFinished( pGraphicEffect );
}


/// <summary>
/// A null pMesh is sent to the native call as a null mesh pointer instead of raising an error here.
/// </summary>
unsafe public void SetWaterReflectionBumpAnimation(TVMesh pMesh, [MarshalAs(UnmanagedType.U1)] Boolean bDirectional, Single fDirectionSpeedX, Single fDirectionSpeedZ)
{
	CTVMesh* P_pMesh = null;
	if (pMesh != null) {
		P_pMesh = pMesh.GetCorePointer();
	}
	Module1.CTVGraphicEffect_SetWaterReflectionBumpAnimation( pGraphicEffect , P_pMesh, bDirectional, fDirectionSpeedX, fDirectionSpeedZ );
}


/// <summary>
/// The render surface is handed over by core pointer only; the TVRenderSurface wrapper keeps
/// ownership of it.
/// </summary>
unsafe public void InitGlowEffect(TVRenderSurface iRenderSurface)
{
	CTVRenderSurface* P_iRenderSurface = null;
	if (iRenderSurface != null) {
		P_iRenderSurface = iRenderSurface.GetCorePointer();
	}
	Module1.CTVGraphicEffect_InitGlowEffect( pGraphicEffect , P_iRenderSurface );
}


unsafe public void UnloadGlowEffect()
{
	Module1.CTVGraphicEffect_UnloadGlowEffect( pGraphicEffect );
}

unsafe public void UpdateGlow()
{
	Module1.CTVGraphicEffect_UpdateGlow( pGraphicEffect );
}

unsafe public void DrawGlow()
{
	Module1.CTVGraphicEffect_DrawGlow( pGraphicEffect );
}

unsafe public void DrawDepthOfField()
{
	Module1.CTVGraphicEffect_DrawDepthOfField( pGraphicEffect );
}

unsafe public void UpdateDepthOfField()
{
	Module1.CTVGraphicEffect_UpdateDepthOfField( pGraphicEffect );
}


unsafe public void SetDepthOfFieldParameters(Single fFocalPlane, Single fFocalRange, Single fBlur)
{
	Module1.CTVGraphicEffect_SetDepthOfFieldParameters( pGraphicEffect , fFocalPlane, fFocalRange, fBlur );
}


/// <summary>
/// iNumZLayers is not range-checked here, and the native success flag is returned as is.
/// </summary>
[return: MarshalAs(UnmanagedType.U1)]
unsafe public Boolean InitDepthOfField(Int32 iNumZLayers, TVRenderSurface iRenderSurfaceSource)
{
	CTVRenderSurface* P_iRenderSurfaceSource = null;
	if (iRenderSurfaceSource != null) {
		P_iRenderSurfaceSource = iRenderSurfaceSource.GetCorePointer();
	}
	
	return Module1.CTVGraphicEffect_InitDepthOfField( pGraphicEffect , iNumZLayers, P_iRenderSurfaceSource );
}

/// <summary>
/// Defaults the format to TV_TEXTUREFORMAT_HDR_FLOAT16, cast by value to the native enum.
/// </summary>
unsafe public void InitHDR()
{
	Module1.CTVGraphicEffect_InitHDR( pGraphicEffect, (cCONST_TV_RENDERSURFACEFORMAT) CONST_TV_RENDERSURFACEFORMAT.TV_TEXTUREFORMAT_HDR_FLOAT16 );
}
unsafe public void InitHDR(CONST_TV_RENDERSURFACEFORMAT eHDRFormat)
{
	Module1.CTVGraphicEffect_InitHDR( pGraphicEffect, (cCONST_TV_RENDERSURFACEFORMAT) eHDRFormat );
}

unsafe public void StartRenderHDR()
{
	Module1.CTVGraphicEffect_StartRenderHDR( pGraphicEffect );
}

unsafe public void EndRenderHDR()
{
	Module1.CTVGraphicEffect_EndRenderHDR( pGraphicEffect );
}

unsafe public void DrawHDR()
{
	Module1.CTVGraphicEffect_DrawHDR( pGraphicEffect );
}


unsafe public void InitMotionBlur(TVRenderSurface pSceneRenderSurface)
{
	CTVRenderSurface* P_pSceneRenderSurface = null;
	if (pSceneRenderSurface != null) {
		P_pSceneRenderSurface = pSceneRenderSurface.GetCorePointer();
	}
	Module1.CTVGraphicEffect_InitMotionBlur( pGraphicEffect , P_pSceneRenderSurface );
}

unsafe public void StartRenderMotionBlur()
{
	Module1.CTVGraphicEffect_StartRenderMotionBlur( pGraphicEffect );
}

unsafe public void EndRenderMotionBlur()
{
	Module1.CTVGraphicEffect_EndRenderMotionBlur( pGraphicEffect );
}

unsafe public void DrawMotionBlur()
{
	Module1.CTVGraphicEffect_DrawMotionBlur( pGraphicEffect );
}

/// <summary>
/// Uses a blur scale of 1.0 when none is given.
/// </summary>
unsafe public void SetMotionBlurParameters()
{
	Module1.CTVGraphicEffect_SetMotionBlurParameters( pGraphicEffect, 1.0f );
}

unsafe public void SetMotionBlurParameters(Single fBlurScale)
{
	Module1.CTVGraphicEffect_SetMotionBlurParameters( pGraphicEffect , fBlurScale );
}


unsafe public void SetMotionBlurCamera(TVCamera cCam)
{
	CTVCamera* P_cCam = null;
	if (cCam != null) {
		P_cCam = cCam.GetCorePointer();
	}
	Module1.CTVGraphicEffect_SetMotionBlurCamera( pGraphicEffect , P_cCam );
}


/// <summary>
/// Clearing the pointer after DeleteGraphicEffect makes a second Dispose skip the delete, so the
/// object is deleted once.
/// </summary>
unsafe void cleanup()
{
	if (pGraphicEffect != null)
	{
		CTVGraphicEffect* pDel = pGraphicEffect;
		if (pDel != null)
			Module1.DeleteGraphicEffect(pDel, 1u);
	}
	pGraphicEffect = null;
}

/// <summary>
/// Frees the native object only when iDisposing is true.
/// </summary>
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
