/*
 * Builds a departure instruction from a departure event. It walks back through earlier driving
 * events to the nearest arrive-or-depart stop to name the origin, falling back to the
 * intersection's address or a reverse geocode. It then decides whether the target street is worth
 * naming. The results live in serialized properties, and XmlDirectionId chooses the instruction id
 * by whether the route stays just off the street.
 */
using Zennetia.SyraLor.Internal;
using System.Text.RegularExpressions;
using Support;

namespace Zennetia.SyraLor.Routing {
	[JSONSerializable, Unobfuscated, SerializeAll(AllMembers = true)]
	internal class DepartureMovement : Movement {        
		internal DepartureMovement(DepartureMovementEvent movement)
			: base(movement) {
				TargetStreet = movement.TargetStreet;

				// The backward walk needs an ArriveOrDepartEvent somewhere earlier in the chain.
				DrivingEvent ev = movement.prev;
				while(!(ev is ArriveOrDepartEvent)) ev = ev.prev;
				RouteStop stop = (ev as ArriveOrDepartEvent).RouteStop;

				string curStreet;
				if(stop != null && !string.IsNullOrEmpty(stop.Description)) {
					curStreet = stop.Description;
					OriginStreet = stop.Description;
					Number = null;
				} else {
					var address = movement.InterDesc.Intersection.DirectionsGenerationAddress ?? GeoCoder.ReverseGeoCode(movement.InterDesc.last.loc);
					// For example, Number 12 and Names[0] "Main St" give "12 Main St". A Number of
					// -1 gives just "Main St".
					curStreet = (address.Number>-1? address.Number + " " :"") + address.Names[0];
					
					OriginStreet = address.Names[0];
					Number = address.Number>-1? address.Number.ToString() : null;

				}

				// A heading of -1 means no usable outbound link was found. If the target is empty
				// or already names the current street, both the extra detail and the target are
				// dropped.
				if(movement.heading<=-1 && (string.IsNullOrEmpty(TargetStreet) || Regex.IsMatch(curStreet, "([0-9]+ )?" + Regex.Escape(TargetStreet)))) {
					ExtraDetail = null;
					TargetStreet = null;
				} else {
					ExtraDetail = true;
					// The extra detail stays on, but a target that repeats the current street is
					// still cleared.
					if(string.IsNullOrEmpty(TargetStreet) || Regex.IsMatch(curStreet, "[0-9]* " + Regex.Escape(TargetStreet))) {
						TargetStreet = null;
					}
				}
				// This flag selects the off-street instruction id below.
				_movementWillRemainOffStreet = movement.LastLink != null && movement.LastLink.JustOffStreetAP;
		}

		private DepartureMovement() { }
		[Serialize]
		public string Number { get; private set; }
		[Serialize]
		public string OriginStreet { get; private set; }
		[Serialize]
		public string TargetStreet { get; private set; }
		[Serialize]
		public bool? ExtraDetail { get; private set; }

		[Serialize(StartAtVersion = "4.8.0.0"), OptionalMember]
		bool _movementWillRemainOffStreet;

		protected internal override string XmlDirectionId {
			get {
				if(_movementWillRemainOffStreet) {
					return "gb_departure_instruction_OffStreetAP";
				} else
					return "gb_departure_instruction";
			}
		}
	}
}
