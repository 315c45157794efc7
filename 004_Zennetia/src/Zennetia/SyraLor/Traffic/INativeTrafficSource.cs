/*
 * Disposable traffic source that exposes a pointer to its unmanaged counterpart.
 */
using System;
namespace Zennetia.SyraLor.Traffic {
   [Zennetia.SyraLor.Internal.Unobfuscated]
   interface INativeTrafficSource : IDisposable, IGenericTrafficSource {
      IntPtr UnmanagedSource { get; }
   }
}
