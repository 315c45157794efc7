/*
 * Value kinds for transactional data fields, with Unknown at 0.
 */
using System;

namespace Zennetia.SyraLor.Transactional
{
  public enum DataType
  {
    Unknown,
    String,
    Time,
    Integer,
    Polygon,
    LatLon,
    Text
  };
}
