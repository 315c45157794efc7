namespace Zennetia.UI
{
  /// <summary>
  /// Some widgets/layouts have different behaviour depending on
  /// whether the display is wide, high, or square. These enums
  /// reflect that.
  /// </summary>
  public enum ContainerShape
  {
    /// <summary>
    /// The container is at least as wide as it is high
    /// </summary>
    Wide,
    /// <summary>
    /// The container is strictly higher than it is wide
    /// </summary>
    High,
    /// <summary>
    /// The container is square... O_O
    /// </summary>
    Square
  }
}
