using System;
using System.Windows.Forms;
using System.Drawing;

namespace Zennetia.SyraLor.ShapeUI.State {
  /// <summary>
  /// An object representing the 'mode' the shapes handler is in.
  /// </summary>
  public interface IState {
    /// <summary>
    /// Called on entry to the state.
    /// </summary>
    void Begin();
    /// <summary>
    /// Called on exit from a state.
    /// </summary>
    void End();
    /// <summary>
    /// Called upon the mouse movement.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">Mouse event args.</param>
    /// <returns>True if the event was handled.</returns>
    bool OnMouseMove(object sender, MouseEventArgs e);
    /// <summary>
    /// Called upon the mouse button's release.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">Mouse event args.</param>
    /// <returns>True if the event was handled.</returns>
    bool OnMouseUp(object sender, MouseEventArgs e);
    /// <summary>
    /// Called upon the mouse button being pressed.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">Mouse event args.</param>
    /// <returns>True if the event was handled.</returns>
    bool OnMouseDown(object sender, MouseEventArgs e);
    /// <summary>
    /// Called upon the mouse button being clicked.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">Mouse event args.</param>
    /// <returns>True if the event was handled.</returns>
    bool OnMouseClick(object sender, MouseEventArgs e);
    /// <summary>
    /// Called upon the mouse leaving the client control.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">Empty EventArgs.</param>
    /// <returns>True if the event was handled.</returns>
    bool OnMouseLeave(object sender, EventArgs e);
    /// <summary>
    /// Render this state to a graphics context. (So the user
    /// can see why they can't click things on a regular map).
    /// </summary>
    /// <param name="graphics">The graphics context.</param>
    /// <param name="rc">The render context to render to (for matrix).</param>
    void Render(Graphics graphics, RenderContext rc);
    /// <summary>
    /// Apply the state's changes.
    /// </summary>
    void Apply();
  }
}
