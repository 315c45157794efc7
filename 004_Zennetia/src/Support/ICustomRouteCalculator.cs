/*
 * Declares a cancellable row calculator that takes routing access keys and fills a matrix for an
 * array of route stops.
 */
using Zennetia.SyraLor;
using Zennetia.SyraLor.InternalAPI.Routing;

namespace Support
{
	interface ICustomRouteCalculator : IRowCalculator, ICancellable
	{
		string[] CustomRoutingAccessKeys { get; set; }

		void CalculateMatrix(RouteStop[] stops, uint maxOriginsToBeAdded, uint maxDestinationsToBeAdded, uint optionalAdditionalReservedWorkBytes);
	}
}
