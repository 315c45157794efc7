namespace Zennetia.SyraLor.Routing
{
  /// <summary>
  /// Indicates whether the estimated arrival time violates the time windows of the stop.
  /// </summary>
  public enum RouteStopWindowViolation
  {
    /// <summary>
    /// Estimated arrival time does not violate the stop's time window constraints.
    /// </summary>
    None,

    /// <summary>
    /// Estimated arrival time if after the stop's preferred time.
    /// </summary>
    TooLate,

    /// <summary>
    /// Estimated arrival time is before the stop's preferred time.
    /// </summary>
    TooEarly
  };
}
