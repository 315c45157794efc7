/*
 * Registers managed metric callbacks with the native syralor library. The static constructor loads
 * the native library and then binds the four delegate fields to their exported entry points. Each
 * setter first rethrows any recorded library load error. It then calls its bound native function,
 * passing the managed callback as a function pointer. Finally it hands the returned error code and
 * message pointer to NativeErrorChecker.Check.
 */
using System;
using System.Runtime.InteropServices;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Internal;

namespace Support
{
  internal class NativeCallbacks
  {
    /// <summary>
    /// Bound at type initialization from the named Cdecl export, not by an initializer; the other
    /// three fields follow the same pattern.
    /// </summary>
    [DelegateImport("syralor", EntryPoint = "_interop_SetCounterIncrementCallback", CallingConvention = CallingConvention.Cdecl)]
    static CounterIncrementCallbackDelegate s_setCounterIncrementCallback;

    [DelegateImport("syralor", EntryPoint = "_interop_SetCounterDecrementCallback", CallingConvention = CallingConvention.Cdecl)]
    static CounterDecrementCallbackDelegate s_setCounterDecrementCallback;

    [DelegateImport("syralor", EntryPoint = "_interop_SetTimerCallback", CallingConvention = CallingConvention.Cdecl)]
    static TimerCallbackDelegate s_setTimerCallback;

    [DelegateImport("syralor", EntryPoint = "_interop_SetGaugeCallback", CallingConvention = CallingConvention.Cdecl)]
    static GaugeCallbackDelegate s_setGaugeCallback;

    static NativeCallbacks()
    {
      // Loading must come first, because BindDelegateImports resolves each field's entry point in
      // the loaded library.
      NativeBindings.EnsureLoaded();
      DelegateImportAttribute.BindDelegateImports(typeof(NativeCallbacks));
    }

    internal static void SetCounterIncrementCallback(MetricsHub.CountHandler callback)
    {
      // When loading failed, every call rethrows the recorded exception instead of invoking native
      // code that may be unbound.
      if (Zennetia.SyraLor.Settings.LoadError != null)
      {
        throw Zennetia.SyraLor.Settings.LoadError;
      }

      GBError error;
      IntPtr errorMessage;
      s_setCounterIncrementCallback(callback, out error, out errorMessage);
      // Failure comes back only through the two out values, so this check has to follow each
      // native call.
      NativeErrorChecker.Check(error, errorMessage);
    }

    internal static void SetCounterDecrementCallback(MetricsHub.CountHandler callback)
    {
      if (Zennetia.SyraLor.Settings.LoadError != null)
      {
        throw Zennetia.SyraLor.Settings.LoadError;
      }

      GBError error;
      IntPtr errorMessage;
      s_setCounterDecrementCallback(callback, out error, out errorMessage);
      NativeErrorChecker.Check(error, errorMessage);
    }

    internal static void SetTimerCallback(MetricsHub.ValueHandler callback)
    {
      if (Zennetia.SyraLor.Settings.LoadError != null)
      {
        throw Zennetia.SyraLor.Settings.LoadError;
      }

      GBError error;
      IntPtr errorMessage;
      s_setTimerCallback(callback, out error, out errorMessage);
      NativeErrorChecker.Check(error, errorMessage);
    }

    internal static void SetGaugeCallback(MetricsHub.ValueHandler callback)
    {
      if (Zennetia.SyraLor.Settings.LoadError != null)
      {
        throw Zennetia.SyraLor.Settings.LoadError;
      }

      GBError error;
      IntPtr errorMessage;
      s_setGaugeCallback(callback, out error, out errorMessage);
      NativeErrorChecker.Check(error, errorMessage);
    }

    /// <summary>
    /// The callback crosses as a raw function pointer. If the native side keeps it, the managed
    /// delegate must stay referenced by its owner, because the pointer alone does not keep it
    /// alive.
    /// </summary>
    delegate void GaugeCallbackDelegate([MarshalHint(UnmanagedType.FunctionPtr)] MetricsHub.ValueHandler callback, out GBError delegateError, out IntPtr delegateErrorMessage);

    delegate void CounterDecrementCallbackDelegate([MarshalHint(UnmanagedType.FunctionPtr)] MetricsHub.CountHandler callback, out GBError delegateError, out IntPtr delegateErrorMessage);

    delegate void CounterIncrementCallbackDelegate([MarshalHint(UnmanagedType.FunctionPtr)] MetricsHub.CountHandler callback, out GBError delegateError, out IntPtr delegateErrorMessage);

    delegate void TimerCallbackDelegate([MarshalHint(UnmanagedType.FunctionPtr)] MetricsHub.ValueHandler callback, out GBError delegateError, out IntPtr delegateErrorMessage);
  }
}
