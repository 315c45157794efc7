/*
 * Callback that takes no arguments and returns nothing, so a handler must capture any state it
 * needs.
 */
namespace Zennetia.UI
{
  public delegate void Clicker();
}
