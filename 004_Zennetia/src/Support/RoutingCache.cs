/*
 * Keeps routing strategies and vehicle specs under a Guid for a limited lifetime. Three
 * dictionaries share the same keys, and Store, Lookup and ClearAll keep them in step.
 */
using System;
using System.Collections.Generic;
using Zennetia.SyraLor.Routing;
namespace Support {
	class RoutingCache {
		public TimeSpan Lifetime = new TimeSpan(24, 0, 0);
		Dictionary<Guid, RoutingStrategy> strategies = 
			new Dictionary<Guid, RoutingStrategy>();
		Dictionary<Guid, VehicleSpec> vehicleSpecs = 
			new Dictionary<Guid, VehicleSpec>();
		Dictionary<Guid, DateTime> storedTimes = 
			new Dictionary<Guid, DateTime>();
		public void ClearAll()
		{
			strategies.Clear();
			vehicleSpecs.Clear();
			storedTimes.Clear();
		}
		public void Store(Guid id, 
			RoutingStrategy strategy, VehicleSpec vehicleSpec) {
			strategies[id] = strategy;
			vehicleSpecs[id] = vehicleSpec;
			storedTimes[id] = DateTime.UtcNow;
		}
		public void Lookup(Guid id, 
			Action<RoutingStrategy, VehicleSpec> onFound, Action onMissing) {
			var found = storedTimes.ContainsKey(id);
			// An entry stored at time T with the default 24-hour lifetime counts as expired from T
			// plus 24 hours onward; an id that was never stored also counts as expired.
			var expired = found ? DateTime.UtcNow >= storedTimes[id] + Lifetime : true;
			var valid = found && !expired;
			if (valid) {
				onFound(strategies[id], 
					vehicleSpecs[id]);
			} else {
				// Expired entries are dropped from all three dictionaries before onMissing runs,
				// so a later Lookup sees them as absent.
				if (found) {
					storedTimes.Remove(id);
					strategies.Remove(id);
					vehicleSpecs.Remove(id);
				}
				onMissing();
			}
		}
	}
}
