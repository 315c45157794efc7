namespace Zennetia.SyraLor.Routing
{
  /// <summary>
  /// Called every so often by the route calculation to provide 
  /// feedback to the user.
  /// </summary>
  ///   <param name="complete">As a ratio (0.0-1.0) of how much
  /// of the overall task has been completed.</param>
  /// <param name="doing">What the routing system is currently doing.</param>
  public delegate void RouteProgress(double complete, string doing);
}
