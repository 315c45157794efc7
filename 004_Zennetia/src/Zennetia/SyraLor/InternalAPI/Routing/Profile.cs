/*
 * Static test helpers that each open a CalculationDispatcher to the given server and port and
 * execute one profile request. The request's callback writes its result into captured locals, and
 * those locals are what the helper returns.
 */
using System;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Routing;
using Support;

namespace Zennetia.SyraLor.InternalAPI.Routing
{
	/// <summary>
	/// Internal API for unit testing server impl
	/// </summary>
	public class Profile
	{
		/// <summary>
		/// RequestProfileId
		/// </summary>
		public static Guid RequestProfileId(string serverName, int port, Country country,
			RoutingStrategy strategy, VehicleSpec vehicleSpec, ushort[] customRoutingAccessKeys)
		{
			CalculationDispatcher request = new CalculationDispatcher(serverName, port);
			// This stays Guid.Empty if the callback has not run by the time Execute returns.
			Guid actual = new Guid();
			request.Execute(
				new ProfileRequestMessage(country, strategy, vehicleSpec, (profileId) =>
					{
						actual = profileId;
					}));
			return actual;
		}

		/// <summary>
		/// RequestProfileForId
		/// </summary>
		public static void RequestProfileForId(string serverName, int port, Guid profileId,
			out RoutingStrategy strategy, out VehicleSpec vehicleSpec)
		{
			RoutingStrategy sStrategy = null;
			// This is nullable, so .Value below throws InvalidOperationException if the callback
			// never assigned it. The strategy stays null in that case.
			VehicleSpec? sVehicleSpec = null;
			Action<RoutingStrategy, VehicleSpec> info = new Action<RoutingStrategy, VehicleSpec>(
				delegate(RoutingStrategy strat, VehicleSpec vs)
				{
					sStrategy = strat;
					sVehicleSpec = vs;
				}
			);
			CalculationDispatcher caller = new CalculationDispatcher(serverName, port);
			caller.Execute(new ProfileManifestRequest(profileId, info));

			strategy = sStrategy;
			vehicleSpec = sVehicleSpec.Value;
		}
	}
}
