/*
 * Wraps one native scene pointer in a managed object. The pointer is installed with
 * SetCorePointer, and most members pass it as the first argument to a matching
 * RalvevexWrapper.CTVScene_ function. Factory methods test the native pointer they get back: they
 * return null when it is null, and otherwise hand it to a new managed wrapper through that
 * wrapper's SetCorePointer. Overloads of one operation differ only in which trailing arguments
 * they fill in themselves. Optional names cross as native strings built by
 * Module1.ConvertStringToChar and deleted right after the native call, and boolean arguments cross
 * as -1 for true and 0 for false. The held scene is freed through DeallocateMemory on Dispose or
 * when SetCorePointer replaces it.
 */
namespace RALVEVEX {
    using System;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// Holds at most one native scene pointer at a time. Only SetCorePointer, ReleaseCore and
    /// Dispose test it for null; GetCorePointer returns it as is, and every other member uses it
    /// without a check. A pointer must therefore be installed before any of those other calls.
    /// </summary>
    public unsafe class TVScene : IDisposable {
        
        /// <summary>
        /// Address of the native scene this object frees when it is disposed or replaced. It is
        /// null before the first SetCorePointer and again after ReleaseCore.
        /// </summary>
        private CTVScene* pScene;

        /// <summary>
        /// Takes over pCore. Any scene already held is freed through DeallocateMemory before the
        /// field is overwritten, so swapping scenes does not leave the old one allocated. Passing
        /// null frees the current scene and leaves this wrapper empty, the same end state as
        /// ReleaseCore.
        /// </summary>
        public void SetCorePointer(CTVScene* pCore) {
            if ((this.pScene != null)) {
                // The HandleRef pairs the raw address with this object. Only its Handle, the plain
                // IntPtr, is passed on to DeallocateMemory.
                HandleRef ptr = new HandleRef(this, ((IntPtr)(this.pScene)));
                RalvevexWrapper.DeallocateMemory(ptr.Handle, 1u);
            }
            this.pScene = pCore;
        }

        /// <summary>
        /// Hands out the raw address without giving up ownership. This wrapper still frees that
        /// memory on Dispose or on the next SetCorePointer, so a caller must not keep using the
        /// value after either.
        /// </summary>
        public CTVScene* GetCorePointer() {
            return this.pScene;
        }

        /// <summary>
        /// Reads the first 32-bit int stored at the native scene's address. There is no null test,
        /// so calling this on a wrapper with no core pointer dereferences null.
        /// </summary>
        public int GetIndex() {
            return *(((int*)(this.pScene)));
        }

        /// <summary>
        /// Writes iIndex into that same leading int in native memory, so a GetIndex that follows
        /// returns iIndex. Like GetIndex, it requires a core pointer to be set.
        /// </summary>
        public void SetIndex(int iIndex) {
            *(((int*)(this.pScene))) = iIndex;
        }

        /// <summary>
        /// Unnamed form: a null name pointer goes to the native call. The steps after that match
        /// the named overload: a null result comes back as null, and otherwise a new TVMesh takes
        /// the pointer.
        /// </summary>
        public TVMesh CreateMeshBuilder() {
            TVMesh uRetrieve = null;
            CTVMesh* pNewTVM = RalvevexWrapper.CTVScene_CreateMeshBuilder(this.pScene, null);
            // A null native pointer means the scene built nothing. No wrapper is created, so
            // callers of every Create method here must check the result for null.
            if ((pNewTVM == null)) {
                return null;
            }
            // SetCorePointer on the new wrapper is the only link between the managed TVMesh and
            // the native mesh. The wrapper is returned without the borrowed flag that GetCamera
            // sets.
            uRetrieve = new TVMesh();
            uRetrieve.SetCorePointer(pNewTVM);
            return uRetrieve;
        }

        public TVMesh CreateMeshBuilder(string MeshName) {
            sbyte* inmeshname;
            TVMesh uRetrieve = null;
            // Turns the managed name into a native char buffer owned by this method. The buffer
            // lives only until the native call below returns.
            inmeshname = Module1.ConvertStringToChar(MeshName);
            CTVMesh* pNewTVM = RalvevexWrapper.CTVScene_CreateMeshBuilder(this.pScene, inmeshname);
            // The buffer is deleted before the result is checked, so it is released on both the
            // failure path and the success path. Checking it for null avoids deleting a buffer
            // that was never produced.
            if ((inmeshname != null)) {
                Module1.delete(((inmeshname)));
                inmeshname = null;
            }
            if ((pNewTVM == null)) {
                return null;
            }
            uRetrieve = new TVMesh();
            uRetrieve.SetCorePointer(pNewTVM);
            return uRetrieve;
        }

        /// <summary>
        /// Position and look-at target are forwarded unchanged in X, Y, Z order. Nothing is
        /// validated here, so a target equal to the position is passed through as given.
        /// </summary>
        public void SetCamera(float fPosX, float fPosY, float fPosZ, float fLookAtX, float fLookAtY, float fLookAtZ) {
            RalvevexWrapper.CTVScene_SetCamera(this.pScene, fPosX, fPosY, fPosZ, fLookAtX, fLookAtY, fLookAtZ);
        }

        /// <summary>
        /// Each call builds a new managed wrapper that borrows the engine's camera, so disposing
        /// it, or several of them, leaves the camera alive.
        /// </summary>
        public TVCamera GetCamera() {
            // Follows the same null check and SetCorePointer handoff as the factory methods below.
            // The difference is the flag set before the wrapper is returned.
            TVCamera uRetrieve = null;
            CTVCamera* pTVC = RalvevexWrapper.CTVScene_GetCamera(this.pScene);
            if ((pTVC == null)) {
                return null;
            }
            uRetrieve = new TVCamera();
            uRetrieve.SetCorePointer(pTVC);
            // Of all the wrappers this class returns, only this one gets bBorrowed set; every
            // Create method leaves it alone.
            uRetrieve.bBorrowed = true;
            return uRetrieve;
        }

        public TVShader CreateShader() {
            TVShader uRetrieve = null;
            // Unnamed shader: null is passed for the name. A null native result becomes a null
            // return.
            CTVShader* pNewTVs = RalvevexWrapper.CTVScene_CreateShader(this.pScene, null);
            if ((pNewTVs == null)) {
                return null;
            }
            uRetrieve = new TVShader();
            uRetrieve.SetCorePointer(pNewTVs);
            return uRetrieve;
        }

        public TVShader CreateShader(string sShadername) {
            sbyte* sNewShadername;
            TVShader uRetrieve = null;
            // The shader name is converted to a native buffer that exists only across the native
            // call below.
            sNewShadername = Module1.ConvertStringToChar(sShadername);
            CTVShader* pNewTVs = RalvevexWrapper.CTVScene_CreateShader(this.pScene, sNewShadername);
            // The delete runs before the result is tested, so the buffer is freed even when
            // creation fails.
            if ((sNewShadername != null)) {
                Module1.delete(((sNewShadername)));
                sNewShadername = null;
            }
            if ((pNewTVs == null)) {
                return null;
            }
            uRetrieve = new TVShader();
            uRetrieve.SetCorePointer(pNewTVs);
            return uRetrieve;
        }

        /// <summary>
        /// Alpha is fixed at 1F. For example, (0.2, 0.3, 0.4) is sent as (0.2, 0.3, 0.4, 1).
        /// </summary>
        public void SetBackgroundColor(float r, float g, float b) {
            RalvevexWrapper.CTVScene_SetBackgroundColor(this.pScene, r, g, b, 1F);
        }

        /// <summary>
        /// All four channels are forwarded unchanged; no clamping happens here.
        /// </summary>
        public void SetBackgroundColor(float r, float g, float b, float a) {
            RalvevexWrapper.CTVScene_SetBackgroundColor(this.pScene, r, g, b, a);
        }

        /// <summary>
        /// Defaults to depth buffer on (-1), format TV_RENDERSURFACE_A8R8G8B8 and no name.
        /// CreateRenderSurface(512, 256) therefore sends exactly what CreateRenderSurface(512, 256,
        /// true, TV_RENDERSURFACE_A8R8G8B8) sends.
        /// </summary>
        public TVRenderSurface CreateRenderSurface(int iWidth, int iHeight) {
            TVRenderSurface uRetrieve = null;
            CTVRenderSurface* pNewTVRS = RalvevexWrapper.CTVScene_CreateRenderSurface(this.pScene, iWidth, iHeight, -1, CONST_TV_RENDERSURFACEFORMAT.TV_RENDERSURFACE_A8R8G8B8, null);
            if ((pNewTVRS == null)) {
                return null;
            }
            uRetrieve = new TVRenderSurface();
            uRetrieve.SetCorePointer(pNewTVRS);
            return uRetrieve;
        }

        public TVRenderSurface CreateRenderSurface(int iWidth, int iHeight, bool bUseDepthBuffer) {
            TVRenderSurface uRetrieve = null;
            // bUseDepthBuffer maps true to -1 and false to 0, the encoding used for every boolean
            // argument in this class. The format stays at A8R8G8B8.
            CTVRenderSurface* pNewTVRS = RalvevexWrapper.CTVScene_CreateRenderSurface(this.pScene, iWidth, iHeight, (bUseDepthBuffer ? -1 : 0), CONST_TV_RENDERSURFACEFORMAT.TV_RENDERSURFACE_A8R8G8B8, null);
            if ((pNewTVRS == null)) {
                return null;
            }
            uRetrieve = new TVRenderSurface();
            uRetrieve.SetCorePointer(pNewTVRS);
            return uRetrieve;
        }

        /// <summary>
        /// The caller chooses the format, and the name is still null.
        /// </summary>
        public TVRenderSurface CreateRenderSurface(int iWidth, int iHeight, bool bUseDepthBuffer, CONST_TV_RENDERSURFACEFORMAT iFormat) {
            TVRenderSurface uRetrieve = null;
            CTVRenderSurface* pNewTVRS = RalvevexWrapper.CTVScene_CreateRenderSurface(this.pScene, iWidth, iHeight, (bUseDepthBuffer ? -1 : 0), iFormat, null);
            if ((pNewTVRS == null)) {
                return null;
            }
            uRetrieve = new TVRenderSurface();
            uRetrieve.SetCorePointer(pNewTVRS);
            return uRetrieve;
        }

        public TVRenderSurface CreateRenderSurface(int iWidth, int iHeight, bool bUseDepthBuffer, CONST_TV_RENDERSURFACEFORMAT iFormat, string sName) {
            sbyte* chName;
            TVRenderSurface uRetrieve = null;
            // The name buffer is created just before the native call and deleted just after it,
            // whatever the result.
            chName = Module1.ConvertStringToChar(sName);
            CTVRenderSurface* pNewTVRS = RalvevexWrapper.CTVScene_CreateRenderSurface(this.pScene, iWidth, iHeight, (bUseDepthBuffer ? -1 : 0), iFormat, chName);
            if ((chName != null)) {
                Module1.delete(((chName)));
                chName = null;
            }
            if ((pNewTVRS == null)) {
                return null;
            }
            uRetrieve = new TVRenderSurface();
            uRetrieve.SetCorePointer(pNewTVRS);
            return uRetrieve;
        }

        /// <summary>
        /// A null TVMesh does not throw; a null mesh pointer goes to the native call instead. The
        /// managed TVMesh keeps its own pointer afterward, because this method neither clears nor
        /// disposes it.
        /// </summary>
        public void DestroyMesh(TVMesh pMesh) {
            CTVMesh* pTVM = null;
            if ((pMesh != null)) {
                pTVM = pMesh.GetCorePointer();
            }
            RalvevexWrapper.CTVScene_DestroyMesh(this.pScene, pTVM);
        }

        /// <summary>
        /// Unnamed actor: null name pointer. Failure returns null.
        /// </summary>
        public TVActor CreateActor() {
            TVActor uRetrieve = null;
            CTVActor* pNewTVA = RalvevexWrapper.CTVScene_CreateActor(this.pScene, null);
            if ((pNewTVA == null)) {
                return null;
            }
            uRetrieve = new TVActor();
            uRetrieve.SetCorePointer(pNewTVA);
            return uRetrieve;
        }

        public TVActor CreateActor(string name) {
            sbyte* cchar;
            TVActor uRetrieve = null;
            // The actor name is converted here and deleted before the native result is examined.
            cchar = Module1.ConvertStringToChar(name);
            CTVActor* pNewTVA = RalvevexWrapper.CTVScene_CreateActor(this.pScene, cchar);
            if ((cchar != null)) {
                Module1.delete(((cchar)));
                cchar = null;
            }
            if ((pNewTVA == null)) {
                return null;
            }
            uRetrieve = new TVActor();
            uRetrieve.SetCorePointer(pNewTVA);
            return uRetrieve;
        }

        /// <summary>
        /// Unnamed particle system: null name pointer. Failure returns null.
        /// </summary>
        public TVParticleSystem CreateParticleSystem() {
            TVParticleSystem uRetrieve = null;
            CTVParticleSystem* pNewTVPS = RalvevexWrapper.CTVScene_CreateParticleSystem(this.pScene, null);
            if ((pNewTVPS == null)) {
                return null;
            }
            uRetrieve = new TVParticleSystem();
            uRetrieve.SetCorePointer(pNewTVPS);
            return uRetrieve;
        }

        public TVParticleSystem CreateParticleSystem(string name) {
            sbyte* cchar;
            TVParticleSystem uRetrieve = null;
            // The same convert, call, delete order as the other named factories, so the name
            // buffer never outlives the call.
            cchar = Module1.ConvertStringToChar(name);
            CTVParticleSystem* pNewTVPS = RalvevexWrapper.CTVScene_CreateParticleSystem(this.pScene, cchar);
            if ((cchar != null)) {
                Module1.delete(((cchar)));
                cchar = null;
            }
            if ((pNewTVPS == null)) {
                return null;
            }
            uRetrieve = new TVParticleSystem();
            uRetrieve.SetCorePointer(pNewTVPS);
            return uRetrieve;
        }

        /// <summary>
        /// The field-of-view value is labelled in degrees and is forwarded without conversion,
        /// together with the far plane distance.
        /// </summary>
        public void SetViewFrustum(float fFOVAngleDegrees, float fFarPlane) {
            RalvevexWrapper.CTVScene_SetViewFrustum(this.pScene, fFOVAngleDegrees, fFarPlane);
        }

        public void SetMipmappingPrecision(float fMipmapPrecision) {
            RalvevexWrapper.CTVScene_SetMipmappingPrecision(this.pScene, fMipmapPrecision);
        }

        /// <summary>
        /// The one-argument form passes -1, meaning true, for the second flag.
        /// </summary>
        public void SetAutoTransColor(int eColorKey) {
            RalvevexWrapper.CTVScene_SetAutoTransColor(this.pScene, eColorKey, -1);
        }

        /// <summary>
        /// bAutoTextureStretch false sends 0. The colour key int is forwarded as given.
        /// </summary>
        public void SetAutoTransColor(int eColorKey, bool bAutoTextureStretch) {
            RalvevexWrapper.CTVScene_SetAutoTransColor(this.pScene, eColorKey, (bAutoTextureStretch ? -1 : 0));
        }

        /// <summary>
        /// The enum value goes to native code unchanged.
        /// </summary>
        public void SetDepthBuffer(CONST_TV_DEPTHBUFFER eDepthBuffer) {
            RalvevexWrapper.CTVScene_SetDepthBuffer(this.pScene, eDepthBuffer);
        }

        /// <summary>
        /// true is sent as -1 and false as 0.
        /// </summary>
        public void SetDithering(bool bEnable) {
            RalvevexWrapper.CTVScene_SetDithering(this.pScene, (bEnable ? -1 : 0));
        }

        /// <summary>
        /// Unlike CreateRenderSurface, this family takes no format argument. Depth defaults to on
        /// (-1) and the name to null.
        /// </summary>
        public TVRenderSurface CreateAlphaRenderSurface(int iWidth, int iHeight) {
            TVRenderSurface uRetrieve = null;
            CTVRenderSurface* pNewTVRS = RalvevexWrapper.CTVScene_CreateAlphaRenderSurface(this.pScene, iWidth, iHeight, -1, null);
            if ((pNewTVRS == null)) {
                return null;
            }
            uRetrieve = new TVRenderSurface();
            uRetrieve.SetCorePointer(pNewTVRS);
            return uRetrieve;
        }

        /// <summary>
        /// Depth flag chosen by the caller; the name is still null.
        /// </summary>
        public TVRenderSurface CreateAlphaRenderSurface(int iWidth, int iHeight, bool bUseDepthBuffer) {
            TVRenderSurface uRetrieve = null;
            CTVRenderSurface* pNewTVRS = RalvevexWrapper.CTVScene_CreateAlphaRenderSurface(this.pScene, iWidth, iHeight, (bUseDepthBuffer ? -1 : 0), null);
            if ((pNewTVRS == null)) {
                return null;
            }
            uRetrieve = new TVRenderSurface();
            uRetrieve.SetCorePointer(pNewTVRS);
            return uRetrieve;
        }

        public TVRenderSurface CreateAlphaRenderSurface(int iWidth, int iHeight, bool bUseDepthBuffer, string sName) {
            sbyte* chName;
            TVRenderSurface uRetrieve = null;
            // The alpha surface name follows the same lifetime: converted, used for one call,
            // deleted.
            chName = Module1.ConvertStringToChar(sName);
            CTVRenderSurface* pNewTVRS = RalvevexWrapper.CTVScene_CreateAlphaRenderSurface(this.pScene, iWidth, iHeight, (bUseDepthBuffer ? -1 : 0), chName);
            if ((chName != null)) {
                Module1.delete(((chName)));
                chName = null;
            }
            if ((pNewTVRS == null)) {
                return null;
            }
            uRetrieve = new TVRenderSurface();
            uRetrieve.SetCorePointer(pNewTVRS);
            return uRetrieve;
        }

        /// <summary>
        /// Managed TVMesh wrappers handed out earlier are not touched here and still hold their
        /// pointers.
        /// </summary>
        public void DestroyAllMeshes() {
            RalvevexWrapper.CTVScene_DestroyAllMeshes(this.pScene);
        }

        /// <summary>
        /// The filter enum is forwarded unchanged.
        /// </summary>
        public void SetTextureFilter(CONST_TV_TEXTUREFILTER eTexFilter3D) {
            RalvevexWrapper.CTVScene_SetTextureFilter(this.pScene, eTexFilter3D);
        }

        /// <summary>
        /// Render and shade modes are forwarded as enums with no checks.
        /// </summary>
        public void SetRenderMode(CONST_TV_RENDERMODE eRenderMode) {
            RalvevexWrapper.CTVScene_SetRenderMode(this.pScene, eRenderMode);
        }

        public void SetShadeMode(CONST_TV_SHADEMODE eShadeMode) {
            RalvevexWrapper.CTVScene_SetShadeMode(this.pScene, eShadeMode);
        }

        /// <summary>
        /// The counters are read from native code on every call; nothing is cached on the managed
        /// side.
        /// </summary>
        public int GetTriangleNumber() {
            return RalvevexWrapper.CTVScene_GetTriangleNumber(this.pScene);
        }

        /// <summary>
        /// Same direct read as GetTriangleNumber, for culled triangles.
        /// </summary>
        public int GetCulledTriangleNumber() {
            return RalvevexWrapper.CTVScene_GetCulledTriangleNumber(this.pScene);
        }

        /// <summary>
        /// Read fresh each call, like the two counters above.
        /// </summary>
        public int GetTrianglesPerSecondCount() {
            return RalvevexWrapper.CTVScene_GetTrianglesPerSecondCount(this.pScene);
        }

        /// <summary>
        /// Passes 1 as the capacity argument, so CreateMiniMesh() sends the same values as
        /// CreateMiniMesh(1).
        /// </summary>
        public TVMiniMesh CreateMiniMesh() {
            TVMiniMesh uRetrieve = null;
            CTVMiniMesh* pNewTMM = RalvevexWrapper.CTVScene_CreateMiniMesh(this.pScene, 1, null);
            if ((pNewTMM == null)) {
                return null;
            }
            uRetrieve = new TVMiniMesh();
            uRetrieve.SetCorePointer(pNewTMM);
            return uRetrieve;
        }

        /// <summary>
        /// iMaxSimultaneousMeshes is forwarded unchecked, so zero or negative values reach native
        /// code as given.
        /// </summary>
        public TVMiniMesh CreateMiniMesh(int iMaxSimultaneousMeshes) {
            TVMiniMesh uRetrieve = null;
            CTVMiniMesh* pNewTMM = RalvevexWrapper.CTVScene_CreateMiniMesh(this.pScene, iMaxSimultaneousMeshes, null);
            if ((pNewTMM == null)) {
                return null;
            }
            uRetrieve = new TVMiniMesh();
            uRetrieve.SetCorePointer(pNewTMM);
            return uRetrieve;
        }

        public TVMiniMesh CreateMiniMesh(int iMaxSimultaneousMeshes, string name) {
            sbyte* cchar;
            TVMiniMesh uRetrieve = null;
            // The name buffer is freed right after the native call, whether or not a mini mesh
            // came back.
            cchar = Module1.ConvertStringToChar(name);
            CTVMiniMesh* pNewTMM = RalvevexWrapper.CTVScene_CreateMiniMesh(this.pScene, iMaxSimultaneousMeshes, cchar);
            if ((cchar != null)) {
                Module1.delete(((cchar)));
                cchar = null;
            }
            if ((pNewTMM == null)) {
                return null;
            }
            uRetrieve = new TVMiniMesh();
            uRetrieve.SetCorePointer(pNewTMM);
            return uRetrieve;
        }

        /// <summary>
        /// Sends a null name, written as the cast (sbyte*)(0), and 0 for the last flag. It
        /// therefore matches the eight-argument overload with a null name and bRotationAtCenter
        /// false.
        /// </summary>
        public TVMesh CreateBillboard(int iTexture, float fPosX, float fPosY, float fPosZ, float fWidth, float fHeight) {
            TVMesh uRetrieve = null;
            CTVMesh* pNewTVM = RalvevexWrapper.CTVScene_CreateBillboard(this.pScene, iTexture, fPosX, fPosY, fPosZ, fWidth, fHeight, ((sbyte*)(0)), 0);
            if ((pNewTVM == null)) {
                return null;
            }
            uRetrieve = new TVMesh();
            uRetrieve.SetCorePointer(pNewTVM);
            return uRetrieve;
        }

        public TVMesh CreateBillboard(int iTexture, float fPosX, float fPosY, float fPosZ, float fWidth, float fHeight, string sBillboardMeshName) {
            sbyte* strCharBill;
            TVMesh uRetrieve = null;
            // The seven-argument form supplies a name but still fixes the last flag at 0 (false).
            strCharBill = Module1.ConvertStringToChar(sBillboardMeshName);
            CTVMesh* pNewTVM = RalvevexWrapper.CTVScene_CreateBillboard(this.pScene, iTexture, fPosX, fPosY, fPosZ, fWidth, fHeight, strCharBill, 0);
            if ((strCharBill != null)) {
                Module1.delete(((strCharBill)));
                strCharBill = null;
            }
            if ((pNewTVM == null)) {
                return null;
            }
            uRetrieve = new TVMesh();
            uRetrieve.SetCorePointer(pNewTVM);
            return uRetrieve;
        }

        public TVMesh CreateBillboard(int iTexture, float fPosX, float fPosY, float fPosZ, float fWidth, float fHeight, string sBillboardMeshName, bool bRotationAtCenter) {
            sbyte* strCharBill;
            TVMesh uRetrieve = null;
            strCharBill = Module1.ConvertStringToChar(sBillboardMeshName);
            // bRotationAtCenter true sends -1. The name buffer is freed right after the call, as
            // in the other overloads.
            CTVMesh* pNewTVM = RalvevexWrapper.CTVScene_CreateBillboard(this.pScene, iTexture, fPosX, fPosY, fPosZ, fWidth, fHeight, strCharBill, (bRotationAtCenter ? -1 : 0));
            if ((strCharBill != null)) {
                Module1.delete(((strCharBill)));
                strCharBill = null;
            }
            if ((pNewTVM == null)) {
                return null;
            }
            uRetrieve = new TVMesh();
            uRetrieve.SetCorePointer(pNewTVM);
            return uRetrieve;
        }

        /// <summary>
        /// Defaults to object type 0 and an OBB test. MousePick(x, y) sends the same arguments as
        /// MousePick(x, y, 0, TV_TESTTYPE_OBB).
        /// </summary>
        public TVCollisionResult MousePick(int iMouseX, int iMouseY) {
            TVCollisionResult uRetrieve = null;
            CTVCollisionResult* pResult = RalvevexWrapper.CTVScene_MousePick(this.pScene, iMouseX, iMouseY, 0, CONST_TV_TESTTYPE.TV_TESTTYPE_OBB);
            // When the native pick returns null, this returns null rather than an empty result
            // object, so callers need a null check before reading the result.
            if ((pResult == null)) {
                return null;
            }
            uRetrieve = new TVCollisionResult();
            uRetrieve.SetCorePointer(pResult);
            return uRetrieve;
        }

        /// <summary>
        /// The object type is chosen by the caller; the test type stays at OBB.
        /// </summary>
        public TVCollisionResult MousePick(int iMouseX, int iMouseY, int eObjectTypeToTest) {
            TVCollisionResult uRetrieve = null;
            CTVCollisionResult* pResult = RalvevexWrapper.CTVScene_MousePick(this.pScene, iMouseX, iMouseY, eObjectTypeToTest, CONST_TV_TESTTYPE.TV_TESTTYPE_OBB);
            if ((pResult == null)) {
                return null;
            }
            uRetrieve = new TVCollisionResult();
            uRetrieve.SetCorePointer(pResult);
            return uRetrieve;
        }

        /// <summary>
        /// Both object type and test type are chosen by the caller; nothing is defaulted.
        /// </summary>
        public TVCollisionResult MousePick(int iMouseX, int iMouseY, int eObjectTypeToTest, CONST_TV_TESTTYPE eObjectTestType) {
            TVCollisionResult uRetrieve = null;
            CTVCollisionResult* pResult = RalvevexWrapper.CTVScene_MousePick(this.pScene, iMouseX, iMouseY, eObjectTypeToTest, eObjectTestType);
            if ((pResult == null)) {
                return null;
            }
            uRetrieve = new TVCollisionResult();
            uRetrieve.SetCorePointer(pResult);
            return uRetrieve;
        }

        /// <summary>
        /// Defaults to depth on (-1), format 0 and a null name. Here the format is a plain int, not
        /// the CONST_TV_RENDERSURFACEFORMAT enum the flat surface methods take.
        /// </summary>
        public TVRenderSurface CreateCubeRenderSurface(int iSize) {
            TVRenderSurface uRetrieve = null;
            CTVRenderSurface* pNewTVRS = RalvevexWrapper.CTVScene_CreateCubeRenderSurface(this.pScene, iSize, -1, 0, ((sbyte*)(0)));
            if ((pNewTVRS == null)) {
                return null;
            }
            uRetrieve = new TVRenderSurface();
            uRetrieve.SetCorePointer(pNewTVRS);
            return uRetrieve;
        }

        public TVRenderSurface CreateCubeRenderSurface(int iSize, bool bUseDepthBuffer) {
            TVRenderSurface uRetrieve = null;
            CTVRenderSurface* pNewTVRS = RalvevexWrapper.CTVScene_CreateCubeRenderSurface(this.pScene, iSize, (bUseDepthBuffer ? -1 : 0), 0, ((sbyte*)(0)));
            if ((pNewTVRS == null)) {
                return null;
            }
            uRetrieve = new TVRenderSurface();
            uRetrieve.SetCorePointer(pNewTVRS);
            return uRetrieve;
        }

        /// <summary>
        /// The int format is forwarded as given, with no mapping to the enum.
        /// </summary>
        public TVRenderSurface CreateCubeRenderSurface(int iSize, bool bUseDepthBuffer, int iFormat) {
            TVRenderSurface uRetrieve = null;
            CTVRenderSurface* pNewTVRS = RalvevexWrapper.CTVScene_CreateCubeRenderSurface(this.pScene, iSize, (bUseDepthBuffer ? -1 : 0), iFormat, ((sbyte*)(0)));
            if ((pNewTVRS == null)) {
                return null;
            }
            uRetrieve = new TVRenderSurface();
            uRetrieve.SetCorePointer(pNewTVRS);
            return uRetrieve;
        }

        public TVRenderSurface CreateCubeRenderSurface(int iSize, bool bUseDepthBuffer, int iFormat, string sName) {
            sbyte* cchar;
            TVRenderSurface uRetrieve = null;
            // The cube surface name is converted, passed and deleted before the result is checked.
            cchar = Module1.ConvertStringToChar(sName);
            CTVRenderSurface* pNewTVRS = RalvevexWrapper.CTVScene_CreateCubeRenderSurface(this.pScene, iSize, (bUseDepthBuffer ? -1 : 0), iFormat, cchar);
            if ((cchar != null)) {
                Module1.delete(((cchar)));
                cchar = null;
            }
            if ((pNewTVRS == null)) {
                return null;
            }
            uRetrieve = new TVRenderSurface();
            uRetrieve.SetCorePointer(pNewTVRS);
            return uRetrieve;
        }

        /// <summary>
        /// Alpha sorting defaults to off (0) here, while RenderAll without a second flag defaults
        /// its update flag to on.
        /// </summary>
        public void RenderAllMeshes() {
            RalvevexWrapper.CTVScene_RenderAllMeshes(this.pScene, 0);
        }

        /// <summary>
        /// bAlphaSort true sends -1.
        /// </summary>
        public void RenderAllMeshes(bool bAlphaSort) {
            RalvevexWrapper.CTVScene_RenderAllMeshes(this.pScene, (bAlphaSort ? -1 : 0));
        }

        /// <summary>
        /// Every overload of RenderAll takes the alpha-sort flag. The update flag defaults to -1
        /// (true).
        /// </summary>
        public void RenderAll(bool bAlphaSort) {
            RalvevexWrapper.CTVScene_RenderAll(this.pScene, (bAlphaSort ? -1 : 0), -1);
        }

        /// <summary>
        /// Both flags are encoded separately; RenderAll(true, false) sends -1 and 0.
        /// </summary>
        public void RenderAll(bool bAlphaSort, bool bUpdateAll) {
            RalvevexWrapper.CTVScene_RenderAll(this.pScene, (bAlphaSort ? -1 : 0), (bUpdateAll ? -1 : 0));
        }

        /// <summary>
        /// Each SetCursor overload adds one trailing argument, and the ones left out are sent as
        /// zeros: hot spot 0, size 0F and hardware flag 0. For example, SetCursor(true, t, 4) sends
        /// -1, t, 4, 0, 0F, 0F, 0.
        /// </summary>
        public void SetCursor(bool bEnable, int iTextureCursor) {
            RalvevexWrapper.CTVScene_SetCursor(this.pScene, (bEnable ? -1 : 0), iTextureCursor, 0, 0, 0F, 0F, 0);
        }

        public void SetCursor(bool bEnable, int iTextureCursor, int iHotSpotX) {
            RalvevexWrapper.CTVScene_SetCursor(this.pScene, (bEnable ? -1 : 0), iTextureCursor, iHotSpotX, 0, 0F, 0F, 0);
        }

        public void SetCursor(bool bEnable, int iTextureCursor, int iHotSpotX, int iHotSpotY) {
            RalvevexWrapper.CTVScene_SetCursor(this.pScene, (bEnable ? -1 : 0), iTextureCursor, iHotSpotX, iHotSpotY, 0F, 0F, 0);
        }

        public void SetCursor(bool bEnable, int iTextureCursor, int iHotSpotX, int iHotSpotY, float fOptionalSizeX) {
            RalvevexWrapper.CTVScene_SetCursor(this.pScene, (bEnable ? -1 : 0), iTextureCursor, iHotSpotX, iHotSpotY, fOptionalSizeX, 0F, 0);
        }

        public void SetCursor(bool bEnable, int iTextureCursor, int iHotSpotX, int iHotSpotY, float fOptionalSizeX, float fOptionalSizeY) {
            RalvevexWrapper.CTVScene_SetCursor(this.pScene, (bEnable ? -1 : 0), iTextureCursor, iHotSpotX, iHotSpotY, fOptionalSizeX, fOptionalSizeY, 0);
        }

        /// <summary>
        /// Only this longest form can set the hardware flag, encoded -1 or 0.
        /// </summary>
        public void SetCursor(bool bEnable, int iTextureCursor, int iHotSpotX, int iHotSpotY, float fOptionalSizeX, float fOptionalSizeY, bool bHardwareCursor) {
            RalvevexWrapper.CTVScene_SetCursor(this.pScene, (bEnable ? -1 : 0), iTextureCursor, iHotSpotX, iHotSpotY, fOptionalSizeX, fOptionalSizeY, (bHardwareCursor ? -1 : 0));
        }

        /// <summary>
        /// Unnamed node: null name pointer. Failure returns null.
        /// </summary>
        public TVNode CreateNode() {
            TVNode uRetrieve = null;
            CTVNode* pNewTVN = RalvevexWrapper.CTVScene_CreateNode(this.pScene, null);
            if ((pNewTVN == null)) {
                return null;
            }
            uRetrieve = new TVNode();
            uRetrieve.SetCorePointer(pNewTVN);
            return uRetrieve;
        }

        public TVNode CreateNode(string sName) {
            sbyte* cchar;
            TVNode uRetrieve = null;
            // The node name buffer exists only across the native call.
            cchar = Module1.ConvertStringToChar(sName);
            CTVNode* pNewTVN = RalvevexWrapper.CTVScene_CreateNode(this.pScene, cchar);
            if ((cchar != null)) {
                Module1.delete(((cchar)));
                cchar = null;
            }
            if ((pNewTVN == null)) {
                return null;
            }
            uRetrieve = new TVNode();
            uRetrieve.SetCorePointer(pNewTVN);
            return uRetrieve;
        }

        /// <summary>
        /// Forwarded with no arguments beyond the scene.
        /// </summary>
        public void FinalizeShadows() {
            RalvevexWrapper.CTVScene_FinalizeShadows(this.pScene);
        }

        /// <summary>
        /// The shadow colour int is passed as is, and bMultiShadow is encoded -1 or 0.
        /// </summary>
        public void SetShadowParameters(int cShadowColor, bool bMultiShadow) {
            RalvevexWrapper.CTVScene_SetShadowParameters(this.pScene, cShadowColor, (bMultiShadow ? -1 : 0));
        }

        /// <summary>
        /// Either input may be null; a null wrapper becomes a null mesh pointer for the native
        /// merge. The compact flag defaults to -1 (true) and the name to null. The two source
        /// wrappers are left unchanged.
        /// </summary>
        public TVMesh MergeMeshes(TVMesh pMesh1, TVMesh pMesh2) {
            TVMesh uRetrieve = null;
            CTVMesh* pMergedMesh;
            CTVMesh* pTVM1 = null;
            if ((pMesh1 != null)) {
                pTVM1 = pMesh1.GetCorePointer();
            }
            CTVMesh* pTVM2 = null;
            if ((pMesh2 != null)) {
                pTVM2 = pMesh2.GetCorePointer();
            }
            // The merged mesh comes back as a new native pointer, which is wrapped in a new
            // TVMesh. It is not stored in either input wrapper.
            pMergedMesh = RalvevexWrapper.CTVScene_MergeMeshes(this.pScene, pTVM1, pTVM2, -1, null);
            if ((pMergedMesh == null)) {
                return null;
            }
            uRetrieve = new TVMesh();
            uRetrieve.SetCorePointer(pMergedMesh);
            return uRetrieve;
        }

        /// <summary>
        /// Same as the two-argument form except that the compact flag is chosen by the caller.
        /// </summary>
        public TVMesh MergeMeshes(TVMesh pMesh1, TVMesh pMesh2, bool bCompactMesh) {
            TVMesh uRetrieve = null;
            CTVMesh* pMergedMesh;
            CTVMesh* pTVM1 = null;
            if ((pMesh1 != null)) {
                pTVM1 = pMesh1.GetCorePointer();
            }
            CTVMesh* pTVM2 = null;
            if ((pMesh2 != null)) {
                pTVM2 = pMesh2.GetCorePointer();
            }
            pMergedMesh = RalvevexWrapper.CTVScene_MergeMeshes(this.pScene, pTVM1, pTVM2, (bCompactMesh ? -1 : 0), null);
            if ((pMergedMesh == null)) {
                return null;
            }
            uRetrieve = new TVMesh();
            uRetrieve.SetCorePointer(pMergedMesh);
            return uRetrieve;
        }

        /// <summary>
        /// Both core pointers are read before the name is converted. The name buffer is freed right
        /// after the native merge and before the result is checked.
        /// </summary>
        public TVMesh MergeMeshes(TVMesh pMesh1, TVMesh pMesh2, bool bCompactMesh, string sNewName) {
            sbyte* cchar;
            TVMesh uRetrieve = null;
            CTVMesh* pMergedMesh;
            CTVMesh* pTVM1 = null;
            if ((pMesh1 != null)) {
                pTVM1 = pMesh1.GetCorePointer();
            }
            CTVMesh* pTVM2 = null;
            if ((pMesh2 != null)) {
                pTVM2 = pMesh2.GetCorePointer();
            }
            cchar = Module1.ConvertStringToChar(sNewName);
            pMergedMesh = RalvevexWrapper.CTVScene_MergeMeshes(this.pScene, pTVM1, pTVM2, (bCompactMesh ? -1 : 0), cchar);
            if ((cchar != null)) {
                Module1.delete(((cchar)));
                cchar = null;
            }
            if ((pMergedMesh == null)) {
                return null;
            }
            uRetrieve = new TVMesh();
            uRetrieve.SetCorePointer(pMergedMesh);
            return uRetrieve;
        }

        /// <summary>
        /// The level is forwarded without range checks.
        /// </summary>
        public void SetMaxAnisotropy(int iAnisotropyLevel) {
            RalvevexWrapper.CTVScene_SetMaxAnisotropy(this.pScene, iAnisotropyLevel);
        }

        /// <summary>
        /// Defaults to bUseMainBufferSize off (0), scale 1F and a null name.
        /// </summary>
        public TVRenderSurface CreateRenderSurfaceEx(int iWidth, int iHeight, CONST_TV_RENDERSURFACEFORMAT eFormat, bool bUseDepth) {
            TVRenderSurface uRetrieve = null;
            CTVRenderSurface* pNewTVRS = RalvevexWrapper.CTVScene_CreateRenderSurfaceEx(this.pScene, iWidth, iHeight, eFormat, (bUseDepth ? -1 : 0), 0, 1F, null);
            if ((pNewTVRS == null)) {
                return null;
            }
            uRetrieve = new TVRenderSurface();
            uRetrieve.SetCorePointer(pNewTVRS);
            return uRetrieve;
        }

        /// <summary>
        /// The main-buffer flag is chosen by the caller; the scale stays at 1F.
        /// </summary>
        public TVRenderSurface CreateRenderSurfaceEx(int iWidth, int iHeight, CONST_TV_RENDERSURFACEFORMAT eFormat, bool bUseDepth, bool bUseMainBufferSize) {
            TVRenderSurface uRetrieve = null;
            CTVRenderSurface* pNewTVRS = RalvevexWrapper.CTVScene_CreateRenderSurfaceEx(this.pScene, iWidth, iHeight, eFormat, (bUseDepth ? -1 : 0), (bUseMainBufferSize ? -1 : 0), 1F, null);
            if ((pNewTVRS == null)) {
                return null;
            }
            uRetrieve = new TVRenderSurface();
            uRetrieve.SetCorePointer(pNewTVRS);
            return uRetrieve;
        }

        /// <summary>
        /// The scale is chosen by the caller and forwarded unchanged, for example 0.5F.
        /// </summary>
        public TVRenderSurface CreateRenderSurfaceEx(int iWidth, int iHeight, CONST_TV_RENDERSURFACEFORMAT eFormat, bool bUseDepth, bool bUseMainBufferSize, float fMainBufferScale) {
            TVRenderSurface uRetrieve = null;
            CTVRenderSurface* pNewTVRS = RalvevexWrapper.CTVScene_CreateRenderSurfaceEx(this.pScene, iWidth, iHeight, eFormat, (bUseDepth ? -1 : 0), (bUseMainBufferSize ? -1 : 0), fMainBufferScale, null);
            if ((pNewTVRS == null)) {
                return null;
            }
            uRetrieve = new TVRenderSurface();
            uRetrieve.SetCorePointer(pNewTVRS);
            return uRetrieve;
        }

        public TVRenderSurface CreateRenderSurfaceEx(int iWidth, int iHeight, CONST_TV_RENDERSURFACEFORMAT eFormat, bool bUseDepth, bool bUseMainBufferSize, float fMainBufferScale, string sName) {
            sbyte* chName;
            TVRenderSurface uRetrieve = null;
            // Converted and freed around the one native call, as in every named factory here.
            chName = Module1.ConvertStringToChar(sName);
            CTVRenderSurface* pNewTVRS = RalvevexWrapper.CTVScene_CreateRenderSurfaceEx(this.pScene, iWidth, iHeight, eFormat, (bUseDepth ? -1 : 0), (bUseMainBufferSize ? -1 : 0), fMainBufferScale, chName);
            if ((chName != null)) {
                Module1.delete(((chName)));
                chName = null;
            }
            if ((pNewTVRS == null)) {
                return null;
            }
            uRetrieve = new TVRenderSurface();
            uRetrieve.SetCorePointer(pNewTVRS);
            return uRetrieve;
        }

        /// <summary>
        /// No name parameter exists for paths; the scene pointer is the only argument.
        /// </summary>
        public TVPath CreatePath() {
            TVPath uRetrieve = null;
            CTVPath* pNewPath = RalvevexWrapper.CTVScene_CreatePath(this.pScene);
            if ((pNewPath == null)) {
                return null;
            }
            uRetrieve = new TVPath();
            uRetrieve.SetCorePointer(pNewPath);
            return uRetrieve;
        }

        /// <summary>
        /// Like CreatePath, this takes only the scene pointer and returns null on failure.
        /// </summary>
        public TVAI CreateAI() {
            TVAI uRetrieve = null;
            CTVAI* pTVAI = RalvevexWrapper.CTVScene_CreateAI(this.pScene);
            if ((pTVAI == null)) {
                return null;
            }
            uRetrieve = new TVAI();
            uRetrieve.SetCorePointer(pTVAI);
            return uRetrieve;
        }

        /// <summary>
        /// Unnamed landscape: null name pointer.
        /// </summary>
        public TVLandscape CreateLandscape() {
            TVLandscape uRetrieve = null;
            CTVLandscape* pTVL = RalvevexWrapper.CTVScene_CreateLandscape(this.pScene, null);
            if ((pTVL == null)) {
                return null;
            }
            uRetrieve = new TVLandscape();
            uRetrieve.SetCorePointer(pTVL);
            return uRetrieve;
        }

        public TVLandscape CreateLandscape(string sName) {
            sbyte* strCharLand;
            TVLandscape uRetrieve = null;
            // The landscape name buffer is deleted before the result is checked, so it is freed on
            // both paths.
            strCharLand = Module1.ConvertStringToChar(sName);
            CTVLandscape* pTVL = RalvevexWrapper.CTVScene_CreateLandscape(this.pScene, strCharLand);
            if ((strCharLand != null)) {
                Module1.delete(((strCharLand)));
                strCharLand = null;
            }
            if ((pTVL == null)) {
                return null;
            }
            uRetrieve = new TVLandscape();
            uRetrieve.SetCorePointer(pTVL);
            return uRetrieve;
        }

        /// <summary>
        /// The export flag defaults to 0 (false). The native boolean result is returned directly.
        /// </summary>
        public bool SaveTVS(int iPackageId) {
            return RalvevexWrapper.CTVScene_SaveTVS(this.pScene, iPackageId, 0);
        }

        /// <summary>
        /// bExportOnlyEnabled true sends -1.
        /// </summary>
        public bool SaveTVS(int iPackageId, bool bExportOnlyEnabled) {
            return RalvevexWrapper.CTVScene_SaveTVS(this.pScene, iPackageId, (bExportOnlyEnabled ? -1 : 0));
        }

        /// <summary>
        /// The package id is forwarded, and the native success result is returned as is.
        /// </summary>
        public bool LoadTVS(int iPackageID) {
            return RalvevexWrapper.CTVScene_LoadTVS(this.pScene, iPackageID);
        }

        /// <summary>
        /// Earlier managed actor wrappers are not touched by this call.
        /// </summary>
        public void DestroyAllActors() {
            RalvevexWrapper.CTVScene_DestroyAllActors(this.pScene);
        }

        /// <summary>
        /// As with the other DestroyAll methods, only the native call runs here.
        /// </summary>
        public void DestroyAllMinimeshes() {
            RalvevexWrapper.CTVScene_DestroyAllMinimeshes(this.pScene);
        }

        public void DestroyAllParticleSystems() {
            RalvevexWrapper.CTVScene_DestroyAllParticleSystems(this.pScene);
        }

        public void DestroyAllLandscapes() {
            RalvevexWrapper.CTVScene_DestroyAllLandscapes(this.pScene);
        }

        /// <summary>
        /// Each channel is encoded on its own, so SetColorWriteEnable(true, false, false, true)
        /// sends -1, 0, 0, -1.
        /// </summary>
        public void SetColorWriteEnable(bool bWriteRed, bool bWriteGreen, bool bWriteBlue, bool bWriteAlpha) {
            RalvevexWrapper.CTVScene_SetColorWriteEnable(this.pScene, (bWriteRed ? -1 : 0), (bWriteGreen ? -1 : 0), (bWriteBlue ? -1 : 0), (bWriteAlpha ? -1 : 0));
        }

        /// <summary>
        /// All four format arguments are passed whatever iNumRenderTargets is, and the name is
        /// null.
        /// </summary>
        public TVRenderSurface CreateMultiRenderSurface(int iNumRenderTargets, int iWidth, int iHeight, bool bUseDepth, bool bUseMainBufferSize, float fMainBufferScale, CONST_TV_RENDERSURFACEFORMAT iFormat1, CONST_TV_RENDERSURFACEFORMAT iFormat2, CONST_TV_RENDERSURFACEFORMAT iFormat3, CONST_TV_RENDERSURFACEFORMAT iFormat4) {
            TVRenderSurface uRetrieve = null;
            CTVRenderSurface* pNewTVRS = RalvevexWrapper.CTVScene_CreateMultiRenderSurface(this.pScene, iNumRenderTargets, iWidth, iHeight, (bUseDepth ? -1 : 0), (bUseMainBufferSize ? -1 : 0), fMainBufferScale, iFormat1, iFormat2, iFormat3, iFormat4, null);
            if ((pNewTVRS == null)) {
                return null;
            }
            uRetrieve = new TVRenderSurface();
            uRetrieve.SetCorePointer(pNewTVRS);
            return uRetrieve;
        }

        public TVRenderSurface CreateMultiRenderSurface(int iNumRenderTargets, int iWidth, int iHeight, bool bUseDepth, bool bUseMainBufferSize, float fMainBufferScale, CONST_TV_RENDERSURFACEFORMAT iFormat1, CONST_TV_RENDERSURFACEFORMAT iFormat2, CONST_TV_RENDERSURFACEFORMAT iFormat3, CONST_TV_RENDERSURFACEFORMAT iFormat4, string sName) {
            sbyte* cchar;
            TVRenderSurface uRetrieve = null;
            // The name buffer lives only across the native call, as in the other named factories.
            cchar = Module1.ConvertStringToChar(sName);
            CTVRenderSurface* pNewTVRS = RalvevexWrapper.CTVScene_CreateMultiRenderSurface(this.pScene, iNumRenderTargets, iWidth, iHeight, (bUseDepth ? -1 : 0), (bUseMainBufferSize ? -1 : 0), fMainBufferScale, iFormat1, iFormat2, iFormat3, iFormat4, cchar);
            if ((cchar != null)) {
                Module1.delete(((cchar)));
                cchar = null;
            }
            if ((pNewTVRS == null)) {
                return null;
            }
            uRetrieve = new TVRenderSurface();
            uRetrieve.SetCorePointer(pNewTVRS);
            return uRetrieve;
        }

        /// <summary>
        /// The update flag defaults to -1 (true), the opposite of RenderAllMeshes, whose default
        /// flag is 0.
        /// </summary>
        public void RenderAllActors() {
            RalvevexWrapper.CTVScene_RenderAllActors(this.pScene, -1);
        }

        public void RenderAllActors(bool bUpdateActors) {
            RalvevexWrapper.CTVScene_RenderAllActors(this.pScene, (bUpdateActors ? -1 : 0));
        }

        /// <summary>
        /// The update flag defaults to -1 (true).
        /// </summary>
        public void RenderAllParticleSystems() {
            RalvevexWrapper.CTVScene_RenderAllParticleSystems(this.pScene, -1);
        }

        public void RenderAllParticleSystems(bool bUpdateParticles) {
            RalvevexWrapper.CTVScene_RenderAllParticleSystems(this.pScene, (bUpdateParticles ? -1 : 0));
        }

        /// <summary>
        /// The ratio is forwarded unchanged.
        /// </summary>
        public void SetMousePickRangeLimit(float fFarplaneRatio) {
            RalvevexWrapper.CTVScene_SetMousePickRangeLimit(this.pScene, fFarplaneRatio);
        }

        /// <summary>
        /// Forwarded with only the scene pointer.
        /// </summary>
        public void RenderAllLandscapes() {
            RalvevexWrapper.CTVScene_RenderAllLandscapes(this.pScene);
        }

        public void RenderAllMiniMeshes() {
            RalvevexWrapper.CTVScene_RenderAllMiniMeshes(this.pScene);
        }

        /// <summary>
        /// Frees the held scene and then nulls the field. A second call, or a second Dispose, finds
        /// null and does nothing.
        /// </summary>
        private void ReleaseCore() {
            if ((this.pScene != null)) {
                HandleRef ptr = new HandleRef(this, ((IntPtr)(this.pScene)));
                RalvevexWrapper.DeallocateMemory(ptr.Handle, 1u);
            }
            // Nulling after the free keeps GetCorePointer from returning an address that has
            // already been released.
            this.pScene = null;
        }

        /// <summary>
        /// Only the bDisposing path releases the native scene. With bDisposing false the method
        /// returns without touching pScene.
        /// </summary>
        protected virtual void Dispose(bool bDisposing) {
            if (bDisposing) {
                ReleaseCore();
                return;
            }
        }

        /// <summary>
        /// Releases through Dispose(true), then calls GC.SuppressFinalize. After the first call,
        /// repeated calls do nothing, because ReleaseCore has already nulled the pointer.
        /// </summary>
        public void Dispose() {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
