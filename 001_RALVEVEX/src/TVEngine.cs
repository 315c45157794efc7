namespace RALVEVEX
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Managed wrapper around one native engine object. The wrapper holds a raw pointer and frees
	/// it only through Dispose or SetCorePointer; there is no finalizer, so an undisposed wrapper
	/// leaves the native object alive.
	/// </summary>
	public class TVEngine : IDisposable
	{
		/// <summary>
		/// Null until SetCorePointer is called. Every engine method dereferences or passes it
		/// without a null check, so none may be called before a core pointer is set or after
		/// Dispose.
		/// </summary>
		unsafe private CTVEngine *pEngine;		

		/// <summary>
		/// FOR INTERNAL USE ONLY.
		/// </summary>
		public unsafe void SetCorePointer(CTVEngine *pCore)
		{
			// Replacing the pointer destroys the previous native object first. Passing in the
			// pointer already held would destroy it and then store the freed pointer.
			if (pEngine != null)
				Module1.DeleteEngine(pEngine, 1u);

			// From here on this wrapper owns pCore and will destroy it on Dispose or on the next
			// SetCorePointer.
			pEngine = pCore;
		}
		
		/// <summary>
		/// FOR INTERNAL USE ONLY.
		/// </summary>
		public unsafe CTVEngine*GetCorePointer()
		{
			// The returned pointer stays owned by this wrapper. Callers must not destroy it and
			// must not use it after this wrapper is disposed.
			return pEngine;
		}
		
		/// <summary>
		/// Reads the index field directly from the native object, so a null core pointer faults
		/// here rather than throwing a managed exception.
		/// </summary>
		unsafe public int GetIndex() 
		{
			return pEngine->iIndex;
		}

		unsafe public void SetIndex(int iIndex) 
		{
			pEngine->iIndex = iIndex;
		}

		/// <summary>
		/// Initialize the TrueVision3D Engine in windowed mode.
		/// </summary> 
		/// <param name="hWnd">The windows handle.</param>
		/// <returns>Returns true if no error occurred.</returns>
		unsafe public bool Init3DWindowed(IntPtr hWnd)
		{
			// This overload always passes true for hardware T&L.
			return Module1.TVEngine_Init3DWindowed(pEngine, (HWND__ *)hWnd.ToPointer(), true);
		}

		
		/// <summary>
		/// Initialize the TrueVision3D Engine in windowed mode.
		/// </summary> 
		/// <param name="hWnd">The windows handle.</param>
		/// <param name="bEnableTL">Enable or disable hardware T&amp;L</param>
		/// <returns>Returns true if no error occurred.</returns>
		unsafe public bool Init3DWindowed(IntPtr hWnd, bool bEnableTL)
		{
			return Module1.TVEngine_Init3DWindowed(pEngine, (HWND__ *)hWnd.ToPointer(), bEnableTL);
		}

		/// <summary>
		/// Initialize the TrueVision3D Engine in fullscreen mode.
		/// </summary> 
		/// <param name="iWidth">Width of the screen and texture space </param>
		/// <param name="iHeight">Height of the screen and texture space </param>
		/// <returns>Returns true if no error occurred.</returns>
		unsafe public bool Init3DFullscreen(int iWidth, int iHeight)
		{
			// Defaults shown here: 32 bits per pixel, T&L on, vsync off, depth buffer format 0,
			// gamma 1.0 and no attached window handle. The longer overloads replace these values
			// one at a time, from left to right.
			return Module1.TVEngine_Init3DFullscreen(pEngine, iWidth, iHeight, 32, true, false, (cCONST_TV_DEPTHBUFFERFORMAT)0, 1, (HWND__ *)0);
		}

		/// <summary>
		/// Initialize the TrueVision3D Engine in fullscreen mode.
		/// </summary> 
		/// <param name="iWidth">Width of the screen and texture space. </param>
		/// <param name="iHeight">Height of the screen and texture space. </param>
		/// <param name="iBPP">Desired bit per pixel  (16 or 32). </param>
		/// <returns>Returns true if no error occurred.</returns>
		unsafe public bool Init3DFullscreen(int iWidth, int iHeight, int iBPP)
		{
			return Module1.TVEngine_Init3DFullscreen(pEngine, iWidth, iHeight, iBPP, true, false, (cCONST_TV_DEPTHBUFFERFORMAT)0, 1, (HWND__ *)0);
		}

		/// <summary>
		/// Initialize the TrueVision3D Engine in fullscreen mode.
		/// </summary> 
		/// <param name="iWidth">Width of the screen and texture space. </param>
		/// <param name="iHeight">Height of the screen and texture space. </param>
		/// <param name="iBPP">Desired bit per pixel  (16 or 32). </param>
		/// <param name="bEnableTNL">Specifies if the TrueVision3D Engine will use hardware TnL or not</param>
		/// <returns>Returns true if no error occurred.</returns>
		unsafe public bool Init3DFullscreen(int iWidth, int iHeight, int iBPP, bool bEnableTNL)
		{
			return Module1.TVEngine_Init3DFullscreen(pEngine, iWidth, iHeight, iBPP, bEnableTNL, false, (cCONST_TV_DEPTHBUFFERFORMAT)0, 1, (HWND__ *)0);
		}
 
        /// <summary>
        /// Initialize the TrueVision3D Engine in fullscreen mode.
        /// </summary> 
        /// <param name="iWidth">Width of the screen and texture space. </param>
        /// <param name="iHeight">Height of the screen and texture space. </param>
        /// <param name="iBPP">Desired bit per pixel  (16 or 32). </param>
        /// <param name="bEnableTNL">Specifies if the TrueVision3D Engine will use hardware TnL or not </param>
        /// <param name="bEnableVSync">True to lock the framerate to the vertical synchronization rate</param>
        /// <returns>Returns true if no error occurred.</returns>
        unsafe public bool Init3DFullscreen(int iWidth, int iHeight, int iBPP,bool bEnableTNL,bool bEnableVSync)
		{
			return Module1.TVEngine_Init3DFullscreen(pEngine, iWidth, iHeight, iBPP, bEnableTNL, bEnableVSync, (cCONST_TV_DEPTHBUFFERFORMAT)0, 1, (HWND__ *)0);
		}

        /// <summary>
        /// Initialize the TrueVision3D Engine in fullscreen mode.
        /// </summary> 
        /// <param name="iWidth">Width of the screen and texture space. </param>
        /// <param name="iHeight">Height of the screen and texture space. </param>
        /// <param name="iBPP">Desired bit per pixel  (16 or 32). </param>
        /// <param name="bEnableTNL">Specifies if the TrueVision3D Engine will use hardware TnL or not </param>
        /// <param name="bEnableVSync">True to lock the framerate to the vertical synchronization rate</param>
        /// <param name="eDepthBufferFormat">Specifies the depth buffer format</param>
        /// <returns>Returns true if no error occurred.</returns>
        unsafe public bool Init3DFullscreen(int iWidth, int iHeight, int iBPP, bool bEnableTNL, bool bEnableVSync, CONST_TV_DEPTHBUFFERFORMAT eDepthBufferFormat)
		{
			return Module1.TVEngine_Init3DFullscreen(pEngine, iWidth, iHeight, iBPP, bEnableTNL, bEnableVSync, (cCONST_TV_DEPTHBUFFERFORMAT)eDepthBufferFormat, 1, (HWND__ *)0);
		}

        /// <summary>
        /// Initialize the TrueVision3D Engine in fullscreen mode.
        /// </summary> 
        /// <param name="iWidth">Width of the screen and texture space. </param>
        /// <param name="iHeight">Height of the screen and texture space. </param>
        /// <param name="iBPP">Desired bit per pixel  (16 or 32). </param>
        /// <param name="bEnableTNL">Specifies if the TrueVision3D Engine will use hardware TnL or not</param>
        /// <param name="bEnableVSync">True to lock the framerate to the vertical synchronization rate</param>
        /// <param name="eDepthBufferFormat">Specifies the depth buffer format</param>
        /// <param name="fGamma">Gamma adjust value</param>
        /// <returns>Returns true if no error occurred.</returns>
		unsafe public bool Init3DFullscreen(int iWidth, int iHeight, int iBPP, bool bEnableTNL, bool bEnableVSync, CONST_TV_DEPTHBUFFERFORMAT eDepthBufferFormat, float fGamma)
		{
			return Module1.TVEngine_Init3DFullscreen(pEngine, iWidth, iHeight, iBPP, bEnableTNL, bEnableVSync, (cCONST_TV_DEPTHBUFFERFORMAT)eDepthBufferFormat, fGamma, (HWND__ *)0);
		}

        /// <summary>
        /// Initialize the TrueVision3D Engine in fullscreen mode.
        /// </summary> 
        /// <param name="iWidth">Width of the screen and texture space. </param>
        /// <param name="iHeight">Height of the screen and texture space. </param>
        /// <param name="iBPP">Desired bit per pixel  (16 or 32). </param>
        /// <param name="bEnableTNL">Specifies if the TrueVision3D Engine will use hardware TnL or not</param>
        /// <param name="bEnableVSync">True to lock the framerate to the vertical synchronization rate</param>
        /// <param name="eDepthBufferFormat">Specifies the depth buffer format</param>
        /// <param name="fGamma">Gamma adjust value</param>
        /// <param name="iOptionalFormHandle">Optional HWND to attach to (for hooking</param>
        /// <returns>Returns true if no error occurred.</returns>
        unsafe public bool Init3DFullscreen(int iWidth, int iHeight, int iBPP, bool bEnableTNL, bool bEnableVSync, CONST_TV_DEPTHBUFFERFORMAT eDepthBufferFormat, float fGamma, IntPtr iOptionalFormHandle)
		{
			// IntPtr.Zero reaches the native call as a null window handle, which is the same value
			// the shorter overloads pass.
			return Module1.TVEngine_Init3DFullscreen(pEngine, iWidth, iHeight, iBPP, bEnableTNL, bEnableVSync, (cCONST_TV_DEPTHBUFFERFORMAT)eDepthBufferFormat, fGamma, (HWND__ *)iOptionalFormHandle.ToPointer());
		}

		/// <summary>
		/// Renders the primary viewport to the screen for the current frame of game play. This method is usually called inside a while loop that
		/// repeats itself until the main program closes. This method returns an integer value that signifies whether or not problems occurred 
		/// when rendering.
		/// </summary>
		/// <returns> Returns an integer value signifying whether the rendering was successful.
		/// </returns>
		unsafe public int RenderToScreen()
		{
			return Module1.TVEngine_RenderToScreen(pEngine);
		}
		
		/// <summary>
		/// Clears the rendering buffer.
		/// </summary>
		unsafe public int Clear()
		{
			return Module1.TVEngine_Clear(pEngine, false);
		}

		/// <summary>
		/// Clears the rendering buffer.
		/// </summary> 
		/// <param name="bOnlyZBuffer">Clears only the depth buffer</param>
		unsafe public int Clear(bool bOnlyZBuffer)
		{
			return Module1.TVEngine_Clear(pEngine, bOnlyZBuffer);
		}

		/// <summary>
		/// Gets the current FPS.
		/// </summary>
		unsafe public int GetFPS()
		{
			return Module1.TVEngine_GetFPS(pEngine);
		}
		
		/// <summary>
		/// This method places custom strings into the log file.
		/// </summary>
		unsafe public void AddToLog(String text)
		{
		    // The string is converted to a native buffer that must be released after the call. If
		    // the native call throws, the delete below is skipped because there is no try/finally.
		    sbyte *string2= Module1.ConvertStringToChar(text);
		    Module1.TVEngine_AddToLog(pEngine,string2);
            Module1.delete(string2);
        }

		/// <summary>
		/// Sets a new viewport for the rendering context.
		/// </summary> 
		/// <param name="newViewport">The new viewport for the rendering context.</param>
		unsafe public void SetViewport(TVViewport newViewport)
		{
			// A null viewport is forwarded as a null pointer rather than rejected, so the native
			// call decides what null means.
			CTVViewport *myNew = null;
			if (newViewport != null)
				myNew = newViewport.GetCorePointer();
            Module1.TVEngine_SetViewport(pEngine, myNew);
		}

		/// <summary>
		/// A null native result gives null instead of an empty wrapper.
		/// </summary>
		unsafe public TVViewport GetViewport()
		{
			TVViewport res = null;
			CTVViewport *p1=Module1.TVEngine_GetViewport(pEngine);
			if (p1==null)
				return null;
			// The viewport stays the engine's: the new wrapper borrows it, so disposing it, or any
			// other wrapper from this call, leaves the native viewport alive.
			res = new TVViewport();
			res.SetCorePointer(p1);
			res.bBorrowed = true;
			return res;
		}
		
		unsafe public TVViewport CreateViewport(IntPtr newHwnd, String sViewportName)
		{
		    sbyte* string2;
            TVViewport res = null;
            // The name buffer is freed right after the native call, so the native side must copy
            // it and not keep the pointer.
            string2 = Module1.ConvertStringToChar(sViewportName);
			CTVViewport *p1=Module1.TVEngine_CreateViewport(pEngine,(HWND__ *)newHwnd.ToPointer(),string2);
            Module1.delete(string2);
			if (p1==null)
				return null;
			res = new TVViewport();
			res.SetCorePointer(p1);
			return res;
		}
		
		/// <summary>
		/// The same ownership rule as GetViewport applies: each call returns a new wrapper that
		/// borrows the one native camera.
		/// </summary>
		unsafe public TVCamera GetCamera()
		{
			TVCamera res = null;
			CTVCamera *p1=Module1.TVEngine_GetCamera(pEngine);
			if (p1==null)
				return null;
			res = new TVCamera();
			res.SetCorePointer(p1);
			res.bBorrowed = true;
			return res;
		}
		
		unsafe public void SetCamera(TVCamera newCamera)
		{
			// A null camera is forwarded as a null pointer.
			CTVCamera *myNew = null;
			if (newCamera != null)
				myNew = newCamera.GetCorePointer();
            Module1.TVEngine_SetCamera(pEngine, myNew);
		}

		unsafe public float TimeElapsed()
		{
			return Module1.TVEngine_TimeElapsed(pEngine);
		}
		
		unsafe public float AccurateTimeElapsed()
		{
			return Module1.TVEngine_AccurateTimeElapsed(pEngine);
		}

		unsafe public void SetSearchDirectory(String sSearchDirectory)
		{
		    sbyte *string2 = Module1.ConvertStringToChar(sSearchDirectory);
			Module1.TVEngine_SetSearchDirectory(pEngine, string2);
            Module1.delete(string2);
        }

		/// <summary>
		/// Gets the windows tick count.
		/// </summary>
		unsafe public int TickCount()
		{
 			return Module1.TVEngine_TickCount(pEngine);
		}

		/// <summary>
		/// Sets the angle unit system.
		/// </summary>
		unsafe public void SetAngleSystem(CONST_TV_ANGLE eAngleSystem)
		{
			Module1.TVEngine_SetAngleSystem(pEngine, (cCONST_TV_ANGLE)eAngleSystem);
		}

		/// <summary>
		/// Displays the number of frame per second during the rendering.
		/// </summary> 
		/// <param name="bEnable">Enables or disables the fps display</param>
		unsafe public void DisplayFPS(bool bEnable)
		{
 			// The overload with no colour passes 0 as the text colour.
 			Module1.TVEngine_DisplayFPS(pEngine, bEnable, 0);
		}

		/// <summary>
		/// Displays the number of frame per second during the rendering.
		/// </summary> 
		/// <param name="bEnable">Enables or disables the fps display</param>
		/// <param name="iColor">RGB color for the text</param>
		unsafe public void DisplayFPS(bool bEnable, int iColor)
		{
 			Module1.TVEngine_DisplayFPS(pEngine, bEnable, iColor);
		}

		/// <summary>
		/// Captures a screenshot of the scene and save it to the disk.
		/// </summary> 
		/// <param name="sFilename">Specify the destination and filename for the screenshot</param>
		/// <param name="eImageFormat">Desired image format</param>
		unsafe public void Screenshot(String sFilename,CONST_TV_IMAGEFORMAT eImageFormat)
		{
		    sbyte *string2= Module1.ConvertStringToChar(sFilename);
		    Module1.TVEngine_Screenshot(pEngine,string2,(cCONST_TV_IMAGEFORMAT)eImageFormat);
            Module1.delete(string2);
        }

		/// <summary>
		/// Switch to fullscreen mode during the application execution.
		/// </summary> 
		/// <param name="iWidth">Width of the screen and texture space. </param>
		/// <param name="iHeight">Height of the screen and texture space. </param>
		/// <returns>Returns true if no error occurred.</returns> 
		/// <remarks>All engine textures loaded will be freed and need to be reloaded.</remarks>
		unsafe public bool SwitchFullscreen(int iWidth, int iHeight)
		{
 			// Here -1 is passed for the bit depth and cast to a window handle, which is different
 			// from the 0 handle that SwitchWindowed and Init3DFullscreen use by default.
 			return Module1.TVEngine_SwitchFullscreen(pEngine, iWidth, iHeight, -1, (cCONST_TV_DEPTHBUFFERFORMAT)0, (HWND__ *)(-1));
		}

		/// <summary>
		/// Switch to fullscreen mode during the application execution.
		/// </summary> 
		/// <param name="iWidth">Width of the screen and texture space. </param>
		/// <param name="iHeight">Height of the screen and texture space. </param>
		/// <param name="iBPP">Desired bit per pixel  (16 or 32). </param>
		/// <returns>Returns true if no error occurred.</returns> 
		/// <remarks>All engine textures loaded will be freed and need to be reloaded.</remarks>
		unsafe public bool SwitchFullscreen(int iWidth, int iHeight, int iBPP)
		{
 			return Module1.TVEngine_SwitchFullscreen(pEngine, iWidth, iHeight, iBPP, (cCONST_TV_DEPTHBUFFERFORMAT)0, (HWND__ *)(-1));
		}

		/// <summary>
		/// Switch to fullscreen mode during the application execution.
		/// </summary> 
		/// <param name="iWidth">Width of the screen and texture space. </param>
		/// <param name="iHeight">Height of the screen and texture space. </param>
		/// <param name="iBPP">Desired bit per pixel  (16 or 32). </param>
		/// <param name="eDepthBufferFormat">Specifies the depth buffer format</param>
		/// <returns>Returns true if no error occurred.</returns> 
		/// <remarks>All engine textures loaded will be freed and need to be reloaded.</remarks>
		unsafe public bool SwitchFullscreen(int iWidth, int iHeight, int iBPP, CONST_TV_DEPTHBUFFERFORMAT eDepthBufferFormat)
		{
			return Module1.TVEngine_SwitchFullscreen(pEngine, iWidth, iHeight, iBPP, (cCONST_TV_DEPTHBUFFERFORMAT)eDepthBufferFormat, (HWND__ *)(-1));
		}

		/// <summary>
		/// Switch to fullscreen mode during the application execution.
		/// </summary> 
		/// <param name="iWidth">Width of the screen and texture space. </param>
		/// <param name="iHeight">Height of the screen and texture space. </param>
		/// <param name="iBPP">Desired bit per pixel  (16 or 32). </param>
		/// <param name="eDepthBufferFormat">Specifies the depth buffer format</param>
		/// <param name="hOptionalNewHandle">HWND of the new form (mainly for hooking in Managed C++)</param>
		/// <returns>Returns true if no error occurred.</returns>
		unsafe public bool SwitchFullscreen(int iWidth, int iHeight, int iBPP, CONST_TV_DEPTHBUFFERFORMAT eDepthBufferFormat, IntPtr hOptionalNewHandle)
		{
			return Module1.TVEngine_SwitchFullscreen(pEngine, iWidth, iHeight, iBPP, (cCONST_TV_DEPTHBUFFERFORMAT)eDepthBufferFormat, (HWND__ *)hOptionalNewHandle.ToPointer());
		}


		/// <summary>
		/// Switches to windowed mode during the application execution.
		/// </summary> 
		/// <returns>Returns true if no error occurred.</returns>
		/// <remarks>All engine textures loaded will be freed and need to be reloaded.</remarks>
		unsafe public bool SwitchWindowed()
		{
			// With no handle argument this overload passes a null window handle.
			return Module1.TVEngine_SwitchWindowed(pEngine, (HWND__ *)0);
		}

		/// <summary>
		/// Switches to windowed mode during the application execution.
		/// </summary> 
		/// <param name="hOptionalNewHandle">HWND of the new form (mainly for hooking in Managed C++)</param>
		/// <returns>Returns true if no error occurred.</returns>
		/// <remarks>All engine textures loaded will be freed and need to be reloaded.</remarks>
		unsafe public bool SwitchWindowed(IntPtr hOptionalNewHandle)
		{
			return Module1.TVEngine_SwitchWindowed(pEngine, (HWND__ *)hOptionalNewHandle.ToPointer());
		}

		/// <summary>
		/// This method can be executed after catching a D3DERR_DEVICENOTRESET error during the rendering (each time the device gets lost for various reasons).
		/// This will release all the engine textures, restore the default renderstates, reenabling the initial configuration. All the previously loaded
		/// textures have to be reloaded by the user.
		/// </summary> 
		/// <returns> Returns true if no error occurred.</returns> 
		/// <remarks>This method will release all textures loaded from file.</remarks>
		unsafe public bool ResizeDevice()
		{
			return Module1.TVEngine_ResizeDevice(pEngine);
		}
		
		/// <summary>
		/// This method places a debug.log file in the designated directory.
		/// </summary>
		unsafe public void SetDebugFile(String sDebugFile)
		{
		    sbyte *string2= Module1.ConvertStringToChar(sDebugFile);
		    Module1.TVEngine_SetDebugFile(pEngine,string2);
            Module1.delete(string2);
        }

		/// <summary>
		/// Enables the writing of debug.log file.
		/// </summary>
		/// <param name="bEnable">if True, enables log file writing.</param>
		unsafe public void SetDebugMode(bool bEnable)
		{
			// Options not given in this overload are passed as false: debug console, standard
			// output and minidump.
			Module1.TVEngine_SetDebugMode(pEngine,bEnable,false,false,false);
		}

		/// <summary>
		/// Enables the writing of debug.log file.
		/// </summary>
		/// <param name="bEnable">if True, enables log file writing.</param>
		/// <param name="bWriteToDebugConsole">Enables or disables the debug console output</param>
		unsafe public void SetDebugMode(bool bEnable, bool bWriteToDebugConsole)
		{
			Module1.TVEngine_SetDebugMode(pEngine,bEnable,bWriteToDebugConsole,false,false);
		}
		
		/// <summary>
		/// Enables the writing of debug.log file.
		/// </summary>
		/// <param name="bEnable">if True, enables log file writing.</param>
		/// <param name="bWriteToDebugConsole">Enables or disables the debug console output</param>
		/// <param name="bWriteToStdOut">Enables or disables the std console output</param>
		unsafe public void SetDebugMode(bool bEnable, bool bWriteToDebugConsole, bool bWriteToStdOut)
		{
			Module1.TVEngine_SetDebugMode(pEngine,bEnable,bWriteToDebugConsole,bWriteToStdOut,false);
		}

		/// <summary>
		/// Enables the writing of debug.log file.
		/// </summary>
		/// <param name="bEnable">if True, enables log file writing.</param>
		/// <param name="bWriteToDebugConsole">Enables or disables the debug console output</param>
		/// <param name="bWriteToStdOut">Enables or disables the std console output</param>
		/// <param name="bEnableMiniDump">Enables or disables the generation of a minidump if a critical bug occurs</param>
		unsafe public void SetDebugMode(bool bEnable, bool bWriteToDebugConsole, bool bWriteToStdOut, bool bEnableMiniDump)
		{
			Module1.TVEngine_SetDebugMode(pEngine,bEnable,bWriteToDebugConsole,bWriteToStdOut, bEnableMiniDump);
		}

		/// <summary>
		/// Maintains FPU in double precision.
		/// </summary>
		/// <param name="bKeepDoublePrecision">True to keep double precision</param>
		unsafe public void SetFPUPrecision(bool bKeepDoublePrecision)
		{
			Module1.TVEngine_SetFPUPrecision(pEngine, bKeepDoublePrecision);
		}

		/// <summary>
		/// Show or hide the windows mouse cursor.
		/// </summary>
		unsafe public void ShowWinCursor(bool bShow)
		{
			Module1.TVEngine_ShowWinCursor(pEngine, bShow);
		}
	    
		/// <summary>
		/// Lock the framerate to the vertical synchronization rate.
		/// </summary> 
		/// <param name="bEnable">Set true to enable vsync</param>
		unsafe public void SetVSync(bool bEnable)
		{
 			Module1.TVEngine_SetVSync(pEngine, bEnable);
		}

		/// <summary>
		/// Enables or disables the antialiasing
		/// </summary> 
		/// <param name="bEnable">Enable or disable antialiasing</param>
		/// <param name="eNumSamples">Desired antialiasing quality</param>
		unsafe public void SetAntialiasing(bool bEnable, CONST_TV_MULTISAMPLE_TYPE eNumSamples)
		{
 			Module1.TVEngine_SetAntialiasing(pEngine, bEnable, (cCONST_TV_MULTISAMPLE_TYPE)eNumSamples);
		}

		/// <summary>
		/// Sets screenshot watermark parameters
		/// </summary> 
		/// <param name="ePlace">Place where to put the watermark on screenshots</param>
		unsafe public void SetWatermarkParameters(CONST_TV_WATERMARKPLACE ePlace)
		{
 			// The default watermark alpha is 0.8.
 			Module1.TVEngine_SetWatermarkParameters(pEngine, (cCONST_TV_WATERMARKPLACE)ePlace, 0.8f);
		}

		/// <summary>
		/// Sets screenshot watermark parameters
		/// </summary> 
		/// <param name="ePlace">Place where to put the watermark on screenshots</param>
		/// <param name="fAlpha">Re-alpha the watermark texture (should be in 0.0 - 1.0 range)</param>
		unsafe public void SetWatermarkParameters(CONST_TV_WATERMARKPLACE ePlace, float fAlpha)
		{
 			Module1.TVEngine_SetWatermarkParameters(pEngine, (cCONST_TV_WATERMARKPLACE)ePlace, fAlpha);
		}

		/// <summary>
		/// Releases all resources
		/// </summary>
		unsafe public void ReleaseAll()
		{
			Module1.TVEngine_ReleaseAll(pEngine);
		}

		/// <summary>
		/// Sets the multithreading mode.
		/// </summary> 
		/// <param name="bAllow">True to allow multithreaded operations</param>
		unsafe public void AllowMultithreading(bool bAllow)
		{
			Module1.TVEngine_AllowMultithreading(pEngine, bAllow);
		}

		/// <summary>
		/// Sets the init adapter. (dual gfx cards) ALWAYS CALL BEFORE INIT3D!
		/// </summary> 
		/// <param name="iAdapter">0 for the first card, 1 for the secondary</param>
		unsafe public void SetInitAdapter(int iAdapter)
		{
			// This only has an effect if it is called before any Init3D method, as the summary
			// says.
			Module1.TVEngine_SetInitAdapter(pEngine, iAdapter);
		}

		/// <summary>
		/// Renders to an alternate form/control.
		/// </summary> 
		/// <param name="hWnd">HWND to render to</param>
		unsafe public int RenderToOtherHWND(IntPtr hWnd)
		{
			return Module1.TVEngine_RenderToOtherHWND(pEngine, (HWND__ *)hWnd.ToPointer());
		}

		/// <summary>
		/// Enables or disables the true vision 3d profiler.
		/// </summary>
		unsafe public void EnableProfiler(bool bEnable)
		{
			// The single-argument overload sets silent profiling to false.
			Module1.TVEngine_EnableProfiler(pEngine, bEnable, false);
		}

		/// <summary>
		/// Enables or disables the true vision 3d silent profiler.
		/// </summary>
		unsafe public void EnableProfiler(bool bEnable, bool bSilentProfiler)
		{
			Module1.TVEngine_EnableProfiler(pEngine, bEnable, bSilentProfiler);
		}

		/// <summary>
		/// Enables or disables smooth time mode.
		/// </summary>
		unsafe public void EnableSmoothTime(bool bEnable)
		{
			// Smooth time averages over 10 frames by default.
			Module1.TVEngine_EnableSmoothTime(pEngine, bEnable, 10);
		}

		/// <summary>
		/// Enables or disables smooth time mode.
		/// </summary>
		unsafe public void EnableSmoothTime(bool bEnable, int iFramesAverage)
		{
			Module1.TVEngine_EnableSmoothTime(pEngine, bEnable, iFramesAverage);
		}

		/// <summary>
		/// Sets the shader version the engine will use (if available)
		/// </summary> 
		/// <param name="eShaderModel">Desired shading mode of the engine</param>
		/// <remarks>May not work at all on some (old) cards</remarks>
		unsafe public void SetInternalShaderVersion(CONST_TV_SHADERMODEL eShaderModel)
		{
			Module1.TVEngine_SetInternalShaderVersion(pEngine, (cCONST_TV_SHADERMODEL)eShaderModel);
		}

		/// <summary>
		/// Sets the window title
		/// </summary> 
		/// <param name="sWindowName">New window title for internal window</param>
		unsafe public void SetWindowTitle(String sWindowName)
		{
		    sbyte *string2= Module1.ConvertStringToChar(sWindowName);
		    Module1.TVEngine_SetWindowTitle(pEngine,string2);
            Module1.delete(string2);
        }

		/// <summary>
		/// Gets the currently used shader mode (if available)
		/// </summary>
		unsafe public CONST_TV_SHADERMODEL GetInternalShaderVersion()
		{
			return	(CONST_TV_SHADERMODEL)Module1.TVEngine_GetInternalShaderVersion(pEngine);
		}

		/// <summary>
		/// Initialize the TrueVision3D Engine in no-render mode.
		/// </summary> 
		/// <param name="hWnd">The windows handle.</param>
		/// <returns>Returns true if no error occurred.</returns>
		unsafe public bool Init3DNoRender(IntPtr hWnd)
		{
			return Module1.TVEngine_Init3DNoRender(pEngine, (HWND__ *)hWnd.ToPointer());
		}

		/// <summary>
		/// Sets the presented wait mode.
		/// </summary> 
		/// <param name="bWaitInPresent">True to wait in the present call if the back buffers are full.</param>
		unsafe public void SetPresentWaitMode(bool bWaitInPresent)
		{
			Module1.TVEngine_SetPresentWaitMode(pEngine, bWaitInPresent);
		}

		/// <summary>
		/// Gets the angle unit system.
		/// </summary>
		unsafe public CONST_TV_ANGLE GetAngleSystem()
		{
			return (CONST_TV_ANGLE)Module1.TVEngine_GetAngleSystem(pEngine);
		}

		/// <summary>
		/// Forces the compilation mode for shaders.
		/// </summary> 
		/// <param name="bForcePS20Compile">True to compile in shader model 2.0 mode</param>
		unsafe public void SetEffectCompileMode(bool bForcePS20Compile)
		{
			Module1.TVEngine_SetEffectCompileMode(pEngine, bForcePS20Compile);
		}

		/// <summary>
		/// Removes all search directories associated.
		/// </summary>
		unsafe public void ClearSearchDirectories()
		{
			Module1.TVEngine_ClearSearchDirectories(pEngine);
		}

		/// <summary>
		/// Removes one search directory associated.
		/// </summary>
		unsafe public void RemoveSearchDirectory(String sRemoveSearchDirectory)
		{
		    sbyte *string2= Module1.ConvertStringToChar(sRemoveSearchDirectory);
			Module1.TVEngine_RemoveSearchDirectory(pEngine, string2);
            Module1.delete(string2);
        }

		/// <summary>
		/// Adds a new search directory to the list.
		/// </summary> 
		/// <param name="sNewSearchDirectory">Path of the new search directory</param>
		unsafe public void AddSearchDirectory(String sNewSearchDirectory)
		{
		    sbyte *string2= Module1.ConvertStringToChar(sNewSearchDirectory);
			Module1.TVEngine_AddSearchDirectory(pEngine, string2);
            Module1.delete(string2);
        }

		/// <summary>
		/// Enables or disables the switching to REF mode.
		/// </summary>
		unsafe public void SetREFMode(bool bEnable)
		{
			Module1.TVEngine_SetREFMode(pEngine, bEnable);
		}

		/// <summary>
		/// Sets the license file to use.
		/// </summary> 
		/// <param name="sLicenseFile">License file path and name</param>
		unsafe public void SetLicenseFile(String sLicenseFile)
		{
		    sbyte *string2= Module1.ConvertStringToChar(sLicenseFile);
			Module1.TVEngine_SetLicenseFile(pEngine, string2);
            Module1.delete(string2);
        }

		/// <summary>
		/// Invalidates the depth buffer.
		/// </summary>
		unsafe public void ClearDepthBuffer()
		{
			Module1.TVEngine_ClearDepthBuffer(pEngine);
		}

		/// <summary>
		/// Return the current shader profile name.
		/// </summary>
		unsafe public string GetShaderProfile()
		{
			// The native string is converted to a managed string. The native buffer is not freed
			// here.
			return Module1.ConvertCharToString(Module1.TVEngine_GetShaderProfile(pEngine));
		}

		/// <summary>
		/// Check if the render is windowed or in fullscreen mode.
		/// </summary>
		unsafe public bool IsFullscreen()
		{
			return Module1.TVEngine_IsFullscreen(pEngine);
		}

		/// <summary>
		/// Toggles the usage of a backbuffer with alpha component.
		/// </summary> 
		/// <param name="bForce32BitsAlphaFormat">True to force the 32 bits version else use the desktop format</param>
		unsafe public void SetMainBufferAlpha(bool bForce32BitsAlphaFormat)
		{
			Module1.TVEngine_SetMainBufferAlpha(pEngine, bForce32BitsAlphaFormat);
		}

		/// <summary>
		/// Sets the number of back buffer to use.
		/// </summary> 
		/// <param name="iBackBufferCount">Number of backbuffer to use</param>
		unsafe public void SetBackBufferCount(int iBackBufferCount)
		{
			Module1.TVEngine_SetBackBufferCount(pEngine, iBackBufferCount);
		}
    /// <summary>
    /// Idempotent: it nulls the pointer after destroying it, so a second Dispose is a no-op.
    /// </summary>
    private unsafe void ReleaseCorePointer()
		{ /* Dispose of unmanaged resources. */
			if(this.pEngine !=null)
				Module1.DeleteEngine(this.pEngine, 1u);
			this.pEngine=null;
    
		}

		/// <summary>
		/// Native memory is released only when disposing is true. No finalizer calls this with
		/// false, so the GC never frees the native object.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{ /* If disposing equals true, dispose all managed 
			 and unmanaged resources. */
			if(disposing){this.ReleaseCorePointer();}
		}
		/* Implement IDisposable. */
		public void Dispose()
		{
			Dispose(true);
			// This has no effect in practice, because the class declares no finalizer.
			GC.SuppressFinalize(this);
		}
	}
}
