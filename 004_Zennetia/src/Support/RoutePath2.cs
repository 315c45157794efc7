/*
 * RoutePath2 records a route segment as a first link id, an ordered list of link ids, and start,
 * first-intermediate and end locations. BuildLinkPath works these out from two adjacent
 * DirectionLinks and stores them through Initialize. MatchesConstraints tests the end location,
 * first link and link list against a ConstraintLinks value. GetHashCode mixes the start and end
 * locations, the first link and the link list. Subclasses fill an instance from native memory
 * through LoadFromNative.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Zennetia.SyraLor.Internal;

namespace Support
{
    internal abstract class RoutePath2
    {
        private ulong m_firstLinkId;
        private System.Collections.Generic.List<ulong> m_linkIds;
        private Zennetia.SyraLor.LatLon m_startLocation;
        private Zennetia.SyraLor.LatLon m_firstInterLocation;
        private Zennetia.SyraLor.LatLon m_endLocation;
        
        internal abstract void LoadFromNative(IntPtr pointer);

        protected RoutePath2()
        {
        }

        public ulong FirstLinkId { get { return this.m_firstLinkId; } private set { this.m_firstLinkId = value; } }
        protected System.Collections.Generic.List<ulong> _linkIds { get { return this.m_linkIds; } private set { this.m_linkIds = value; } }
        internal Zennetia.SyraLor.LatLon StartLocation { get { return this.m_startLocation; } private set { this.m_startLocation = value; } }
        public Zennetia.SyraLor.LatLon FirstInterLocation { get { return this.m_firstInterLocation; } private set { this.m_firstInterLocation = value; } }
        public Zennetia.SyraLor.LatLon EndLocation { get { return this.m_endLocation; } private set { this.m_endLocation = value; } }

        internal void Initialize(ulong firstLinkId, System.Collections.Generic.List<ulong> linkIds, Zennetia.SyraLor.LatLon startLocation, Zennetia.SyraLor.LatLon firstInterLocation, Zennetia.SyraLor.LatLon endLocation)
        {
            this.FirstLinkId = firstLinkId;
            this._linkIds = linkIds;
            this.StartLocation = startLocation;
            this.FirstInterLocation = firstInterLocation;
            this.EndLocation = endLocation;
        }

        internal void BuildLinkPath(Zennetia.SyraLor.Routing.DirectionLink previous, Zennetia.SyraLor.Routing.DirectionLink current)
        {
            System.Collections.Generic.List<ulong> linkIds;

            // A single-link path is built when the previous link is a WayPointLink, or when the
            // current link is the same link its from-appearance routes to: same id, number, street
            // offset and street file.
            if (previous is Zennetia.SyraLor.Routing.WayPointLink
            || (current.LinkId == current.m_From.RouteTo.LinkId
            && current.LinkNo == current.m_From.RouteTo.LinkNo
            && current.Street.offset == current.m_From.RouteTo.Street.offset
            && current.Street.file == current.m_From.RouteTo.Street.file))
            {
                linkIds = new System.Collections.Generic.List<ulong>();
                linkIds.Add(current.LinkId);

                // In this case FirstLinkId is the current link itself, and the start is the
                // intersection the from-appearance was reached from.
                this.Initialize(current.LinkId, linkIds, current.m_From.Route.Inter.Location,
                current.m_From.Inter.Location,
                current.LastPoint);
            }
            else
            {
                Zennetia.SyraLor.Routing.IntersectionAppearance appearance = current.m_From;
                Zennetia.SyraLor.LatLon start = previous.FirstPoint;
                linkIds = new System.Collections.Generic.List<ulong>();
                // Walks the Route chain backwards from the current link's appearance until
                // reaching the previous link's first point. Each RouteTo id is inserted at index
                // 0, so the list ends in travel order: visiting C, then B, then A gives [A, B, C].
                while (appearance.Route.Inter.Location != start)
                {
                    Zennetia.SyraLor.Routing.Intersection.Link link = appearance.RouteTo;
                    linkIds.Insert(0, link.LinkId);

                    appearance = appearance.Route;
                }
                // A WayPointLink as the current link adds no id of its own to the path.
                if (!(current is Zennetia.SyraLor.Routing.WayPointLink))
                {
                    linkIds.Add(current.LinkId);
                }

                this.Initialize(previous.LinkId, linkIds, start, previous.LastPoint, current.LastPoint);
            }
        }

        public virtual bool MatchesConstraints(Zennetia.SyraLor.Routing.ConstraintLinks constraints)
        {
            // The count check runs before the loop, so _linkIds[i] stays in range. StartLocation
            // and FirstInterLocation take no part in the match.
            if (constraints.endLocation != this.EndLocation
            || constraints.fromLinkId != this.FirstLinkId || constraints.links.Length != this._linkIds.Count)
            {
                return false;
            }

            for (int i = 0; i < constraints.links.Length; i++)
            {
                if (constraints.links[i] != this._linkIds[i])
                {
                    return false;
                }
            }

            return true;
        }

        public override int GetHashCode()
        {
            int hash, i;

            Zennetia.SyraLor.LatLon start = this.StartLocation;

            // XOR makes the hash independent of link order, and equal ids cancel in pairs, so the
            // list [5, 5] adds the same as an empty list.
            hash = start.GetHashCode() ^ this.EndLocation.GetHashCode() ^ this.FirstLinkId.GetHashCode();
            for (i = 0; i < this._linkIds.Count; i++)
            {
                hash ^= this._linkIds[i].GetHashCode();
            }
            return hash;
        }

        
    }
}
