/*
 * Route calculator that adds DescribeNext, a Completed flag and an IsRouteLegal check to the base
 * calculator and disposal.
 */
using System;
using Zennetia.SyraLor.InternalAPI.Routing;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Routing;
using Zennetia.SyraLor.Navigation;
using Zennetia.SyraLor.Internationalization;
using Zennetia.SyraLor;

namespace Zennetia.SyraLor.Navigation
{
    public interface ILazyRouteCalculator : IRouteCalculator, IDisposable
    {
        bool DescribeNext();
        bool Completed { get; }
        bool IsRouteLegal();
    }
}
