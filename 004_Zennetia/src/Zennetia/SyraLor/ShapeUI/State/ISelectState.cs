namespace Zennetia.SyraLor.ShapeUI.State {
  /// <summary>
  /// IState for a state that has a selection.
  /// </summary>
  public interface ISelectState : IState {
    /// <summary>
    /// The currently selected ShapeEntity.
    /// </summary>
    ShapeEntity Selection { get; }
  }
}
