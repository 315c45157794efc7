/*
 * Passes the parameters, the radii array and its length to the native link-classification routine.
 */
using System;
using Support;

namespace Zennetia.SyraLor.Internal
{
  public static class LinkClassifier
  {
    public static void Classify(LinkClassifierParams parameters, UInt32[] radii)
    {
      RoutingNativeMethods.ClassifyLinks(parameters, radii.Length, radii);
    }
  }
}
