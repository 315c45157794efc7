/*
 * Sends a ProfileRequest to /profile carrying a vehicle spec, a routing strategy and stops for a
 * country, and supports XML replies only. ToXml writes a version-1.0 ProfileRequest element
 * holding the vehicle, the strategy and the stops. ParseResponse takes the profileId attribute of
 * a ProfileResponse element and hands it to the callback as a Guid. Binary and JSON replies throw
 * NotSupportedException.
 */
using System;
using System.Xml;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Routing;

namespace Support
{
	class ProfileRequestMessage : ApiRequest
	{
		private Country country;
		private RoutingStrategy routingStrategy;
		private VehicleSpec vehicleSpec;
		private Action<Guid> profileCallback;

		public ProfileRequestMessage(Country acCountry, RoutingStrategy crRoutingStrategy, VehicleSpec pcVehicleSpec, Action<Guid> callback)
			: base(null)
		{
			country = acCountry;
			routingStrategy = crRoutingStrategy;
			vehicleSpec = pcVehicleSpec;
			profileCallback = callback;
		}

		#region implemented abstract members of ApiRequest

		public override int TimeoutMilliseconds
		{
			// 4000 milliseconds, a four-second timeout.
			get { return 4000; }
		}
		public override string RelativePath
		{
			get { return "/profile"; }
		}
		internal override XmlElement ToXml (XmlDocument document)
		{
			var root = document.CreateElement("ProfileRequest");
			root.SetAttribute("version", "1.0");
			vehicleSpec.ToXml(root);
			routingStrategy.ToXml(root);
			StopsEncoder.WriteStops(root, country);
			return root;
		}
		internal override void ParseResponse (XmlElement response)
		{
			// Any other root element is treated as an error reply, and ChErrorDecoder.ParseError
			// builds the exception that is thrown.
			if (response.Name != "ProfileResponse")
				throw ChErrorDecoder.ParseError(response);

			var id = response.GetAttribute("profileId");
			// The callback runs only after the id parses as a Guid, so a malformed id throws
			// before the callback is called.
			profileCallback(new Guid(id));
		}
		internal override void ReadBinaryResponse (ResultReader reader)
		{
			throw new NotSupportedException();
		}
		internal override void ReadJsonResponse (JsonDocument response)
		{
			throw new NotSupportedException();
		}

		#endregion
	}
}
