/*
 * Collects the auto links of a street, starting from one link, and grows that set along nearby
 * streets of the same type and name, breadth first from their end points. Expand seeds the list
 * with the start street. It then dequeues end points, queries nearby streets and passes each one
 * through AddStreet, which picks the speed-matching run of links touching the point, marks them
 * visited, merges them into the ordered result and queues the run's far ends. Streets whose speed
 * limits differ are held back until the queue first runs empty, then added once. The visited set,
 * queue and result list are shared state, and later calls to Expand return a copy of the first
 * result.
 */
using System;
using System.Collections.Generic;
using Zennetia.SyraLor.Internationalization;

namespace Support
{
    class StreetLinkExpander
    {
        /// <summary>
        /// Soft cap on collected links; it is checked only between dequeued points, so one round
        /// can push the count past 250.
        /// </summary>
        private const int MaxLinks = 250;
        /// <summary>
        /// Null until Expand first runs; after that it doubles as the cached result, kept in the
        /// order MergeLinks builds.
        /// </summary>
        private List<Zennetia.SyraLor.LogicalStreetLink> links;
        /// <summary>
        /// Ids of every auto link already seen; GetConnectedLinks rejects a street whose first auto
        /// link id is in here, which stops the breadth-first search from looping.
        /// </summary>
        private Zennetia.SyraLor.Set<ulong> visitedLinkIds = new Zennetia.SyraLor.Set<ulong>();
        /// <summary>
        /// End points still to explore; the same point may be queued more than once, and the
        /// visited set keeps it from adding links twice.
        /// </summary>
        private Queue<Zennetia.SyraLor.LatLon> pendingPoints = new Queue<Zennetia.SyraLor.LatLon>();
        /// <summary>
        /// Streets held back by HasMatchingSpeedLimits, each with the point where it was found,
        /// until ProcessDeferredLinks releases them.
        /// </summary>
        private List<PendingLink> deferredLinks = new List<PendingLink>();
        private Zennetia.SyraLor.StreetLink startLink;
        private Zennetia.SyraLor.ExpansionFlags flags;
        /// <summary>
        /// Set once the deferred streets have been added; from then on speed-mismatched streets go
        /// straight to AddStreet.
        /// </summary>
        private bool deferredProcessed;
        /// <summary>
        /// Lazily filled cache of the IsAutoLink delegate, shared by all instances.
        /// </summary>
        private static Predicate<Zennetia.SyraLor.LogicalStreetLink> autoFilter;

        public StreetLinkExpander(Zennetia.SyraLor.StreetLink link, Zennetia.SyraLor.ExpansionFlags expansionFlags)
        {
            startLink = link;
            flags = expansionFlags;
        }

        /// <summary>
        /// Returns the links in travel order; the first call does the work and later calls return a
        /// fresh array of the same list.
        /// </summary>
        public Zennetia.SyraLor.LogicalStreetLink[] Expand()
        {
            if (links != null)
            {
                return links.ToArray();
            }

            links = new List<Zennetia.SyraLor.LogicalStreetLink>();
            // An empty from point lets the start street pass the endpoint check in
            // GetConnectedLinks, and the start link's first point picks where the speed-matching
            // run is grown from.
            AddStreet(startLink.Street, Zennetia.SyraLor.LatLon.Empty, startLink.FirstPoint);

            // Only streets of the start street's type are searched.
            Zennetia.SyraLor.StreetType streetType = startLink.Street.StreetType;

            // Without ExpandForward the result is just the run found on the start street.
            if ((flags & Zennetia.SyraLor.ExpansionFlags.ExpandForward) > 0)
            {
                while (pendingPoints.Count > 0 && !IsLinkCapReached())
                {
                    Zennetia.SyraLor.LatLon point = pendingPoints.Dequeue();
                    // The box is built from this single point, so only streets near that end point
                    // come back from the query.
                    Zennetia.SyraLor.BoundingBox box = new Zennetia.SyraLor.BoundingBox(point);
                    Zennetia.SyraLor.Street[] streets = Zennetia.SyraLor.DataQuery.QueryStreets(box, streetType);

                    foreach (Zennetia.SyraLor.Street street in streets)
                    {
                        if (NamesMatch(street, startLink))
                        {
                            // Once deferredProcessed is set, mismatched streets are no longer held
                            // back; AddWhileMatching still trims their links by speed unless
                            // IgnoreOverSpeed is set.
                            if (!HasMatchingSpeedLimits(street) && !deferredProcessed)
                            {
                                deferredLinks.Add(new PendingLink(street, point));
                            }
                            else
                            {
                                // The same point serves as from and to, so the street must touch
                                // it at an outer end, and the run is grown from it.
                                AddStreet(street, point, point);
                            }
                        }
                    }

                    // Runs every round but acts only in the first round that empties the queue;
                    // points enqueued by the deferred streets keep the loop going.
                    ProcessDeferredLinks();
                }
            }

            return links.ToArray();
        }

        /// <summary>
        /// True at 250 or more links unless ContinuesWhenHittingLinkCap is set, in which case
        /// expansion runs until the queue empties.
        /// </summary>
        private bool IsLinkCapReached()
        {
            return links.Count >= MaxLinks &&
                   (flags & Zennetia.SyraLor.ExpansionFlags.ContinuesWhenHittingLinkCap) == 0;
        }

        /// <summary>
        /// Compares every auto link with the start link's implied speed limit; a street with no
        /// auto links counts as matching.
        /// </summary>
        private bool HasMatchingSpeedLimits(Zennetia.SyraLor.Street street)
        {
            IEnumerable<Zennetia.SyraLor.LogicalStreetLink> streetLinks = GetAutoLinks(street);

            foreach (Zennetia.SyraLor.LogicalStreetLink streetLink in streetLinks)
            {
                if (streetLink.SpeedLimit != startLink.Flags.ImpliedSpeedLimit)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The empty-queue check means deferred streets are considered only after every regularly
        /// reachable street has been added.
        /// </summary>
        private void ProcessDeferredLinks()
        {
            if (pendingPoints.Count == 0 && !deferredProcessed)
            {
                deferredProcessed = true;

                foreach (PendingLink s in deferredLinks)
                {
                    AddStreet(s.Street, s.Point, s.Point);
                }
            }
        }

        /// <summary>
        /// Connected links are computed before the street is marked visited, since
        /// GetConnectedLinks rejects visited streets. A street that yields no links is still
        /// marked, so it is never tried again.
        /// </summary>
        private void AddStreet(Zennetia.SyraLor.Street street, Zennetia.SyraLor.LatLon fromPoint, Zennetia.SyraLor.LatLon toPoint)
        {
            IList<Zennetia.SyraLor.LogicalStreetLink> streetLinks = GetAutoLinks(street);
            IList<Zennetia.SyraLor.LatLon> nextPoints;
            IList<Zennetia.SyraLor.LogicalStreetLink> connected = GetConnectedLinks(streetLinks, fromPoint, toPoint, out nextPoints);
            MarkVisited(streetLinks, visitedLinkIds);

            if (connected.Count == 0)
            {
                return;
            }

            // Drops the end the walk came from so it is not queried again; Remove takes only the
            // first equal entry.
            nextPoints.Remove(fromPoint);
            MarkVisited(streetLinks, visitedLinkIds);
            MergeLinks(connected, links);
            EnqueuePoints(nextPoints);
        }

        /// <summary>
        /// Returns the speed-matching run on a street and, through nextPoints, the ends to explore
        /// next; an empty list means the street is skipped, with nextPoints left empty.
        /// </summary>
        private IList<Zennetia.SyraLor.LogicalStreetLink>
            GetConnectedLinks(
            IList<Zennetia.SyraLor.LogicalStreetLink> streetLinks,
            Zennetia.SyraLor.LatLon fromPoint,
            Zennetia.SyraLor.LatLon toPoint,
            out IList<Zennetia.SyraLor.LatLon> nextPoints)
        {
            nextPoints = new List<Zennetia.SyraLor.LatLon>();

            if (streetLinks.Count == 0)
            {
                return new List<Zennetia.SyraLor.LogicalStreetLink>();
            }

            // The street's two outer ends: the first link's start and the last link's end.
            Zennetia.SyraLor.LatLon first = streetLinks[0].StartPoint;
            Zennetia.SyraLor.LatLon last = streetLinks[streetLinks.Count - 1].EndPoint;

            if (IsVisited(streetLinks, visitedLinkIds))
            {
                return new List<Zennetia.SyraLor.LogicalStreetLink>();
            }

            // With a real from point, a street is accepted only if that point is one of its two
            // outer ends, so streets that merely pass the point are ignored.
            if (!fromPoint.Equals(Zennetia.SyraLor.LatLon.Empty) &&
                !first.Equals(fromPoint) &&
                !last.Equals(fromPoint))
            {
                return new List<Zennetia.SyraLor.LogicalStreetLink>();
            }

            return
                CollectLinks(streetLinks, startLink,
                                                 toPoint,
                                                 out nextPoints);
        }

        /// <summary>
        /// Only the first entry of each name array is compared, case-sensitively; a street without
        /// names never matches unless names are ignored.
        /// </summary>
        private bool NamesMatch(Zennetia.SyraLor.Street street, Zennetia.SyraLor.StreetLink link)
        {
            Zennetia.SyraLor.Street linkStreet = link.Street;

            if ((flags & Zennetia.SyraLor.ExpansionFlags.IgnoreNamesWhenExpanding) > 0)
            {
                return true;
            }

            if (street.Name.Length == 0 || linkStreet.Name.Length == 0)
            {
                return false;
            }

            string name = street.Name[0];
            string linkName = linkStreet.Name[0];

            if ((flags & Zennetia.SyraLor.ExpansionFlags.IgnoreDirectionPrefixInNames) > 0)
            {
                return StripDirection(name).Equals(StripDirection(linkName));
            }
            else
            {
                return name.Equals(linkName);
            }
        }

        /// <summary>
        /// Removes at most one single-letter direction. It tries N, E, S and W in turn, checking
        /// the suffix before the prefix for each, so "Main St E" and "E Main St" both become "Main
        /// St".
        /// </summary>
        private string StripDirection(string name)
        {
            string[] directions = new string[] { "N", "E", "S", "W" };

            foreach (string direction in directions)
            {
                if (name.EndsWith(" " + direction))
                {
                    return name.Substring(0, name.Length - 2);
                }
                if (name.StartsWith(direction + " "))
                {
                    return name.Substring(2);
                }
            }

            return name;
        }

        /// <summary>
        /// A street with no links counts as visited; otherwise only its first link id is checked.
        /// </summary>
        private static bool IsVisited(IList<Zennetia.SyraLor.LogicalStreetLink> streetLinks, Zennetia.SyraLor.Set<ulong> visited)
        {
            return streetLinks.Count <= 0 || visited.Contains(streetLinks[0].LinkId);
        }

        /// <summary>
        /// Walks outward from the link at toPoint in both directions; an end is reported in
        /// nextPoints only if the walk reached it without a speed mismatch. Example: with links 0
        /// to 3, start index 2 and link 0 mismatched, the forward walk adds 2 and 3 and reaches the
        /// end, and the backward walk inserts 1 and then stops at 0. The result is [1, 2, 3] and
        /// only link 3's end point is queued.
        /// </summary>
        private IList<Zennetia.SyraLor.LogicalStreetLink> CollectLinks(
            IList<Zennetia.SyraLor.LogicalStreetLink> streetLinks,
            Zennetia.SyraLor.StreetLink link,
            Zennetia.SyraLor.LatLon toPoint,
            out IList<Zennetia.SyraLor.LatLon> nextPoints)
        {
            IList<Zennetia.SyraLor.LogicalStreetLink> result =
                new List<Zennetia.SyraLor.LogicalStreetLink>();
            nextPoints = new List<Zennetia.SyraLor.LatLon>();

            // Gives -1 when toPoint is neither the end of the last link nor the start of any link,
            // which yields an empty result.
            int index = FindStartIndex(streetLinks, toPoint);

            if (index >= 0)
            {
                bool reachedEnd = AddWhileMatching(streetLinks, link, result, index, 1);
                // The backward pass skips the start link, which the forward pass already added,
                // and inserts at the front so the result stays in street order.
                bool reachedStart = AddWhileMatching(streetLinks, link, result, index, -1);

                if (reachedEnd)
                {
                    nextPoints.Add(streetLinks[streetLinks.Count - 1].EndPoint);
                }
                if (reachedStart)
                {
                    nextPoints.Add(streetLinks[0].StartPoint);
                }
            }

            return result;
        }

        /// <summary>
        /// Requires a non-empty list, which GetConnectedLinks ensures. The last link's end is
        /// tested first, so a point at the far end maps to the last link; otherwise the first link
        /// starting at the point wins.
        /// </summary>
        private int FindStartIndex(IList<Zennetia.SyraLor.LogicalStreetLink> streetLinks, Zennetia.SyraLor.LatLon point)
        {
            int index = -1;

            if (point.Equals(streetLinks[streetLinks.Count - 1].EndPoint))
            {
                index = streetLinks.Count - 1;
            }
            else
            {
                for (int i = 0; i < streetLinks.Count; i++)
                {
                    if (point.Equals(streetLinks[i].StartPoint))
                    {
                        index = i;
                        break;
                    }
                }
            }
            return index;
        }

        /// <summary>
        /// Add the streetlinks to the add list, until either:
        /// - there is an overspeed setting difference.
        /// </summary>
        private bool AddWhileMatching(
            IList<Zennetia.SyraLor.LogicalStreetLink> source,
            Zennetia.SyraLor.StreetLink link,
            IList<Zennetia.SyraLor.LogicalStreetLink> target,
            int start,
            int step)
        {
            // Returns true only when the walk runs off the end of source; a mismatch at the start
            // index itself returns false with nothing added in that direction.
            for (int i = start;
                 i >= 0 && i < source.Count;
                 i += step)
            {
                if (SpeedMatches(source[i], link))
                {
                    if (step > 0)
                    {
                        target.Add(source[i]);
                    } else if (i != start)
                    {
                        // combine at start
                        target.Insert(0, source[i]);
                    }
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        private bool SpeedMatches(Zennetia.SyraLor.LogicalStreetLink logicalLink, Zennetia.SyraLor.StreetLink link)
        {
            // With IgnoreOverSpeed every link matches; otherwise the speed limit must equal the
            // start link's implied limit exactly.
            return (flags & Zennetia.SyraLor.ExpansionFlags.IgnoreOverSpeed) > 0 ||
                   logicalLink.SpeedLimit == link.Flags.ImpliedSpeedLimit;
        }

        private void MarkVisited(
            IList<Zennetia.SyraLor.LogicalStreetLink> streetLinks,
            Zennetia.SyraLor.Set<ulong> visited)
        {
            foreach (Zennetia.SyraLor.LogicalStreetLink linkpart in streetLinks)
            {
                visited.Add(linkpart.LinkId);
            }
        }

        /// <summary>
        /// Orients the new run to agree with the current result, then puts it at whichever end it
        /// joins.
        /// </summary>
        private void MergeLinks(
            IList<Zennetia.SyraLor.LogicalStreetLink> newLinks, List<Zennetia.SyraLor.LogicalStreetLink> result)
        {
            double newHeading = 0;
            double resultHeading = 0;

            double midpointHeading = 0;

            // With an empty result, both headings stay 0 and either branch below leaves just the
            // new links in the list.
            if (result.Count > 0 && newLinks.Count > 0)
            {
                Zennetia.SyraLor.LatLon midpoint =
                    Zennetia.SyraLor.MathUtil.Interpolate(result[0].StartPoint,
                                                      result[0].EndPoint, 0.5);

                newHeading = Zennetia.SyraLor.MathUtil.GetHeading(newLinks[0].StartPoint,
                                                   newLinks[0].EndPoint);
                midpointHeading = Zennetia.SyraLor.MathUtil.GetHeading(newLinks[0].StartPoint, midpoint);

                // The heading of the result's lead is measured to the next link's start when there
                // is one, otherwise across the first link.
                Zennetia.SyraLor.LatLon nextPoint = result.Count > 1
                    ? result[1].StartPoint
                    : result[0].EndPoint;

                resultHeading = Zennetia.SyraLor.MathUtil.GetHeading(result[0].StartPoint, nextPoint);

                // A run pointing more than 90 degrees away from the result is reversed and its
                // heading flipped, e.g. 350 becomes (350 + 180) % 360 = 170.
                if (Math.Abs(Zennetia.SyraLor.MathUtil.HeadingDiff(newHeading, resultHeading)) > 90)
                {
                    newLinks =
                        Zennetia.SyraLor.ArrayUtils.Reverse(newLinks);

                    newHeading = (newHeading + 180) % 360;
                }
            }

            // If the new run heads toward the middle of the result's first link it lies before it
            // and is prepended; otherwise it is appended.
            if (Math.Abs(Zennetia.SyraLor.MathUtil.HeadingDiff(newHeading, midpointHeading)) < 90)
            {
                result.InsertRange(0, newLinks);
            }
            else
            {
                result.AddRange(newLinks);
            }
        }

        private void EnqueuePoints(IList<Zennetia.SyraLor.LatLon> points)
        {
            foreach (Zennetia.SyraLor.LatLon candidatePoint in points)
            {
                pendingPoints.Enqueue(candidatePoint);
            }
        }

        /// <summary>
        /// Filters the street's links down to those flagged AR_AUTO and returns a new list, so
        /// callers work on their own copy.
        /// </summary>
        private IList<Zennetia.SyraLor.LogicalStreetLink> GetAutoLinks(Zennetia.SyraLor.Street street)
        {
            IList<Zennetia.SyraLor.LogicalStreetLink> allLinks = Zennetia.SyraLor.LogicalStreetLink.Get(street);

            return new List<Zennetia.SyraLor.LogicalStreetLink>(Zennetia.SyraLor.ArrayUtils.FindAll(
                allLinks, autoFilter ?? (autoFilter = IsAutoLink)));
        }

        private static bool IsAutoLink(Zennetia.SyraLor.LogicalStreetLink link)
        {
            return link.Flags.AR_AUTO;
        }

        /// <summary>
        /// A street found during the forward search whose speed limits differed, kept with the
        /// point where it was found for the later AddStreet call.
        /// </summary>
        private class PendingLink
        {
            public PendingLink(Zennetia.SyraLor.Street street, Zennetia.SyraLor.LatLon point)
            {
                this.street = street;
                this.point = point;
            }

            private Zennetia.SyraLor.Street street;
            private Zennetia.SyraLor.LatLon point;

            public Zennetia.SyraLor.Street Street
            {
                get { return street; }
            }

            public Zennetia.SyraLor.LatLon Point
            {
                get { return point; }
            }
        }
    }
}
