namespace Zennetia.UI
{
  /// <summary>
  /// Specifies how children are stretched when placed in a vertical container.
  /// </summary>
  public enum VerticalAlignment
  {
    /// <summary>
    /// Child is stretched to fit the container bounds.
    /// </summary>
    Stretch,
    /// <summary>
    /// Child is stretched from the top to fit the container bounds.
    /// </summary>
    Top,
    /// <summary>
    /// Child is centered in the container bounds.
    /// </summary>
    Center,
    /// <summary>
    /// Child is stretched from the bottom to fit the container bounds.
    /// </summary>
    Bottom
  }
}
