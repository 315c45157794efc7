using System;
using System.Linq;


namespace RALVEVEX
{
    public class TVLandscape : IDisposable
    {
        unsafe CTVLandscape* pLandscape;

        /// <summary>
        /// Releases the native object this wrapper held before adopting pCore, so the wrapper owns
        /// exactly one native reference at a time. Passing the pointer it already holds releases
        /// that object and then stores it again; passing null releases it and leaves the wrapper
        /// empty.
        /// </summary>
        public unsafe void SetCorePointer(CTVLandscape* pCore)
        {
            if (pLandscape != null)
            {
                // This repeats the null test above as a cast comparison. Either test is enough to
                // keep release() from being called through a null pointer.
                if (pLandscape != (CTVLandscape*)0)
                    pLandscape->release();


            }
            // The wrapper takes ownership of pCore without adding a reference. DeleteCore (through
            // Dispose) or a later SetCorePointer call is what releases it.
            this.pLandscape = pCore;
        }

        public unsafe CTVLandscape* GetCorePointer()
        {
            // Returns the raw pointer without adding a reference. The caller must not release it,
            // and must not use it after this wrapper is disposed.
            return this.pLandscape;
        }

        public unsafe int  GetIndex()
        {
            int s;
            s = this.pLandscape->GetIndex();
           
            return (s);
        }

        public unsafe void  SetIndex(int iIndex)
        {
            pLandscape->SetIndex(iIndex);
        }

        public unsafe Boolean  GenerateTerrain(String sDataSource, CONST_TV_LANDSCAPE_PRECISION ePrecision, int iWidthIn256SizedChunk, int iHeightIn256SizedChunk, float fPosX, float fPosY, float fPosZ)
        {
            // The native call gets a heap copy of the string. The copy is freed right after the
            // call returns, so the native side must copy the text if it keeps it.
            sbyte* sDataSourcepStr = Module1.ConvertStringToChar(sDataSource);
            Boolean _result;
            Boolean __result;
            // This overload always passes true for bSmoothTerrain. It is otherwise identical to
            // the overload that takes the flag.
            _result = pLandscape->GenerateTerrain(sDataSourcepStr, (cCONST_TV_LANDSCAPE_PRECISION)ePrecision, iWidthIn256SizedChunk, iHeightIn256SizedChunk, fPosX, fPosY, fPosZ, true);
            if (sDataSourcepStr != null)
            {
                // Frees the temporary copy after the call, whether the call succeeded or not. The
                // engine must not hold on to this pointer.
                Module1.delete(sDataSourcepStr);
                sDataSourcepStr = null;
            }

            __result = _result;

            return (__result);
        }

        public unsafe Boolean  GenerateTerrain(String sDataSource, CONST_TV_LANDSCAPE_PRECISION ePrecision, int iWidthIn256SizedChunk, int iHeightIn256SizedChunk, float fPosX, float fPosY, float fPosZ, Boolean bSmoothTerrain)
        {
            sbyte* sDataSourcepStr = Module1.ConvertStringToChar(sDataSource);
            Boolean _result;
            Boolean __result;
            _result = pLandscape->GenerateTerrain(sDataSourcepStr, (cCONST_TV_LANDSCAPE_PRECISION)ePrecision, iWidthIn256SizedChunk, iHeightIn256SizedChunk, fPosX, fPosY, fPosZ, bSmoothTerrain);
            if (sDataSourcepStr != null)
            {
                Module1.delete(sDataSourcepStr);
                sDataSourcepStr = null;
            }

            __result = _result;

            return (__result);
        }

        public unsafe void  SetAffineLevel(CONST_TV_LANDSCAPE_AFFINE eAffileLevel)
        {
            // The managed enum is cast to the native one by value, so both must keep identical
            // numbering.
            pLandscape->SetAffineLevel((cCONST_TV_LANDSCAPE_AFFINE)eAffileLevel);
        }

        public unsafe float  GetHeight(float fX, float fZ)
        {
            float s;
            s = pLandscape->GetHeight(fX, fZ);

            return (s);
        }

        public unsafe float  GetSlope(float fX1, float fZ1, float fX2, float fZ2)
        {
            float s;
            s = pLandscape->GetSlope(fX1, fZ1, fX2, fZ2);

            return (s);
        }

        public unsafe float  GetSlopeAngle(float fX1, float fZ1, float fX2, float fZ2)
        {
            float s;
            s = pLandscape->GetSlopeAngle(fX1, fZ1, fX2, fZ2);

            return (s);
        }

        public unsafe void  Render()
        {
            pLandscape->Render();
        }

        /// <summary>
        /// Setup the lighting model.<br/>
        /// <b>eLightingMode :</b> Sets the lighting mode to be used.<br/>
        /// <b>iNumMaxDirLights :</b> Sets the number maximum of directional lights that can be used.(Only for EXTREME mode!)<br/>
        /// <b>iNumMaxPointLights :</b> Sets the number maximum of point lights that can be used.<br/>
        /// </summary>
        public unsafe void  SetLightingMode()
        {
            // The parameterless form uses LM_EXTREME, with -1 for both light counts.
            pLandscape->SetLightingMode(cCONST_TV_LIGHTINGMODE.LM_EXTREME, -1, -1);
        }

        /// <summary>
        /// Setup the lighting model.<br/>
        /// <b>eLightingMode :</b> Sets the lighting mode to be used.<br/>
        /// <b>iNumMaxDirLights :</b> Sets the number maximum of directional lights that can be used.(Only for EXTREME mode!)<br/>
        /// <b>iNumMaxPointLights :</b> Sets the number maximum of point lights that can be used.<br/>
        /// </summary>
        public unsafe void  SetLightingMode(CONST_TV_LIGHTINGMODE eLightingMode)
        {
            // -1 is passed for both light counts. The -1 value is left for the engine to
            // interpret.
            pLandscape->SetLightingMode((cCONST_TV_LIGHTINGMODE)eLightingMode, -1, -1);
        }

        /// <summary>
        /// Setup the lighting model.<br/>
        /// <b>eLightingMode :</b> Sets the lighting mode to be used.<br/>
        /// <b>iNumMaxDirLights :</b> Sets the number maximum of directional lights that can be used.(Only for EXTREME mode!)<br/>
        /// <b>iNumMaxPointLights :</b> Sets the number maximum of point lights that can be used.<br/>
        /// </summary>
        public unsafe void  SetLightingMode(CONST_TV_LIGHTINGMODE eLightingMode, int iNumMaxDirLights)
        {
            pLandscape->SetLightingMode((cCONST_TV_LIGHTINGMODE)eLightingMode, iNumMaxDirLights, -1);
        }

        /// <summary>
        /// Setup the lighting model.<br/>
        /// <b>eLightingMode :</b> Sets the lighting mode to be used.<br/>
        /// <b>iNumMaxDirLights :</b> Sets the number maximum of directional lights that can be used.(Only for EXTREME mode!)<br/>
        /// <b>iNumMaxPointLights :</b> Sets the number maximum of point lights that can be used.<br/>
        /// </summary>
        public unsafe void  SetLightingMode(CONST_TV_LIGHTINGMODE eLightingMode, int iNumMaxDirLights, int iNumMaxPointLights)
        {
            pLandscape->SetLightingMode((cCONST_TV_LIGHTINGMODE)eLightingMode, iNumMaxDirLights, iNumMaxPointLights);
        }

        /// <summary>
        /// Adjust the position of the landscape, in 3D space.
        /// </summary>
        public unsafe void  SetPosition(float x, float y, float z)
        {
            pLandscape->SetPosition(x, y, z);
        }

        /// <summary>
        /// Adjust the rotation of the landscape, in 3D space.
        /// </summary>
        public unsafe void  SetRotation(float fAngleX, float fAngleY, float fAngleZ)
        {
            pLandscape->SetRotation(fAngleX, fAngleY, fAngleZ);
        }

        /// <summary>
        /// Adjust the scaling of the landscape, in 3D space.
        /// </summary>
        public unsafe void  SetScale(float x, float y, float z)
        {
            pLandscape->SetScale(x, y, z);
        }

        public unsafe void  SetTexture(int iTexture)
        {
            // A chunk ID of -1 applies the texture to the whole landscape rather than to one
            // chunk.
            pLandscape->SetTexture(iTexture, -1);
        }

        public unsafe void  SetTexture(int iTexture, int iChunkID)
        {
            pLandscape->SetTexture(iTexture, iChunkID);
        }

        public unsafe void  SetMaterial(int iMaterial)
        {
            // A chunk ID of -1 applies the material to the whole landscape.
            pLandscape->SetMaterial(iMaterial, -1);
        }

        public unsafe void  SetMaterial(int iMaterial, int iChunkID)
        {
            pLandscape->SetMaterial(iMaterial, iChunkID);
        }

        public unsafe void  ExpandTexture(int iTexture)
        {
            // Starts at chunk 0,0 and passes -1 for width and height. Detail maps are not
            // expanded.
            pLandscape->ExpandTexture(iTexture, 0, 0, -1, -1, false);
        }

        public unsafe void  ExpandTexture(int iTexture, int iStartChunkX)
        {
            pLandscape->ExpandTexture(iTexture, iStartChunkX, 0, -1, -1, false);
        }

        public unsafe void  ExpandTexture(int iTexture, int iStartChunkX, int iStartChunkY)
        {
            pLandscape->ExpandTexture(iTexture, iStartChunkX, iStartChunkY, -1, -1, false);
        }

        public unsafe void  ExpandTexture(int iTexture, int iStartChunkX, int iStartChunkY, int Width)
        {
            pLandscape->ExpandTexture(iTexture, iStartChunkX, iStartChunkY, Width, -1, false);
        }

        public unsafe void  ExpandTexture(int iTexture, int iStartChunkX, int iStartChunkY, int Width, int Height)
        {
            pLandscape->ExpandTexture(iTexture, iStartChunkX, iStartChunkY, Width, Height, false);
        }

        public unsafe void  ExpandTexture(int iTexture, int iStartChunkX, int iStartChunkY, int Width, int Height, Boolean bDetailsAlso)
        {
            pLandscape->ExpandTexture(iTexture, iStartChunkX, iStartChunkY, Width, Height, bDetailsAlso);
        }

        /// <summary>
        /// Sets the Y-position (height) of the specified land vertex. <br/>
        /// <b>fX :</b> X-position of the vertex (damn close to another 'within a vertex' unit)<br/>
        /// <b>fZ :</b> Z-position of the vertex (damn close to another 'within a vertex' unit)<br/>
        /// <b>fNewHeight :</b> The new Y-position (height) to be used for this vertex<br/>
        /// <b>bUpdateQuadTree :</b> Does the quadtree need to be updated for this change?<br/>
        /// <b>bDontUpdateNow :</b> Does the terrain need to be updated now or will its being done later?<br/>
        /// NOTES: Unless you know exactly what you're doing, best leave bDontUpdateNow at FALSE.
        /// There are some issues with the quadtree being updated even if you spesify that
        /// it should not be updated.  This is a known problem which will be worked upon.
        /// </summary>
        public unsafe void  SetHeight(float fX, float fZ, float fNewHeight)
        {
            // The defaults update the quadtree, update immediately and treat fNewHeight as an
            // absolute height, since bRelative is false.
            pLandscape->SetHeight(fX, fZ, fNewHeight, true, false, false);
        }

        /// <summary>
        /// Sets the Y-position (height) of the specified land vertex. <br/>
        /// <b>fX :</b> X-position of the vertex (damn close to another 'within a vertex' unit)<br/>
        /// <b>fZ :</b> Z-position of the vertex (damn close to another 'within a vertex' unit)<br/>
        /// <b>fNewHeight :</b> The new Y-position (height) to be used for this vertex<br/>
        /// <b>bUpdateQuadTree :</b> Does the quadtree need to be updated for this change?<br/>
        /// <b>bDontUpdateNow :</b> Does the terrain need to be updated now or will its being done later?<br/>
        /// NOTES: Unless you know exactly what you're doing, best leave bDontUpdateNow at FALSE.
        /// There are some issues with the quadtree being updated even if you spesify that
        /// it should not be updated.  This is a known problem which will be worked upon.
        /// </summary>
        public unsafe void  SetHeight(float fX, float fZ, float fNewHeight, Boolean bUpdateQuadtree)
        {
            pLandscape->SetHeight(fX, fZ, fNewHeight, bUpdateQuadtree, false, false);
        }

        /// <summary>
        /// Sets the Y-position (height) of the specified land vertex. <br/>
        /// <b>fX :</b> X-position of the vertex (damn close to another 'within a vertex' unit)<br/>
        /// <b>fZ :</b> Z-position of the vertex (damn close to another 'within a vertex' unit)<br/>
        /// <b>fNewHeight :</b> The new Y-position (height) to be used for this vertex<br/>
        /// <b>bUpdateQuadTree :</b> Does the quadtree need to be updated for this change?<br/>
        /// <b>bDontUpdateNow :</b> Does the terrain need to be updated now or will its being done later?<br/>
        /// NOTES: Unless you know exactly what you're doing, best leave bDontUpdateNow at FALSE.
        /// There are some issues with the quadtree being updated even if you spesify that
        /// it should not be updated.  This is a known problem which will be worked upon.
        /// </summary>
        public unsafe void  SetHeight(float fX, float fZ, float fNewHeight, Boolean bUpdateQuadtree, Boolean bDontUpdateNow)
        {
            pLandscape->SetHeight(fX, fZ, fNewHeight, bUpdateQuadtree, bDontUpdateNow, false);
        }

        /// <summary>
        /// Sets the Y-position (height) of the specified land vertex. <br/>
        /// <b>fX :</b> X-position of the vertex (damn close to another 'within a vertex' unit)<br/>
        /// <b>fZ :</b> Z-position of the vertex (damn close to another 'within a vertex' unit)<br/>
        /// <b>fNewHeight :</b> The new Y-position (height) to be used for this vertex<br/>
        /// <b>bUpdateQuadTree :</b> Does the quadtree need to be updated for this change?<br/>
        /// <b>bDontUpdateNow :</b> Does the terrain need to be updated now or will its being done later?<br/>
        /// NOTES: Unless you know exactly what you're doing, best leave bDontUpdateNow at FALSE.
        /// There are some issues with the quadtree being updated even if you spesify that
        /// it should not be updated.  This is a known problem which will be worked upon.
        /// </summary>
        public unsafe void  SetHeight(float fX, float fZ, float fNewHeight, Boolean bUpdateQuadtree, Boolean bDontUpdateNow, Boolean bRelative)
        {
            // When bRelative is true, fNewHeight is handed to the engine as a relative value
            // instead of an absolute one.
            pLandscape->SetHeight(fX, fZ, fNewHeight, bUpdateQuadtree, bDontUpdateNow, bRelative);
        }

        /// <summary>
        /// This function generates an empty terrain. Full size, but empty...<br/>
        /// <b>ePrecision :</b> Terrain's precision.<br/>
        /// <b>iWidthIn256SizedChunk :</b> Terrain's width in 256-sized chunk.<br/>
        /// <b>iHeightIn256SizedChunk :</b> Terrain's height in 256-sized chunk.<br/>
        /// <b>fPosX :</b> Terrain's position on X axis.<br/>
        /// <b>fPosY :</b> Terrain's position on Y axis.<br/>
        /// <b>fPosZ :</b> Terrain's position on Z axis.<br/>
        /// </summary>
        public unsafe void CreateEmptyTerrain(CONST_TV_LANDSCAPE_PRECISION ePrecision, int iWidthIn256SizedChunk, int iHeightIn256SizedChunk, float fPosX, float fPosY, float fPosZ)
        {
            pLandscape->CreateEmptyTerrain((cCONST_TV_LANDSCAPE_PRECISION)ePrecision, iWidthIn256SizedChunk, iHeightIn256SizedChunk, fPosX, fPosY, fPosZ);
        }

        /// <summary>
        /// Gets the terrain's material. <br/>
        /// <b>iChunkIndex :</b> the chunk's identifier. -1 (default value) to get the landscape's material.
        /// </summary>
        public unsafe int  GetMaterial()
        {
            int s;
            // A chunk index of -1 reads the landscape-wide material.
            s = pLandscape->GetMaterial(-1);

            return (s);
        }

        /// <summary>
        /// Gets the terrain's material. <br/>
        /// <b>iChunkIndex :</b> the chunk's identifier. -1 (default value) to get the landscape's material.
        /// </summary>
        public unsafe int  GetMaterial(int iChunkIndex)
        {
            int s;
            s = pLandscape->GetMaterial(iChunkIndex);

            return (s);
        }

        /// <summary>
        /// Returns the index of the base texture (solid layer).<br/>
        /// <b>iChunkIndex :</b> the chunk's identifier.<br/>
        /// NOTE : if none set, you'll get -1 as return value.<br/>
        /// </summary>
        public unsafe int GetTexture()
        {
            int s;
            // A chunk index of -1 reads the landscape-wide base texture. The result is -1 if no
            // texture is set.
            s = pLandscape->GetTexture(-1);

            return (s);
        }

        /// <summary>
        /// Returns the index of the base texture (solid layer).<br/>
        /// <b>iChunkIndex :</b> the chunk's identifier.<br/>
        /// NOTE : if none set, you'll get -1 as return value.<br/>
        /// </summary>
        public unsafe int GetTexture(int iChunkIndex)
        {
            int s;
            s = pLandscape->GetTexture(iChunkIndex);

            return (s);
        }

        public unsafe int  SaveTerrainData(String sDataDestination, CONST_TV_LANDSAVE eSaveMode)
        {
            sbyte* sDataDestinationpStr = Module1.ConvertStringToChar(sDataDestination);
            int _result;
            int __result;
            // The native integer status is returned unchanged.
            _result = pLandscape->SaveTerrainData(sDataDestinationpStr, (cCONST_TV_LANDSAVE)eSaveMode);
            if (sDataDestinationpStr != null)
            {
                Module1.delete(sDataDestinationpStr);
                sDataDestinationpStr = null;
            }

            __result = _result;

            return (__result);
        }

        public unsafe int LoadTerrainData(String sDataSource)
        {
            sbyte* sDataSourcepStr = Module1.ConvertStringToChar(sDataSource);
            int _result;
            int __result;
            // The native integer status is returned unchanged. The temporary path copy is freed
            // afterwards.
            _result = pLandscape->LoadTerrainData(sDataSourcepStr);
            if (sDataSourcepStr != null)
            {
                Module1.delete(sDataSourcepStr);
                sDataSourcepStr = null;
            }

            __result = _result;

            return (__result);
        }

        public unsafe void  SetTerrainChunkEnable(int iChunkX, int iChunkZ, Boolean bEnable)
        {
            pLandscape->SetTerrainChunkEnable(iChunkX, iChunkZ, bEnable);
        }

        public unsafe Boolean  IsChunkVisible(int iChunkIndex)
        {
            Boolean s;
            s = pLandscape->IsChunkVisible(iChunkIndex);

            return (s);
        }

        /// <summary>
        /// This function sets detail's Tu,Tv scaling. (OBSELETE, see SetDetailScale).<br/>
        /// <b>fTuScale :</b>U scaling.<br/>
        /// <b>fTvScale :</b>V scaling.<br/>
        /// <b>iChunkIndex : </b>chunk index, -1 if for entire landscape<br/>
        /// </summary>
        public unsafe void  SetDetailTextureScale(float fTuScale, float fTvScale)
        {
            // A chunk index of -1 applies the scale to the entire landscape.
            pLandscape->SetDetailTextureScale(fTuScale, fTvScale, -1);
        }

        /// <summary>
        /// This function sets detail's Tu,Tv scaling. (OBSELETE, see SetDetailScale).<br/>
        /// <b>fTuScale :</b>U scaling.<br/>
        /// <b>fTvScale :</b>V scaling.<br/>
        /// <b>iChunkIndex : </b>chunk index, -1 if for entire landscape<br/>
        /// </summary>
        public unsafe void  SetDetailTextureScale(float fTuScale, float fTvScale, int iChunkIndex)
        {
            pLandscape->SetDetailTextureScale(fTuScale, fTvScale, iChunkIndex);
        }

        public unsafe void  SetPagingSystem(Boolean bEnable)
        {
            // The default passes 5 as the number of visible chunks.
            pLandscape->SetPagingSystem(bEnable, 5);
        }

        public unsafe void  SetPagingSystem(Boolean bEnable, int iVisibleChunk)
        {
            pLandscape->SetPagingSystem(bEnable, iVisibleChunk);
        }

        public unsafe int  TexGen_AddLayer(String sTextureDataSource, int iAltitudeStart, int iAltitudeEnd)
        {
            sbyte* sTextureDataSourcepStr = Module1.ConvertStringToChar(sTextureDataSource);
            int _result;
            int __result;
            // The defaults are blend 1.0, scale 1.0 on U and V, no randomness, and -1 for both
            // slope limits.
            _result = pLandscape->TexGen_AddLayer(sTextureDataSourcepStr, iAltitudeStart, iAltitudeEnd, 1.0f, 1.0f, 1.0f, 0.0f, -1.0f, -1.0f);
            if (sTextureDataSourcepStr != null)
            {
                Module1.delete(sTextureDataSourcepStr);
                sTextureDataSourcepStr = null;
            }

            __result = _result;

            return (__result);
        }

        /// <summary>
        /// Add a layer for used with the auto texture generator.<br/>
        /// The purpose of TexGen_AddLayer is very simple : <br/>
        /// It allows you to create a splattable texture (ground texture), <br/>
        /// based on different criterias : <br/>
        /// <b>sSourceHeightMap : </b>source file for the height map.<br/>
        /// <b>sTextureDataSource(file) : </b> source file for the new generated texture. <br/>
        /// <b>iAltitudeStart :  </b>Is the minimum altitude at which the engine should use the source as a splat layer.<br/>
        /// <b>iAltitudeEnd :  </b>Is the maximum altitude at which the engine should use the source as a splat layer.<br/>
        /// <b>fBlendPower :  </b>Is the Linear gradient between two expanded textures.(0.0f to disable.)<br/>
        /// Keep in mind the smaller it is, and the less your textures will expand in a 2 texture layer zone.<br/>
        /// Incomming texture is this new texture layer, <br/>
        /// original texture is the previous texture<br/>
        /// <b>fTextureScaleX :  </b>Is the U scale for the new texture generated.<br/>
        /// <b>fTextureScaleY :  </b>Is the V scale for the new texture generated.<br/>
        /// <b>fRandomness :  </b>is a noisy effect applied on the texture. The bigger the rougher the result will be.<br/>
        /// <b>fSlopeMin :   </b>Is a minimum angle for the texture to expand. If not sure, set it to -1.0f.<br/>
        /// <b>fSlopeMax :   </b>Is a maximum angle for the texture to expand. If not sure, set it to -1.0f.<br/>
        /// <b>NOTES :</b>Fractal Contrast : Disabled.<br/>
        /// </summary>
        public unsafe int  TexGen_AddLayer(String sTextureDataSource, int iAltitudeStart, int iAltitudeEnd, float fBlendPower)
        {
            sbyte* sTextureDataSourcepStr = Module1.ConvertStringToChar(sTextureDataSource);
            int _result;
            int __result;
            // Keeps texture scale 1.0, randomness 0 and both slope limits at -1.
            _result = pLandscape->TexGen_AddLayer(sTextureDataSourcepStr, iAltitudeStart, iAltitudeEnd, fBlendPower, 1.0f, 1.0f, 0.0f, -1.0f, -1.0f);
            if (sTextureDataSourcepStr != null)
            {
                Module1.delete(sTextureDataSourcepStr);
                sTextureDataSourcepStr = null;
            }

            __result = _result;

            return (__result);
        }

        /// <summary>
        /// Add a layer for used with the auto texture generator.<br/>
        /// The purpose of TexGen_AddLayer is very simple : <br/>
        /// It allows you to create a splattable texture (ground texture), <br/>
        /// based on different criterias : <br/>
        /// <b>sSourceHeightMap : </b>source file for the height map.<br/>
        /// <b>sTextureDataSource(file) : </b> source file for the new generated texture. <br/>
        /// <b>iAltitudeStart :  </b>Is the minimum altitude at which the engine should use the source as a splat layer.<br/>
        /// <b>iAltitudeEnd :  </b>Is the maximum altitude at which the engine should use the source as a splat layer.<br/>
        /// <b>fBlendPower :  </b>Is the Linear gradient between two expanded textures.(0.0f to disable.)<br/>
        /// Keep in mind the smaller it is, and the less your textures will expand in a 2 texture layer zone.<br/>
        /// Incomming texture is this new texture layer, <br/>
        /// original texture is the previous texture<br/>
        /// <b>fTextureScaleX :  </b>Is the U scale for the new texture generated.<br/>
        /// <b>fTextureScaleY :  </b>Is the V scale for the new texture generated.<br/>
        /// <b>fRandomness :  </b>is a noisy effect applied on the texture. The bigger the rougher the result will be.<br/>
        /// <b>fSlopeMin :   </b>Is a minimum angle for the texture to expand. If not sure, set it to -1.0f.<br/>
        /// <b>fSlopeMax :   </b>Is a maximum angle for the texture to expand. If not sure, set it to -1.0f.<br/>
        /// <b>NOTES :</b>Fractal Contrast : Disabled.<br/>
        /// </summary>
        public unsafe int  TexGen_AddLayer(String sTextureDataSource, int iAltitudeStart, int iAltitudeEnd, float fBlendPower, float fTextureScaleX)
        {
            sbyte* sTextureDataSourcepStr = Module1.ConvertStringToChar(sTextureDataSource);
            int _result;
            int __result;
            _result = pLandscape->TexGen_AddLayer(sTextureDataSourcepStr, iAltitudeStart, iAltitudeEnd, fBlendPower, fTextureScaleX, 1.0f, 0.0f, -1.0f, -1.0f);
            if (sTextureDataSourcepStr != null)
            {
                Module1.delete(sTextureDataSourcepStr);
                sTextureDataSourcepStr = null;
            }

            __result = _result;

            return (__result);
        }

        /// <summary>
        /// Add a layer for used with the auto texture generator.<br/>
        /// The purpose of TexGen_AddLayer is very simple : <br/>
        /// It allows you to create a splattable texture (ground texture), <br/>
        /// based on different criterias : <br/>
        /// <b>sSourceHeightMap : </b>source file for the height map.<br/>
        /// <b>sTextureDataSource(file) : </b> source file for the new generated texture. <br/>
        /// <b>iAltitudeStart :  </b>Is the minimum altitude at which the engine should use the source as a splat layer.<br/>
        /// <b>iAltitudeEnd :  </b>Is the maximum altitude at which the engine should use the source as a splat layer.<br/>
        /// <b>fBlendPower :  </b>Is the Linear gradient between two expanded textures.(0.0f to disable.)<br/>
        /// Keep in mind the smaller it is, and the less your textures will expand in a 2 texture layer zone.<br/>
        /// Incomming texture is this new texture layer, <br/>
        /// original texture is the previous texture<br/>
        /// <b>fTextureScaleX :  </b>Is the U scale for the new texture generated.<br/>
        /// <b>fTextureScaleY :  </b>Is the V scale for the new texture generated.<br/>
        /// <b>fRandomness :  </b>is a noisy effect applied on the texture. The bigger the rougher the result will be.<br/>
        /// <b>fSlopeMin :   </b>Is a minimum angle for the texture to expand. If not sure, set it to -1.0f.<br/>
        /// <b>fSlopeMax :   </b>Is a maximum angle for the texture to expand. If not sure, set it to -1.0f.<br/>
        /// <b>NOTES :</b>Fractal Contrast : Disabled.<br/>
        /// </summary>
        public unsafe int  TexGen_AddLayer(String sTextureDataSource, int iAltitudeStart, int iAltitudeEnd, float fBlendPower, float fTextureScaleX, float fTextureScaleY)
        {
            sbyte* sTextureDataSourcepStr = Module1.ConvertStringToChar(sTextureDataSource);
            int _result;
            int __result;
            _result = pLandscape->TexGen_AddLayer(sTextureDataSourcepStr, iAltitudeStart, iAltitudeEnd, fBlendPower, fTextureScaleX, fTextureScaleY, 0.0f, -1.0f, -1.0f);
            if (sTextureDataSourcepStr != null)
            {
                Module1.delete(sTextureDataSourcepStr);
                sTextureDataSourcepStr = null;
            }

            __result = _result;

            return (__result);
        }

        /// <summary>
        /// Add a layer for used with the auto texture generator.<br/>
        /// The purpose of TexGen_AddLayer is very simple : <br/>
        /// It allows you to create a splattable texture (ground texture), <br/>
        /// based on different criterias : <br/>
        /// <b>sSourceHeightMap : </b>source file for the height map.<br/>
        /// <b>sTextureDataSource(file) : </b> source file for the new generated texture. <br/>
        /// <b>iAltitudeStart :  </b>Is the minimum altitude at which the engine should use the source as a splat layer.<br/>
        /// <b>iAltitudeEnd :  </b>Is the maximum altitude at which the engine should use the source as a splat layer.<br/>
        /// <b>fBlendPower :  </b>Is the Linear gradient between two expanded textures.(0.0f to disable.)<br/>
        /// Keep in mind the smaller it is, and the less your textures will expand in a 2 texture layer zone.<br/>
        /// Incomming texture is this new texture layer, <br/>
        /// original texture is the previous texture<br/>
        /// <b>fTextureScaleX :  </b>Is the U scale for the new texture generated.<br/>
        /// <b>fTextureScaleY :  </b>Is the V scale for the new texture generated.<br/>
        /// <b>fRandomness :  </b>is a noisy effect applied on the texture. The bigger the rougher the result will be.<br/>
        /// <b>fSlopeMin :   </b>Is a minimum angle for the texture to expand. If not sure, set it to -1.0f.<br/>
        /// <b>fSlopeMax :   </b>Is a maximum angle for the texture to expand. If not sure, set it to -1.0f.<br/>
        /// <b>NOTES :</b>Fractal Contrast : Disabled.<br/>
        /// </summary>
        public unsafe int  TexGen_AddLayer(String sTextureDataSource, int iAltitudeStart, int iAltitudeEnd, float fBlendPower, float fTextureScaleX, float fTextureScaleY, float fRandomness)
        {
            sbyte* sTextureDataSourcepStr = Module1.ConvertStringToChar(sTextureDataSource);
            int _result;
            int __result;
            _result = pLandscape->TexGen_AddLayer(sTextureDataSourcepStr, iAltitudeStart, iAltitudeEnd, fBlendPower, fTextureScaleX, fTextureScaleY, fRandomness, -1.0f, -1.0f);
            if (sTextureDataSourcepStr != null)
            {
                Module1.delete(sTextureDataSourcepStr);
                sTextureDataSourcepStr = null;
            }

            __result = _result;

            return (__result);
        }

        /// <summary>
        /// Add a layer for used with the auto texture generator.<br/>
        /// The purpose of TexGen_AddLayer is very simple : <br/>
        /// It allows you to create a splattable texture (ground texture), <br/>
        /// based on different criterias : <br/>
        /// <b>sSourceHeightMap : </b>source file for the height map.<br/>
        /// <b>sTextureDataSource(file) : </b> source file for the new generated texture. <br/>
        /// <b>iAltitudeStart :  </b>Is the minimum altitude at which the engine should use the source as a splat layer.<br/>
        /// <b>iAltitudeEnd :  </b>Is the maximum altitude at which the engine should use the source as a splat layer.<br/>
        /// <b>fBlendPower :  </b>Is the Linear gradient between two expanded textures.(0.0f to disable.)<br/>
        /// Keep in mind the smaller it is, and the less your textures will expand in a 2 texture layer zone.<br/>
        /// Incomming texture is this new texture layer, <br/>
        /// original texture is the previous texture<br/>
        /// <b>fTextureScaleX :  </b>Is the U scale for the new texture generated.<br/>
        /// <b>fTextureScaleY :  </b>Is the V scale for the new texture generated.<br/>
        /// <b>fRandomness :  </b>is a noisy effect applied on the texture. The bigger the rougher the result will be.<br/>
        /// <b>fSlopeMin :   </b>Is a minimum angle for the texture to expand. If not sure, set it to -1.0f.<br/>
        /// <b>fSlopeMax :   </b>Is a maximum angle for the texture to expand. If not sure, set it to -1.0f.<br/>
        /// <b>NOTES :</b>Fractal Contrast : Disabled.<br/>
        /// </summary>
        public unsafe int  TexGen_AddLayer(String sTextureDataSource, int iAltitudeStart, int iAltitudeEnd, float fBlendPower, float fTextureScaleX, float fTextureScaleY, float fRandomness, float fSlopeMin)
        {
            sbyte* sTextureDataSourcepStr = Module1.ConvertStringToChar(sTextureDataSource);
            int _result;
            int __result;
            // fSlopeMax is left at -1.0f.
            _result = pLandscape->TexGen_AddLayer(sTextureDataSourcepStr, iAltitudeStart, iAltitudeEnd, fBlendPower, fTextureScaleX, fTextureScaleY, fRandomness, fSlopeMin, -1.0f);
            if (sTextureDataSourcepStr != null)
            {
                Module1.delete(sTextureDataSourcepStr);
                sTextureDataSourcepStr = null;
            }

            __result = _result;

            return (__result);
        }

        /// <summary>
        /// Add a layer for used with the auto texture generator.<br/>
        /// The purpose of TexGen_AddLayer is very simple : <br/>
        /// It allows you to create a splattable texture (ground texture), <br/>
        /// based on different criterias : <br/>
        /// <b>sSourceHeightMap : </b>source file for the height map.<br/>
        /// <b>sTextureDataSource(file) : </b> source file for the new generated texture. <br/>
        /// <b>iAltitudeStart :  </b>Is the minimum altitude at which the engine should use the source as a splat layer.<br/>
        /// <b>iAltitudeEnd :  </b>Is the maximum altitude at which the engine should use the source as a splat layer.<br/>
        /// <b>fBlendPower :  </b>Is the Linear gradient between two expanded textures.(0.0f to disable.)<br/>
        /// Keep in mind the smaller it is, and the less your textures will expand in a 2 texture layer zone.<br/>
        /// Incomming texture is this new texture layer, <br/>
        /// original texture is the previous texture<br/>
        /// <b>fTextureScaleX :  </b>Is the U scale for the new texture generated.<br/>
        /// <b>fTextureScaleY :  </b>Is the V scale for the new texture generated.<br/>
        /// <b>fRandomness :  </b>is a noisy effect applied on the texture. The bigger the rougher the result will be.<br/>
        /// <b>fSlopeMin :   </b>Is a minimum angle for the texture to expand. If not sure, set it to -1.0f.<br/>
        /// <b>fSlopeMax :   </b>Is a maximum angle for the texture to expand. If not sure, set it to -1.0f.<br/>
        /// <b>NOTES :</b>Fractal Contrast : Disabled.<br/>
        /// </summary>
        public unsafe int  TexGen_AddLayer(String sTextureDataSource, int iAltitudeStart, int iAltitudeEnd, float fBlendPower, float fTextureScaleX, float fTextureScaleY, float fRandomness, float fSlopeMin, float fSlopeMax)
        {
            sbyte* sTextureDataSourcepStr = Module1.ConvertStringToChar(sTextureDataSource);
            int _result;
            int __result;
            _result = pLandscape->TexGen_AddLayer(sTextureDataSourcepStr, iAltitudeStart, iAltitudeEnd, fBlendPower, fTextureScaleX, fTextureScaleY, fRandomness, fSlopeMin, fSlopeMax);
            if (sTextureDataSourcepStr != null)
            {
                Module1.delete(sTextureDataSourcepStr);
                sTextureDataSourcepStr = null;
            }

            __result = _result;

            return (__result);
        }

        /// <summary>
        /// Clear every texture layers.
        /// </summary>
        public unsafe void TexGen_ClearLayers()
        {
            pLandscape->TexGen_ClearLayers();
        }

        /// <summary>
        /// Process the output file.<br/>
        /// <b>sSourceHeightMap :</b>source file for the height map.<br/>
        /// <b>sCompileFile :</b>destination file, compiled file.<br/>
        /// <b>eTexGenResolution :</b>Destination's file resolution.<br/>
        /// </summary>
        public unsafe void TexGen_Generate(String sSourceHeightmap, String sCompileFile, CONST_TV_TEXGENRESOLUTION eTexGenResolution)
        {
            // Both strings are converted before the call and both are freed after it, so each
            // pointer stays valid for the whole native call.
            sbyte* sSourceHeightmappStr = Module1.ConvertStringToChar(sSourceHeightmap);
            sbyte* sCompileFilepStr = Module1.ConvertStringToChar(sCompileFile);
            // No result is returned, so a failed generation cannot be seen from this method.
            pLandscape->TexGen_Generate(sSourceHeightmappStr, sCompileFilepStr, (cCONST_TV_TEXGENRESOLUTION)eTexGenResolution);
            if (sCompileFilepStr != null)
            {
                Module1.delete(sCompileFilepStr);
                sCompileFilepStr = null;
            }
            if (sSourceHeightmappStr != null)
            {
                Module1.delete(sSourceHeightmappStr);
                sSourceHeightmappStr = null;
            }
        }

        /// <summary>
        /// Return the total number of layers in Texture Generation system.
        /// </summary>
        public unsafe int TexGen_GetCount()
        {
            int s;
            s = pLandscape->TexGen_GetCount();

            return (s);
        }

        /// <summary>
        /// Delete a layer from the auto texture generator.<br/>
        /// <b>iLayer : </b>Layer to be deleted.<br/>
        /// </summary>
        public unsafe void TexGen_DeleteLayer(int iLayer)
        {
            pLandscape->TexGen_DeleteLayer(iLayer);
        }

        /// <summary>
        /// Return the corresponding layer's source.<br/>
        /// <b>iLayer : </b>The corresponding layer to get the source from.<br/>
        /// </summary>
        public unsafe String TexGen_GetLayerSource(int iLayer)
        {
            String sString = null;
            sString = null;

            // The native string is converted into a new managed String. Changes made later on the
            // native side do not show up in this result.
            sString = Module1.ConvertCharToString(pLandscape->TexGen_GetLayerSource(iLayer));

            String _result = sString;

            return (_result);
        }

        /// <summary>
        /// Flush terrain height changes. Simply useful when you need to flush/update terrain changes.<br/>
        /// DON'T use it if you're using SetHeight; only when you're writting directly on the height array.<br/>
        /// <b>bUpdateQuadTree :</b>Boolean flag to indicate if you need to update(true) the quadtree.<br/>
        /// <b>bUpdateNormals :</b>Boolean flag to indicate if you need to update(true) landscape's normals.<br/>
        /// </summary>
        public unsafe void FlushHeightChanges()
        {
            // The defaults update both the quadtree and the normals.
            pLandscape->FlushHeightChanges(true, true);
        }

        /// <summary>
        /// Flush terrain height changes. Simply useful when you need to flush/update terrain changes.<br/>
        /// DON'T use it if you're using SetHeight; only when you're writting directly on the height array.<br/>
        /// <b>bUpdateQuadTree :</b>Boolean flag to indicate if you need to update(true) the quadtree.<br/>
        /// <b>bUpdateNormals :</b>Boolean flag to indicate if you need to update(true) landscape's normals.<br/>
        /// </summary>
        public unsafe void FlushHeightChanges(Boolean bUpdateQuadTree)
        {
            pLandscape->FlushHeightChanges(bUpdateQuadTree, true);
        }

        /// <summary>
        /// Flush terrain height changes. Simply useful when you need to flush/update terrain changes.<br/>
        /// DON'T use it if you're using SetHeight; only when you're writting directly on the height array.<br/>
        /// <b>bUpdateQuadTree :</b>Boolean flag to indicate if you need to update(true) the quadtree.<br/>
        /// <b>bUpdateNormals :</b>Boolean flag to indicate if you need to update(true) landscape's normals.<br/>
        /// </summary>
        public unsafe void FlushHeightChanges(Boolean bUpdateQuadTree, Boolean bUpdateNormals)
        {
            pLandscape->FlushHeightChanges(bUpdateQuadTree, bUpdateNormals);
        }

        /// <summary>
        /// Sets detail texture to the Landscape. <br/>
        /// <b>iDetailTexture :</b> the detail texture id<br/>
        /// <b>iGroup :</b> the group ID (0 to iMaxGroups or -1 to overall chunk by chunk)<br/>
        /// </summary>
        public unsafe void SetDetailTexture(int iDetailTexture)
        {
            // A group of -1 applies the detail texture chunk by chunk across the whole landscape.
            pLandscape->SetDetailTexture(iDetailTexture, -1);
        }

        /// <summary>
        /// Sets detail texture to the Landscape. <br/>
        /// <b>iDetailTexture :</b> the detail texture id<br/>
        /// <b>iGroup :</b> the group ID (0 to iMaxGroups or -1 to overall chunk by chunk)<br/>
        /// </summary>
        public unsafe void SetDetailTexture(int iDetailTexture, int iGroup)
        {
            pLandscape->SetDetailTexture(iDetailTexture, iGroup);
        }

        /// <summary>
        /// Sets texture scale for base +/- details.<br/>
        /// <b>fTuScale :</b>Horizontal scale value.<br/>
        /// <b>fTvScale :</b>Vertical scale value.<br/>
        /// <b>iGroup :</b>Landscape's chunk group. -1 if global, every other number is the chunk ID to be applied on.<br/>
        /// </summary>
        public unsafe void SetTextureScale(float fTuScale, float fTvScale)
        {
            // A group of -1 makes the scale global.
            pLandscape->SetTextureScale(fTuScale, fTvScale, -1);
        }

        /// <summary>
        /// Sets texture scale for base +/- details.<br/>
        /// <b>fTuScale :</b>Horizontal scale value.<br/>
        /// <b>fTvScale :</b>Vertical scale value.<br/>
        /// <b>iGroup :</b>Landscape's chunk group. -1 if global, every other number is the chunk ID to be applied on.<br/>
        /// </summary>
        public unsafe void SetTextureScale(float fTuScale, float fTvScale, int iGroup)
        {
            pLandscape->SetTextureScale(fTuScale, fTvScale, iGroup);
        }

        /// <summary>
        /// Sets the detail map mode. Thisi s only used for additive detail rendering to<br/>
        /// enable/disable colorization.<br/>
        /// <b>eMode : </b>CONST_TV_DETAILMAP_MODE flag.<br/>
        /// NOTES : To use with TVLandscape::SetDetailMode<br/>
        /// </summary>
        public unsafe void SetDetailMode(CONST_TV_DETAILMAP_MODE eMode)
        {
            pLandscape->SetDetailMode((cCONST_TV_DETAILMAP_MODE)eMode);
        }

        /// <summary>
        /// Ray traces from the mouse location into 3D-space until it collides with the
        /// terrain, giving the location of that collision on the terrain.<br/>
        /// <b>iMouseX :</b> the X-position of the mouse projection on screen.<br/>
        /// <b>iMouseY :</b> the Y-position of the mouse projection on screen.<br/>
        /// <b>NOTES: (!!)</b> Returns NULL if there is no collision, or similar case.
        /// </summary>
        public unsafe TVCollisionResult MousePick(int iMouseX, int iMouseY)
        {
            TVCollisionResult pCollisionResult = null;
            CTVCollisionResult* _result;
            TVCollisionResult __result;
            // The engine returns a null pointer when the ray hits no terrain. That case becomes a
            // null reference here, so callers must check for null.
            _result = pLandscape->MousePick(iMouseX, iMouseY);
            if (_result == (CTVCollisionResult*)0)
            {
                __result = null;
            } 
            else 
            {
                // Each hit gets a new managed wrapper that adopts the returned native pointer, and
                // disposing that wrapper releases it.
                pCollisionResult = new TVCollisionResult();
                pCollisionResult.SetCorePointer(_result);
                __result = pCollisionResult;
            }

            return (__result);
        }

        /// <summary>
        /// Delete routine, in order to ensure the terrain will function normally after clean up.
        /// </summary>
        public unsafe void DeleteAll()
        {
            pLandscape->DeleteAll();
        }

        /// <summary>
        /// Test the current visibility flag of the landscape.
        /// </summary>
        public unsafe Boolean  IsActive()
        {
            Boolean s;
            s = pLandscape->IsActive();

            return (s);
        }

        /// <summary>
        /// This function passes a specific custom lightmap for the landscape.<br/>
        /// </summary>
        public unsafe void SetCustomLightmap(int iLightmapTexture)
        {
            // A chunk ID of -1 applies the lightmap to the whole landscape.
            pLandscape->SetCustomLightmap(iLightmapTexture, -1);
        }

        public unsafe void SetCustomLightmap(int iLightmapTexture, int iChunkID)
        {
            pLandscape->SetCustomLightmap(iLightmapTexture, iChunkID);
        }

        /// <summary>
        /// DEPRECATED!!!!!<br/>
        /// Sets the terrain heightmap mode<br/>
        /// <b>eHeightmapFormat :</b> The desired Heightmap Mode<br/>
        /// </summary>
        public unsafe void SetHeightmapMode(CONST_TV_LANDSCAPE_HEIGHTMAP eHeightmapFormat)
        {
            pLandscape->SetHeightmapMode((cCONST_TV_LANDSCAPE_HEIGHTMAP)eHeightmapFormat);
        }

        public unsafe void  SetBlendingMode(CONST_TV_BLENDINGMODE eMode)
        {
            pLandscape->SetBlendingMode((cCONST_TV_BLENDINGMODE)eMode);
        }

        public unsafe void  SetBlendingModeEx(CONST_TV_BLENDEX eSourceBlend, CONST_TV_BLENDEX eDestBlend)
        {
            pLandscape->SetBlendingModeEx((cCONST_TV_BLENDEX)eSourceBlend, (cCONST_TV_BLENDEX)eDestBlend);
        }

        public unsafe void  SetAlphaTest(Boolean bAlphaTest)
        {
            // The default alpha reference is 128, with writing to the buffer left on.
            pLandscape->SetAlphaTest(bAlphaTest, 128, true);
        }

        public unsafe void  SetAlphaTest(Boolean bAlphaTest, int iAlphaRef)
        {
            // Writing to the buffer stays on (true) unless the three-argument overload is used.
            pLandscape->SetAlphaTest(bAlphaTest, iAlphaRef, true);
        }

        public unsafe void  SetAlphaTest(Boolean bAlphaTest, int iAlphaRef, Boolean bWriteToBuffer)
        {
            pLandscape->SetAlphaTest(bAlphaTest, iAlphaRef, bWriteToBuffer);
        }

        /// <summary>
        /// general purpose tag for your landscape
        /// </summary>
        public unsafe void  SetTag(String sTag)
        {
            sbyte* sTagpStr = Module1.ConvertStringToChar(sTag);
            // The tag text is freed after the call, so the engine must store its own copy of it.
            pLandscape->SetTag(sTagpStr);
            if (sTagpStr != null)
            {
                Module1.delete(sTagpStr);
                sTagpStr = null;
            }
        }

        public unsafe String GetTag()
        {
            String sString = null;
            sString = null;

            sString = Module1.ConvertCharToString(pLandscape->GetTag());

            String _result = sString;

            return (_result);
        }

        /// <summary>
        /// access for two 32-bit user data
        /// </summary>
        public unsafe void  SetUserData(int i32bitsPointers)
        {
            pLandscape->SetUserData(i32bitsPointers);
        }

        public unsafe int GetUserData()
        {
            int s;
            s = pLandscape->GetUserData();

            return (s);
        }

        /// <summary>
        /// Set the landscape's name.<br/>
        /// <b>sName : </b>The name to be set.<br/>
        /// </summary>
        public unsafe void  SetName(String sName)
        {
            sbyte* sNamepStr = Module1.ConvertStringToChar(sName);
            // The name buffer is freed after the call, so the engine must keep its own copy.
            pLandscape->SetName(sNamepStr);
            if (sNamepStr != null)
            {
                Module1.delete(sNamepStr);
                sNamepStr = null;
            }
        }

        /// <summary>
        /// Get the landscape's name.<br/>
        /// <b>NOTES : </b> Returned value can be NULL if no name set.
        /// </summary>
        public unsafe String GetName()
        {
            String sString = null;
            sString = null;

            // May return null when no name is set, as the summary above notes.
            sString = Module1.ConvertCharToString(pLandscape->GetName());

            String _result = sString;

            return (_result);
        }

        public unsafe void  SetCullMode(CONST_TV_CULLING eCullMode)
        {
            pLandscape->SetCullMode((cCONST_TV_CULLING)eCullMode);
        }

        /// <summary>
        /// Enables Splatting. This technique is used most often to render landscapes.<br/>
        /// For the splatting to work, you need to call AddSplattingTexture at least three times<br/>
        /// to add 3 textures for the landscape.  You will then call ExpandSplattingTexture to<br/>
        /// fill the splatting alpha texture.     <br/>
        /// <b>bEnable :</b> Determines if the Terrain will be using splatting<br/>
        /// <b>iChunk :</b> the chunk's Id (defaulted to -1)<br/>
        /// <b>fSplattingAlpha :</b> alpha multiplicator<br/>
        /// </summary>
        public unsafe void  SetSplattingEnable(Boolean bEnable)
        {
            // A chunk of -1 means every chunk, and the alpha multiplier defaults to 1.0.
            pLandscape->SetSplattingEnable(bEnable, -1, 1.0f);
        }

        /// <summary>
        /// Enables Splatting. This technique is used most often to render landscapes.<br/>
        /// For the splatting to work, you need to call AddSplattingTexture at least three times<br/>
        /// to add 3 textures for the landscape.  You will then call ExpandSplattingTexture to<br/>
        /// fill the splatting alpha texture.     <br/>
        /// <b>bEnable :</b> Determines if the Terrain will be using splatting<br/>
        /// <b>iChunk :</b> the chunk's Id (defaulted to -1)<br/>
        /// <b>fSplattingAlpha :</b> alpha multiplicator<br/>
        /// </summary>
        public unsafe void  SetSplattingEnable(Boolean bEnable, int iChunk)
        {
            pLandscape->SetSplattingEnable(bEnable, iChunk, 1.0f);
        }

        /// <summary>
        /// Enables Splatting. This technique is used most often to render landscapes.<br/>
        /// For the splatting to work, you need to call AddSplattingTexture at least three times<br/>
        /// to add 3 textures for the landscape.  You will then call ExpandSplattingTexture to<br/>
        /// fill the splatting alpha texture.     <br/>
        /// <b>bEnable :</b> Determines if the Terrain will be using splatting<br/>
        /// <b>iChunk :</b> the chunk's Id (defaulted to -1)<br/>
        /// <b>fSplattingAlpha :</b> alpha multiplicator<br/>
        /// </summary>
        public unsafe void  SetSplattingEnable(Boolean bEnable, int iChunk, float fSplattingAlpha)
        {
            pLandscape->SetSplattingEnable(bEnable, iChunk, fSplattingAlpha);
        }

        /// <summary>
        /// Adds base splat textures for landscape. This should not be used if you have regional<br/>
        /// different textures.You only need to call this maximum 10 times per landscape,
        /// if you try to call it more than 10 the system will replace the most useless one because of hardware<br/>
        /// limitations. <br/>
        /// <b>iBaseTexture : </b>Texture ID to use.<br/>
        /// <b>fPriority : </b>priority (1.0 mandatory)<br/>
        /// <b>fTilingU :</b>Tiling value, who can be replaced by a fixed value. (defaulted to 1.0f)<br/>
        /// <b>fTilingV :</b>Tiling value, who can be replaced by a fixed value (<b>square textures only</b>). (defaulted to 1.0f)<br/>
        /// <b>fShiftU :</b>Texture start on U axis, must be in 0.0f-1.0f value. (defaulted to 0.0f)<br/>
        /// <b>fShiftV :</b>Texture start on V axis, must be in 0.0f-1.0f value. (defaulted to 0.0f)<br/>
        /// </summary>
        public unsafe void AddSplattingTexture(int iBaseTexture, float fPriority)
        {
            // The defaults are tiling 1.0 on U and V and shift 0 on U and V. Shifts must stay in
            // the range 0.0 to 1.0.
            pLandscape->AddSplattingTexture(iBaseTexture, fPriority, 1.0f, 1.0f, 0.0f, 0.0f);
        }

        /// <summary>
        /// Adds base splat textures for landscape. This should not be used if you have regional<br/>
        /// different textures.You only need to call this maximum 10 times per landscape,
        /// if you try to call it more than 10 the system will replace the most useless one because of hardware<br/>
        /// limitations. <br/>
        /// <b>iBaseTexture : </b>Texture ID to use.<br/>
        /// <b>fPriority : </b>priority (1.0 mandatory)<br/>
        /// <b>fTilingU :</b>Tiling value, who can be replaced by a fixed value. (defaulted to 1.0f)<br/>
        /// <b>fTilingV :</b>Tiling value, who can be replaced by a fixed value (<b>square textures only</b>). (defaulted to 1.0f)<br/>
        /// <b>fShiftU :</b>Texture start on U axis, must be in 0.0f-1.0f value. (defaulted to 0.0f)<br/>
        /// <b>fShiftV :</b>Texture start on V axis, must be in 0.0f-1.0f value. (defaulted to 0.0f)<br/>
        /// </summary>
        public unsafe void AddSplattingTexture(int iBaseTexture, float fPriority, float fTilingU)
        {
            pLandscape->AddSplattingTexture(iBaseTexture, fPriority, fTilingU, 1.0f, 0.0f, 0.0f);
        }

        /// <summary>
        /// Adds base splat textures for landscape. This should not be used if you have regional<br/>
        /// different textures.You only need to call this maximum 10 times per landscape,
        /// if you try to call it more than 10 the system will replace the most useless one because of hardware<br/>
        /// limitations. <br/>
        /// <b>iBaseTexture : </b>Texture ID to use.<br/>
        /// <b>fPriority : </b>priority (1.0 mandatory)<br/>
        /// <b>fTilingU :</b>Tiling value, who can be replaced by a fixed value. (defaulted to 1.0f)<br/>
        /// <b>fTilingV :</b>Tiling value, who can be replaced by a fixed value (<b>square textures only</b>). (defaulted to 1.0f)<br/>
        /// <b>fShiftU :</b>Texture start on U axis, must be in 0.0f-1.0f value. (defaulted to 0.0f)<br/>
        /// <b>fShiftV :</b>Texture start on V axis, must be in 0.0f-1.0f value. (defaulted to 0.0f)<br/>
        /// </summary>
        public unsafe void AddSplattingTexture(int iBaseTexture, float fPriority, float fTilingU, float fTilingV)
        {
            pLandscape->AddSplattingTexture(iBaseTexture, fPriority, fTilingU, fTilingV, 0.0f, 0.0f);
        }

        /// <summary>
        /// Adds base splat textures for landscape. This should not be used if you have regional<br/>
        /// different textures.You only need to call this maximum 10 times per landscape,
        /// if you try to call it more than 10 the system will replace the most useless one because of hardware<br/>
        /// limitations. <br/>
        /// <b>iBaseTexture : </b>Texture ID to use.<br/>
        /// <b>fPriority : </b>priority (1.0 mandatory)<br/>
        /// <b>fTilingU :</b>Tiling value, who can be replaced by a fixed value. (defaulted to 1.0f)<br/>
        /// <b>fTilingV :</b>Tiling value, who can be replaced by a fixed value (<b>square textures only</b>). (defaulted to 1.0f)<br/>
        /// <b>fShiftU :</b>Texture start on U axis, must be in 0.0f-1.0f value. (defaulted to 0.0f)<br/>
        /// <b>fShiftV :</b>Texture start on V axis, must be in 0.0f-1.0f value. (defaulted to 0.0f)<br/>
        /// </summary>
        public unsafe void AddSplattingTexture(int iBaseTexture, float fPriority, float fTilingU, float fTilingV, float fShiftU)
        {
            pLandscape->AddSplattingTexture(iBaseTexture, fPriority, fTilingU, fTilingV, fShiftU, 0.0f);
        }

        /// <summary>
        /// Adds base splat textures for landscape. This should not be used if you have regional<br/>
        /// different textures.You only need to call this maximum 10 times per landscape,
        /// if you try to call it more than 10 the system will replace the most useless one because of hardware<br/>
        /// limitations. <br/>
        /// <b>iBaseTexture : </b>Texture ID to use.<br/>
        /// <b>fPriority : </b>priority (1.0 mandatory)<br/>
        /// <b>fTilingU :</b>Tiling value, who can be replaced by a fixed value. (defaulted to 1.0f)<br/>
        /// <b>fTilingV :</b>Tiling value, who can be replaced by a fixed value (<b>square textures only</b>). (defaulted to 1.0f)<br/>
        /// <b>fShiftU :</b>Texture start on U axis, must be in 0.0f-1.0f value. (defaulted to 0.0f)<br/>
        /// <b>fShiftV :</b>Texture start on V axis, must be in 0.0f-1.0f value. (defaulted to 0.0f)<br/>
        /// </summary>
        public unsafe void AddSplattingTexture(int iBaseTexture, float fPriority, float fTilingU, float fTilingV, float fShiftU, float fShiftV)
        {
            pLandscape->AddSplattingTexture(iBaseTexture, fPriority, fTilingU, fTilingV, fShiftU, fShiftV);
        }

        /// <summary>
        /// Clears all splatting textures used in the landscape to redefine<br/>
        /// a new splatting texture set<br/>
        /// </summary>
        public unsafe void RemoveAllSplattingTextures()
        {
            pLandscape->RemoveAllSplattingTextures();
        }

        /// <summary>
        /// Expands given layer of splat texture in the heightmap in splatted <br/>
        /// terrain.Height map is divided to 4 levels according to the height. Call <br/>
        /// this function four times to expand four textures according to their <br/>
        /// height boundaries in the landscape. <br/>
        /// iAlphaMap : Use a gray map as a alpha image.
        /// iBaseSplatTexture : contains inormation for diffuse texture to be <br/>
        /// expanded. <br/>
        /// NOTES: you can set this funtion to expand to certain part of the landscape. <br/>
        /// Set iStartX, iStartY, iWidth, iHeight so that expanding is done to <br/>
        /// only the rect specified with these values. <br/>
        /// </summary>
        public unsafe void ExpandSplattingTexture(int iAlphaMap, int iBaseSplatTexture)
        {
            // Starts at 0,0 and passes -1 for width and height instead of a fixed rectangle.
            pLandscape->ExpandSplattingTexture(iAlphaMap, iBaseSplatTexture, 0, 0, -1, -1);
        }

        /// <summary>
        /// Expands given layer of splat texture in the heightmap in splatted <br/>
        /// terrain.Height map is divided to 4 levels according to the height. Call <br/>
        /// this function four times to expand four textures according to their <br/>
        /// height boundaries in the landscape. <br/>
        /// iAlphaMap : Use a gray map as a alpha image.
        /// iBaseSplatTexture : contains inormation for diffuse texture to be <br/>
        /// expanded. <br/>
        /// NOTES: you can set this funtion to expand to certain part of the landscape. <br/>
        /// Set iStartX, iStartY, iWidth, iHeight so that expanding is done to <br/>
        /// only the rect specified with these values. <br/>
        /// </summary>
        public unsafe void ExpandSplattingTexture(int iAlphaMap, int iBaseSplatTexture, int iStartX)
        {
            pLandscape->ExpandSplattingTexture(iAlphaMap, iBaseSplatTexture, iStartX, 0, -1, -1);
        }

        /// <summary>
        /// Expands given layer of splat texture in the heightmap in splatted <br/>
        /// terrain.Height map is divided to 4 levels according to the height. Call <br/>
        /// this function four times to expand four textures according to their <br/>
        /// height boundaries in the landscape. <br/>
        /// iAlphaMap : Use a gray map as a alpha image.
        /// iBaseSplatTexture : contains inormation for diffuse texture to be <br/>
        /// expanded. <br/>
        /// NOTES: you can set this funtion to expand to certain part of the landscape. <br/>
        /// Set iStartX, iStartY, iWidth, iHeight so that expanding is done to <br/>
        /// only the rect specified with these values. <br/>
        /// </summary>
        public unsafe void ExpandSplattingTexture(int iAlphaMap, int iBaseSplatTexture, int iStartX, int iStartY)
        {
            pLandscape->ExpandSplattingTexture(iAlphaMap, iBaseSplatTexture, iStartX, iStartY, -1, -1);
        }

        /// <summary>
        /// Expands given layer of splat texture in the heightmap in splatted <br/>
        /// terrain.Height map is divided to 4 levels according to the height. Call <br/>
        /// this function four times to expand four textures according to their <br/>
        /// height boundaries in the landscape. <br/>
        /// iAlphaMap : Use a gray map as a alpha image.
        /// iBaseSplatTexture : contains inormation for diffuse texture to be <br/>
        /// expanded. <br/>
        /// NOTES: you can set this funtion to expand to certain part of the landscape. <br/>
        /// Set iStartX, iStartY, iWidth, iHeight so that expanding is done to <br/>
        /// only the rect specified with these values. <br/>
        /// </summary>
        public unsafe void ExpandSplattingTexture(int iAlphaMap, int iBaseSplatTexture, int iStartX, int iStartY, int iWidth)
        {
            pLandscape->ExpandSplattingTexture(iAlphaMap, iBaseSplatTexture, iStartX, iStartY, iWidth, -1);
        }

        /// <summary>
        /// Expands given layer of splat texture in the heightmap in splatted <br/>
        /// terrain.Height map is divided to 4 levels according to the height. Call <br/>
        /// this function four times to expand four textures according to their <br/>
        /// height boundaries in the landscape. <br/>
        /// iAlphaMap : Use a gray map as a alpha image.
        /// iBaseSplatTexture : contains inormation for diffuse texture to be <br/>
        /// expanded. <br/>
        /// NOTES: you can set this funtion to expand to certain part of the landscape. <br/>
        /// Set iStartX, iStartY, iWidth, iHeight so that expanding is done to <br/>
        /// only the rect specified with these values. <br/>
        /// </summary>
        public unsafe void ExpandSplattingTexture(int iAlphaMap, int iBaseSplatTexture, int iStartX, int iStartY, int iWidth, int iHeight)
        {
            pLandscape->ExpandSplattingTexture(iAlphaMap, iBaseSplatTexture, iStartX, iStartY, iWidth, iHeight);
        }

        /// <summary>
        /// This function expands a dirt layer (terrain splat) to the locator<br/>
        /// bToAllChunks tells if the expand is on the whole landscape or not. This can only be used on chunked levels.<br/>
        /// Use it only with custom splatting. (after adding some textures)
        /// </summary>
        public unsafe void ExpandSplattingTextureEx(int iAlphaMap, int iSplatTexture, int iStartX, int iStartY, int iWidth, int iHeight)
        {
            // The defaults are alpha scale 1.0 on U and V and offset 0 on U and V.
            pLandscape->ExpandSplattingTextureEx(iAlphaMap, iSplatTexture, iStartX, iStartY, iWidth, iHeight, 1.0f, 1.0f, 0.0f, 0.0f);
        }

        /// <summary>
        /// This function expands a dirt layer (terrain splat) to the locator<br/>
        /// bToAllChunks tells if the expand is on the whole landscape or not. This can only be used on chunked levels.<br/>
        /// Use it only with custom splatting. (after adding some textures)
        /// </summary>
        public unsafe void ExpandSplattingTextureEx(int iAlphaMap, int iSplatTexture, int iStartX, int iStartY, int iWidth, int iHeight, float fAlphaTextureScaleU)
        {
            pLandscape->ExpandSplattingTextureEx(iAlphaMap, iSplatTexture, iStartX, iStartY, iWidth, iHeight, fAlphaTextureScaleU, 1.0f, 0.0f, 0.0f);
        }

        /// <summary>
        /// This function expands a dirt layer (terrain splat) to the locator<br/>
        /// bToAllChunks tells if the expand is on the whole landscape or not. This can only be used on chunked levels.<br/>
        /// Use it only with custom splatting. (after adding some textures)
        /// </summary>
        public unsafe void ExpandSplattingTextureEx(int iAlphaMap, int iSplatTexture, int iStartX, int iStartY, int iWidth, int iHeight, float fAlphaTextureScaleU, float fAlphaTextureScaleV)
        {
            pLandscape->ExpandSplattingTextureEx(iAlphaMap, iSplatTexture, iStartX, iStartY, iWidth, iHeight, fAlphaTextureScaleU, fAlphaTextureScaleV, 0.0f, 0.0f);
        }

        /// <summary>
        /// This function expands a dirt layer (terrain splat) to the locator<br/>
        /// bToAllChunks tells if the expand is on the whole landscape or not. This can only be used on chunked levels.<br/>
        /// Use it only with custom splatting. (after adding some textures)
        /// </summary>
        public unsafe void ExpandSplattingTextureEx(int iAlphaMap, int iSplatTexture, int iStartX, int iStartY, int iWidth, int iHeight, float fAlphaTextureScaleU, float fAlphaTextureScaleV, float fAlphaTextureOffsetU)
        {
            pLandscape->ExpandSplattingTextureEx(iAlphaMap, iSplatTexture, iStartX, iStartY, iWidth, iHeight, fAlphaTextureScaleU, fAlphaTextureScaleV, fAlphaTextureOffsetU, 0.0f);
        }

        /// <summary>
        /// This function expands a dirt layer (terrain splat) to the locator<br/>
        /// bToAllChunks tells if the expand is on the whole landscape or not. This can only be used on chunked levels.<br/>
        /// Use it only with custom splatting. (after adding some textures)
        /// </summary>
        public unsafe void ExpandSplattingTextureEx(int iAlphaMap, int iSplatTexture, int iStartX, int iStartY, int iWidth, int iHeight, float fAlphaTextureScaleU, float fAlphaTextureScaleV, float fAlphaTextureOffsetU, float fAlphaTextureOffsetV)
        {
            pLandscape->ExpandSplattingTextureEx(iAlphaMap, iSplatTexture, iStartX, iStartY, iWidth, iHeight, fAlphaTextureScaleU, fAlphaTextureScaleV, fAlphaTextureOffsetU, fAlphaTextureOffsetV);
        }

        public unsafe void SetSplattingTexture(int iAlphaMap, int iBaseSplatTexture, int iChunk)
        {
            pLandscape->SetSplattingTexture(iAlphaMap, iBaseSplatTexture, iChunk);
        }

        public unsafe void ClearAllSplattingLayers()
        {
            // A chunk of -1 clears the layers across the landscape.
            pLandscape->ClearAllSplattingLayers(-1);
        }

        public unsafe void ClearAllSplattingLayers(int iChunk)
        {
            pLandscape->ClearAllSplattingLayers(iChunk);
        }

        public unsafe void EnableLOD(Boolean bEnable)
        {
            // The defaults are a switch distance of 512.0f, minimum precision PRECISION_128, start
            // distance 0.0f, and altitude discarded (true).
            pLandscape->EnableLOD(bEnable, 512.0f, (cCONST_TV_LANDSCAPE_PRECISION)CONST_TV_LANDSCAPE_PRECISION.PRECISION_128, 0.0f, true);
        }

        public unsafe void EnableLOD(Boolean bEnable, float fLODSwitchDistance)
        {
            // Keeps the defaults of PRECISION_128, start distance 0 and bDiscardAltitude true.
            pLandscape->EnableLOD(bEnable, fLODSwitchDistance, (cCONST_TV_LANDSCAPE_PRECISION)CONST_TV_LANDSCAPE_PRECISION.PRECISION_128, 0.0f, true);
        }

        public unsafe void EnableLOD(Boolean bEnable, float fLODSwitchDistance, CONST_TV_LANDSCAPE_PRECISION iMinPrecision)
        {
            pLandscape->EnableLOD(bEnable, fLODSwitchDistance, (cCONST_TV_LANDSCAPE_PRECISION)iMinPrecision, 0.0f, true);
        }

        public unsafe void EnableLOD(Boolean bEnable, float fLODSwitchDistance, CONST_TV_LANDSCAPE_PRECISION iMinPrecision, float fStartDistance)
        {
            pLandscape->EnableLOD(bEnable, fLODSwitchDistance, (cCONST_TV_LANDSCAPE_PRECISION)iMinPrecision, fStartDistance, true);
        }

        public unsafe void EnableLOD(Boolean bEnable, float fLODSwitchDistance, CONST_TV_LANDSCAPE_PRECISION iMinPrecision, float fStartDistance, Boolean bDiscardAltitude)
        {
            pLandscape->EnableLOD(bEnable, fLODSwitchDistance, (cCONST_TV_LANDSCAPE_PRECISION)iMinPrecision, fStartDistance, bDiscardAltitude);
        }

        /// <summary>
        /// Optimizes the splatting texture mapping.<br/>
        /// <b>bShader : </b>The output will be formed by shader complient texture layers (especially alpha textures)<br/>
        /// <b>bCombinedAlphaMap : </b>The result is shader complient but can be passed to fixed programming.<br/>
        /// <b>iChunkAlphaMapWidth : </b>(optional) Fix size of combined alpha map width generation.<br/>
        /// <b>iChunkAlphaMapHeight : </b>(optional) Fix size of combined alpha map height generation.<br/>
        /// </summary>
        public unsafe void OptimizeSplatting()
        {
            // The defaults are no shader output, no combined alpha map, and -1 for both alpha map
            // sizes.
            pLandscape->OptimizeSplatting(false, false, -1, -1);
        }

        /// <summary>
        /// Optimizes the splatting texture mapping.<br/>
        /// <b>bShader : </b>The output will be formed by shader complient texture layers (especially alpha textures)<br/>
        /// <b>bCombinedAlphaMap : </b>The result is shader complient but can be passed to fixed programming.<br/>
        /// <b>iChunkAlphaMapWidth : </b>(optional) Fix size of combined alpha map width generation.<br/>
        /// <b>iChunkAlphaMapHeight : </b>(optional) Fix size of combined alpha map height generation.<br/>
        /// </summary>
        public unsafe void OptimizeSplatting(Boolean bShader)
        {
            pLandscape->OptimizeSplatting(bShader, false, -1, -1);
        }

        /// <summary>
        /// Optimizes the splatting texture mapping.<br/>
        /// <b>bShader : </b>The output will be formed by shader complient texture layers (especially alpha textures)<br/>
        /// <b>bCombinedAlphaMap : </b>The result is shader complient but can be passed to fixed programming.<br/>
        /// <b>iChunkAlphaMapWidth : </b>(optional) Fix size of combined alpha map width generation.<br/>
        /// <b>iChunkAlphaMapHeight : </b>(optional) Fix size of combined alpha map height generation.<br/>
        /// </summary>
        public unsafe void OptimizeSplatting(Boolean bShader, Boolean bCombinedAlphaMap)
        {
            pLandscape->OptimizeSplatting(bShader, bCombinedAlphaMap, -1, -1);
        }

        /// <summary>
        /// Optimizes the splatting texture mapping.<br/>
        /// <b>bShader : </b>The output will be formed by shader complient texture layers (especially alpha textures)<br/>
        /// <b>bCombinedAlphaMap : </b>The result is shader complient but can be passed to fixed programming.<br/>
        /// <b>iChunkAlphaMapWidth : </b>(optional) Fix size of combined alpha map width generation.<br/>
        /// <b>iChunkAlphaMapHeight : </b>(optional) Fix size of combined alpha map height generation.<br/>
        /// </summary>
        public unsafe void OptimizeSplatting(Boolean bShader, Boolean bCombinedAlphaMap, int iChunkAlphaMapWidth)
        {
            pLandscape->OptimizeSplatting(bShader, bCombinedAlphaMap, iChunkAlphaMapWidth, -1);
        }

        /// <summary>
        /// Optimizes the splatting texture mapping.<br/>
        /// <b>bShader : </b>The output will be formed by shader complient texture layers (especially alpha textures)<br/>
        /// <b>bCombinedAlphaMap : </b>The result is shader complient but can be passed to fixed programming.<br/>
        /// <b>iChunkAlphaMapWidth : </b>(optional) Fix size of combined alpha map width generation.<br/>
        /// <b>iChunkAlphaMapHeight : </b>(optional) Fix size of combined alpha map height generation.<br/>
        /// </summary>
        public unsafe void OptimizeSplatting(Boolean bShader, Boolean bCombinedAlphaMap, int iChunkAlphaMapWidth, int iChunkAlphaMapHeight)
        {
            pLandscape->OptimizeSplatting(bShader, bCombinedAlphaMap, iChunkAlphaMapWidth, iChunkAlphaMapHeight);
        }

        /// <summary>
        /// Recalculates landscape's normals.<br/>
        /// <b>bFixChunkBoundaries :</b> (optional) will update the normals on chunk boundaries (if <i>TRUE</i> by default)<br/>
        /// NOTES: This will NOT affect you if you modify using SetHeight() since these functions already called for you.
        /// </summary>
        public unsafe void ComputeNormals()
        {
            // Normals on chunk boundaries are fixed by default.
            pLandscape->ComputeNormals(true);
        }

        /// <summary>
        /// Recalculates landscape's normals.<br/>
        /// <b>bFixChunkBoundaries :</b> (optional) will update the normals on chunk boundaries (if <i>TRUE</i> by default)<br/>
        /// NOTES: This will NOT affect you if you modify using SetHeight() since these functions already called for you.
        /// </summary>
        public unsafe void ComputeNormals(Boolean bFixChunkBoundaries)
        {
            pLandscape->ComputeNormals(bFixChunkBoundaries);
        }

        /// <summary>
        /// Sets Splatting shaders.<br/>
        /// <b>bUsePS2Shader :</b> Use PS2 shaders (8 units) or PS1.1 (4 units)<br/>
        /// <b>bUseTextureALphaAsSpecularMap: </b>Will pass the texture's alpha channel as a specularmap<br/>
        /// </summary>
        public unsafe void SetSplattingMode(Boolean bUsePS2Shader)
        {
            // Using the texture alpha as a specular map stays off.
            pLandscape->SetSplattingMode(bUsePS2Shader, false);
        }

        /// <summary>
        /// Sets Splatting shaders.<br/>
        /// <b>bUsePS2Shader :</b> Use PS2 shaders (8 units) or PS1.1 (4 units)<br/>
        /// <b>bUseTextureALphaAsSpecularMap: </b>Will pass the texture's alpha channel as a specularmap<br/>
        /// </summary>
        public unsafe void SetSplattingMode(Boolean bUsePS2Shader, Boolean bUseTextureAlphaAsSpecularMap)
        {
            pLandscape->SetSplattingMode(bUsePS2Shader, bUseTextureAlphaAsSpecularMap);
        }

        public unsafe void SetProgressiveLOD(Boolean bEnable)
        {
            pLandscape->SetProgressiveLOD(bEnable);
        }

        public unsafe void SetShader(TVShader pShader)
        {
            CTVShader* pShaderpPtr = null;
            // A null shader is passed to the engine as a null pointer rather than rejected. The
            // engine's handling of null decides the result.
            if (pShader != null)
            {
                // Only the raw pointer is passed. The TVShader wrapper keeps its own ownership and
                // must stay undisposed while the landscape uses it.
                pShaderpPtr = pShader.GetCorePointer();
            }
            pLandscape->SetShader(pShaderpPtr);
        }

        public unsafe int GetChunkCount()
        {
            int s;
            s = pLandscape->GetChunkCount();

            return (s);
        }

        public unsafe CONST_TV_LANDSCAPE_PRECISION GetPrecision()
        {
            CONST_TV_LANDSCAPE_PRECISION s;
            // Casts the native enum straight to the managed one, so both enums must keep matching
            // values.
            s = (CONST_TV_LANDSCAPE_PRECISION)pLandscape->GetPrecision();

            return (s);
        }

        /// <summary>
        /// Returns the size of the terrain in Units
        /// </summary>
        public unsafe int GetLandWidth()
        {
            int s;
            s = pLandscape->GetLandWidth();

            return (s);
        }

        /// <summary>
        /// Returns the size of the terrain in Units
        /// </summary>
        public unsafe int GetLandHeight()
        {
            int s;
            s = pLandscape->GetLandHeight();

            return (s);
        }

        /// <summary>
        /// Sets an array of heights in terrain. Set height data directly to the heightbuffer<br/>
        /// of terrain. The difference to the other SetHeight functions is that this function<br/>
        /// uses our own format for height data. The data should be from 0.0f-256.0f range<br/>
        /// where 0.0f is the minimum height and 255.0f is the maximum.<br/>
        /// <b>iX :</b>Starting X position * 256 (for a 256 array) i.e <i>fHeightArray[256]</i> = 65536<br/>
        /// <b>iY :</b>Starting Y position * 256 (for a 256 array) i.e <i>fHeightArray[256]</i> = 65536<br/>
        /// <b>iWidth :</b>Width of array * Width (not used in this call) i.e <i>fHeightArray[256]</i> = 255<br/>
        /// <b>iHeight :</b>Height of array * Height (not used in this call) i.e <i>fHeightArray[256]</i> = 255<br/>
        /// <b>sDataSource :</b>Source name of datas. i.e : <i>"Landscape/heightmap.raw"</i>
        /// </summary>
        public unsafe Boolean SetHeightArrayEx(int iX, int iY, int iWidth, int iHeight, String sDatasource)
        {
            sbyte* sDatasourcepStr = Module1.ConvertStringToChar(sDatasource);
            Boolean _result;
            Boolean __result;
            // The source path is only borrowed for the duration of the call.
            _result = pLandscape->SetHeightArrayEx(iX, iY, iWidth, iHeight, sDatasourcepStr);
            if (sDatasourcepStr != null)
            {
                Module1.delete(sDatasourcepStr);
                sDatasourcepStr = null;
            }

            __result = _result;

            return (__result);
        }

        /// <summary>
        /// Fix seams on 2 neighbouring landscapes. It is vital that 2 landscapes share the same precision for the function to work.<br/>
        /// </summary>
        public unsafe void FixSeams(TVLandscape lOtherLand)
        {
            CTVLandscape* lOtherLandpPtr = null;
            // A null landscape is passed through as a null pointer. Both landscapes must share the
            // same precision, as the summary above requires.
            if (lOtherLand != null)
            {
                lOtherLandpPtr = lOtherLand.GetCorePointer();
            }
            pLandscape->FixSeams(lOtherLandpPtr);
        }

        /// <summary>
        /// Set height clamping. If you enable clamping, the height datas will be clamped between 0 and 255<br/>
        /// Please note that this should only be changed before calling the generate terrain<br/>
        /// <b>bEnable : </b>enable/disable.<br/>
        /// <b>iChunkID : </b>(optional) specifies the chunk index.
        /// </summary>
        public unsafe void SetClamping(Boolean bEnable)
        {
            // A chunk ID of -1 applies clamping to the whole landscape. It should be set before
            // the terrain is generated.
            pLandscape->SetClamping(bEnable, -1);
        }

        /// <summary>
        /// Set height clamping. If you enable clamping, the height datas will be clamped between 0 and 255<br/>
        /// Please note that this should only be changed before calling the generate terrain<br/>
        /// <b>bEnable : </b>enable/disable.<br/>
        /// <b>iChunkID : </b>(optional) specifies the chunk index.
        /// </summary>
        public unsafe void SetClamping(Boolean bEnable, int iChunkID)
        {
            pLandscape->SetClamping(bEnable, iChunkID);
        }

        /// <summary>
        /// Replace texture layer(s).<br/>
        /// </summary>
        public unsafe void ReplaceSplattingTexture(int iCurrentSplatTexture, int iNewSplatTexture)
        {
            pLandscape->ReplaceSplattingTexture(iCurrentSplatTexture, iNewSplatTexture);
        }

        /// <summary>
        /// Replaces the Alpha texture layers with new ones.<br/>
        /// <b>iCurrentAlphaTexture : </b>Texture to replace.<br/>
        /// <b>iNewAlphaTexture : </b>New texture that will be applied.<br/>
        /// </summary>
        public unsafe void ReplaceSplattingAlpha(int iCurrentAlphaTexture, int iNewAlphaTexture)
        {
            pLandscape->ReplaceSplattingAlpha(iCurrentAlphaTexture, iNewAlphaTexture);
        }

        /// <summary>
        /// Enable/Disable a certain landscape during rendering. Useful in order to make a landscape with seams without having to physically bind them.<br/>
        /// <b>bEable : </b>Boolean flag. (set by Default to TRUE).
        /// </summary>
        public unsafe void Enable(Boolean bEnable)
        {
            pLandscape->Enable(bEnable);
        }

        /// <summary>
        /// Collision Enable/Disable for the Landscape.<br/>
        /// </summary>
        public unsafe void SetCollisionEnable(Boolean bEnable)
        {
            pLandscape->SetCollisionEnable(bEnable);
        }

        /// <summary>
        /// Return the interpolated scale for the land real width.
        /// </summary>
        public unsafe float GetLandRealWidth()
        {
            float s;
            s = pLandscape->GetLandRealWidth();

            return (s);
        }

        /// <summary>
        /// Return the interpolated scale for the land real height.
        /// </summary>
        public unsafe float GetLandRealHeight()
        {
            float s;
            s = pLandscape->GetLandRealHeight();

            return (s);
        }

        /// <summary>
        /// Returns the assigned chunk identifier, from terrain's chunk position (such as iChunkX=1, iChunkZ=2).<br/>
        /// <b>iChunkX : </b>Chunk position on X axis.<br/>
        /// <b>iChunkZ : </b>Chunk position on Z axis.<br/>
        /// <b>NOTES : </b>If function returned value is -1, it means there is no chunk found there.
        /// </summary>
        public unsafe int GetChunkID(int iChunkX, int iChunkZ)
        {
            int s;
            // Returns -1 when no chunk exists at the given position.
            s = pLandscape->GetChunkID(iChunkX, iChunkZ);

            return (s);
        }

        /// <summary>
        /// Sets the texture to a given layer on a terrain<br/>
        /// <b>iLayer :</b> Specifies which layer : LS_SOLID - LS_REGIONAL<br/>
        /// <b>iTexture :</b> Texture ID, if ID is -1 the texture is erased.<br/>
        /// <b>iChunkID : </b>(optional) Chunk ID is the texture is regional, -1 if applied to the landscape.
        /// </summary>
        public unsafe void SetTextureEx(int iLayer, int iTexture)
        {
            // A chunk ID of -1 applies the texture to the landscape rather than to one region.
            pLandscape->SetTextureEx(iLayer, iTexture, -1);
        }

        /// <summary>
        /// Sets the texture to a given layer on a terrain<br/>
        /// <b>iLayer :</b> Specifies which layer : LS_SOLID - LS_REGIONAL<br/>
        /// <b>iTexture :</b> Texture ID, if ID is -1 the texture is erased.<br/>
        /// <b>iChunkID : </b>(optional) Chunk ID is the texture is regional, -1 if applied to the landscape.
        /// </summary>
        public unsafe void SetTextureEx(int iLayer, int iTexture, int iChunkID)
        {
            pLandscape->SetTextureEx(iLayer, iTexture, iChunkID);
        }

        /// <summary>
        /// Get the textureID from a given layer.<br/>
        /// <b>iLayer :</b> Specifies which layer : LS_SOLID - LS_REGIONAL<br/>
        /// </summary>
        public unsafe int GetTextureEx(int iLayer)
        {
            int s;
            // This overload passes 0 as the chunk ID, not the -1 that the other single-argument
            // overloads here pass.
            s = pLandscape->GetTextureEx(iLayer, 0);

            return (s);
        }

        /// <summary>
        /// Get the textureID from a given layer.<br/>
        /// <b>iLayer :</b> Specifies which layer : LS_SOLID - LS_REGIONAL<br/>
        /// </summary>
        public unsafe int GetTextureEx(int iLayer, int iChunkID)
        {
            int s;
            s = pLandscape->GetTextureEx(iLayer, iChunkID);

            return (s);
        }

        public unsafe void RemoveSplattingTexture(int iBaseSplatTexture)
        {
            pLandscape->RemoveSplattingTexture(iBaseSplatTexture);
        }

        public unsafe void RemoveSplattingLayer(int iBaseSplatTexture, int iChunk)
        {
            pLandscape->RemoveSplattingLayer(iBaseSplatTexture, iChunk);
        }

        public unsafe Boolean  IsVisible()
        {
            Boolean s;
            s = pLandscape->IsVisible();

            return (s);
        }

        public unsafe void  Destroy()
        {
            pLandscape->Destroy();
        }

        public unsafe TVShader GetShader()
        {
            TVShader pShader = null;
            CTVShader* _result;
            TVShader __result;
            // Every call with a shader set builds a new TVShader wrapper around the same native
            // pointer. Two calls give two distinct managed objects.
            _result = pLandscape->GetShader();
            // No shader set gives a null reference, not an empty wrapper.
            if (_result == (CTVShader*)0)
            {
                __result = null;
            } 
            else 
            {
                pShader = new TVShader();
                pShader.SetCorePointer(_result);
                pShader.bBorrowed = true;
                __result = pShader;
            }

            return (__result);
        }

        public unsafe Boolean GetProgressiveLOD()
        {
            Boolean s;
            s = pLandscape->GetProgressiveLOD();

            return (s);
        }

        public unsafe void SetTerrainHole(int iVertexOffsetX, int iVertexOffsetZ, CONST_TV_LANDSCAPE_HOLETYPE eHole)
        {
            pLandscape->SetTerrainHole(iVertexOffsetX, iVertexOffsetZ, (cCONST_TV_LANDSCAPE_HOLETYPE)eHole);
        }

        public unsafe CONST_TV_LANDSCAPE_HOLETYPE GetTerrainHole(int iX, int iZ)
        {
            CONST_TV_LANDSCAPE_HOLETYPE s;
            // The native hole type is cast directly, so the two enums must keep the same
            // numbering.
            s = (CONST_TV_LANDSCAPE_HOLETYPE)pLandscape->GetTerrainHole(iX, iZ);

            return (s);
        }

        public unsafe void EnableTerrainHoles(Boolean bGlobalHoleEnable)
        {
            pLandscape->EnableTerrainHoles(bGlobalHoleEnable);
        }

        /// <summary>
        /// Releases the native object only if one is held, then always clears the field. A second
        /// Dispose is therefore a no-op, and any other member called afterwards dereferences a null
        /// pointer.
        /// </summary>
        private unsafe void DeleteCore()
        {
            if (pLandscape != null)
            {
                pLandscape->release();
            }
            this.pLandscape = null;
        }

        ///<summary>
        /// Void  Dispose(&lt;b&gt;Boolean&lt;/b&gt;)<br/>
        /// </summary>
        protected virtual void Dispose(Boolean disposing)
        {
            // Native release happens only on an explicit Dispose. When disposing is false, no
            // native object is touched.
            if (disposing)
            {
                DeleteCore();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Suppresses finalization after the native object has already been released here.
            GC.SuppressFinalize(this);
        }
    } // end class TVLandscape
}
