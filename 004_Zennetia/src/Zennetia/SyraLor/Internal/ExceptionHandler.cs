/*
 * Delegate type for a callback that receives an exception to deal with.
 */
using System;

namespace Zennetia.SyraLor.Internal
{
    public delegate void ExceptionHandler(Exception ex);
}
