/*
 * Wraps a native material factory behind an IDisposable that holds one raw pointer and forwards
 * each call to a Module1.TVMaterialFactory_* function with that pointer first. Create and
 * Duplicate return an int, and the per-material setters and getters take an int index to pick a
 * material. Overloads that omit a name pass null. Overloads that take a name convert it with
 * ConvertStringToChar and free the buffer right after the native call. SetCorePointer and Dispose
 * release the held pointer through Module1.DeleteMaterialFactory.
 */
using System;
using System.Runtime.InteropServices;
namespace RALVEVEX
{
    public class TVMaterialFactory : System.IDisposable
    {
        /// <summary>
        /// Null until SetCorePointer runs; ReleaseCore resets it so repeated Dispose calls release
        /// it only once.
        /// </summary>
        private unsafe CTVMaterialFactory* pMaterialFactory;

        /// <summary>
        /// Any held pointer goes to DeleteMaterialFactory before pCore replaces it, so passing the
        /// pointer already held is not allowed.
        /// </summary>
        public unsafe void SetCorePointer(RALVEVEX.CTVMaterialFactory* pCore)
        {
            if (this.pMaterialFactory != null)
            {
                Module1.DeleteMaterialFactory(this.pMaterialFactory, 1u);
            }
            this.pMaterialFactory = pCore;
        }

        public unsafe RALVEVEX.CTVMaterialFactory* GetCorePointer()
        {
            return this.pMaterialFactory;
        }

        /// <summary>
        /// Reads the int in the first four bytes of the native object; SetIndex writes that same
        /// slot.
        /// </summary>
        public unsafe int GetIndex()
        {
            return *(int*)this.pMaterialFactory;
        }

        public unsafe void SetIndex(int iIndex)
        {
            *(int*)this.pMaterialFactory = iIndex;
        }

        /// <summary>
        /// Passes null in place of a name buffer, the same value the unnamed CreateLightMaterial
        /// and Duplicate overloads use.
        /// </summary>
        public unsafe int CreateMaterial()
        {
            return Module1.TVMaterialFactory_CreateMaterial(this.pMaterialFactory, null);
        }

        /// <summary>
        /// The converted buffer is freed as soon as TVMaterialFactory_CreateMaterial returns, so it
        /// is valid only for the duration of that call.
        /// </summary>
        public unsafe int CreateMaterial(string matname)
        {
            sbyte* ptr = Module1.ConvertStringToChar(matname);
            int result = Module1.TVMaterialFactory_CreateMaterial(this.pMaterialFactory, ptr);
            if (ptr != null)
            {
                Module1.delete(ptr);
            }
            return result;
        }

        /// <summary>
        /// The shortest overload fills in 0.4f for fAmbientLevel, 0.3f for fSpecularLevel and a
        /// null name: CreateLightMaterial(1, 0, 0, 1) makes the same native call as the full
        /// overload with 0.4f, 0.3f and no name.
        /// </summary>
        public unsafe int CreateLightMaterial(float red, float green, float blue, float alpha)
        {
            return Module1.TVMaterialFactory_CreateLightMaterial(this.pMaterialFactory, red, green, blue, alpha, 0.4f, 0.3f, null);
        }

        /// <summary>
        /// Keeps the caller's ambient level and still defaults the specular level to 0.3f and the
        /// name to null.
        /// </summary>
        public unsafe int CreateLightMaterial(float red, float green, float blue, float alpha, float fAmbientLevel)
        {
            return Module1.TVMaterialFactory_CreateLightMaterial(this.pMaterialFactory, red, green, blue, alpha, fAmbientLevel, 0.3f, null);
        }

        public unsafe int CreateLightMaterial(float red, float green, float blue, float alpha, float fAmbientLevel, float fSpecularLevel)
        {
            return Module1.TVMaterialFactory_CreateLightMaterial(this.pMaterialFactory, red, green, blue, alpha, fAmbientLevel, fSpecularLevel, null);
        }

        /// <summary>
        /// Only this overload sends a name; all float arguments pass through in the same order as
        /// the parameters.
        /// </summary>
        public unsafe int CreateLightMaterial(float red, float green, float blue, float alpha, float fAmbientLevel, float fSpecularLevel, string name)
        {
            sbyte* ptr = Module1.ConvertStringToChar(name);
            int result = Module1.TVMaterialFactory_CreateLightMaterial(this.pMaterialFactory, red, green, blue, alpha, fAmbientLevel, fSpecularLevel, ptr);
            if (ptr != null)
            {
                Module1.delete(ptr);
            }
            return result;
        }

        /// <summary>
        /// Takes the colour and a name in one call; if ConvertStringToChar returns null, null is
        /// what reaches the native function and nothing is freed.
        /// </summary>
        public unsafe int CreateMaterialQuick(float r, float g, float b, float a, string matname)
        {
            sbyte* ptr = Module1.ConvertStringToChar(matname);
            int result = Module1.TVMaterialFactory_CreateMaterialQuick(this.pMaterialFactory, r, g, b, a, ptr);
            if (ptr != null)
            {
                Module1.delete(ptr);
            }
            return result;
        }

        /// <summary>
        /// SetSpecular, SetAmbient, SetDiffuse and SetEmissive share one shape: the material index,
        /// then r, g, b and a forwarded unchanged.
        /// </summary>
        public unsafe void SetSpecular(int iMaterialIndex, float r, float g, float b, float a)
        {
            Module1.TVMaterialFactory_SetSpecular(this.pMaterialFactory, iMaterialIndex, r, g, b, a);
        }

        public unsafe void SetAmbient(int iMaterialIndex, float r, float g, float b, float a)
        {
            Module1.TVMaterialFactory_SetAmbient(this.pMaterialFactory, iMaterialIndex, r, g, b, a);
        }

        public unsafe void SetDiffuse(int iMaterialIndex, float r, float g, float b, float a)
        {
            Module1.TVMaterialFactory_SetDiffuse(this.pMaterialFactory, iMaterialIndex, r, g, b, a);
        }

        public unsafe void SetEmissive(int iMaterialIndex, float r, float g, float b, float a)
        {
            Module1.TVMaterialFactory_SetEmissive(this.pMaterialFactory, iMaterialIndex, r, g, b, a);
        }

        public unsafe void SetPower(int iMaterialIndex, float power)
        {
            Module1.TVMaterialFactory_SetPower(this.pMaterialFactory, iMaterialIndex, power);
        }

        /// <summary>
        /// Returns the native float as is; neither SetPower nor GetPower clamps or converts the
        /// value.
        /// </summary>
        public unsafe float GetPower(int iMaterialIndex)
        {
            return Module1.TVMaterialFactory_GetPower(this.pMaterialFactory, iMaterialIndex);
        }

        public unsafe void DeleteAllMaterials()
        {
            Module1.TVMaterialFactory_DeleteAllMaterials(this.pMaterialFactory);
        }

        public unsafe void DeleteMaterial(int iMaterialIndex)
        {
            Module1.TVMaterialFactory_DeleteMaterial(this.pMaterialFactory, iMaterialIndex);
        }

        /// <summary>
        /// The name lookup uses a temporary native buffer that is freed after the call; the int
        /// result comes back unchanged.
        /// </summary>
        public unsafe int GetMaterialByName(string matName)
        {
            sbyte* ptr = Module1.ConvertStringToChar(matName);
            int result = Module1.TVMaterialFactory_GetMaterialByName(this.pMaterialFactory, ptr);
            if (ptr != null)
            {
                Module1.delete(ptr);
            }
            return result;
        }

        public unsafe int GetCount()
        {
            return Module1.TVMaterialFactory_GetCount(this.pMaterialFactory);
        }

        public unsafe int GetActiveCount()
        {
            return Module1.TVMaterialFactory_GetActiveCount(this.pMaterialFactory);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool IsMaterialActive(int iMaterialIndex)
        {
            return Module1.TVMaterialFactory_IsMaterialActive(this.pMaterialFactory, iMaterialIndex);
        }

        /// <summary>
        /// The native char pointer for the index is converted to a managed string by
        /// ConvertCharToString.
        /// </summary>
        public unsafe string GetMaterialName(int iMaterialIndex)
        {
            return Module1.ConvertCharToString(Module1.TVMaterialFactory_GetMaterialName(this.pMaterialFactory, iMaterialIndex));
        }

        public unsafe void SetOpacity(int iMaterial, float fAlpha)
        {
            Module1.TVMaterialFactory_SetOpacity(this.pMaterialFactory, iMaterial, fAlpha);
        }

        public unsafe float GetOpacity(int iMaterial)
        {
            return Module1.TVMaterialFactory_GetOpacity(this.pMaterialFactory, iMaterial);
        }

        /// <summary>
        /// The PRT subsurface methods forward per-material flags and colour or ratio values, each
        /// keyed by iMaterial, without checking them.
        /// </summary>
        public unsafe void EnablePRTSubSurface(int iMaterial, [MarshalAs(UnmanagedType.U1)] bool bEnablePRTSubS)
        {
            Module1.TVMaterialFactory_EnablePRTSubSurface(this.pMaterialFactory, iMaterial, bEnablePRTSubS);
        }

        public unsafe void SetPRTSubSurfAbsorption(int iMaterial, float fRed, float fGreen, float fBlue)
        {
            Module1.TVMaterialFactory_SetPRTSubSurfAbsorption(this.pMaterialFactory, iMaterial, fRed, fGreen, fBlue);
        }

        public unsafe void SetPRTSubSurfReducedScattering(int iMaterial, float fRed, float fGreen, float fBlue)
        {
            Module1.TVMaterialFactory_SetPRTSubSurfReducedScattering(this.pMaterialFactory, iMaterial, fRed, fGreen, fBlue);
        }

        public unsafe void SetPRTSubSurfRefractionIndexRatio(int iMaterial, float fRatio)
        {
            Module1.TVMaterialFactory_SetPRTSubSurfRefractionIndexRatio(this.pMaterialFactory, iMaterial, fRatio);
        }

        /// <summary>
        /// Unnamed duplicate: the null name pointer is passed through, and the native call's int
        /// result is returned.
        /// </summary>
        public unsafe int Duplicate(int iMaterial)
        {
            return Module1.TVMaterialFactory_Duplicate(this.pMaterialFactory, iMaterial, null);
        }

        /// <summary>
        /// Named duplicate: the new name buffer lives only for the TVMaterialFactory_Duplicate
        /// call.
        /// </summary>
        public unsafe int Duplicate(int iMaterial, string sNewMaterialName)
        {
            sbyte* ptr = Module1.ConvertStringToChar(sNewMaterialName);
            int result = Module1.TVMaterialFactory_Duplicate(this.pMaterialFactory, iMaterial, ptr);
            if (ptr != null)
            {
                Module1.delete(ptr);
            }
            return result;
        }

        /// <summary>
        /// Renames by converting sMaterialName, passing it with the index, and freeing it after the
        /// call; nothing is returned.
        /// </summary>
        public unsafe void SetMaterialName(int iMaterialIndex, string sMaterialName)
        {
            sbyte* ptr = Module1.ConvertStringToChar(sMaterialName);
            Module1.TVMaterialFactory_SetMaterialName(this.pMaterialFactory, iMaterialIndex, ptr);
            if (ptr != null)
            {
                Module1.delete(ptr);
            }
        }

        /// <summary>
        /// Releases with DeleteMaterialFactory and the same 1u argument SetCorePointer uses, then
        /// nulls the field so a repeat call does nothing.
        /// </summary>
        private unsafe void ReleaseCore()
        {
            if (this.pMaterialFactory != null)
            {
                Module1.DeleteMaterialFactory(this.pMaterialFactory, 1u);
            }
            this.pMaterialFactory = default(RALVEVEX.CTVMaterialFactory*);
        }

        /// <summary>
        /// Only a true argument, as passed by Dispose(), reaches ReleaseCore; false releases
        /// nothing.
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
