using System;
using System.Runtime.InteropServices;

namespace RALVEVEX
{
    /// <summary>
    /// The TVRenderSurface class allows for the separation of a scene rendering from the display process.
    /// Each TVRenderSurface instance describes a texture in which a scene is rendered before the texture
    /// can be used for texturing or syste memory saving.
    /// </summary>
    public class TVRenderSurface : IDisposable
    {
        /// <summary>
        /// DLL to C# interface
        /// </summary>
        unsafe private CTVRenderSurface* pRenderSurface = null;

        /// <summary>
        /// Set low level RenderSurface core.
        /// </summary>
        public unsafe void SetCorePointer(CTVRenderSurface* pCore)
        {
            // Release previous instance if any
            if (pRenderSurface != null)
            {
                // Like TVNode, the previous native surface is deleted before the new one is
                // stored. Passing the current pointer again leaves it dangling.
                CTVRenderSurfaceFuncWrapper.TV_DELETE(pRenderSurface);
            }

            // Set new core instance
            pRenderSurface = pCore;
        }

        /// <summary>
        /// Get low level RenderSurface core.
        /// </summary>
        unsafe public CTVRenderSurface* GetCorePointer()
        {
            // The raw pointer stays owned by this object. Another surface's BltFromRenderSurface
            // reads it through this call.
            return pRenderSurface;
        }

        /// <summary>
        /// Gets the object index.
        /// </summary>
        /// <returns>Render surface index </returns>
        public unsafe int GetIndex()
        {
            // None of the methods below check pRenderSurface for null. After Dispose they pass
            // null through to the native side.
            return CTVRenderSurfaceFuncWrapper.GetIndex(pRenderSurface);
        }

        /// <summary>
        /// Sets the object index.
        /// </summary>
        /// <param name="iIndex"></param>
        public unsafe void SetIndex(int iIndex)
        {
            CTVRenderSurfaceFuncWrapper.SetIndex(pRenderSurface, iIndex);
        }

        /// <summary>
        /// Renderer internal use only. Initializes the rendering surface structures
        /// </summary>
        /// <returns>True if the operation was successful</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool StartRender()
        {
            // The default passes false for bClearOnlyZ.
            return CTVRenderSurfaceFuncWrapper.StartRender(pRenderSurface, false);
        }

        /// <summary>
        /// Renderer internal use only. Initializes the rendering surface structures
        /// </summary>
        /// <returns>True if the operation was successful</returns>
        /// <param name="bClearOnlyZ">Setting this parameter to true allows the rendersurface 
        /// not to clear the ZBuffer before rendering. This is useful in the scenario when 
        /// the rendersurface is used as a background image. </param>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool StartRender([MarshalAs(UnmanagedType.U1)] bool bClearOnlyZ)
        {
            // StartRender and EndRender are meant to be called as a pair around the scene draw.
            // GetTexture returns the texture created at EndRender.
            return CTVRenderSurfaceFuncWrapper.StartRender(pRenderSurface, bClearOnlyZ);
        }

        /// <summary>
        /// Renderer internal use only. Ends the rendering process for this surface.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool EndRender()
        {
            // The result reports whether ending the render succeeded. The texture this produces is
            // read back through GetTexture.
            return CTVRenderSurfaceFuncWrapper.EndRender(pRenderSurface);
        }

        /// <summary>
        /// RenderSurfaces are renderer dependent, that is, they can render only in the primary surface (2d back buffer). When the user needs to change this default scenario
        ///  (for rendering into a static texture, or performing several renders during one cycle), he/she must transform the render surface into a static texture. This texture 
        ///  is not volatile (like the render surfac) – it stays in memory until it is explicitly destroyed. This datatype can then be used as a standard texture, through the whole API.
        /// </summary>
        /// <param name="iWidth">Texture width. Must be a power of 2.</param>
        /// <param name="iHeight">Texture height. Must be a power of 2.</param>
        /// <returns>The texture index.</returns>
        public unsafe int CreateStaticTextureFromRenderSurface(int iWidth, int iHeight)
        {
            // Default arguments are color key 0, no name and mipmaps on. Width and height are
            // expected to be powers of two, such as 256 by 512.
            return CTVRenderSurfaceFuncWrapper.CreateStaticTextureFromRenderSurface(pRenderSurface, iWidth, iHeight, 0, null, true);
        }

        /// <summary>
        /// RenderSurfaces are renderer dependent, that is, they can render only in the primary surface (2d back buffer). When the user needs to change this default scenario
        ///  (for rendering into a static texture, or performing several renders during one cycle), he/she must transform the render surface into a static texture. This texture 
        ///  is not volatile (like the render surfac) – it stays in memory until it is explicitly destroyed. This datatype can then be used as a standard texture, through the whole API.
        /// </summary>
        /// <param name="iWidth">Texture width. Must be a power of 2.</param>
        /// <param name="iHeight">Texture height. Must be a power of 2.</param>
        /// <returns>The texture index.</returns>
        /// <param name="iColorKey">A color key is a value, that when encountered in a texture, is not drawn by the renderer. It's very useful for cutting off super imposed objects without having to write a mask for each of them – for example, an alpha channel is not needed in tree textures, because the black color is defined as the color key, so all black pixels are not drawn. The Color parameter is in the 0xAARRGGBB format.</param>
        public unsafe int CreateStaticTextureFromRenderSurface(int iWidth, int iHeight, int iColorKey)
        {
            // The color key is in 0xAARRGGBB form, so 0xFF000000 is opaque black. No name is given
            // and mipmaps are on.
            return CTVRenderSurfaceFuncWrapper.CreateStaticTextureFromRenderSurface(pRenderSurface, iWidth, iHeight, iColorKey, null, true);
        }

        /// <summary>
        /// RenderSurfaces are renderer dependent, that is, they can render only in the primary surface (2d back buffer). When the user needs to change this default scenario
        ///  (for rendering into a static texture, or performing several renders during one cycle), he/she must transform the render surface into a static texture. This texture 
        ///  is not volatile (like the render surfac) – it stays in memory until it is explicitly destroyed. This datatype can then be used as a standard texture, through the whole API.
        /// </summary>
        /// <param name="iWidth">Texture width. Must be a power of 2.</param>
        /// <param name="iHeight">Texture height. Must be a power of 2.</param>
        /// <returns>The texture index.</returns>
        /// <param name="iColorKey">A color key is a value, that when encountered in a texture, is not drawn by the renderer. It's very useful for cutting off super imposed objects without having to write a mask for each of them – for example, an alpha channel is not needed in tree textures, because the black color is defined as the color key, so all black pixels are not drawn. The Color parameter is in the 0xAARRGGBB format.</param>
        /// <param name="sName">A Texture name can be associated in this command.</param>
        public unsafe int CreateStaticTextureFromRenderSurface(int iWidth, int iHeight, int iColorKey, string sName)
        {
            // The name is converted to a native buffer that lives only for the duration of this
            // call.
            sbyte* pCharName = Module1.ConvertStringToChar(sName);
            // Mipmaps are forced on in this overload.
            int iResult = CTVRenderSurfaceFuncWrapper.CreateStaticTextureFromRenderSurface(pRenderSurface, iWidth, iHeight, iColorKey, pCharName, true);
            // Freed after the call whether or not it succeeded. The native side must copy the
            // name.
            if (pCharName != null)
            {
                Module1.Delete(pCharName);
            }

            // This is the engine's texture index. How failure shows up in the value is up to the
            // engine.
            return iResult;
        }

        /// <summary>
        /// RenderSurfaces are renderer dependent, that is, they can render only in the primary surface (2d back buffer). When the user needs to change this default scenario
        ///  (for rendering into a static texture, or performing several renders during one cycle), he/she must transform the render surface into a static texture. This texture 
        ///  is not volatile (like the render surfac) – it stays in memory until it is explicitly destroyed. This datatype can then be used as a standard texture, through the whole API.
        /// </summary>
        /// <param name="iWidth">Texture width. Must be a power of 2.</param>
        /// <param name="iHeight">Texture height. Must be a power of 2.</param>
        /// <returns>The texture index.</returns>
        /// <param name="iColorKey">A color key is a value, that when encountered in a texture, is not drawn by the renderer. It's very useful for cutting off super imposed objects without having to write a mask for each of them – for example, an alpha channel is not needed in tree textures, because the black color is defined as the color key, so all black pixels are not drawn. The Color parameter is in the 0xAARRGGBB format.</param>
        /// <param name="sName">A Texture name can be associated in this command.</param>
        /// <param name="bGenerateMipmaps"></param>
        public unsafe int CreateStaticTextureFromRenderSurface(int iWidth, int iHeight, int iColorKey, string sName, [MarshalAs(UnmanagedType.U1)] bool bGenerateMipmaps)
        {
            // Same conversion and free pattern as the overload above, with the mipmap flag taken
            // from the caller.
            sbyte* pCharName = Module1.ConvertStringToChar(sName);
            int iResult = CTVRenderSurfaceFuncWrapper.CreateStaticTextureFromRenderSurface(pRenderSurface, iWidth, iHeight, iColorKey, pCharName, bGenerateMipmaps);
            if (pCharName != null)
            {
                Module1.Delete(pCharName);
            }

            // Native texture index, returned as is.
            return iResult;
        }

        /// <summary>
        /// Same as CreateStaticTextureFromRenderSurface but for cubemapping.
        /// </summary>
        /// <returns>Texture static index.</returns>
        public unsafe int CreateStaticCubeMapFromRenderSurface()
        {
            // The cube version takes no size argument. It passes color key 0, no name and mipmaps
            // on.
            return CTVRenderSurfaceFuncWrapper.CreateStaticCubeMapFromRenderSurface(pRenderSurface, 0, null, true);
        }

        /// <summary>
        /// Same as CreateStaticTextureFromRenderSurface but for cubemapping.
        /// </summary>
        /// <param name="iColorKey">A color key is a value, that when encountered in a texture, is not drawn by the renderer. It's very useful for cutting off super imposed objects without having to write a mask for each of them – for example, an alpha channel is not needed in tree textures, because the black color is defined as the color key, so all black pixels are not drawn. The Color parameter is in the 0xAARRGGBB format.</param>
        /// <returns>Texture static index.</returns>
        public unsafe int CreateStaticCubeMapFromRenderSurface(int iColorKey)
        {
            // Adds only a color key. The name stays null and mipmaps stay on.
            return CTVRenderSurfaceFuncWrapper.CreateStaticCubeMapFromRenderSurface(pRenderSurface, iColorKey, null, true);
        }

        /// <summary>
        /// Same as CreateStaticTextureFromRenderSurface but for cubemapping.
        /// </summary>
        /// <param name="iColorKey">A color key is a value, that when encountered in a texture, is not drawn by the renderer. It's very useful for cutting off super imposed objects without having to write a mask for each of them – for example, an alpha channel is not needed in tree textures, because the black color is defined as the color key, so all black pixels are not drawn. The Color parameter is in the 0xAARRGGBB format.</param>
        /// <param name="sName">A Texture name can be associated in this command.</param>
        /// <returns>Texture static index.</returns>
        public unsafe int CreateStaticCubeMapFromRenderSurface(int iColorKey, string sName)
        {
            // The name buffer is freed after the native call returns.
            sbyte* pCharName = Module1.ConvertStringToChar(sName);
            // Mipmaps are forced on here.
            int iResult = CTVRenderSurfaceFuncWrapper.CreateStaticCubeMapFromRenderSurface(pRenderSurface, iColorKey, pCharName, true);
            if (pCharName != null)
            {
                Module1.Delete(pCharName);
            }

            return iResult;
        }

        /// <summary>
        /// Same as CreateStaticTextureFromRenderSurface but for cubemapping.
        /// </summary>
        /// <param name="iColorKey">A color key is a value, that when encountered in a texture, is not drawn by the renderer. It's very useful for cutting off super imposed objects without having to write a mask for each of them – for example, an alpha channel is not needed in tree textures, because the black color is defined as the color key, so all black pixels are not drawn. The Color parameter is in the 0xAARRGGBB format.</param>
        /// <param name="sName">A Texture name can be associated in this command.</param>
        /// <param name="bGenerateMipmaps"></param>
        /// <returns>Texture static index.</returns>
        public unsafe int CreateStaticCubeMapFromRenderSurface(int iColorKey, string sName, [MarshalAs(UnmanagedType.U1)] bool bGenerateMipmaps)
        {
            // Same name buffer handling, with the caller's mipmap flag.
            sbyte* pCharName = Module1.ConvertStringToChar(sName);
            // The result index is captured before the buffer is freed so it can be returned
            // afterward.
            int iResult = CTVRenderSurfaceFuncWrapper.CreateStaticCubeMapFromRenderSurface(pRenderSurface, iColorKey, pCharName, bGenerateMipmaps);
            if (pCharName != null)
            {
                Module1.Delete(pCharName);
            }

            return iResult;
        }

        /// <summary>
        /// Sets the camera position and orientation , in the same way the TVCameraFree.LookAt command does.
        /// </summary>
        /// <param name="fX">X Position</param>
        /// <param name="fY">Y Position</param>
        /// <param name="fZ">Z Position</param>
        /// <param name="fLookAtX">X Look at position</param>
        /// <param name="fLookAtY">Y Look at position</param>
        /// <param name="fLookAtZ">Z Look at position</param>
        public unsafe void SetCamera(float fX, float fY, float fZ, float fLookAtX, float fLookAtY, float fLookAtZ)
        {
             // Sets position and look-at target together on the surface's own camera.
             CTVRenderSurfaceFuncWrapper.SetCamera(pRenderSurface, fX, fY, fZ, fLookAtX, fLookAtY, fLookAtZ);
        }

        /// <summary>
        /// This function returns a pointer to the internal camera so it can be changed during the rendering process.
        /// </summary>
        public unsafe TVCamera GetCamera()
        {
            // Create wrapper object if there is low level camera instance
            TVCamera camera = null;
            // Each call builds a new TVCamera around the same native camera, so two wrappers can
            // end up sharing one core.
            CTVCamera* pCamera = CTVRenderSurfaceFuncWrapper.GetCamera(pRenderSurface);
            // A null native camera yields null rather than an empty wrapper.
            if (pCamera != null)
            {
                // Create wrapper (C#) object
                camera = new TVCamera();

                // Set core instance. 
                // It is assumed that low level camera from the rendersurface are released at same time as rendersurface.
                camera.SetCorePointer(pCamera);
                camera.bBorrowed = true;
            }
            // The returned wrapper borrows pCamera, so disposing it leaves the camera the surface
            // still uses; the surface releases it, as the note above says.
            return camera;
        }

        /// <summary>
        /// RenderSurfaces are transformed into textures when ending their rendering (EndRender). This function returns the created texture index.
        /// </summary>
        /// <returns>The static texture index.</returns>
        public unsafe int GetTexture()
        {
            // Only meaningful after EndRender has turned the render into a texture.
            return CTVRenderSurfaceFuncWrapper.GetTexture(pRenderSurface);
        }

        /// <summary>
        /// Changes the background color.
        /// </summary>
        /// <param name="iColor">The color.</param>
        public unsafe void SetBackgroundColor(int iColor)
        {
            // The color is passed as an int, in the same 0xAARRGGBB form as the color keys above.
            CTVRenderSurfaceFuncWrapper.SetBackgroundColor(pRenderSurface, iColor);
        }

        /// <summary>
        /// Renderer internal use only. Initializes the rendering surface structures for cube rendering.
        /// </summary>
        /// <returns>True if the operation was successful</returns>
        /// <param name="iFaceNum">The corresponding cube face to render. For face definitions, @see TV_CUBE_RENDERTARGET_FACES</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool StartCubeRender(int iFaceNum)
        {
            // The default leaves bClearOnlyZ false. iFaceNum picks one cube face per start/end
            // pair.
            return CTVRenderSurfaceFuncWrapper.StartCubeRender(pRenderSurface, iFaceNum, false);
        }

        /// <summary>
        /// Renderer internal use only. Initializes the rendering surface structures for cube rendering
        /// </summary>
        /// <returns>True if the operation was successful</returns>
        /// <param name="bClearOnlyZ">Setting this parameter to true allows the rendersurface 
        /// not to clear the ZBuffer before rendering. This is useful in the scenario when 
        /// the rendersurface is used as a background image. </param>
        /// <param name="iFaceNum">The corresponding cube face to render. For face definitions, @see TV_CUBE_RENDERTARGET_FACES</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool StartCubeRender(int iFaceNum, [MarshalAs(UnmanagedType.U1)] bool bClearOnlyZ)
        {
            // Open and close each face with the same iFaceNum.
            return CTVRenderSurfaceFuncWrapper.StartCubeRender(pRenderSurface, iFaceNum, bClearOnlyZ);
        }

        /// <summary>
        /// Renderer internal use only. Ends the cube rendering process for this surface.
        /// </summary>
        /// <param name="iFaceNum">The corresponding cube face to render. For face definitions, @see TV_CUBE_RENDERTARGET_FACES</param>
        /// <returns>True if the operation was successful</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool EndCubeRender(int iFaceNum)
        {
            // Must use the face number given to the matching StartCubeRender.
            return CTVRenderSurfaceFuncWrapper.EndCubeRender(pRenderSurface, iFaceNum);
        }

        /// <summary>
        /// Gets the width of this rendersurface.
        /// </summary>
        /// <returns>This rendersurface width.</returns>
        public unsafe int GetWidth()
        {
            // Size as reported by the native surface.
            return CTVRenderSurfaceFuncWrapper.GetWidth(pRenderSurface);
        }

        /// <summary>
        /// Gets the height of the render surface.
        /// </summary>
        /// <returns>The height.</returns>
        public unsafe int GetHeight()
        {
            return CTVRenderSurfaceFuncWrapper.GetHeight(pRenderSurface);
        }

        /// <summary>
        /// Releases not needed resources at the end of the process.
        /// </summary>
        public unsafe void Destroy()
        {
            // Frees native resources but keeps pRenderSurface, so Dispose still deletes the core
            // later.
            CTVRenderSurfaceFuncWrapper.Destroy(pRenderSurface);
        }

        /// <summary>
        /// Saves this render-surface to disk or to memory to a specific destination.
        /// </summary>
        /// <param name="sDataPlace">Disk place or memory address.</param>
        public unsafe void SaveTexture(string sDataPlace)
        {
            // The destination string is converted and freed around the native call.
            sbyte* pCharDataPlace = Module1.ConvertStringToChar(sDataPlace);
            // With no format given, the surface is saved as DDS.
            CTVRenderSurfaceFuncWrapper.SaveTexture(pRenderSurface, pCharDataPlace, (int)CONST_TV_IMAGEFORMAT.TV_FILE_DDS);
            if (pCharDataPlace != null)
            {
                Module1.Delete(pCharDataPlace);
            }
        }

        /// <summary>
        /// Saves this render-surface to disk or to memory to a specific destination.
        /// </summary>
        /// <param name="sDataPlace">Disk place or memory address.</param>
        public unsafe void SaveTexture(string sDataPlace, CONST_TV_IMAGEFORMAT fFormat)
        {
            sbyte* pCharDataPlace = Module1.ConvertStringToChar(sDataPlace);
            // The enum is cast to int for the native signature.
            CTVRenderSurfaceFuncWrapper.SaveTexture(pRenderSurface, pCharDataPlace, (int)fFormat);
            if (pCharDataPlace != null)
            {
                // The buffer is freed after saving. The native side must not keep the path.
                Module1.Delete(pCharDataPlace);
            }
        }

        /// <summary>
        /// Blits the main display device context to this rendersurface, effectively making a copy of the current scene.
        /// </summary>
        /// <returns>True if successful.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool BltFromMainBuffer()
        {
            // Copies the current main buffer into this surface. The result is the engine's success
            // flag.
            return CTVRenderSurfaceFuncWrapper.BltFromMainBuffer(pRenderSurface);
        }

        /// <summary>
        /// Blits the given rendersurface to this rendersurface.
        /// </summary>
        /// <returns>True if successful.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool BltFromRenderSurface(TVRenderSurface pRenderSurf)
        {
            // A null source surface passes a null core pointer and leaves the result to the native
            // side.
            CTVRenderSurface* pCoreRenderSurf = null;
            if(pRenderSurf != null)
            {
                pCoreRenderSurf = pRenderSurf.GetCorePointer();
            }

            // The source is read through its own core pointer, so a disposed source hands over
            // null.
            return CTVRenderSurfaceFuncWrapper.BltFromRenderSurface(pRenderSurface, pCoreRenderSurf);
        } 

        /// <summary>
        /// Sets a new camera for this rendersurface.
        /// </summary>
        public unsafe void SetNewCamera(TVCamera cCamera)
        {
            // A null camera passes a null core through unchanged.
            CTVCamera* pCoreCamera = null;
            if (cCamera != null)
            {
                // Only the core pointer is passed and the wrapper keeps ownership, so disposing
                // cCamera deletes a camera this surface may still use.
                pCoreCamera = cCamera.GetCorePointer();
            }

            CTVRenderSurfaceFuncWrapper.SetNewCamera(pRenderSurface, pCoreCamera);
        }

        /// <summary>
        /// Saves the rendersurface in system memory. This is needed when the main renderer driver is being switched from one to another.
        /// </summary>
        /// <param name="bEnable">Enable your settings when your application is in fullscreen mode.</param>
        public unsafe void SetSystemMemCopy( [MarshalAs(UnmanagedType.U1)] bool bEnable )
        {
            // The short form leaves bRestoreWhenReset false. Switching renderers is faster this
            // way, but the surface contents are lost on reset.
            CTVRenderSurfaceFuncWrapper.SetSystemMemCopy( pRenderSurface, bEnable, false );
        }
        
        /// <summary>
        /// Saves the rendersurface in system memory. This is needed when the main renderer driver is being switched from one to another.
        /// </summary>
        /// <param name="bEnable">Enable your settings when your application is in fullscreen mode.</param>
        /// <param name="bRestoreWhenReset">Restore the system memory copy of this rendersurface whenever the renderer is reset. it is faster to switch renderers with this setting off but you will lose the contents of the rendersurface. This is set to false by default.</param>
        public unsafe void SetSystemMemCopy([MarshalAs(UnmanagedType.U1)] bool bEnable, [MarshalAs(UnmanagedType.U1)] bool bRestoreWhenReset)
        {
            CTVRenderSurfaceFuncWrapper.SetSystemMemCopy(pRenderSurface, bEnable, bRestoreWhenReset);
        }

        /// <summary>
        /// Gets a final texture from a render surface which has been rendered to using multiple rendering targets (MRT)
        /// </summary>
        /// <param name="iRenderTargetIndex">render target index.</param>
        public unsafe int GetTextureEx(int iRenderTargetIndex)
        {
            // Picks one target's texture from a multiple render target pass by its index.
            return CTVRenderSurfaceFuncWrapper.GetTextureEx(pRenderSurface, iRenderTargetIndex);
        }


        /// <summary>
        /// Enables or disables the depth buffer clearing for this render surface.
        /// </summary>
        /// <param name="bEnableDepthClear">Initializes the depth stencil buffer for the same index as this rendersurface so it can be cleared</param>
        public unsafe void SetDepthBufferClear([MarshalAs(UnmanagedType.U1)] bool bEnableDepthClear)
        {
            CTVRenderSurfaceFuncWrapper.SetDepthBufferClear(pRenderSurface, bEnableDepthClear);
        }

        /// <summary>
        /// Sets the depth buffer mode of this render surface.
        /// </summary>
        public unsafe void SetDepthBufferMode()
        {
            // Default mode is an extra depth buffer. The -1 shared index is passed as the
            // no-shared-surface value.
            CTVRenderSurfaceFuncWrapper.SetDepthBufferMode(pRenderSurface, CONST_TV_RENDERSURFACE_DEPTHBUFFERMODE.TV_RENDERSURFACE_EXTRADEPTHBUFFER, -1);
        }

        /// <summary>
        /// Sets the depth buffer mode of this render surface.
        /// </summary>
        public unsafe void SetDepthBufferMode(CONST_TV_RENDERSURFACE_DEPTHBUFFERMODE eDepthBufferMode)
        {
            // -1 is passed for the shared index, as in the parameterless overload.
            CTVRenderSurfaceFuncWrapper.SetDepthBufferMode(pRenderSurface, eDepthBufferMode, -1);
        }

        /// <summary>
        /// Sets the depth buffer mode of this render surface.
        /// </summary>
        /// <param name="eDepthBufferMode">The depth buffer mode.</param>
        /// <param name="iSharedRSTextureIndex">render surface index, the depthstencil that belongs to the same render target as this render surface will be set for this rendersurface</param>
        public unsafe void SetDepthBufferMode(CONST_TV_RENDERSURFACE_DEPTHBUFFERMODE eDepthBufferMode, int iSharedRSTextureIndex)
        {
            // iSharedRSTextureIndex names the surface whose depth stencil this one reuses.
            CTVRenderSurfaceFuncWrapper.SetDepthBufferMode(pRenderSurface, eDepthBufferMode, iSharedRSTextureIndex);
        }

        /// <summary>
        /// Gets this Render Surface's depth stencil texture index.
        /// </summary>
        /// <returns>The depth stencil texture index for this render surface.</returns>
        public unsafe int GetDepthTexture()
        {
            return CTVRenderSurfaceFuncWrapper.GetDepthTexture(pRenderSurface);
        }
        #region IDisposable Members
        unsafe private void ReleaseCore()
        {
            // Release DLL instance
            if (pRenderSurface != null)
            {
                // Deleted once, then nulled, so calling Dispose again is harmless.
                CTVRenderSurfaceFuncWrapper.TV_DELETE(pRenderSurface);
            }
            pRenderSurface = null;
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Only the disposing path releases the core. No finalizer is declared, so an
            // undisposed surface is never freed.
            if (disposing)
            {
                // Release DLL instance
                ReleaseCore();
            }
        }

        /// <summary>
        /// Releases the low level render surface instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }  
}
