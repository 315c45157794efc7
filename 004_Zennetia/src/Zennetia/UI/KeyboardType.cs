/*
 * Keyboard input modes, valued 0 to 2: Alpha, AlphaNumeric and Numeric.
 */
namespace Zennetia.UI
{
  public enum KeyboardType { Alpha, AlphaNumeric, Numeric }
}
