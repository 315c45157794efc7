namespace Zennetia.UI
{
  /// <summary>
  /// Indicates the pressed status of a button-like widget,
  /// typically for styling purposes.
  /// </summary>
  public enum ControlStyleStatus
  {
    /// <summary>
    /// The control is not pressed
    /// </summary>
    Normal,
    /// <summary>
    /// The control is currently pressed
    /// </summary>
    Pressed,
    None = Normal, Enabled = Normal, Down = Pressed, Highlight = Pressed // names the controls use
  }
}
