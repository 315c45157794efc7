/*
 * Declares delegates for a parameterless callback, traffic link infos passed as a native pointer
 * with a count, and a time-constraint check.
 */
using Zennetia.SyraLor;

namespace Support
{
	internal delegate void VoidCallback();

	[NativeType("TrafficInfoFunc")]
	internal delegate void TrafficInfoCallback(System.IntPtr linkInfos, int numLinkInfos);

	internal delegate int TimeConstraintCallback(LatLon constraintStart, LatLon constraintEnd, ulong linkId, ulong time, TimeZone timezone);
}
