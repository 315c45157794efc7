/*
 * A stop node tied to a RouteStop when it is an end point or waypoint, and that stop then supplies
 * the directions address. Otherwise the base value, null, is used.
 */
using Zennetia.SyraLor.Internal;
using Support;

namespace Zennetia.SyraLor.Routing
{
	[Unobfuscated]
	internal class StopIntersection : VirtualIntersection2
	{
		internal StopIntersection()
		{}

		public RouteStop EndPoint;

		public override bool IsEndPoint
		{
			get
			{
				return EndPoint != null;
			}
		}

		public override Address DirectionsGenerationAddress
		{
			get
			{
				if(IsEndPoint)
				{
					return EndPoint.DirectionsGenerationAddress;
				}
				return base.DirectionsGenerationAddress;
			}
		}
	}
}
