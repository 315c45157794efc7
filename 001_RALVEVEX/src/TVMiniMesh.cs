using System.Security;
using System;
using RALVEVEX;

namespace RALVEVEX
{
   ///<summary>
   /// TVMiniMesh class. This class is used to draw lot of objects in the 3d world fastly. It allows per-item 3d transformation, animation, color modification, rendering...
   ///</summary>
   public unsafe class TVMiniMesh :IDisposable
   {
       /// <summary>
       /// Native minimesh owned by this wrapper; SetCorePointer and ReleaseCore delete it, so every
       /// pointer handed in becomes owned here.
       /// </summary>
       private unsafe CTVMiniMesh *pMiniMesh;
       /// <summary> Sets the internal pointer (only use this function if you know what you do) </summary>
       public unsafe void SetCorePointer(CTVMiniMesh *pCore)
       {
        // A held pointer is deleted before being replaced, so passing in the current pointer would
        // delete it and then keep it.
        if(pMiniMesh != null)
           CTVMiniMesh.Delete(pMiniMesh);
        pMiniMesh = pCore;
       }
       /// <summary> Gets the internal pointer (do not use this function if you do not know what you do) </summary>
       public unsafe CTVMiniMesh *GetCorePointer()
       {
        return pMiniMesh;
       }
       /// <summary> Gets the index of the object </summary>
       public unsafe int GetIndex()
       {
        // The index is the first 32-bit field of the native object; the core pointer must be
        // non-null.
        return *(int*)pMiniMesh;
       }
       /// <summary> Sets the index of the object </summary>
       public unsafe void SetIndex(int iIndex)
       {
        *(int*)pMiniMesh = iIndex;
       }

       /// <Summary> Creates a simple billboard object (2 poly square)</Summary>
       public unsafe int CreateBillboard(float iWidth, float iHeight)
       {
        // The two-argument form does not centre on height.
        return(pMiniMesh->CreateBillboard(iWidth, iHeight, false));
       }

       /// <Summary> Creates a simple billboard object (2 poly square)</Summary>
       public unsafe int CreateBillboard(float iWidth, float iHeight, bool bCenterHeight)
       {
        return(pMiniMesh->CreateBillboard(iWidth, iHeight, bCenterHeight));
       }

       /// <Summary> Creates a minimesh from an existing mesh</Summary>
       public unsafe int CreateFromMesh(TVMesh pMesh)
       {
        CTVMesh *pMeshPointer = null;
        if (pMesh != null)
          pMeshPointer = pMesh.GetCorePointer();
        // A null mesh is passed on as a null native pointer; the two-argument form precomputes
        // scale.
        return(pMiniMesh->CreateFromMesh(pMeshPointer, true));
       }

       /// <Summary> Creates a minimesh from an existing mesh</Summary>
       public unsafe int CreateFromMesh(TVMesh pMesh, bool bPrecomputeScale)
       {
        CTVMesh *pMeshPointer = null;
        if (pMesh != null)
          pMeshPointer = pMesh.GetCorePointer();
        return(pMiniMesh->CreateFromMesh(pMeshPointer, bPrecomputeScale));
       }

       /// <Summary> Renders the minimesh</Summary>
       public unsafe void Render()
       {
        pMiniMesh->Render();
       }

       /// <Summary> Destroys the minimesh</Summary>
       public unsafe void Destroy()
       {
        pMiniMesh->Destroy();
       }

       /// <Summary> Sets the fade options </Summary>
       public unsafe void SetFadeOptions(bool bEnableFading)
       {
        // Defaults: far distance 1024, fade start 768, max alpha 1. Fading runs across the 256
        // units between the two distances.
        pMiniMesh->SetFadeOptions( bEnableFading,  1024,  768,  1);
       }

       /// <Summary> Sets the fade options </Summary>
       public unsafe void SetFadeOptions(bool bEnableFading, float fFarDistance)
       {
        // With the 768 start default, a far distance below 768 makes the start come after the far
        // distance.
        pMiniMesh->SetFadeOptions( bEnableFading,  fFarDistance,  768,  1);
       }

       /// <Summary> Sets the fade options </Summary>
       public unsafe void SetFadeOptions(bool bEnableFading, float fFarDistance, float fStartFadingDistance)
       {
        pMiniMesh->SetFadeOptions( bEnableFading,  fFarDistance,  fStartFadingDistance,  1);
       }

       /// <Summary> Sets the fade options </Summary>
       public unsafe void SetFadeOptions(bool bEnableFading, float fFarDistance, float fStartFadingDistance, float fFadeMaxAlpha)
       {
        pMiniMesh->SetFadeOptions( bEnableFading,  fFarDistance,  fStartFadingDistance,  fFadeMaxAlpha);
       }

       /// <Summary> Sets the default texture to use for the minimesh </Summary>
       public unsafe void SetTexture(int iTexture)
       {
        pMiniMesh->SetTexture(iTexture);
       }

       /// <Summary> Sets the default material to use for the minimesh </Summary>
       public unsafe void SetMaterial(int iMaterial)
       {
        pMiniMesh->SetMaterial(iMaterial);
       }

       /// <Summary> Gets the default texture of the minimesh </Summary>
       public unsafe int GetTexture()
       {
        return(pMiniMesh->GetTexture());
       }

       /// <Summary> Gets the default material of the minimesh </Summary>
       public unsafe int GetMaterial()
       {
        return(pMiniMesh->GetMaterial());
       }

       /// <Summary> Sets the position of a sub mini mesh </Summary>
       public unsafe void SetPosition(float x, float y, float z)
       {
        // The three-argument form targets item 0 only, while SetScale, SetRotation and SetColor
        // default to -1.
        pMiniMesh->SetPosition( x,  y,  z,  0);
       }
       /// <Summary> Sets the position of a sub mini mesh </Summary>
       public unsafe void SetPosition(float x, float y, float z, int iIndex)
       {
        pMiniMesh->SetPosition( x,  y,  z,  iIndex);
       }

       /// <Summary> Sets the scale of a sub mini mesh </Summary>
       public unsafe void SetScale(float x, float y, float z)
       {
        // -1 is passed as the index here, unlike SetPosition, which uses 0.
        pMiniMesh->SetScale( x,  y,  z,  -1);
       }
       /// <Summary> Sets the scale of a sub mini mesh </Summary>
       public unsafe void SetScale(float x, float y, float z, int iIndex)
       {
        pMiniMesh->SetScale( x,  y,  z,  iIndex);
       }

       /// <Summary> Sets the rotation of a sub mini mesh </Summary>
       public unsafe void SetRotation(float x, float y, float z)
       {
        pMiniMesh->SetRotation( x,  y,  z,  -1);
       }
       /// <Summary> Sets the rotation of a sub mini mesh </Summary>
       public unsafe void SetRotation(float x, float y, float z, int iIndex)
       {
        pMiniMesh->SetRotation( x,  y,  z,  iIndex);
       }

       /// <Summary> Sets the maximum number of sub mini mesh </Summary>
       public unsafe void SetMaxMeshCount(int iCount)
       {
        pMiniMesh->SetMaxMeshCount(iCount);
       }

       /// <Summary> Gets the number of sub mini mesh </Summary>
       public unsafe int GetMaxMeshCount(bool bOnlyEnabled)
       {
        return(pMiniMesh->GetMaxMeshCount(bOnlyEnabled));
       }

       /// <Summary> Sets some alpha test options </Summary>
       public unsafe void SetAlphaTest(bool bEnableAlphaTest)
       {
        // Defaults: reference value 128 and depth-buffer writes on.
        pMiniMesh->SetAlphaTest( bEnableAlphaTest,  128,  true);
       }

       /// <Summary> Sets some alpha test options </Summary>
       public unsafe void SetAlphaTest(bool bEnableAlphaTest, int iRefValue)
       {
        pMiniMesh->SetAlphaTest( bEnableAlphaTest,  iRefValue,  true);
       }

       /// <Summary> Sets some alpha test options </Summary>
       public unsafe void SetAlphaTest(bool bEnableAlphaTest, int iRefValue, bool bWriteToZBuffer)
       {
        pMiniMesh->SetAlphaTest( bEnableAlphaTest,  iRefValue,  bWriteToZBuffer);
       }

       /// <Summary> Sets alpha to coverage state </Summary>
       public unsafe void SetAlphaToCoverage(bool bEnable)
       {
        pMiniMesh->SetAlphaToCoverage(bEnable);
       }

       /// <Summary> Sets the blending mode </Summary>
       public unsafe void SetBlendingMode(CONST_TV_BLENDINGMODE eBlendingMode)
       {
        // Managed and native enums are cast directly, so their values must stay in step.
        pMiniMesh->SetBlendingMode((cCONST_TV_BLENDINGMODE)eBlendingMode);
       }

       /// <Summary> Sets the rotation mode </Summary>
       public unsafe void SetRotationMode(CONST_TV_BILLBOARDTYPE eRotationMode)
       {
        pMiniMesh->SetRotationMode((cCONST_TV_BILLBOARDTYPE)eRotationMode);
       }

       /// <Summary> Sets the culling mode </Summary>
       public unsafe void SetCullMode(CONST_TV_CULLING eCulling)
       {
        pMiniMesh->SetCullMode((cCONST_TV_CULLING)eCulling);
       }

       /// <Summary> Enables/disables the minimesh </Summary>
       public unsafe void Enable(bool bEnable)
       {
        pMiniMesh->Enable(bEnable);
       }

       /// <Summary> Enables/disables a sub minimesh </Summary>
       public unsafe void EnableMiniMesh(int iIndex, bool bEnable)
       {
        pMiniMesh->EnableMiniMesh(iIndex, bEnable);
       }

       /// <Summary> Sets a color to a sub mini mesh (use the SetColorMode first) </Summary>
       public unsafe void SetColor(int cColor)
       {
        // -1 is passed as the index in the one-argument form.
        pMiniMesh->SetColor(cColor, -1);
       }

       /// <Summary> Sets a color to a sub mini mesh (use the SetColorMode first) </Summary>
       public unsafe void SetColor(int cColor, int iIndex)
       {
        pMiniMesh->SetColor(cColor, iIndex);
       }

       /// <Summary> Gets the color of a sub mini mesh </Summary>
       public unsafe int GetColor(int iIndex)
       {
        return(pMiniMesh->GetColor(iIndex));
       }

       /// <Summary> Sets the color mode </Summary>
       public unsafe void SetColorMode(bool bUseColor)
       {
        pMiniMesh->SetColorMode(bUseColor);
       }

       /// <Summary> Sets the global position of the minimesh </Summary>
       public unsafe void SetGlobalPosition(float fX, float fY, float fZ)
       {
        pMiniMesh->SetGlobalPosition(fX, fY, fZ);
       }

       /// <Summary> Sets the alpha sorting of the minimesh </Summary>
       public unsafe void SetAlphaSort(bool bEnable)
       {
        pMiniMesh->SetAlphaSort(bEnable);
       }
       /// <Summary> Sets the clamping </Summary>
       public unsafe void SetClamping(bool bEnable)
       {
        pMiniMesh->SetClamping(bEnable);
       }
       /// <Summary> Sets a custom shader to this mesh </Summary>
       public unsafe void SetShader(TVShader pCustomShader)
       {
        // A null shader is passed on as a null native pointer.
        CTVShader *pShaderCore = null;
        if (pCustomShader != null)
          pShaderCore = pCustomShader.GetCorePointer();
        pMiniMesh->SetShader(pShaderCore);
       }
       /// <Summary> Gets the shader used by this mesh </Summary>
       public unsafe TVShader GetShader()
       {
        TVShader retTVShader = null;
        CTVShader *pCurrentShaderObj = null;
        // Each call wraps the native shader in a new TVShader that borrows the pointer, so disposing
        // that wrapper leaves the shader this minimesh still uses.
        pCurrentShaderObj = pMiniMesh->GetShader();
        if(pCurrentShaderObj == null)
           return(null);
        retTVShader = new TVShader();
        retTVShader.SetCorePointer(pCurrentShaderObj);
        retTVShader.bBorrowed = true;
        return(retTVShader);
       }
       /// <Summary> Sets a texture to stage. </Summary>
       public unsafe void SetTextureEx(int iLayer, int iTextureID)
       {
        pMiniMesh->SetTextureEx(iLayer, iTextureID);
       }
       /// <Summary> Gets the index of the first disabled mini mesh item </Summary>
       public unsafe int GetFirstDisabledMinimesh()
       {
        return(pMiniMesh->GetFirstDisabledMinimesh());
       }
       /// <Summary> Checks whether a MiniMesh item is enabled or not </Summary>
       public unsafe bool IsMiniMeshEnabled(int iMiniMeshItem)
       {
        return(pMiniMesh->IsMiniMeshEnabled(iMiniMeshItem));
       }

       /// <Summary> Enables/disables Frustum Culling internal method </Summary>
       public unsafe void EnableFrustumCulling(bool bGlobalFrustumCulling)
       {
        // Per-item culling and automatic bounding computation default to on.
        pMiniMesh->EnableFrustumCulling( bGlobalFrustumCulling,  true,  true);
       }
       /// <Summary> Enables/disables Frustum Culling internal method </Summary>
       public unsafe void EnableFrustumCulling(bool bGlobalFrustumCulling, bool bPerItemFrustumCulling)
       {
        pMiniMesh->EnableFrustumCulling( bGlobalFrustumCulling,  bPerItemFrustumCulling,  true);
       }
       /// <Summary> Enables/disables Frustum Culling internal method </Summary>
       public unsafe void EnableFrustumCulling(bool bGlobalFrustumCulling, bool bPerItemFrustumCulling, bool bAutoComputeBoundings)
       {
        pMiniMesh->EnableFrustumCulling( bGlobalFrustumCulling,  bPerItemFrustumCulling,  bAutoComputeBoundings);
       }

       /// <Summary> Duplicates the minimesh </Summary>
       public unsafe TVMiniMesh Duplicate()
       {
        TVMiniMesh retTVMiniMesh = null;
        CTVMiniMesh *pCurrentMiniMesh = null;
        // The unnamed form passes a null name.
        pCurrentMiniMesh = pMiniMesh->Duplicate(null);
        if(pCurrentMiniMesh == null)
           return(null);
        retTVMiniMesh = new TVMiniMesh();
        // The returned wrapper owns the copy and deletes it on Dispose.
        retTVMiniMesh.SetCorePointer(pCurrentMiniMesh);
        return(retTVMiniMesh);
       }

       /// <Summary> Duplicates the minimesh </Summary>
       public unsafe TVMiniMesh Duplicate(String sDuplicateName)
       {
        TVMiniMesh retTVMiniMesh = null;
        CTVMiniMesh *pCurrentMiniMesh = null;
        sbyte *sDuplicateNameStr = Module1.ConvertStringToChar(sDuplicateName);
        // The name buffer is freed right after Duplicate and before the null check, so it is
        // released on both outcomes.
        pCurrentMiniMesh = pMiniMesh->Duplicate(sDuplicateNameStr);
        if(sDuplicateNameStr != null)
           Module1.Delete(sDuplicateNameStr);
        if(pCurrentMiniMesh == null)
           return(null);
        retTVMiniMesh = new TVMiniMesh();
        retTVMiniMesh.SetCorePointer(pCurrentMiniMesh);
        return(retTVMiniMesh);
       }

       /// <Summary> Computes the Bounding boxes </Summary>
       public unsafe void ComputeBoundings()
       {
        pMiniMesh->ComputeBoundings();
       }

       /// <Summary> Gets the minimesh fade options </Summary>
       public unsafe void GetFadeOptions()
       {
        // Null is passed for all four outputs, so nothing is returned to the caller.
        pMiniMesh->GetFadeOptions(null, null, null, null);
       }

       /// <Summary> Gets the tag of the mesh </Summary>
       public unsafe String GetTag()
       {
        String sTag = null;
        // The returned string is a managed copy of the native tag.
        sTag = Module1.ConvertCharToString(pMiniMesh->GetTag());
        return(sTag);
       }

       /// <Summary> Gets the user data of the mesh </Summary>
       public unsafe int GetUserData()
       {
        return(pMiniMesh->GetUserData());
       }

      /// <Summary> Sets a 32 bits user data on the Object. </Summary>
       public unsafe void SetUserData(int i32bitsUserData)
       {
        pMiniMesh->SetUserData(i32bitsUserData);
       }

       /// <Summary> Sets the tag on the minimesh </Summary>
       public unsafe void SetTag(String sTag)
       {
        sbyte *sTagStr = Module1.ConvertStringToChar(sTag);
        pMiniMesh->SetTag(sTagStr);
        if(sTagStr != null)
           Module1.Delete(sTagStr);
       }

       /// <Summary> Gets the number of triangle per minimesh item </Summary>
       public unsafe int GetItemTriangleCount()
       {
        return(pMiniMesh->GetItemTriangleCount());
       }

       /// <Summary> Gets the number of vertex per minimesh item </Summary>
       public unsafe int GetItemVertexCount()
       {
        return(pMiniMesh->GetItemVertexCount());
       }

       /// <Summary> Sets the name of the mesh </Summary>
       public unsafe void SetName(String sName)
       {
        sbyte *sNameStr = Module1.ConvertStringToChar(sName);
        pMiniMesh->SetName(sNameStr);
        if(sNameStr != null)
           Module1.Delete(sNameStr);
       }

       /// <Summary> Gets the name of the minimesh </Summary>
       public unsafe String GetName()
       {
        String sName = null;
        sName = Module1.ConvertCharToString(pMiniMesh->GetName());
        return(sName);
       }

       /// <Summary> Enables/disables the hardware instancing mode </Summary>
       public unsafe void EnableHardwareInstancing(bool bHardwareInstancing)
       {
        pMiniMesh->EnableHardwareInstancing(bHardwareInstancing);
       }

       /// <summary> Sorts the items using the given camera </summary>
       public unsafe void Sort(TVCamera Camera, bool bUseDistanceOnly)
       {
        CTVCamera *pCamPointer = null;
        if (Camera != null)
          pCamPointer = Camera.GetCorePointer();
        // A null camera is passed on as a null native pointer.
        pMiniMesh->Sort(pCamPointer, bUseDistanceOnly);
       }

       private unsafe void ReleaseCore()
       {
        // Clearing after deletion keeps repeated Dispose calls from deleting twice.
        if(pMiniMesh != null)
           CTVMiniMesh.Delete(pMiniMesh);
        pMiniMesh = null;
       }

       protected virtual void Dispose(bool bDisposing)
       {
        // Only an explicit Dispose frees the native object; without it the native memory stays
        // allocated.
        if (bDisposing)
           {
            ReleaseCore();
           }
       }

       // Implement IDisposable.
       public void Dispose()
       {
           Dispose(true);
           GC.SuppressFinalize(this);
       }
    }
}
