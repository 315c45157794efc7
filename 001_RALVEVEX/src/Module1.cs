/*
 * Runs start-up and teardown for a module that mixes managed and native code, and provides small
 * helpers that bridge to native engine objects. Initialize raises initializeCount and stores a
 * stage message in a GC handle kept in the LanguageSupport slot. If a later step throws, Cleanup
 * lowers the count again and reports the failure; DomainUnload performs the matching teardown once
 * when the domain unloads. A reference-counted lock object must exist before the two _initatexit
 * methods allocate their exit lists. The remaining helpers zero native vector, color, light and
 * collision structs by byte offset, copy strings between the managed and native heaps, and destroy
 * native engine objects.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Threading;
using System.Diagnostics;

using RALVEVEX;

namespace RALVEVEX {
internal partial class Module1
{
  /// <summary>
  /// uint.MaxValue in __native_dllmain_reason marks that no DllMain call is in progress, so any
  /// other value means the code is running inside one.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsInDllMain()
  {
    return __native_dllmain_reason != uint.MaxValue;
  }
  /// <summary>
  /// 1 is the Windows process-attach reason code, and 0, checked below, is process-detach.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsInProcessAttach()
  {
    return __native_dllmain_reason == 1;
  }
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsInProcessDetach()
  {
    return __native_dllmain_reason == 0;
  }
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsInVcclrit()
  {
    return __native_vcclrit_reason != uint.MaxValue;
  }
  /// <summary>
  /// Managed code counts as safe outside DllMain, or whenever a vcclrit reason is set. Inside
  /// DllMain, only reasons other than attach (1) and detach (0) are safe, so thread-attach (2)
  /// returns true and process-attach returns false.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsSafeForManagedCode()
  {
    if (__native_dllmain_reason == uint.MaxValue)
    {
      return true;
    }
    if (__native_vcclrit_reason != uint.MaxValue)
    {
      return true;
    }
    return !(__native_dllmain_reason == 1 || __native_dllmain_reason == 0);
  }
  /// <summary>
  /// Ignores cookie, has no effect on module state, and always returns 0.
  /// </summary>
  internal unsafe static int DoNothing(void* cookie)
  {
    GC.KeepAlive(int.MaxValue);
    return 0;
  }
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool NeedsInitialization()
  {
    // True when aep() holds and the default domain is not yet initialized, or when aeq() holds,
    // native code is not initialized and the native start-up state is still __uninitialized.
    return (aep() && !defaultDomainInitialized) || (aeq() && !nativeInitialized && __native_startup_state == __enative_startup_state.__uninitialized);
  }
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool NeedsUninitialization()
  {
    return uninitializationNeeded;
  }
  internal static void ResetInitialized()
  {
    initialized = 0;
  }
  internal static void ResetUninitialized()
  {
    uninitialized = 0;
  }
  internal static void ResetIsDefaultDomain()
  {
    isDefaultDomain = false;
  }
  /// <summary>
  /// Each of these four resets one stored progress state to NotStarted and touches no other state.
  /// </summary>
  internal static void ResetProgressState1()
  {
    acp = CrtImplementationDetails.Progress.State.NotStarted;
  }
  internal static void ResetProgressState2()
  {
    ack = CrtImplementationDetails.Progress.State.NotStarted;
  }
  internal static void ResetProgressState3()
  {
    acs = CrtImplementationDetails.Progress.State.NotStarted;
  }
  internal static void ResetProgressState4()
  {
    acf = CrtImplementationDetails.Progress.State.NotStarted;
  }
  /// <summary>
  /// The message is stored in the handle before the work runs, so a failure inside
  /// InitializeDefaultDomain is reported with the text for this stage.
  /// </summary>
  internal unsafe static void InitializeDefaultAppDomain(CrtImplementationDetails.LanguageSupport* support)
  {
    SetHandleTarget((GcRoot*)support, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
    InitializeDefaultDomain();
  }
  /// <summary>
  /// Stores this stage's message before registering, so a failure inside RegisterUnloadHandler is
  /// reported with this text.
  /// </summary>
  [DebuggerStepThrough]
  internal unsafe static void InitializeUninitializer(CrtImplementationDetails.LanguageSupport* support)
  {
    SetHandleTarget((GcRoot*)support, "The C++ module failed to load during registration for the unload events.\n");
    RegisterUnloadHandler(new EventHandler(DomainUnload));
  }
  internal static void UninitializeAppDomain()
  {
    _app_exit_callback();
  }
  /// <summary>
  /// Always runs _exit_callback and clears defaultDomainInitialized and nativeInitialized. Only
  /// when adg is set does it also call _cexit and reset the native start-up state; it then clears
  /// adg, so a repeated call skips that part. The cookie is ignored and the result is always 0.
  /// </summary>
  internal unsafe static int UninitializeDefaultDomain(void* cookie)
  {
    _exit_callback();
    defaultDomainInitialized = false;
    if (adg)
    {
      _cexit();
      __native_startup_state = __enative_startup_state.__uninitialized;
      adg = false;
    }
    nativeInitialized = false;
    return 0;
  }
  /// <summary>
  /// Runs only once start-up has been marked (initialized nonzero). The exchange on uninitialized
  /// lets only the first caller through, even if the unload event fires more than once.
  /// </summary>
  [PrePrepareMethod]
  [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
  internal static void DomainUnload(object source, EventArgs arguments)
  {
    if (initialized != 0 && Interlocked.Exchange(ref uninitialized, 1) == 0)
    {
      // The count is read before the callbacks run, but afk runs only after them, and only for the
      // caller that brought initializeCount to zero.
      bool lastReference = Interlocked.Decrement(ref initializeCount) == 0;
      _app_exit_callback();
      if (lastReference)
      {
        afk();
      }
    }
  }
  /// <summary>
  /// Undoes one Initialize step. Any exception from the teardown goes to
  /// ThrowNestedModuleLoadException together with the original exception, so neither is lost.
  /// </summary>
  [DebuggerStepThrough]
  [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
  internal unsafe static void Cleanup(CrtImplementationDetails.LanguageSupport* support, Exception innerException)
  {
    try
    {
      bool lastReference = Interlocked.Decrement(ref initializeCount) == 0;
      UninitializeAppDomain();
      if (lastReference)
      {
        afk();
      }
    }
    catch (Exception exception)
    {
      // A teardown failure becomes the second argument; a thrown object that is not an Exception
      // passes null there instead.
      ThrowNestedModuleLoadException(innerException, exception);
    }
    catch
    {
      ThrowNestedModuleLoadException(innerException, null);
    }
  }
  /// <summary>
  /// Initialize and Cleanup must be paired through initializeCount: the count goes up once here and
  /// down once in Cleanup or DomainUnload.
  /// </summary>
  [DebuggerStepThrough]
  [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
  internal unsafe static void Initialize(CrtImplementationDetails.LanguageSupport* support)
  {
    // Records whether the count was actually raised, so Cleanup runs only when there is an
    // increment to undo.
    bool incremented = false;
    RuntimeHelpers.PrepareConstrainedRegions();
    try
    {
      SetHandleTarget((GcRoot*)support, "The C++ module failed to load.\n");
      // Because the increment and the flag update sit in a finally block, a thread abort cannot
      // land between them, so the flag always agrees with the count.
      RuntimeHelpers.PrepareConstrainedRegions();
      try
      {
      }
      finally
      {
        Interlocked.Increment(ref initializeCount);
        incremented = true;
      }
      InitializeCore(support);
    }
    catch (Exception exception)
    {
      if (incremented)
      {
        Cleanup(support, exception);
      }
      // Reports the most recent message stored in the handle, so a later stage that set its own
      // text before failing is the one that appears.
      ThrowModuleLoadException(GetHandleTarget((GcRoot*)support), exception);
    }
    catch
    {
      if (incremented)
      {
        Cleanup(support, null);
      }
      ThrowModuleLoadException(GetHandleTarget((GcRoot*)support), null);
    }
  }
  /// <summary>
  /// Must run before Initialize, SetHandleTarget or GetHandleTarget, because those read the handle
  /// that this creates; DestructLanguageSupport is its counterpart.
  /// </summary>
  internal unsafe static CrtImplementationDetails.LanguageSupport* ConstructLanguageSupport(CrtImplementationDetails.LanguageSupport* support)
  {
    CreateHandle((GcRoot*)support);
    return support;
  }
  internal unsafe static void DestructLanguageSupport(CrtImplementationDetails.LanguageSupport* support)
  {
    FreeHandle((GcRoot*)support);
  }
  [DebuggerStepThrough]
  internal unsafe static GcRoot* CreateHandle(GcRoot* slot)
  {
    // Allocates a normal handle with no target; its value is written into the first four bytes of
    // the slot, which later calls read back.
    IntPtr value = (IntPtr)GCHandle.Alloc(null);
    *(int*)slot = (int)value.ToPointer();
    return slot;
  }
  [DebuggerStepThrough]
  internal unsafe static void FreeHandle(GcRoot* slot)
  {
    // Rebuilds the GCHandle from the stored value and frees it, then zeroes the slot so it no
    // longer holds the freed handle.
    nint value = new IntPtr((void*)(*(int*)slot));
    GCHandle handle = (GCHandle)value;
    handle.Free();
    *(int*)slot = 0;
  }
  [DebuggerStepThrough]
  internal unsafe static GcRoot* SetHandleTarget(GcRoot* slot, string t)
  {
    nint value = new IntPtr((void*)(*(int*)slot));
    GCHandle handle = (GCHandle)value;
    // Replaces the target string each time it is called, so only the last message set is kept; the
    // same slot is returned.
    handle.Target = t;
    return slot;
  }
  internal unsafe static string GetHandleTarget(GcRoot* slot)
  {
    nint value = new IntPtr((void*)(*(int*)slot));
    GCHandle handle = (GCHandle)value;
    // Casts the target to string, so a handle with no target yields null.
    return (string)handle.Target;
  }
  /// <summary>
  /// Rebuilds the GCHandle from lockHandle and returns it boxed, or returns null when lockHandle is
  /// null; the ValueType return type is what allows null.
  /// </summary>
  [DebuggerStepThrough]
  internal unsafe static ValueType GetLockHandle()
  {
    if (lockHandle != null)
    {
      nint handlePointer = new IntPtr(lockHandle);
      return GCHandle.FromIntPtr(handlePointer);
    }
    return null;
  }
  [DebuggerStepThrough]
  internal unsafe static void SetLockObject(object value)
  {
    lockHandle = null;
    StoreLockObject(value);
  }
  [DebuggerStepThrough]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsLockInitialized()
  {
    return GetLockObject() != null;
  }
  /// <summary>
  /// The first reference creates a fresh lock object and resets the count to 0 before the
  /// increment, so the count is 1 after the first call and rises by one on each later call.
  /// </summary>
  [DebuggerStepThrough]
  internal unsafe static void AddLockRef()
  {
    if (!IsLockInitialized())
    {
      object value = new object();
      lockHandle = null;
      StoreLockObject(value);
      lockRefCount = 0;
    }
    lockRefCount = lockRefCount + 1;
  }
  [DebuggerStepThrough]
  internal static void RemoveLockRef()
  {
    // When the count reaches 0 the lock object is cleared, so the next AddLockRef creates a new
    // one.
    lockRefCount = lockRefCount - 1;
    if (lockRefCount == 0)
    {
      ClearLockObject();
    }
  }
  [DebuggerStepThrough]
  internal static void EnterLock()
  {
    // Monitor.Enter throws ArgumentNullException if GetLockObject returns null, so call this only
    // while a lock reference is held; TryEnterLock checks first.
    Monitor.Enter(GetLockObject());
  }
  [DebuggerStepThrough]
  internal static void ExitLock()
  {
    Monitor.Exit(GetLockObject());
  }
  [DebuggerStepThrough]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool TryEnterLock()
  {
    // Returns false without locking when no lock object exists; a true result must be matched by
    // an exit.
    bool flag = false;
    if (IsLockInitialized())
    {
      Monitor.Enter(GetLockObject());
      flag = true;
    }
    return flag;
  }
  [DebuggerStepThrough]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool TryExitLock()
  {
    bool flag = false;
    if (IsLockInitialized())
    {
      Monitor.Exit(GetLockObject());
      flag = true;
    }
    return flag;
  }
  [DebuggerStepThrough]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool AcquireLockRef()
  {
    AddLockRef();
    return IsLockInitialized();
  }
  [DebuggerStepThrough]
  internal static void ReleaseLockRef()
  {
    lockRefCount = lockRefCount - 1;
    if (lockRefCount == 0)
    {
      ClearLockObject();
    }
  }
  [DebuggerStepThrough]
  internal unsafe static int _initatexit_m()
  {
    int result = 0;
    if (AcquireLockRef())
    {
      // 128 bytes hold the 32 entries recorded in __exit_list_size_m at 4 bytes each. The end
      // pointer starts equal to the begin pointer, which marks an empty list; the result is 1 only
      // if a lock reference was obtained, otherwise 0.
      IntPtr source = Marshal.AllocHGlobal(128);
      __onexitbegin_m = (delegate*<void>*)_encode_pointer(source.ToPointer());
      __onexitend_m = __onexitbegin_m;
      __exit_list_size_m = 32u;
      result = 1;
    }
    return result;
  }
  [DebuggerStepThrough]
  internal unsafe static int _initatexit_app_domain()
  {
    // Performs the same setup for the app-domain list, but returns 1 whether or not the list was
    // allocated.
    if (AcquireLockRef())
    {
      IntPtr source = Marshal.AllocHGlobal(128);
      __onexitbegin_app_domain = (delegate*<void>*)_encode_pointer(source.ToPointer());
      __onexitend_app_domain = __onexitbegin_app_domain;
      __exit_list_size_app_domain = 32u;
    }
    return 1;
  }
  [DebuggerStepThrough]
  internal static ModuleHandle GetThisModuleHandle()
  {
    return typeof(CrtImplementationDetails.ThisModule).Module.ModuleHandle;
  }
  /// <summary>
  /// Treats the passed value as a metadata method token in this module, keeping its low 32 bits. It
  /// resolves that token to a RuntimeMethodHandle and returns the method's native entry point.
  /// </summary>
  [DebuggerStepThrough]
  internal unsafe static delegate*<void*> ResolveFunctionPointer(delegate*<void*> methodToken)
  {
    ModuleHandle moduleHandle = GetThisModuleHandle();
    RuntimeMethodHandle methodHandle = moduleHandle.ResolveMethodHandle((int)methodToken);
    IntPtr functionPointer = methodHandle.GetFunctionPointer();
    return (delegate*<void*>)functionPointer.ToPointer();
  }
  /// <summary>
  /// Zeroes the three floats at offsets 0, 4 and 8 and returns the same pointer, so calls can be
  /// chained.
  /// </summary>
  internal unsafe static cTV_3DVECTOR* ClearVector(cTV_3DVECTOR* vector)
  {
    *(float*)vector = 0f;
    *(float*)((nint)vector + 4) = 0f;
    *(float*)((nint)vector + 8) = 0f;
    return vector;
  }
  /// <summary>
  /// Zeroes four floats, 16 bytes in total, at offsets 0 through 12.
  /// </summary>
  internal unsafe static cTV_COLOR* ClearColor(cTV_COLOR* color)
  {
    *(float*)color = 0f;
    *(float*)((nint)color + 4) = 0f;
    *(float*)((nint)color + 8) = 0f;
    *(float*)((nint)color + 12) = 0f;
    return color;
  }
  /// <summary>
  /// Converts the string to ANSI in an HGlobal block and copies it into a new block of strlen + 1
  /// bytes, so "abc" takes 4 bytes including the terminator. The HGlobal block is freed and the
  /// caller owns the copy; a null string gives null.
  /// </summary>
  internal unsafe static sbyte* ConvertStringToChar(string str)
  {
    sbyte* result;
    if (str == null)
    {
      result = null;
    }
    else
    {
      IntPtr ansi = Marshal.StringToHGlobalAnsi(str);
      sbyte* source = (sbyte*)ansi.ToPointer();
      if (source == null)
      {
        return null;
      }
      int length = (int)strlen(source) + 1;
      sbyte* copy = (sbyte*)@new((uint)length);
      strcpy(copy, source);
      Marshal.FreeHGlobal((IntPtr)source);
      result = copy;
    }
    return result;
  }
  internal unsafe static char* ConvertStringToCharUnicode(string str)
  {
    char* result;
    if (str == null)
    {
      result = null;
    }
    else
    {
      IntPtr unicode = Marshal.StringToHGlobalUni(str);
      char* source = (char*)unicode.ToPointer();
      if (source == null)
      {
        return null;
      }
      // Counts characters including the terminator, and the size below doubles that to bytes, so
      // "abc" gives 4 characters and 8 bytes.
      int length = (int)wcslen(source) + 1;
      int size;
      if ((uint)length <= 2147483647u)
      {
        size = length * 2;
      }
      else
      {
        size = -1;
      }
      char* copy = (char*)@new((uint)size);
      wcscpy(copy, source);
      Marshal.FreeHGlobal((IntPtr)source);
      result = copy;
    }
    return result;
  }
  /// <summary>
  /// A null pointer and an empty native string both return "", so callers never receive null from
  /// this method.
  /// </summary>
  internal unsafe static string ConvertCharToString(sbyte* strin)
  {
    if (strin == null)
    {
      return "";
    }
    else if (*strin == 0)
    {
      return "";
    }
    else
    {
      return new string(strin);
    }
  }
  /// <summary>
  /// Clears vectors at offsets 0 and 12 and 16-byte colors at 24, 40 and 56, then a vector at 84.
  /// Bytes 72 to 83, and anything after byte 95, are left untouched.
  /// </summary>
  internal unsafe static cTV_LIGHT* ClearLight(cTV_LIGHT* light)
  {
    ClearVector((cTV_3DVECTOR*)light);
    ClearVector((cTV_3DVECTOR*)((nint)light + 12));
    ClearColor((cTV_COLOR*)((nint)light + 24));
    ClearColor((cTV_COLOR*)((nint)light + 40));
    ClearColor((cTV_COLOR*)((nint)light + 56));
    ClearVector((cTV_3DVECTOR*)((nint)light + 84));
    return light;
  }
  /// <summary>
  /// Zeroes only the two vectors at offsets 0 and 12; any later fields keep their values.
  /// </summary>
  internal unsafe static cTV_COLLISIONRESULT* ClearCollisionResult(cTV_COLLISIONRESULT* collision)
  {
    ClearVector((cTV_3DVECTOR*)collision);
    ClearVector((cTV_3DVECTOR*)((nint)collision + 12));
    return collision;
  }
  /// <summary>
  /// Always runs the destructor, and frees the memory only when bit 0 of flags is set. With flags 0
  /// the object is destroyed in place, with 1 it is also freed; the same pointer is returned either
  /// way.
  /// </summary>
  internal unsafe static void* DeleteAI(CTVAI* instance, uint flags)
  {
    DestructAI(instance);
    if ((flags & 1) != 0)
    {
      delete(instance);
    }
    return instance;
  }
  internal unsafe static void* DeleteAtmosphere(CTVAtmosphere* instance, uint flags)
  {
    DestructAtmosphere(instance);
    if ((flags & 1) != 0)
    {
      delete(instance);
    }
    return instance;
  }
  internal unsafe static void* DeleteCamera(CTVCamera* instance, uint flags)
  {
    DestructCamera(instance);
    if ((flags & 1) != 0)
    {
      delete(instance);
    }
    return instance;
  }
  internal unsafe static void* DeleteCameraFactory(CTVCameraFactory* instance, uint flags)
  {
    DestructCameraFactory(instance);
    if ((flags & 1) != 0)
    {
      delete(instance);
    }
    return instance;
  }
  internal unsafe static void* DeleteDeviceInfo(CTVDeviceInfo* instance, uint flags)
  {
    DestructDeviceInfo(instance);
    if ((flags & 1) != 0)
    {
      delete(instance);
    }
    return instance;
  }
  /// <summary>
  /// Follows the same destroy-then-optionally-free rule as DeleteAI, keyed on bit 0 of flags.
  /// </summary>
  internal unsafe static void* DeleteEngine(CTVEngine* instance, uint flags)
  {
    DestructEngine(instance);
    if ((flags & 1) != 0)
    {
      delete(instance);
    }
    return instance;
  }
  internal unsafe static void* DeleteGameController(CTVGameController* instance, uint flags)
  {
    DestructGameController(instance);
    if ((flags & 1) != 0)
    {
      delete(instance);
    }
    return instance;
  }
  internal unsafe static void* DeleteGameControllers(CTVGameControllers* instance, uint flags)
  {
    DestructGameControllers(instance);
    if ((flags & 1) != 0)
    {
      delete(instance);
    }
    return instance;
  }
  internal unsafe static void* DeleteGlobals(CTVGlobals* instance, uint flags)
  {
    DestructGlobals(instance);
    if ((flags & 1) != 0)
    {
      delete(instance);
    }
    return instance;
  }
  internal unsafe static void* DeleteGraphicEffect(CTVGraphicEffect* instance, uint flags)
  {
    DestructGraphicEffect(instance);
    if ((flags & 1) != 0)
    {
      delete(instance);
    }
    return instance;
  }
  internal unsafe static void* DeleteInputEngine(CTVInputEngine* instance, uint flags)
  {
    DestructInputEngine(instance);
    if ((flags & 1) != 0)
    {
      delete(instance);
    }
    return instance;
  }
  /// <summary>
  /// Copies the raw 16-bit value without any float conversion and returns target.
  /// </summary>
  [SpecialName]
  internal unsafe static D3DXFLOAT16* AssignFloat16(D3DXFLOAT16* target, D3DXFLOAT16* source)
  {
    *(ushort*)target = *(ushort*)source;
    return target;
  }
  /// <summary>
  /// Same pattern as DeleteAI: the destructor always runs, and delete only when flags has bit 0
  /// set.
  /// </summary>
  internal unsafe static void* DeleteInternalObjects(CTVInternalObjects* instance, uint flags)
  {
    DestructInternalObjects(instance);
    if ((flags & 1) != 0)
    {
      delete(instance);
    }
    return instance;
  }
  internal unsafe static void* DeleteLandscape(CTVLandscape* instance, uint flags)
  {
    DestructLandscape(instance);
    if ((flags & 1) != 0)
    {
      delete(instance);
    }
    return instance;
  }
  internal unsafe static void* DeleteLightEngine(CTVLightEngine* instance, uint flags)
  {
    DestructLightEngine(instance);
    if ((flags & 1) != 0)
    {
      delete(instance);
    }
    return instance;
  }
  internal unsafe static void* DeleteMaterialFactory(CTVMaterialFactory* instance, uint flags)
  {
    DestructMaterialFactory(instance);
    if ((flags & 1) != 0)
    {
      delete(instance);
    }
    return instance;
  }
  internal unsafe static void* DeleteMathLibrary(CTVMathLibrary* instance, uint flags)
  {
    DestructMathLibrary(instance);
    if ((flags & 1) != 0)
    {
      delete(instance);
    }
    return instance;
  }
  internal unsafe static void* DeleteMiniMesh(CTVMiniMesh* instance, uint flags)
  {
    DestructMiniMesh(instance);
    if ((flags & 1) != 0)
    {
      delete(instance);
    }
    return instance;
  }
  /// <summary>
  /// With flags 0 the node is destroyed but its memory stays allocated, so the returned pointer
  /// still refers to that memory.
  /// </summary>
  internal unsafe static void* DeleteNode(CTVNode* instance, uint flags)
  {
    DestructNode(instance);
    if ((flags & 1) != 0)
    {
      delete(instance);
    }
    return instance;
  }
  internal unsafe static void* DeleteParticleSystem(CTVParticleSystem* instance, uint flags)
  {
    DestructParticleSystem(instance);
    if ((flags & 1) != 0)
    {
      delete(instance);
    }
    return instance;
  }
  internal unsafe static void* DeletePath(CTVPath* instance, uint flags)
  {
    DestructPath(instance);
    if ((flags & 1) != 0)
    {
      delete(instance);
    }
    return instance;
  }
  internal unsafe static void* DeleteRenderSurface(CTVRenderSurface* instance, uint flags)
  {
    DestructRenderSurface(instance);
    if ((flags & 1) != 0)
    {
      delete(instance);
    }
    return instance;
  }
  internal unsafe static void* DeleteScene(CTVScene* instance, uint flags)
  {
    DestructScene(instance);
    if ((flags & 1) != 0)
    {
      delete(instance);
    }
    return instance;
  }
  internal unsafe static void* DeleteScreen2DImmediate(CTVScreen2DImmediate* instance, uint flags)
  {
    DestructScreen2DImmediate(instance);
    if ((flags & 1) != 0)
    {
      delete(instance);
    }
    return instance;
  }
  internal unsafe static void* DeleteScreen2DText(CTVScreen2DText* instance, uint flags)
  {
    DestructScreen2DText(instance);
    if ((flags & 1) != 0)
    {
      delete(instance);
    }
    return instance;
  }
  internal unsafe static void* DeleteShader(CTVShader* instance, uint flags)
  {
    DestructShader(instance);
    if ((flags & 1) != 0)
    {
      delete(instance);
    }
    return instance;
  }
  internal unsafe static void* DeleteTextureFactory(CTVTextureFactory* instance, uint flags)
  {
    DestructTextureFactory(instance);
    if ((flags & 1) != 0)
    {
      delete(instance);
    }
    return instance;
  }
  /// <summary>
  /// Same destroy-then-optionally-free rule; after a call with bit 0 set, the returned pointer
  /// refers to freed memory.
  /// </summary>
  internal unsafe static void* DeleteViewport(CTVViewport* instance, uint flags)
  {
    DestructViewport(instance);
    if ((flags & 1) != 0)
    {
      delete(instance);
    }
    return instance;
  }
}
}
