namespace Zennetia.SyraLor.Routing
{
  //! \brief Where does the speed limit come from?
  [Zennetia.SyraLor.Internal.MakeNativeEnum("speed_limit_source.h", "SpeedLimitSource")]
  public enum SpeedLimitSource
  {
    /// <summary>
    /// Values are ASCII character codes so they match a single-byte native field: 'E' is 69, 'N' is
    /// 78, 'Y' is 89.
    /// </summary>
    Estimated = (byte)('E'),
    None = (byte)('N'),
    Posted = (byte)('Y')
  };
}
