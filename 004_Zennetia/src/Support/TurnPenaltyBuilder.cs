/*
 * Collects route entries for turns, for one routing strategy, into the shared penalties list. Each
 * Add method appends one entry built from a pair of direction links or from an intersection chain.
 * The U-turn method reads the strategy's flags to pick which kind of entry to append, if any.
 */
using System.Collections.Generic;
using Zennetia.SyraLor.Routing;
using Zennetia.SyraLor.Util;

namespace Support
{
    internal class TurnPenaltyBuilder
    {
        /// <summary>
        /// Read by the U-turn and crossing methods for their flags and penalty amounts; the
        /// constructor sets it.
        /// </summary>
        internal Zennetia.SyraLor.Routing.RoutingStrategy strategy;
        /// <summary>
        /// Accumulates every entry built by this instance, in call order; nothing here ever removes
        /// one.
        /// </summary>
        internal System.Collections.Generic.List<RoutePath2> penalties;
        
        internal TurnPenaltyBuilder(Zennetia.SyraLor.Routing.RoutingStrategy strategy)
        {
            this.strategy = strategy;
            penalties = new System.Collections.Generic.List<RoutePath2>();
        }
        
        /// <summary>
        /// Walks the next chain from start.next until a node at end.loc is reached. Each step
        /// advances before it records, so start.next's own inbound link is skipped and the end
        /// node's inbound link is the last one added. If start.next is already at end.loc, the via
        /// list stays empty.
        /// </summary>
        internal void AddIntersectionPenalty(Zennetia.SyraLor.Routing.IntersectionDescription end, Zennetia.SyraLor.Routing.IntersectionDescription start)
        {
            System.Collections.Generic.List<ulong> list = new System.Collections.Generic.List<ulong>();
            Zennetia.SyraLor.Routing.IntersectionDescription current = start.next;
            while ((current.loc != end.loc))
            {
                current = current.next;
                list.Add(current.inbound.LinkId);
            }
            RouteSegmentKey ev = new RouteSegmentKey(0);
            ev.Initialize(start.outbound.LinkId, list, end.loc, start.next.loc, end.loc);
            penalties.Add(ev);
        }
        
        internal bool TryAddUTurnPenalty(Zennetia.SyraLor.Routing.TurnMovementEvent turn)
        {
            return this.TryAddUTurnPenalty(turn.FirstLink, turn.LastLink);
        }
        
        /// <summary>
        /// Three outcomes. If U-turns are allowed with a positive penalty, a timed segment is
        /// added. If U-turns are not allowed, a key with 0u is added. If they are allowed but the
        /// penalty is zero or less, nothing is added and the method returns false.
        /// </summary>
        internal bool TryAddUTurnPenalty(Zennetia.SyraLor.Routing.DirectionLink fromLink, Zennetia.SyraLor.Routing.DirectionLink toLink)
        {
            if (((this.strategy.AllowUTurns && (this.strategy.InternalUTurnPenaltyCentiseconds > 0))))
            {
                penalties.Add(RouteSegment.CreateBetween(fromLink, toLink, strategy.InternalUTurnPenaltyCentiseconds));
                return true;
            }
            if (!strategy.AllowUTurns)
            {
                penalties.Add(RouteSegmentKey.CreateFromDirectionLinks(fromLink, toLink, 0u));
                return true;
            }
            return false;
        }
        
        internal void AddCrossingPenalty(Zennetia.SyraLor.Routing.DirectionLink fromLink, Zennetia.SyraLor.Routing.DirectionLink toLink)
        {
            // Unlike the U-turn case, the strategy's crossing penalty is used as-is, even when it
            // is zero.
            penalties.Add(RouteSegment.CreateWithLinkIds(fromLink, toLink, strategy.InternalCrossingTurnPenaltyCentiseconds));
        }
        
        internal void AddUTurnRestriction(Zennetia.SyraLor.Routing.DirectionLink fromLink, Zennetia.SyraLor.Routing.DirectionLink toLink)
        {
            penalties.Add(RouteSegmentKey.CreateFromLinkPair(fromLink, toLink));
        }
    }
}
