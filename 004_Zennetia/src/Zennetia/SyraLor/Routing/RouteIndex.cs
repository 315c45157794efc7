using Zennetia.SyraLor;

namespace Zennetia.SyraLor.Routing
{
  /// <summary>
  /// Not an exhaustive list of links in the routing that provides a
  /// guideline about where more preferred routes are
  /// </summary>
  public enum RouteIndex
  {
    /// <summary>
    /// The trailing doc comments attach to the following member, not the one on their line.
    /// </summary>
    Surface = 0,///<summary>Surface streets.</summary> 
    Arterial = 1,/// <summary>Major roads/Arterial streets.</summary>
    Secondaries = 2,/// <summary>Minor roads/Secondary streets.</summary>
    Highways = 3,/// <summary>Major Highways/Freeway etc.</summary>
    All = 4/// <summary>All streets.</summary>
  }
}
