/*
 * Wraps a native atmosphere object held by raw pointer and forwards each call to a matching
 * Module1 function, passing that pointer first. The wrapper owns the pointer: SetCorePointer hands
 * any previous object to Module1.delete before storing the new one, and Dispose does the same and
 * then zeroes the field. Overloads with fewer parameters fill the rest with fixed defaults and
 * call the same native entry as the longest overload, so each feature (fog, lens flare, rain, sky
 * box, sky sphere, sun, clouds) has one native call per operation. SetCorePointer must run before
 * any other member, because the forwarding members pass or dereference the pointer without
 * checking it for zero.
 */
using System;
using System.Runtime.InteropServices;

namespace RALVEVEX
{
    public class TVAtmosphere : IDisposable
    {
        /// <summary>
        /// Native object owned by this wrapper; zero until SetCorePointer runs, and zero again
        /// after Dispose releases it.
        /// </summary>
        private unsafe CTVAtmosphere* pAtmosphere;

        /// <summary>
        /// Replaces the owned native object. An existing one is passed to Module1.delete first, so
        /// any copy of the old pointer obtained from GetCorePointer is no longer usable after this
        /// call.
        /// </summary>
        public unsafe void SetCorePointer(CTVAtmosphere* pCore)
        {
            if (this.pAtmosphere != (CTVAtmosphere*)(0))
            {
                Module1.delete(this.pAtmosphere);
                this.pAtmosphere = (CTVAtmosphere*)(0);
            }
            this.pAtmosphere = pCore;
        }

        /// <summary>
        /// Hands out the raw pointer without giving up ownership; the object is still deleted later
        /// by SetCorePointer or Dispose on this wrapper.
        /// </summary>
        public unsafe CTVAtmosphere* GetCorePointer()
        {
            return this.pAtmosphere;
        }

        public unsafe int GetIndex()
        {
            // Reads the first four bytes of the native object as an int, with no null check;
            // SetIndex writes the same slot, so a value set there is the value read back.
            return *(int*)this.pAtmosphere;
        }

        public unsafe void SetIndex(int iIndex)
        {
            *(int*)this.pAtmosphere = iIndex;
        }

        public unsafe void Atmosphere_Render()
        {
            // Forwards straight to the native render call; SkyBox_Render, SkySphere_Render,
            // Clouds_Render and Rain_Render further down each forward to their own native entry in
            // the same way.
            Module1.Main_TVAtmosphere_Render(this.pAtmosphere);
        }

        public unsafe void Fog_Enable([MarshalAs(UnmanagedType.U1)] bool bEnable)
        {
            // The bool is marshalled as a single byte (U1), matching the other enable and
            // depth-write flags in this class.
            Module1.Main_TVAtmosphere_Fog_Enable(this.pAtmosphere, bEnable);
        }

        public unsafe void Fog_SetColor(float fRed, float fGreen, float fBlue)
        {
            Module1.Main_TVAtmosphere_Fog_SetColor(this.pAtmosphere, fRed, fGreen, fBlue);
        }

        public unsafe void Fog_SetParameters()
        {
            // Fog defaults are start 1, end 1000, density 0.01. Each shorter overload keeps the
            // defaults for what it omits, e.g. Fog_SetParameters(50) sends 50, 1000, 0.01 and
            // Fog_SetParameters(50, 400) sends 50, 400, 0.01.
            Module1.Main_TVAtmosphere_Fog_SetParameters(this.pAtmosphere, 1F, 1000F, 0.01F);
        }

        public unsafe void Fog_SetParameters(float fStartFog)
        {
            Module1.Main_TVAtmosphere_Fog_SetParameters(this.pAtmosphere, fStartFog, 1000F, 0.01F);
        }

        public unsafe void Fog_SetParameters(float fStartFog, float fEndFog)
        {
            Module1.Main_TVAtmosphere_Fog_SetParameters(this.pAtmosphere, fStartFog, fEndFog, 0.01F);
        }

        public unsafe void Fog_SetParameters(float fStartFog, float fEndFog, float fDensity)
        {
            Module1.Main_TVAtmosphere_Fog_SetParameters(this.pAtmosphere, fStartFog, fEndFog, fDensity);
        }

        public unsafe void Fog_SetType(CONST_TV_FOG eFogAlgo, CONST_TV_FOGTYPE eFogType)
        {
            // The casts keep the numeric enum values, so the native side receives the same numbers
            // the managed enums hold.
            Module1.Main_TVAtmosphere_Fog_SetType(this.pAtmosphere, (cCONST_TV_FOG)(eFogAlgo), (cCONST_TV_FOGTYPE)(eFogType));
        }

        public unsafe void Fog_GetType(CONST_TV_FOG* eFogAlgo, CONST_TV_FOGTYPE* eFogType)
        {
            // Both arguments are caller-supplied pointers that the native call receives
            // reinterpreted as native enum pointers; they must point to writable storage for the
            // results.
            Module1.Main_TVAtmosphere_Fog_GetType(this.pAtmosphere, (cCONST_TV_FOG*)(eFogAlgo), (cCONST_TV_FOGTYPE*)(eFogType));
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Fog_IsEnabled()
        {
            return Module1.Main_TVAtmosphere_Fog_IsEnabled(this.pAtmosphere);
        }

        public unsafe void LensFlare_Enable([MarshalAs(UnmanagedType.U1)] bool bEnable)
        {
            Module1.Main_TVAtmosphere_LensFlare_Enable(this.pAtmosphere, bEnable);
        }

        public unsafe void LensFlare_SetLensNumber(int lNumber)
        {
            Module1.Main_TVAtmosphere_LensFlare_SetLensNumber(this.pAtmosphere, lNumber);
        }

        public unsafe void LensFlare_SetLensParams(int lLensIndex, int lTexture, float fSize, float fLinePosition, int lNormalColor)
        {
            // Without a specular color, -1 goes into that slot of the native call; the
            // six-argument overload passes the caller's value instead.
            Module1.Main_TVAtmosphere_LensFlare_SetLensParams(this.pAtmosphere, lLensIndex, lTexture, fSize, fLinePosition, lNormalColor, -1);
        }

        public unsafe void LensFlare_SetLensParams(int lLensIndex, int lTexture, float fSize, float fLinePosition, int lNormalColor, int lSpecularColor)
        {
            Module1.Main_TVAtmosphere_LensFlare_SetLensParams(this.pAtmosphere, lLensIndex, lTexture, fSize, fLinePosition, lNormalColor, lSpecularColor);
        }

        public unsafe void Rain_Enable([MarshalAs(UnmanagedType.U1)] bool bEnable)
        {
            Module1.Main_TVAtmosphere_Rain_Enable(this.pAtmosphere, bEnable);
        }

        public unsafe void Rain_Init(float fDensity, int iRainTexture)
        {
            // Rain defaults after density and texture, in order: fall speed 1, wind X 0, wind Z 0,
            // random value 0.1, rain distance 20, particle size 1, radius 20, generator speed 20,
            // rain speed 1. Each longer overload replaces the next default in this list, e.g.
            // Rain_Init(0.5F, 3, 2F, 4F) sends 0.5, 3, 2, 4, 0, 0.1, 20, 1, 20, 20, 1.
            Module1.Main_TVAtmosphere_Rain_Init(this.pAtmosphere, fDensity, iRainTexture, 1F, 0F, 0F, 0.1F, 20F, 1F, 20F, 20, 1F);
        }

        public unsafe void Rain_Init(float fDensity, int iRainTexture, float fFallSpeed)
        {
            Module1.Main_TVAtmosphere_Rain_Init(this.pAtmosphere, fDensity, iRainTexture, fFallSpeed, 0F, 0F, 0.1F, 20F, 1F, 20F, 20, 1F);
        }

        public unsafe void Rain_Init(float fDensity, int iRainTexture, float fFallSpeed, float fWindX)
        {
            Module1.Main_TVAtmosphere_Rain_Init(this.pAtmosphere, fDensity, iRainTexture, fFallSpeed, fWindX, 0F, 0.1F, 20F, 1F, 20F, 20, 1F);
        }

        public unsafe void Rain_Init(float fDensity, int iRainTexture, float fFallSpeed, float fWindX, float fWindZ)
        {
            Module1.Main_TVAtmosphere_Rain_Init(this.pAtmosphere, fDensity, iRainTexture, fFallSpeed, fWindX, fWindZ, 0.1F, 20F, 1F, 20F, 20, 1F);
        }

        public unsafe void Rain_Init(float fDensity, int iRainTexture, float fFallSpeed, float fWindX, float fWindZ, float fRandomValue)
        {
            Module1.Main_TVAtmosphere_Rain_Init(this.pAtmosphere, fDensity, iRainTexture, fFallSpeed, fWindX, fWindZ, fRandomValue, 20F, 1F, 20F, 20, 1F);
        }

        public unsafe void Rain_Init(float fDensity, int iRainTexture, float fFallSpeed, float fWindX, float fWindZ, float fRandomValue, float fDistRain)
        {
            Module1.Main_TVAtmosphere_Rain_Init(this.pAtmosphere, fDensity, iRainTexture, fFallSpeed, fWindX, fWindZ, fRandomValue, fDistRain, 1F, 20F, 20, 1F);
        }

        public unsafe void Rain_Init(float fDensity, int iRainTexture, float fFallSpeed, float fWindX, float fWindZ, float fRandomValue, float fDistRain, float fRainParticleSize)
        {
            Module1.Main_TVAtmosphere_Rain_Init(this.pAtmosphere, fDensity, iRainTexture, fFallSpeed, fWindX, fWindZ, fRandomValue, fDistRain, fRainParticleSize, 20F, 20, 1F);
        }
        
        public unsafe void Rain_Init(float fDensity, int iRainTexture, float fFallSpeed, float fWindX, float fWindZ, float fRandomValue, float fDistRain, float fRainParticleSize, float fRainRadius)
        {
            Module1.Main_TVAtmosphere_Rain_Init(this.pAtmosphere, fDensity, iRainTexture, fFallSpeed, fWindX, fWindZ, fRandomValue, fDistRain, fRainParticleSize, fRainRadius, 20, 1F);
        }
        
        public unsafe void Rain_Init(float fDensity, int iRainTexture, float fFallSpeed, float fWindX, float fWindZ, float fRandomValue, float fDistRain, float fRainParticleSize, float fRainRadius, int iRainGeneratorSpeed)
        {
            Module1.Main_TVAtmosphere_Rain_Init(this.pAtmosphere, fDensity, iRainTexture, fFallSpeed, fWindX, fWindZ, fRandomValue, fDistRain, fRainParticleSize, fRainRadius, iRainGeneratorSpeed, 1F);
        }

        public unsafe void Rain_Init(float fDensity, int iRainTexture, float fFallSpeed, float fWindX, float fWindZ, float fRandomValue, float fDistRain, float fRainParticleSize, float fRainRadius, int iRainGeneratorSpeed, float fRainSpeed)
        {
            // Every argument goes through as given; all ten shorter Rain_Init overloads above end
            // in this same native call with trailing defaults.
            Module1.Main_TVAtmosphere_Rain_Init(this.pAtmosphere, fDensity, iRainTexture, fFallSpeed, fWindX, fWindZ, fRandomValue, fDistRain, fRainParticleSize, fRainRadius, iRainGeneratorSpeed, fRainSpeed);
        }

        public unsafe void SkyBox_Enable([MarshalAs(UnmanagedType.U1)] bool bEnable)
        {
            Module1.Main_TVAtmosphere_SkyBox_Enable(this.pAtmosphere, bEnable);
        }

        public unsafe void SkyBox_SetRotation(float fRotationX, float fRotationY, float fRotationZ)
        {
            // The three rotation values are forwarded unchanged; no conversion or range check
            // happens on the managed side.
            Module1.Main_TVAtmosphere_SkyBox_SetRotation(this.pAtmosphere, fRotationX, fRotationY, fRotationZ);
        }

        public unsafe void SkyBox_SetColor(float r, float g, float b, float a)
        {
            Module1.Main_TVAtmosphere_SkyBox_SetColor(this.pAtmosphere, r, g, b, a);
        }

        public unsafe void SkyBox_SetTexture(int iFront, int iBack, int iLeft, int iRight, int iTop, int iBottom)
        {
            // Six texture values, one per face, forwarded in the order front, back, left, right,
            // top, bottom; that order must match the native parameter order.
            Module1.Main_TVAtmosphere_SkyBox_SetTexture(this.pAtmosphere, iFront, iBack, iLeft, iRight, iTop, iBottom);
        }

        public unsafe void SkyBox_SetScale(float x, float y, float z)
        {
            Module1.Main_TVAtmosphere_SkyBox_SetScale(this.pAtmosphere, x, y, z);
        }

        public unsafe void SkyBox_SetDepthWrite([MarshalAs(UnmanagedType.U1)] bool bEnableDepthWrite)
        {
            Module1.Main_TVAtmosphere_SkyBox_SetDepthWrite(this.pAtmosphere, bEnableDepthWrite);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool SkyBox_IsEnabled()
        {
            return Module1.Main_TVAtmosphere_SkyBox_IsEnabled(this.pAtmosphere);
        }

        public unsafe void SkySphere_Enable([MarshalAs(UnmanagedType.U1)] bool bEnable)
        {
            Module1.Main_TVAtmosphere_SkySphere_Enable(this.pAtmosphere, bEnable);
        }

        public unsafe void SkySphere_SetRotation(float fRotationX, float fRotationY, float fRotationZ)
        {
            Module1.Main_TVAtmosphere_SkySphere_SetRotation(this.pAtmosphere, fRotationX, fRotationY, fRotationZ);
        }

        public unsafe void SkySphere_SetColor(float fRed, float fGreen, float fBlue, float fAlpha)
        {
            Module1.Main_TVAtmosphere_SkySphere_SetColor(this.pAtmosphere, fRed, fGreen, fBlue, fAlpha);
        }

        public unsafe void SkySphere_SetRadius(float fRadius)
        {
            Module1.Main_TVAtmosphere_SkySphere_SetRadius(this.pAtmosphere, fRadius);
        }

        public unsafe void SkySphere_SetTexture(int iTexture)
        {
            Module1.Main_TVAtmosphere_SkySphere_SetTexture(this.pAtmosphere, iTexture);
        }

        public unsafe void SkySphere_SetParameters([MarshalAs(UnmanagedType.U1)] bool bUseHemisphere)
        {
            // A single flag is the only parameter this native call takes; it is passed through as
            // a one-byte bool.
            Module1.Main_TVAtmosphere_SkySphere_SetParameters(this.pAtmosphere, bUseHemisphere);
        }

        public unsafe void SkySphere_SetScale(float fX, float fY, float fZ)
        {
            Module1.Main_TVAtmosphere_SkySphere_SetScale(this.pAtmosphere, fX, fY, fZ);
        }

        public unsafe void SkySphere_SetPolyCount(int iNumRings)
        {
            Module1.Main_TVAtmosphere_SkySphere_SetPolyCount(this.pAtmosphere, iNumRings);
        }

        public unsafe void SkySphere_SetDepthWrite([MarshalAs(UnmanagedType.U1)] bool bEnableDepthWrite)
        {
            Module1.Main_TVAtmosphere_SkySphere_SetDepthWrite(this.pAtmosphere, bEnableDepthWrite);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool SkySphere_IsEnabled()
        {
            return Module1.Main_TVAtmosphere_SkySphere_IsEnabled(this.pAtmosphere);
        }

        public unsafe int SkySphere_GetTexture()
        {
            // The getters below return whatever the native object currently reports; nothing is
            // cached in this wrapper.
            return Module1.Main_TVAtmosphere_SkySphere_GetTexture(this.pAtmosphere);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool SkySphere_IsHemiSphere()
        {
            return Module1.Main_TVAtmosphere_SkySphere_IsHemiSphere(this.pAtmosphere);
        }

        public unsafe int SkySphere_GetPolyCount()
        {
            return Module1.Main_TVAtmosphere_SkySphere_GetPolyCount(this.pAtmosphere);
        }

        public unsafe void Sun_Enable([MarshalAs(UnmanagedType.U1)] bool bEnable)
        {
            Module1.Main_TVAtmosphere_Sun_Enable(this.pAtmosphere, bEnable);
        }

        public unsafe void Sun_SetColor(float fRed, float fGreen, float fBlue, float fAlpha)
        {
            Module1.Main_TVAtmosphere_Sun_SetColor(this.pAtmosphere, fRed, fGreen, fBlue, fAlpha);
        }

        public unsafe void Sun_SetPosition(float fPositionX, float fPositionY, float fPositionZ)
        {
            Module1.Main_TVAtmosphere_Sun_SetPosition(this.pAtmosphere, fPositionX, fPositionY, fPositionZ);
        }

        public unsafe void Sun_SetTexture(int iTexture)
        {
            Module1.Main_TVAtmosphere_Sun_SetTexture(this.pAtmosphere, iTexture);
        }

        public unsafe void Sun_SetBillboardSize(float fSize)
        {
            Module1.Main_TVAtmosphere_Sun_SetBillboardSize(this.pAtmosphere, fSize);
        }

        public unsafe void Sun_SetBlendingMode(CONST_TV_BLENDINGMODE eBlendMode)
        {
            // Same value-preserving enum cast as Fog_SetType.
            Module1.Main_TVAtmosphere_Sun_SetBlendingMode(this.pAtmosphere, (cCONST_TV_BLENDINGMODE)(eBlendMode));
        }

        public unsafe void SkyBox_Render()
        {
            Module1.Main_TVAtmosphere_SkyBox_Render(this.pAtmosphere);
        }

        public unsafe void SkySphere_Render()
        {
            Module1.Main_TVAtmosphere_SkySphere_Render(this.pAtmosphere);
        }

        public unsafe void Clouds_Create(int iNumCloudLayers, float fCoverageWidth, float fCoverageHeight)
        {
            // Layer count and coverage size are forwarded unchanged; the managed side does not
            // check the count.
            Module1.Main_TVAtmosphere_Clouds_Create(this.pAtmosphere, iNumCloudLayers, fCoverageWidth, fCoverageHeight);
        }

        public unsafe void Clouds_SetLayerParameters(int iCloudLayer, float fAltitude, int iTexture)
        {
            // Cloud layer defaults: texture scale U 1, scale V 1, offset U 0, offset V 0. Each
            // longer overload replaces the next one in turn, e.g. passing only a U scale of 4
            // sends 4, 1, 0, 0.
            Module1.Main_TVAtmosphere_Clouds_SetLayerParameters(this.pAtmosphere, iCloudLayer, fAltitude, iTexture, 1F, 1F, 0F, 0F);
        }

        public unsafe void Clouds_SetLayerParameters(int iCloudLayer, float fAltitude, int iTexture, float fTextureScaleU)
        {
            Module1.Main_TVAtmosphere_Clouds_SetLayerParameters(this.pAtmosphere, iCloudLayer, fAltitude, iTexture, fTextureScaleU, 1F, 0F, 0F);
        }

        public unsafe void Clouds_SetLayerParameters(int iCloudLayer, float fAltitude, int iTexture, float fTextureScaleU, float fTextureScaleV)
        {
            Module1.Main_TVAtmosphere_Clouds_SetLayerParameters(this.pAtmosphere, iCloudLayer, fAltitude, iTexture, fTextureScaleU, fTextureScaleV, 0F, 0F);
        }

        public unsafe void Clouds_SetLayerParameters(int iCloudLayer, float fAltitude, int iTexture, float fTextureScaleU, float fTextureScaleV, float fTextureOffsetU)
        {
            Module1.Main_TVAtmosphere_Clouds_SetLayerParameters(this.pAtmosphere, iCloudLayer, fAltitude, iTexture, fTextureScaleU, fTextureScaleV, fTextureOffsetU, 0F);
        }

        public unsafe void Clouds_SetLayerParameters(int iCloudLayer, float fAltitude, int iTexture, float fTextureScaleU, float fTextureScaleV, float fTextureOffsetU, float fTextureOffsetV)
        {
            Module1.Main_TVAtmosphere_Clouds_SetLayerParameters(this.pAtmosphere, iCloudLayer, fAltitude, iTexture, fTextureScaleU, fTextureScaleV, fTextureOffsetU, fTextureOffsetV);
        }

        public unsafe void Clouds_SetLayerBlendMode(int iCloudLayer)
        {
            // Without a mode, the integer 1 is cast to the native blending enum and sent.
            Module1.Main_TVAtmosphere_Clouds_SetLayerBlendMode(this.pAtmosphere, iCloudLayer, (cCONST_TV_BLENDINGMODE)(1));
        }

        public unsafe void Clouds_SetLayerBlendMode(int iCloudLayer, CONST_TV_BLENDINGMODE eMode)
        {
            Module1.Main_TVAtmosphere_Clouds_SetLayerBlendMode(this.pAtmosphere, iCloudLayer, (cCONST_TV_BLENDINGMODE)(eMode));
        }

        public unsafe void Clouds_SetLayerAnimation(int iCloudLayer, [MarshalAs(UnmanagedType.U1)] bool bEnable)
        {
            // Both animation speeds default to 0; the three-argument overload only replaces the U
            // speed, leaving V at 0.
            Module1.Main_TVAtmosphere_Clouds_SetLayerAnimation(this.pAtmosphere, iCloudLayer, bEnable, 0F, 0F);
        }

        public unsafe void Clouds_SetLayerAnimation(int iCloudLayer, [MarshalAs(UnmanagedType.U1)] bool bEnable, float fAnimationSpeedU)
        {
            Module1.Main_TVAtmosphere_Clouds_SetLayerAnimation(this.pAtmosphere, iCloudLayer, bEnable, fAnimationSpeedU, 0F);
        }

        public unsafe void Clouds_SetLayerAnimation(int iCloudLayer, [MarshalAs(UnmanagedType.U1)] bool bEnable, float fAnimationSpeedU, float fAnimationSpeedV)
        {
            Module1.Main_TVAtmosphere_Clouds_SetLayerAnimation(this.pAtmosphere, iCloudLayer, bEnable, fAnimationSpeedU, fAnimationSpeedV);
        }

        public unsafe void Clouds_Enable([MarshalAs(UnmanagedType.U1)] bool bEnable)
        {
            // Without a layer, -1 is sent as the layer argument.
            Module1.Main_TVAtmosphere_Clouds_Enable(this.pAtmosphere, bEnable, -1);
        }
        public unsafe void Clouds_Enable([MarshalAs(UnmanagedType.U1)] bool bEnable, int iLayer)
        {
            Module1.Main_TVAtmosphere_Clouds_Enable(this.pAtmosphere, bEnable, iLayer);
        }

        public unsafe void Clouds_SetLayerColor(int iCloudLayer, float fRed, float fGreen, float fBlue, float fAlpha)
        {
            Module1.Main_TVAtmosphere_Clouds_SetLayerColor(this.pAtmosphere, iCloudLayer, fRed, fGreen, fBlue, fAlpha);
        }

        public unsafe void Clouds_Render()
        {
            Module1.Main_TVAtmosphere_Clouds_Render(this.pAtmosphere);
        }

        public unsafe void Clouds_SetAlphaTest(int iCloudLayer)
        {
            // Alpha test defaults: test on, reference 8, depth writes on. Longer overloads replace
            // them in that order, e.g. Clouds_SetAlphaTest(2, false) sends 2, false, 8, true.
            Module1.Main_TVAtmosphere_Clouds_SetAlphaTest(this.pAtmosphere, iCloudLayer, true, 8, true);
        }

        public unsafe void Clouds_SetAlphaTest(int iCloudLayer, [MarshalAs(UnmanagedType.U1)] bool bAlphaTest)
        {
            Module1.Main_TVAtmosphere_Clouds_SetAlphaTest(this.pAtmosphere, iCloudLayer, bAlphaTest, 8, true);
        }

        public unsafe void Clouds_SetAlphaTest(int iCloudLayer, [MarshalAs(UnmanagedType.U1)] bool bAlphaTest, int iAlphaRef)
        {
            Module1.Main_TVAtmosphere_Clouds_SetAlphaTest(this.pAtmosphere, iCloudLayer, bAlphaTest, iAlphaRef, true);
        }

        public unsafe void Clouds_SetAlphaTest(int iCloudLayer, [MarshalAs(UnmanagedType.U1)] bool bAlphaTest, int iAlphaRef, [MarshalAs(UnmanagedType.U1)] bool bWriteDepthBuffer)
        {
            Module1.Main_TVAtmosphere_Clouds_SetAlphaTest(this.pAtmosphere, iCloudLayer, bAlphaTest, iAlphaRef, bWriteDepthBuffer);
        }

        public unsafe void Rain_Render() 
        {
            Module1.Main_TVAtmosphere_Rain_Render(this.pAtmosphere);
        }

        /// <summary>
        /// Returns null when the native call yields a zero pointer; otherwise a new
        /// TVParticleSystem wrapper is made on each call around the pointer the native side
        /// returned.
        /// </summary>
        public unsafe TVParticleSystem Rain_GetParticleSystem() 
        {
            TVParticleSystem particleSystem = null;
            {
                CTVParticleSystem* pSys = null;
                if ((pSys = Module1.Main_TVAtmosphere_Rain_GetParticleSystem(this.pAtmosphere)) != (CTVParticleSystem*)(0))
                {
                    particleSystem = new TVParticleSystem();
                    particleSystem.SetCorePointer(pSys);
                }
                return particleSystem;
            }
        }
        public unsafe void SkyBox_SetVerticalOffset() 
        {
            // The parameterless form sends an offset of 0; SkySphere_SetVerticalOffset below uses
            // the same default.
            Module1.Main_TVAtmosphere_SkyBox_SetVerticalOffset(this.pAtmosphere, 0F);
        }
        public unsafe void SkyBox_SetVerticalOffset(float fOffset)
        {
            Module1.Main_TVAtmosphere_SkyBox_SetVerticalOffset(this.pAtmosphere, fOffset);
        }
        public unsafe void SkySphere_SetVerticalOffset() 
        {
            Module1.Main_TVAtmosphere_SkySphere_SetVerticalOffset(this.pAtmosphere, 0F);
        }
        public unsafe void SkySphere_SetVerticalOffset(float fOffset)
        {
            Module1.Main_TVAtmosphere_SkySphere_SetVerticalOffset(this.pAtmosphere, fOffset);
        }
        public unsafe float SkyBox_GetVerticalOffset() 
        {
            return Module1.Main_TVAtmosphere_SkyBox_GetVerticalOffset(this.pAtmosphere);
        }
        public unsafe float SkySphere_GetVerticalOffset()
        {
            return Module1.Main_TVAtmosphere_SkySphere_GetVerticalOffset(this.pAtmosphere);
        }


        #region IDisposable Members
        /// <summary>
        /// Releases the owned object at most once: after the field is zeroed, a repeated Dispose
        /// fails the zero check and does nothing.
        /// </summary>
        private unsafe void Dispose_GC()
        {
            if (this.pAtmosphere!=(CTVAtmosphere*)(0))
            {
                Module1.delete(this.pAtmosphere);
            }
            this.pAtmosphere = (CTVAtmosphere*)(0);
        }
        /// <summary>
        /// Only the manual path (bManual true) frees the native object; with false this method
        /// returns without releasing anything.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool bManual)
        {
            if (bManual)
            {
                Dispose_GC();
                return;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Tells the runtime not to finalize this instance, since the native object has just
            // been released by Dispose(true).
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
