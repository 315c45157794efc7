/*
 * Turns a maneuver kind into the name of the symbol drawn for a route instruction. Turns, ramps,
 * splits, roundabouts and compass states map to fixed symbol names. Start, destination and
 * intermediate destination instead take the symbol of the matching default route waypoint style,
 * so those follow the configured style.
 */
using LanraVia.Db.Style;

namespace LanraVia.Navi
{
	/// <summary>
	/// manage symbol names for Route Instructions
	/// </summary>
	public class ManeuverSymbols
	{
		/// <summary>
		/// Several maneuvers share a symbol. SharpLeft shows the plain left arrow, and KeepLeft and
		/// ForkLeft share the half-left arrow, the same as on the right side. ViaPoint shows the
		/// straight arrow.
		/// </summary>
		public static string GetSymbol(eManeuver maneuver)
		{
			switch (maneuver)
			{
				case eManeuver.Straight:
					return "navdir_straight";
				case eManeuver.ViaPoint:
					return "navdir_straight";
				case eManeuver.Start:
					// The style is looked up on each call and is not stored here.
					return DefaultStyles.GetDefaultStyle(DefaultStyles.StyleTypes.RouteStartWpStyle).Symbol;
				case eManeuver.Destination:
					return DefaultStyles.GetDefaultStyle(DefaultStyles.StyleTypes.RouteDestinationWpStyle).Symbol;

				case eManeuver.IntermidiateDest:
					return DefaultStyles.GetDefaultStyle(DefaultStyles.StyleTypes.RouteWpStyle).Symbol;
				case eManeuver.Left:
					return "navdir_left";
				case eManeuver.SharpLeft:
					return "navdir_left";
				case eManeuver.HalfLeft:
					return "navdir_halfleft";
				case eManeuver.KeepLeft:
					return "navdir_halfleft";
				case eManeuver.ForkLeft:
					return "navdir_halfleft";
				case eManeuver.Right:
					return "navdir_right";
				case eManeuver.SharpRight:
					return "navdir_right";
				case eManeuver.HalfRight:
					return "navdir_halfright";
				case eManeuver.KeepRight:
					return "navdir_halfright";
				case eManeuver.ForkRight:
					return "navdir_halfright";
				case eManeuver.UTurnRight:
					return "navdir_uturn_r";
				case eManeuver.UTurnLeft:
					return "navdir_uturn_l";
				case eManeuver.RoundAbout:
					return "navdir_round";
				case eManeuver.RoundAboutLeft1:
					return "navdir_round1_l";
				case eManeuver.RoundAboutLeft2:
					return "navdir_round2_l";
				case eManeuver.RoundAboutLeft3:
					return "navdir_round3_l";
				case eManeuver.RoundAboutRight1:
					return "navdir_round1_r";
				case eManeuver.RoundAboutRight2:
					return "navdir_round2_r";
				case eManeuver.RoundAboutRight3:
					return "navdir_round3_r";
				case eManeuver.RampLeft:
					return "navdir_exit_l";
				case eManeuver.RampRight:
					return "navdir_exit_r";
				case eManeuver.SplitLeft:
					return "navdir_split_l";
				case eManeuver.SplitRight:
					return "navdir_split_r";

				case eManeuver.CompassGrey:
					return "navdir_grey";
				case eManeuver.CompassRed:
					return "navdir_red";
				case eManeuver.CompassYellow:
					return "navdir_yellow";
				case eManeuver.CompassGreen:
					return "navdir_green";
				// Any value not listed, including enum members added later, falls back to the grey
				// compass symbol.
				default:
					return "navdir_grey";
			}
		}

	}
}
