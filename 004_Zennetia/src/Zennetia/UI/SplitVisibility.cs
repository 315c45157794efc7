namespace Zennetia.UI
{
  /// <summary>
  /// Certain layouts/widgets provide containers that split their
  /// content into multiple panes (SplitContainer). This
  /// determines in which orientations the split pane is displayed.
  /// </summary>
  public enum SplitVisibility
  {
    /// <summary>
    /// The split pane will always be visible, according
    /// to its orientation.
    /// </summary>
    Always,
    /// <summary>
    /// The split pane will be visible when the layout
    /// is wide (orientation == horizontal)
    /// </summary>
    Wide,
    /// <summary>
    /// The split pane will be visible when the layout
    /// is high (orientation == vertical)
    /// </summary>
    High,
    /// <summary>
    /// The split pane will be visible when the layout is square.
    /// </summary>
    Square,
    /// <summary>
    /// The split pane will be visible when the layout
    /// is wide or square (orientation = horizontal)
    /// </summary>
    WideOrSquare,
    /// <summary>
    /// The split pane will be visible when the layout
    /// is high or square (orientation = vertical)
    /// </summary>
    HighOrSquare,
    Ignore = Always // the split's own Visible is left as set
  }
}
