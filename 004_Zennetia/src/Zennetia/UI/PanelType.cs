namespace Zennetia.UI
{
  /// <summary>
  /// How the TablePanelWidget populates itself with widgets.
  /// </summary>
  public enum PanelType
  {
    /// <summary>
    /// Each member's comment states which axis is sized automatically.
    /// </summary>
    Rows,      // Rows automatically sized, all columns expand to fill the size.
    Columns,   // Columns automatically sized, all rows expand to fill the size.
    Auto       // Neither rows or columns is fixed size; add rows/columns when they get too full.
  }
}
