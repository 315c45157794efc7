using System;
using System.Collections.Generic;
using Support;
using Xunit;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Navigation;
using Zennetia.SyraLor.Routing;

namespace Zennetia.Tests
{
    public class RoutingTests
    {
        [Fact]
        public void RouteIsRefusedWithoutARoutingLicence()
        {
            Assert.Throws<InvalidLicenseException>(() => new Route(new RouteStop(51.50, -0.10), new RouteStop(51.52, -0.08)));
        }

        static IntersectionAppearance Appearance(double lat, double lon, RouteStop stop, IntersectionAppearance from)
        {
            var inter = new StopIntersection { EndPoint = stop };
            inter.Location = new LatLon(lat, lon);
            return new IntersectionAppearance { intersection = inter, route = from };
        }

        static DirectionLink Link(IntersectionAppearance from, IntersectionAppearance to, string street)
        {
            var link = new Intersection.Link { flags = new RouteFlag() };
            link.flags.cflags = new char[12];
            var address = new AddressEx(-1, new[] { street }, "London", "", "", default(Country));
            return new DirectionLink(new[] { from.Inter.Location, to.Inter.Location }, address, from, to, link);
        }

        [Fact]
        public void DirectionsStateMachineTurnsLinksIntoInstructions()
        {
            // Home -> along High St -> right into Park Rd -> Work.
            var a0 = Appearance(51.5000, -0.1000, new RouteStop(51.5000, -0.1000) { Description = "Home" }, null);
            var a1 = Appearance(51.5010, -0.1000, null, a0);
            var a2 = Appearance(51.5020, -0.1000, null, a1);
            var a3 = Appearance(51.5020, -0.0980, new RouteStop(51.5020, -0.0980) { Description = "Work" }, a2);
            var a4 = Appearance(51.5020, -0.0970, null, a3);
            DirectionLink l01 = Link(a0, a1, "High St"), l12 = Link(a1, a2, "High St"), l23 = Link(a2, a3, "Park Rd"), l34 = Link(a3, a4, "Park Rd");

            var d0 = new IntersectionDescription(null, a0) { Type = IntersectionType.int_Departure, outbound = l01, ExitStreetName = "High St" };
            var d1 = new IntersectionDescription(d0, a1) { Type = IntersectionType.int_Continue, inbound = l01, outbound = l12, EnterStreetName = "High St", ExitStreetName = "High St" };
            var d2 = new IntersectionDescription(d1, a2) { Type = IntersectionType.int_T, inbound = l12, outbound = l23, EnterStreetName = "High St", ExitStreetName = "Park Rd", ExitHeading = 90, TurnRight = true };
            var d3 = new IntersectionDescription(d2, a3) { Type = IntersectionType.int_EndPoint, inbound = l23, outbound = l34, EnterStreetName = "Park Rd", ExitStreetName = "Park Rd", EntryHeading = 90, ExitHeading = 90 };

            var directions = new Directions();
            DrivingEvent current = new DepartEvent(d0, directions), first = current;
            DirectionState state = new DepartureState(null);
            foreach (var description in new[] { d0, d1, d2, d3 })
            {
                state = state.Process(description, ref current, directions);
            }

            var movements = new List<Movement>();
            for (DrivingEvent e = first; e != null; e = e.next)
            {
                if (e is MovementEvent) movements.Add(((MovementEvent)e).CreateMovement());
            }
            Assert.Equal(new[] { "gb_departure_instruction", "gb_turn_instruction", "gb_arrival_instruction" },
                movements.ConvertAll(m => m.XmlDirectionId).ToArray());
            Assert.IsType<ArriveEvent>(current);
            Assert.IsType<DepartureState>(state);

            var turn = (TurnMovement)movements[1];
            Assert.Equal(TurnDirection.Right, turn.Direction);
            Assert.Equal("Park Rd", turn.Street);
            var announced = new NavigationEvent(turn, null);
            Assert.Equal(DirectionType.Turn, announced.DirectionType);
            Assert.Equal(TurnDirection.Right, announced.TurnDirection);
            Assert.Equal("Work", ((ArrivalMovement)movements[2]).Destination);
        }
    }
}
