namespace Elrora.Licensing
{
  /// <summary>
  /// Order sets the implicit values 0 to 6, so appending keeps earlier values stable while
  /// inserting shifts them.
  /// </summary>
  internal enum CustomFieldType
  {
    /// <summary>
    /// Displays a single textbox control.
    /// </summary>
    Text,

    /// <summary>
    /// Displays a multi-line textbox control.
    /// </summary>
    MultiLine,

    /// <summary>
    /// Displays a checkbox control.
    /// </summary>
    Checkbox,

    /// <summary>
    /// Displays a control of type specified by the control type field.
    /// </summary>
    Custom,

    /// <summary>
    /// Displays a text label.
    /// </summary>
    Header,

    /// <summary>
    /// Displays a multi-line textbox control with a larger font and two additional lines under the control.
    /// </summary>
    Address,

    /// <summary>
    /// Displays a single textbox control with a password character.
    /// </summary>
    Password,
  }
}
