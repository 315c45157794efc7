namespace Zennetia.SyraLor.Routing
{
  /// <summary>
  /// Interface for handling async direction events.
  /// </summary>
  public interface IAsyncDirectionsHandler
  {
    /// <summary>
    /// Called when the first part of the directions have been output (1 or more points).
    /// </summary>
    /// <param name="args"></param>
    void OnDirectionsAppended(AsyncDirectionsEventArgs args);
    /// <summary>
    /// Called every so often to make uninterupted sections of the directions "concrete".
    /// </summary>
    /// <param name="args"></param>
    void OnDirectionsCommitted(AsyncDirectionsEventArgs args);
    /// <summary>
    /// If an error occurs after the directions have been partially generated, this is called to clear the uncommitted part of the calculation.
    /// </summary>
    /// <param name="args"></param>
    void OnDirectionsClearUncommitted(AsyncDirectionsEventArgs args);
    /// <summary>
    /// Sent when directions are completed, OnDirectionsAppended is guaranteed to have been called first (except in the case of an error).
    /// </summary>
    /// <param name="args"></param>
    void OnDirectionsCompleted(AsyncDirectionsEventArgs args);
  }
}
