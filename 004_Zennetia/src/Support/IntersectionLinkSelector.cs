/*
 * Chooses, at a route intersection, the link that counts as the straight continuation of the
 * inbound link, and records in the description whether the route's outbound link is that link.
 * SelectLink first handles off-street and minor-road cases, then tries a controlled-access
 * shortcut, then runs a general search. In the general search, AnalyzeOtherLinks first resets and
 * fills the two same-name counts on the description and returns the widest heading difference, and
 * FindThroughLink then reads all three. Candidates are compared by a rank built from functional
 * class and route type, by heading difference from the inbound link, and by shared names.
 */
using System;
using System.Linq;
using Zennetia.SyraLor.Routing;

namespace Support
{
    internal class IntersectionLinkSelector
    {
        // If there is a link other than the outbound link that is this close, it is through.
        private const Int32 PerfectThroughAngle = 80;
        // If the angle to a link other than the outbound link is more than this, it is not through.
        private const Int32 MaxThroughAngle = 145;

        /// <summary>
        /// Returns the through link, or null, and sets TakingThroughLink along the way; the flag is
        /// cleared first, so every early return leaves it false. Only the controlled-access case,
        /// or a general-search result with the outbound link's street and link number, sets it
        /// true. The off-street return link of a complex intersection comes back with the flag
        /// still false.
        /// </summary>
        internal static IntersectionBuilder.LinkHeading SelectLink(
            IntersectionDescription description)
        {
            var inbound = description.inbound;
            var outbound = description.outbound;
            description.TakingThroughLink = false;

            IntersectionBuilder.LinkHeading result = null;

            // Both offstreet.. don't show it
            if (inbound.OffStreet && outbound.OffStreet)
            {
                return null;
            }

            if (description.Intersection is ComplexIntersection && outbound.OffStreet)
            {
                return FindOffStreetReturnLink(description);
            }

            if (inbound.Flags.FUNC_CLASS >= 5 && inbound.Flags.ROUTE_TYPE == ' ')
            {
                return null;
            }

            result = FindControlledAccessThroughLink(description);
            if (result != null)
            {
                description.TakingThroughLink = true;
                return result;
            }

            // Without this call, counts left on the description by an earlier use would steer
            // FindThroughLink's name branches.
            var maxHeadingDiff = AnalyzeOtherLinks(description);
            result = FindThroughLink(description, maxHeadingDiff);
            description.TakingThroughLink =
                result != null && result.Link.linkid == outbound.Street &&
                result.Link.linkno == outbound.LinkNo;
            return result;
        }

        /// <summary>
        /// Accepts at most one equal-rank candidate that passes a name rule and lies within
        /// PerfectThroughAngle of the inbound heading. Several conditions end the search with null
        /// instead: a candidate ranked below the inbound link, a second qualifying candidate, a
        /// name-matched candidate that is too angled, or a lesser road the route could turn onto.
        /// </summary>
        private static IntersectionBuilder.LinkHeading
            FindThroughLink(IntersectionDescription description,
                            Double maxHeadingDiff)
        {
            var inbound = description.inbound;

            var sameNameAsCurrent = description.LinksWithSameNameAsCurrent;
            var sameNameAsNext = description.LinksWithSameNameAsNext;

            IntersectionBuilder.LinkHeading
                throughLink = null; // The thru link

            var inboundRank =
                GetRoadRank(inbound.Flags);

            foreach (var candidate in description.OtherIntersectionLinks)
            {
                // Skip the link we're coming from.
                if (ShouldSkipLink(candidate, inbound,
                                   description))
                {
                    continue;
                }

                var candidateRank =
                    GetRoadRank(candidate.Link.Flags);

                // Example: inbound class 3 with route type '2' ranks 32; a candidate of class 2
                // with a blank route type ranks 29, which is lower, so the search stops with null.
                if (candidateRank < inboundRank)
                    return null;

                // For an INTERINTER inbound link whose previous link is not a waypoint link, the
                // heading comes from the end of that previous link.
                var inboundHeading = inbound.Flags.INTERINTER && !(inbound.Prev is WayPointLink)
                                         ? inbound.Prev.EndHeading
                                         : inbound.EndHeading;
                var headingDiff = Zennetia.SyraLor.MathUtil.HeadingDiff(inboundHeading,
                                                                       candidate.Heading);

                if (candidateRank == inboundRank)
                {
                    //	Calculate how straight the other link is.

                    IntersectionBuilder.LinkHeading found = null;

                    // try to use name to hunt down the through link
                    if (sameNameAsCurrent == 0 &&
                        (sameNameAsNext == 0 ||
                         candidate.Link.Flags.DIR_TRAVEL != 'B'))
                    {
                        // No other link shares the inbound name, and either none shares the
                        // outbound name or this candidate's DIR_TRAVEL is not 'B'. The first such
                        // candidate within 80 degrees is kept; a later one, or one more angled
                        // than that, returns null.
                        if (throughLink == null &&
                            System.Math.Abs(headingDiff) <= PerfectThroughAngle)
                        {
                            found = candidate;
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else if (sameNameAsCurrent == 1)
                    {
                        // Exactly one other link shares the inbound name, and a candidate
                        // qualifies only if one of its names occurs inside the inbound name. A
                        // candidate with no matching name falls through to the lesser-road check.
                        foreach (var names in candidate.Link.Names)
                        {
                            if (inbound.Name.IndexOf(names) != -1)
                            {
                                if (throughLink == null &&
                                    System.Math.Abs(headingDiff) <= PerfectThroughAngle)
                                {
                                    found = candidate;
                                    break;
                                    // Only 1 name search required
                                }
                                return null;
                            }
                        }
                    }
                    else if (sameNameAsCurrent == 2 &&
                             description.OtherIntersectionLinks.Count == 2 &&
                             System.Math.Abs(headingDiff) < maxHeadingDiff)
                    {
                        // The candidate must be below the widest heading difference that
                        // AnalyzeOtherLinks found, so the most sharply angled link cannot qualify
                        // here.
                        if (throughLink == null &&
                            System.Math.Abs(headingDiff) <= PerfectThroughAngle)
                        {
                            found = candidate;
                        }
                        else
                        {
                            return null;
                        }
                    }

                    if (found != null)
                    {
                        // An accepted candidate skips the lesser-road check, but the loop goes on
                        // so that a second qualifying candidate can still cancel it.
                        throughLink = found;
                        continue;
                    }
                }

                // A lesser form of way, check this before specials, going from expressway to normal road is special.

                if (IsLesserRoadTurn(headingDiff,
                                     candidate.Link.Flags.FUNC_CLASS,
                                     inbound.Flags.FUNC_CLASS))
                {
                    // Reached by higher-ranked candidates and by equal-rank candidates that no
                    // name rule accepted; such a turn cancels any through link found so far.
                    return null;
                }
            }

            return throughLink;
        }

        /// <summary>
        /// Skipped links can neither become the through link nor end the search.
        /// </summary>
        private static Boolean ShouldSkipLink(
            IntersectionBuilder.LinkHeading candidate,
            DirectionLink inbound, IntersectionDescription description)
        {
            if (candidate.Link.linkid == inbound.Street &&
                candidate.Link.linkno == inbound.LinkNo)
            {
                return true;
            }

            // Skip maneuvers..check these AFTER T-Less links (ie coming off ramps and going onto cdBypassTLess)
            if (candidate.Link.Flags.MANEUVER ||
                candidate.Link.Flags.RAMP)
            {
                return true;
            }

            // One way TO..
            if (!description.LinkCanBeTraversedFromHere(
                candidate))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Per non-inbound link, counts a match when any of its names occurs inside the inbound
        /// name, and separately, except for the outbound link, inside the outbound name; each link
        /// counts at most once per tally. Ramps, maneuvers and untraversable links are not skipped
        /// here, so they also feed the counts and the maximum. Returns 0 when there is no other
        /// link.
        /// </summary>
        private static Double
            AnalyzeOtherLinks(IntersectionDescription description)
        {
            var inbound = description.inbound;
            var outbound = description.outbound;

            description.LinksWithSameNameAsCurrent = 0;
            description.LinksWithSameNameAsNext = 0;

            var maxHeadingDiff = 0d;

            foreach (var candidate in description.OtherIntersectionLinks)
            {
                if (candidate.Link.linkid == inbound.Street &&
                    candidate.Link.linkno == inbound.LinkNo)
                {
                    continue;
                }

                var inboundHeading = inbound.Flags.INTERINTER && !(inbound.Prev is WayPointLink)
                                         ? inbound.Prev.EndHeading
                                         : inbound.EndHeading;
                var headingDiff = Zennetia.SyraLor.MathUtil.HeadingDiff(inboundHeading,
                                                                       candidate.Heading);
                maxHeadingDiff = System.Math.Abs(headingDiff) >
                                 maxHeadingDiff
                                     ? System.Math.Abs(headingDiff)
                                     : maxHeadingDiff;

                foreach (var names in candidate.Link.Names)
                {
                    if (inbound.Name != null && inbound.Name.IndexOf(names) != -1)
                    {
                        description.LinksWithSameNameAsCurrent++;
                        break;
                    }
                }

                foreach (var names in candidate.Link.Names)
                {
                    // If it's the outbound link, skip it.
                    if (candidate.Link.linkid == outbound.Street &&
                        candidate.Link.linkno == outbound.LinkNo)
                        continue;

                    if (outbound.Name != null && outbound.Name.IndexOf(names) != -1)
                    {
                        description.LinksWithSameNameAsNext++;
                        break;
                    }
                }
            }

            return maxHeadingDiff;
        }

        /// <summary>
        /// When a controlled-access route's only other link is a ramp that is not controlled
        /// access, the outbound link is treated as through with no angle or name test.
        /// </summary>
        private static IntersectionBuilder.LinkHeading
            FindControlledAccessThroughLink(IntersectionDescription description)
        {
            var inbound = description.inbound;
            var outbound = description.outbound;

            if (description.OtherLinks.Count == 1 && inbound.Flags.CONTRACC && outbound.Flags.CONTRACC)
            {
                if (!description.OtherLinks[0].Flags.CONTRACC &&
                    description.OtherLinks[0].Flags.RAMP)
                {
                    foreach (var candidate in description.OtherIntersectionLinks)
                    {
                        if (candidate.Link.linkid == outbound.Street &&
                            candidate.Link.linkno == outbound.LinkNo)
                        {
                            return candidate;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// At an intersection that is not real, the match is the inbound link itself; at a real
        /// one, it is a link on the inbound street with a different link number and a heading not
        /// equal to the outbound heading. No match, or more than one, gives null.
        /// </summary>
        private static IntersectionBuilder.LinkHeading
            FindOffStreetReturnLink(IntersectionDescription description)
        {
            // Control Access going offstreet...
            var outbound = description.outbound;
            var inbound = description.inbound;

            IntersectionBuilder.LinkHeading result = null;

            if (description.Intersection.isRealIntersection == false)
            {
                // Can we return to the link going away from us without going back down our link... only if this offstreet has 2 links to us
                // and we are not a real intersection.

                foreach (var candidateLink in description.OtherIntersectionLinks)
                {
                    if (candidateLink.Link.linkid == inbound.Street &&
                        candidateLink.Link.linkno == inbound.LinkNo)
                    {
                        if (result != null)
                            return null; // Escape if more than 1

                        // Come back onto the link
                        result = candidateLink;
                    }
                }
            }
            else
            {
                // if we are a real intersection we can come off a different link, or back down the way
                // if the VehicleHeading differs.

                foreach (var candidateLink in description.OtherIntersectionLinks)
                {
                    if (candidateLink.Link.linkid == inbound.Street &&
                        candidateLink.Link.linkno != inbound.LinkNo &&
                        candidateLink.Heading != outbound.Heading)
                    {
                        if (result != null)
                            return null; // Escape if more than 1

                        // Come back onto the link - from a different way or the same, but different heading.
                        result = candidateLink;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Example: inbound class 2 and candidate class 3 at 90 degrees gives true; a class 4
        /// candidate gives false, since 4 &gt; 2 + 1.
        /// </summary>
        private static bool IsLesserRoadTurn(double headingDiff, UInt32 candidateFuncClass, UInt32 inboundFuncClass)
        {
            if (System.Math.Abs(headingDiff) <= MaxThroughAngle &&
                         (candidateFuncClass <= inboundFuncClass + 1u) &&
                         candidateFuncClass < 5)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Functional class fills the tens and route type the units, with a blank route type
        /// counted as 9. Example: class 3 with type '2' gives 32, and with a blank type it gives
        /// 39.
        /// </summary>
        private static Int32 GetRoadRank(RouteFlag flags)
        {
            var result = (int)flags.FUNC_CLASS * 10;
            result += flags.ROUTE_TYPE == ' ' ? 9 : flags.ROUTE_TYPE - '0';
            return result;
        }
    }
}
