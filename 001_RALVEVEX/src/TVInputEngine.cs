/*
 * Forwards keyboard, mouse and game-controller queries to one owned native input-engine object
 * through Module1. Overloads with fewer arguments fill in fixed values: Initialize turns both
 * devices on, the repetition period defaults to 0 and the Windows key is enabled. Keys cross to
 * the native side as the native enum, by cast value. SetCorePointer and Dispose delete the held
 * object in the same way as the other wrappers in this namespace.
 */
using System;
using System.Runtime.InteropServices;


namespace RALVEVEX
{
    public class TVInputEngine : IDisposable
    {
        private unsafe CTVInputEngine* pInputEngine;

        unsafe public void SetCorePointer(CTVInputEngine* pCore)
        {
            if (pInputEngine != null)
            {
                CTVInputEngine* pDel = pInputEngine;
                if (pDel != null)
                    Module1.DeleteInputEngine(pDel, 1u);
            }
            pInputEngine = pCore;
        }
        unsafe public CTVInputEngine* GetCorePointer()
        {
            return pInputEngine;
        }

        unsafe public Int32 GetIndex()
        {
            return *((int*)pInputEngine);
        }
        unsafe public void SetIndex(Int32 iIndex)
        {
            *((int*)pInputEngine) = iIndex;
        }

/// <summary>
/// Initialize() and Initialize(bKeyboard) both set the mouse to true, so only the two-argument form
/// can leave the mouse off.
/// </summary>
[return: MarshalAs(UnmanagedType.U1)]
unsafe public Boolean Initialize()
{
	return Module1.CTVInputEngine_Initialize( pInputEngine, true, true );
}

[return: MarshalAs(UnmanagedType.U1)]
unsafe public Boolean Initialize([MarshalAs(UnmanagedType.U1)] Boolean bKeyboard)
{
	return Module1.CTVInputEngine_Initialize( pInputEngine , bKeyboard, true );
}
[return: MarshalAs(UnmanagedType.U1)]
unsafe public Boolean Initialize([MarshalAs(UnmanagedType.U1)] Boolean bKeyboard, [MarshalAs(UnmanagedType.U1)] Boolean bMouse)
{
	return Module1.CTVInputEngine_Initialize( pInputEngine , bKeyboard, bMouse );
}


[return: MarshalAs(UnmanagedType.U1)]
unsafe public Boolean IsKeyPressed(CONST_TV_KEY eKey)
{
	return Module1.CTVInputEngine_IsKeyPressed( pInputEngine, (cCONST_TV_KEY) eKey );
}


unsafe public void SetMouseSensitivity(Single fSensitivity)
{
	Module1.CTVInputEngine_SetMouseSensitivity( pInputEngine , fSensitivity );
}

/// <summary>
/// Passes 0 as the repetition period when only the delay is given.
/// </summary>
unsafe public void SetRepetitionDelay(Int32 iRepetitionDelayInMs)
{
	Module1.CTVInputEngine_SetRepetitionDelay( pInputEngine, iRepetitionDelayInMs, 0 );
}
unsafe public void SetRepetitionDelay(Int32 iRepetitionDelayInMs, Int32 iRepetitionPeriodInMs)
{
	Module1.CTVInputEngine_SetRepetitionDelay( pInputEngine , iRepetitionDelayInMs, iRepetitionPeriodInMs );
}


unsafe public Int32 GetASCIIFromKey(CONST_TV_KEY eKey)
{
	return Module1.CTVInputEngine_GetASCIIFromKey( pInputEngine, (cCONST_TV_KEY) eKey );
}


unsafe public void ForceUpdate()
{
	Module1.CTVInputEngine_ForceUpdate( pInputEngine );
}

unsafe public void SetMousePosition(Int32 iX, Int32 iY)
{
	Module1.CTVInputEngine_SetMousePosition( pInputEngine , iX, iY );
}


/// <summary>
/// Returns null when the native call returns null. Otherwise the new wrapper takes the pointer
/// without setting bBorrowed, unlike the shader and camera lookups in TVGlobals.
/// </summary>
unsafe public TVGameControllers GetControllers()
{
	TVGameControllers tmp;
	tmp = null;
	CTVGameControllers* retptr = Module1.CTVInputEngine_GetControllers( pInputEngine ) ;
	if (retptr == null) return null;
	tmp = new TVGameControllers();
	tmp.SetCorePointer( retptr );
	return tmp;
}


/// <summary>
/// iButtonId reaches the native call unvalidated, and its flag is returned unchanged.
/// </summary>
[return: MarshalAs(UnmanagedType.U1)]
unsafe public Boolean IsMouseButtonPressed(Int32 iButtonId)
{
	return Module1.CTVInputEngine_IsMouseButtonPressed( pInputEngine , iButtonId );
}

unsafe public void ClearKeyBuffer()
{
	Module1.CTVInputEngine_ClearKeyBuffer( pInputEngine );
}

unsafe public void EnableWindowsKey()
{
	Module1.CTVInputEngine_EnableWindowsKey( pInputEngine, true );
}
unsafe public void EnableWindowsKey([MarshalAs(UnmanagedType.U1)] Boolean bEnable)
{
	Module1.CTVInputEngine_EnableWindowsKey( pInputEngine , bEnable );
}


/// <summary>
/// Nulling the pointer after DeleteInputEngine keeps a repeated Dispose from deleting the object
/// twice.
/// </summary>
unsafe void cleanup()
{
	if (pInputEngine != null)
	{
		CTVInputEngine* pDel = pInputEngine;
		if (pDel != null)
			Module1.DeleteInputEngine(pDel, 1u);
	}
	pInputEngine = null;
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
