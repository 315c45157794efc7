/*
 * Roundabout turn sense. Each value is a distinct bit, from 0x01 to 0x08.
 */
namespace Zennetia.SyraLor.Routing
{
  public enum RoundAboutTurnDirection
  {
    Left = 0x01,
    Right = 0x02,
    None = 0x04,
    UTurn = 0x08
  }
}
