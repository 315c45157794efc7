/*
 * Classifies a routing intersection and writes the result into the IntersectionDescription it is
 * given instead of returning it. ClassifyIntersection first asks IsMultiDigitizedChange whether
 * the route switches between a multi-digitized link and a link that is not. If it does,
 * ClassifyMultiDigitizedChange sets the Type. Otherwise a move from a frontage link to a maneuver
 * link becomes a Y-split, and every other case sets only the left and right flags. IsSafeToTurn is
 * the shared test both paths use to judge one candidate turn angle, and every path reads the first
 * entry of OtherLinks.
 */
using System;

namespace Support {
    internal class TurnClassifier
    {
        /// <summary>
        /// Checks things and changes directions
        /// </summary>
        public static bool ClassifyIntersection(Zennetia.SyraLor.Routing.IntersectionDescription description)
        {
            // Returns false when a Type was assigned (a multi-digitized change or a Y-split).
            // Returns true when only the turn flags were considered, and that path may leave every
            // flag unset.
            Zennetia.SyraLor.Routing.IntersectionAppearance IntersectionAppearance = description.IntersectionAppearance;
            Zennetia.SyraLor.Routing.DirectionLink inbound = description.inbound;
            Zennetia.SyraLor.Routing.DirectionLink outbound = description.outbound;
            double MaxLeftTurnAngle = description.MaxLeftTurnAngle;
            double TurnAngle = description.TurnAngle;
            double MaxRightTurnAngle = description.MaxRightTurnAngle;
            bool TakingThroughLink = description.TakingThroughLink;
            Zennetia.SyraLor.StreetLink other = description.OtherLinks[0];
            var OtherCanBeTraversedFromHere = description.LinkCanBeTraversedFromHere(other);

            if (IsMultiDigitizedChange(description, other, OtherCanBeTraversedFromHere))
            {
                ClassifyMultiDigitizedChange(description, OtherCanBeTraversedFromHere);
                return false;
            }
            else
            {
                if (inbound.Flags.FRONTAGE && outbound.Flags.MANEUVER)
                {
                    description.Type = Zennetia.SyraLor.Routing.IntersectionType.int_YSplit;
                    return false;
                }
                else
                {
                    // A left candidate exists when the sharpest left angle is below -5 and below
                    // the taken turn angle, e.g. MaxLeftTurnAngle -30 with TurnAngle 0. The left
                    // and right checks are independent, so flags from both sides can be set.
                    if (MaxLeftTurnAngle < -5 && MaxLeftTurnAngle < TurnAngle)
                    {
                        if (IsSafeToTurn(TakingThroughLink, MaxLeftTurnAngle, Zennetia.SyraLor.Navigation.TurnDirection.Left, description, OtherCanBeTraversedFromHere))
                        {
                            description.TurnRight = true;
                        }
                        else
                        {
                            description.Hasleft = true;
                        }
                    }
                    // This check mirrors the left one with a +5 threshold, e.g. MaxRightTurnAngle
                    // 25 against TurnAngle 10 qualifies.
                    if (MaxRightTurnAngle > 5 && MaxRightTurnAngle > TurnAngle)
                    {
                        if (IsSafeToTurn(TakingThroughLink, MaxRightTurnAngle, Zennetia.SyraLor.Navigation.TurnDirection.Right, description, OtherCanBeTraversedFromHere))
                        {
                            description.TurnLeft = true;
                        }
                        else
                        {
                            description.Hasright = true;
                        }
                    }
                }
            }
            
            return true;
        }

        #region Private Methods

        /// <summary>
        /// Picks one candidate, preferring left over right, with the same ±5 thresholds as
        /// ClassifyIntersection. When neither side qualifies, direction stays None and the angle
        /// stays 0 when IsSafeToTurn is called.
        /// </summary>
        private static void ClassifyMultiDigitizedChange(Zennetia.SyraLor.Routing.IntersectionDescription description, bool OtherCanBeTraversedFromHere)
        {
            Zennetia.SyraLor.Routing.DirectionLink inbound = description.inbound;
            Zennetia.SyraLor.Routing.DirectionLink outbound = description.outbound;
            double MaxLeftTurnAngle = description.MaxLeftTurnAngle;
            double TurnAngle = description.TurnAngle;
            double MaxRightTurnAngle = description.MaxRightTurnAngle;
            bool TakingThroughLink = description.TakingThroughLink;
            var OtherLink = description.OtherLinks[0];
            var direction = Zennetia.SyraLor.Navigation.TurnDirection.None;
            double turnAngle = 0;
            if (MaxLeftTurnAngle < -5 && MaxLeftTurnAngle < TurnAngle)
            {
                direction = Zennetia.SyraLor.Navigation.TurnDirection.Left;
                turnAngle = MaxLeftTurnAngle;
            }
            else if (MaxRightTurnAngle > 5 && MaxRightTurnAngle > TurnAngle)
            {
                direction = Zennetia.SyraLor.Navigation.TurnDirection.Right;
                turnAngle = MaxRightTurnAngle;
            }

            if (IsSafeToTurn(TakingThroughLink, turnAngle, direction, description, OtherCanBeTraversedFromHere))
            {
                description.Type = Zennetia.SyraLor.Routing.IntersectionType.int_YSplit;
            }
            else
            {
                // Without a safe turn, the type follows the INTERINTER flags: equal on both links
                // gives Continue, set only on the inbound link gives Exit, and set only on the
                // outbound link gives Entry.
                if (inbound.Flags.INTERINTER == outbound.Flags.INTERINTER)
                {
                    description.Type = Zennetia.SyraLor.Routing.IntersectionType.int_Continue;
                }
                else if (inbound.Flags.INTERINTER)
                {
                    description.Type = Zennetia.SyraLor.Routing.IntersectionType.int_IntersectionExit;
                }
                else
                {
                    description.Type = Zennetia.SyraLor.Routing.IntersectionType.int_IntersectionEntry;
                }
            }
        }

        private static bool IsMultiDigitizedChange(Zennetia.SyraLor.Routing.IntersectionDescription description, Zennetia.SyraLor.StreetLink other, bool OtherCanBeTraversedFromHere)
        {
            Zennetia.SyraLor.Routing.DirectionLink inbound = description.inbound;
            Zennetia.SyraLor.Routing.DirectionLink outbound = description.outbound;
            bool OtherIntersectionLinksAllSameName = description.OtherIntersectionLinksAllSameName;

            bool bothContressway = inbound.Flags.CONTRACC && outbound.Flags.CONTRACC && other.Flags.CONTRACC;

            return !bothContressway
                   && inbound.Flags.MULTIDIGIT != outbound.Flags.MULTIDIGIT
                   && inbound.Flags.ROUNDABOUT == outbound.Flags.ROUNDABOUT
                   && inbound.Flags.MANEUVER == outbound.Flags.MANEUVER
                   && inbound.Flags.RAMP == outbound.Flags.RAMP
                   && (inbound.Flags.INTERINTER == outbound.Flags.INTERINTER || OtherIntersectionLinksAllSameName)
                   && (outbound.Flags.MULTIDIGIT ? !OtherCanBeTraversedFromHere : OtherCanBeTraversedFromHere);
        }

        /// <summary>
        /// Returns true only when the other link is traversable, the through link is not being
        /// taken, and MaxTurn times the integer value of direction is at most 40. A product above
        /// 20 also fails unless yieldLane holds, the name changes, or the inbound and outbound
        /// speed categories differ.
        /// </summary>
        internal static bool IsSafeToTurn(bool TakingThroughLink,double MaxTurn, Zennetia.SyraLor.Navigation.TurnDirection direction, Zennetia.SyraLor.Routing.IntersectionDescription description,bool OtherCanBeTraversedFromHere)
        {
            bool HasOtherSameName = description.HasOtherSameName;
            bool inboundSameSpeedCat = description.inbound.Flags.SPEED_CAT == description.outbound.Flags.SPEED_CAT;
            bool outboundSpeedCatSameAsOther = description.outbound.Flags.SPEED_CAT == description.OtherLinks[0].Flags.SPEED_CAT;
            bool ChangesName = description.ChangesName;
            bool yieldLane = HasOtherSameName && outboundSpeedCatSameAsOther;
            // For example, a product of 30 with no yield lane, no name change and equal speed
            // categories returns false, but the same 30 with a name change returns true.
            return
                !(!OtherCanBeTraversedFromHere ||
                TakingThroughLink ||
                MaxTurn * (((int)direction)) > 40 ||
                MaxTurn * (int)direction > 20 &&
                !yieldLane &&
                !ChangesName &&
                !(inboundSameSpeedCat == false))
                ;
        }
        #endregion
    }
    
}
