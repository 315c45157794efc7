namespace Zennetia.SyraLor.Routing.ReachableArea {
  /// <summary>
  /// Called every so often by the reachable area calculation to provide feedback to the user.
  /// </summary>
  /// <param name="percentComplete">Percentage complete (0-100).</param>
  public delegate void ReachableAreaProgress(int percentComplete);
}
