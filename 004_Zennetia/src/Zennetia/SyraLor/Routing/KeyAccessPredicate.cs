/*
 * Answers whether key access holds for a link between two constraint points at a given time and
 * zone.
 */
using System;

namespace Zennetia.SyraLor.Routing
{
  public delegate bool KeyAccessPredicate(LatLon constraintStart, LatLon constraintEnd, ulong linkId, DateTime time, TimeZone timezone);
}
