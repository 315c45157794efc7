/*
 * Wraps a native light engine in a managed IDisposable that holds one raw pointer and forwards
 * each light call to the matching Module1 function, with that pointer as the first argument. The
 * pointer arrives through SetCorePointer, which first hands any previous pointer to
 * Module1.DeleteLightEngine. Dispose passes the current pointer there and clears the field. Name
 * lookups convert the managed string to a native buffer that lives only for the one call.
 */
using System;
using System.Runtime.InteropServices;

namespace RALVEVEX
{
	public class TVLightEngine : System.IDisposable
	{
		/// <summary>
		/// Null until SetCorePointer runs; ReleaseCore sets it back to null so a second Dispose
		/// skips DeleteLightEngine.
		/// </summary>
		private unsafe CTVLightEngine* pLightEngine;
		public unsafe void SetCorePointer(RALVEVEX.CTVLightEngine* pCore)
		{
			// The held pointer goes to DeleteLightEngine before pCore is stored, so pCore must not
			// be the pointer already held.
			if (this.pLightEngine != null)
			{
				Module1.DeleteLightEngine(this.pLightEngine, 1u);
			}
			this.pLightEngine = pCore;
		}

		/// <summary>
		/// Ownership stays with this wrapper: the returned pointer is released on Dispose or on the
		/// next SetCorePointer, after which callers must stop using it.
		/// </summary>
		public unsafe RALVEVEX.CTVLightEngine* GetCorePointer()
		{
			return this.pLightEngine;
		}

		/// <summary>
		/// Reads the first four bytes of the native object as an int; SetIndex writes the same
		/// slot.
		/// </summary>
		public unsafe int GetIndex()
		{
			return *(int*)this.pLightEngine;
		}

		public unsafe void SetIndex(int iIndex)
		{
			*(int*)this.pLightEngine = iIndex;
		}

		public unsafe void SetLightPosition(int iLight, float x, float y, float z)
		{
            Module1.TVLightEngine_SetLightPosition(this.pLightEngine, iLight, x, y, z);
		}

		public unsafe void SetLightAttenuation(int iLight, float attenuation0, float attenuation1, float attenuation2)
		{
            Module1.TVLightEngine_SetLightAttenuation(this.pLightEngine, iLight, attenuation0, attenuation1, attenuation2);
		}

		public unsafe void SetLightColor(int iLight, float red, float green, float blue)
		{
            Module1.TVLightEngine_SetLightColor(this.pLightEngine, iLight, red, green, blue);
		}

		public unsafe void SetLightSpecularColor(int iLight, float red, float green, float blue)
		{
            Module1.TVLightEngine_SetLightSpecularColor(this.pLightEngine, iLight, red, green, blue);
		}

		public unsafe void SetLightAmbientColor(int iLight, float red, float green, float blue)
		{
            Module1.TVLightEngine_SetLightAmbientColor(this.pLightEngine, iLight, red, green, blue);
		}

		public unsafe void SetLightDiffuseColor(int iLight, float red, float green, float blue)
		{
            Module1.TVLightEngine_SetLightDiffuseColor(this.pLightEngine, iLight, red, green, blue);
		}

		public unsafe void SetLightRange(int iLight, float radius)
		{
            Module1.TVLightEngine_SetLightRange(this.pLightEngine, iLight, radius);
		}

		public unsafe void SetLightDirection(int iLight, float x, float y, float z)
		{
            Module1.TVLightEngine_SetLightDirection(this.pLightEngine, iLight, x, y, z);
		}

		/// <summary>
		/// Bool parameters here and elsewhere in the class are marked for one-byte (U1) marshalling
		/// instead of the four-byte default.
		/// </summary>
		public unsafe void SetLightProperties(int iLight, [MarshalAs(UnmanagedType.U1)] bool bManagedLight, [MarshalAs(UnmanagedType.U1)] bool bCastShadows, [MarshalAs(UnmanagedType.U1)] bool bUseForLightmapping)
		{
            Module1.TVLightEngine_SetLightProperties(this.pLightEngine, iLight, bManagedLight, bCastShadows, bUseForLightmapping);
		}

		public unsafe void SetBumpLightProperties(int iLight, [MarshalAs(UnmanagedType.U1)] bool bSpecular, [MarshalAs(UnmanagedType.U1)] bool bApproximatePointLightByDirLight)
		{
            Module1.TVLightEngine_SetBumpLightProperties(this.pLightEngine, iLight, bSpecular, bApproximatePointLightByDirLight);
		}

		public unsafe void EnableLight(int iLight, [MarshalAs(UnmanagedType.U1)] bool bEnable)
		{
            Module1.TVLightEngine_EnableLight(this.pLightEngine, iLight, bEnable);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsLightEnabled(int iLight)
		{
			return Module1.TVLightEngine_IsLightEnabled(this.pLightEngine, iLight);
		}

		/// <summary>
		/// Converts the name with ConvertStringToChar, runs the lookup, and frees the buffer only
		/// when one was returned; the lookup result passes through unchanged.
		/// </summary>
		public unsafe int GetLightFromName(string lightName)
		{
			sbyte* ptr = Module1.ConvertStringToChar(lightName);
			int result = Module1.TVLightEngine_GetLightFromName(this.pLightEngine, ptr);
			if (ptr != null)
			{
				Module1.delete(ptr);
			}
			return result;
		}

		public unsafe int DeleteAllLights()
		{
            return Module1.TVLightEngine_DeleteAllLights(this.pLightEngine);
		}

		public unsafe int DeleteLight(int iLight)
		{
            return Module1.TVLightEngine_DeleteLight(this.pLightEngine, iLight);
		}

		/// <summary>
		/// The parameterless overload passes false, so it behaves exactly like
		/// SetSpecularLighting(false).
		/// </summary>
		public unsafe void SetSpecularLighting()
		{
            Module1.TVLightEngine_SetSpecularLighting(this.pLightEngine, false);
		}

		public unsafe void SetSpecularLighting([MarshalAs(UnmanagedType.U1)] bool bEnable)
		{
            Module1.TVLightEngine_SetSpecularLighting(this.pLightEngine, bEnable);
		}

		public unsafe void SetLightCubeMap(int iLightID, int iCubeTextureMap)
		{
            Module1.TVLightEngine_SetLightCubeMap(this.pLightEngine, iLightID, iCubeTextureMap);
		}

		public unsafe void SetGlobalAmbient(float fRed, float fGreen, float fBlue)
		{
            Module1.TVLightEngine_SetGlobalAmbient(this.pLightEngine, fRed, fGreen, fBlue);
		}

		public unsafe int GetCount()
		{
            return Module1.TVLightEngine_GetCount(this.pLightEngine);
		}

		public unsafe int GetActiveCount()
		{
            return Module1.TVLightEngine_GetActiveCount(this.pLightEngine);
		}

		/// <summary>
		/// ConvertCharToString turns the native name pointer for iLight into a managed string
		/// before it is returned.
		/// </summary>
		public unsafe string GetLightName(int iLight)
		{
			return Module1.ConvertCharToString(Module1.TVLightEngine_GetLightName(this.pLightEngine, iLight));
		}

		public unsafe void SetLightSpotAngles(int iLight, float fPhi, float fTheta)
		{
            Module1.TVLightEngine_SetLightSpotAngles(this.pLightEngine, iLight, fPhi, fTheta);
		}

		/// <summary>
		/// The enum cast keeps the numeric value, so each CONST_TV_LIGHTTYPE member must have the
		/// same number as its cCONST_TV_LIGHTTYPE counterpart.
		/// </summary>
		public unsafe void SetLightType(int iLight, CONST_TV_LIGHTTYPE eType)
		{
            Module1.TVLightEngine_SetLightType(this.pLightEngine, iLight, (cCONST_TV_LIGHTTYPE)eType);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsLightActive(int iLightID)
		{
			return Module1.TVLightEngine_IsLightActive(this.pLightEngine, iLightID);
		}

		public unsafe void SetLightSpotFalloff(int iLight, float fFalloff)
		{
            Module1.TVLightEngine_SetLightSpotFalloff(this.pLightEngine, iLight, fFalloff);
		}

		/// <summary>
		/// Fills iMapSize with 512: SetProjectiveShadowsProperties(2, e) makes the same native call
		/// as SetProjectiveShadowsProperties(2, e, 512).
		/// </summary>
		public unsafe void SetProjectiveShadowsProperties(int iLight, CONST_TV_LIGHTSHADOW eShadow)
		{
            Module1.TVLightEngine_SetProjectiveShadowsProperties(this.pLightEngine, iLight, (cCONST_TV_LIGHTSHADOW)eShadow, 512);
		}

		public unsafe void SetProjectiveShadowsProperties(int iLight, CONST_TV_LIGHTSHADOW eShadow, int iMapSize)
		{
            Module1.TVLightEngine_SetProjectiveShadowsProperties(this.pLightEngine, iLight, (cCONST_TV_LIGHTSHADOW)eShadow, iMapSize);
		}

        /// <summary>
        /// Releases with the same 1u argument SetCorePointer uses, then nulls the field, so calling
        /// this again does nothing.
        /// </summary>
        private unsafe void ReleaseCore()
		{
			if (this.pLightEngine != null)
			{
				Module1.DeleteLightEngine(this.pLightEngine, 1u);
			}
			this.pLightEngine = default(RALVEVEX.CTVLightEngine*);
		}

		/// <summary>
		/// Dispose() passes true and so reaches ReleaseCore; a call with false releases nothing.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				this.ReleaseCore();
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
