/*
 * Timer callback taking one untyped state object.
 */
using System;

namespace LanraVia.Helper
{
    public delegate void TimerCallback(Object state);
}
