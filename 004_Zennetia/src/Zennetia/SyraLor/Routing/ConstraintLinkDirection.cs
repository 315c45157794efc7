using System;

namespace Zennetia.SyraLor.Routing
{
  /// <summary>
  /// Bitwise flags indicating which links a constraint should act on.
  /// </summary>
  [Flags()]
  public enum ConstraintLinkDirection
  {
    /// <summary>
    /// Constraint should act on links entering a given intersection.
    /// </summary>
    ToReference = 0x1,

    /// <summary>
    /// Constraint should act on links exiting a given intersection.
    /// </summary>
    FromReference = 0x2,

    /// <summary>
    /// Constraint should act on links entering and exiting a given intersection.
    /// </summary>
    Both = ToReference | FromReference
  }
}
