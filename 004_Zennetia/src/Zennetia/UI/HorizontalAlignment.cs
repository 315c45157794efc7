namespace Zennetia.UI
{
  /// <summary>
  /// Specifies how a widget will stretch itself
  /// horizontally when it is larger than its
  /// preferred size.
  /// </summary>
  public enum HorizontalAlignment
  {
    /// <summary>
    /// Stretch the widget to fit the container
    /// </summary>
    Stretch,
    /// <summary>
    /// Stretch the widget left to fit the container
    /// </summary>
    Left,
    /// <summary>
    /// Center the widget in the container
    /// </summary>
    Center,
    /// <summary>
    /// Stretch the widget right to fit the container
    /// </summary>
    Right
  };
}
