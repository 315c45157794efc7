/*
 * Models a routing-graph node tied to a native pointer, and that pointer alone defines its
 * identity. ConstructFromUnmanaged builds the matching subclass from native data and attaches the
 * route calculator. InitLinks then reads outgoing links lazily from native code into a chain,
 * which Links enumerates and LinkTo, FlagsTo, NumLinks and IsJoinedByLink search.
 * GetLinkedIntersections gathers neighbours from nearby street links, this node's links and the
 * route's virtual intersections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Repositories;
using Zennetia.SyraLor.Traffic;
using Support;



namespace Zennetia.SyraLor.Routing
{
	[Unobfuscated]
	internal class Intersection
	{
		internal IntPtr  LinkHandle = IntPtr.Zero;


		protected Intersection()
		{
		}

		internal bool UTurnException;
		internal bool isRealIntersection;

		/// <summary>
		/// Equals, GetHashCode and == compare only this value, so two instances whose Ptr is still
		/// IntPtr.Zero count as equal.
		/// </summary>
		internal IntPtr Ptr = IntPtr.Zero;
		/// <summary>
		/// InitLinks reads native links through this, so it must be set first, as
		/// ConstructFromUnmanaged does.
		/// </summary>
		internal IRouteCalculator2 routing = null;

		/// <summary>
		/// Head of the chain built by InitLinks. Each new link goes in front and points to the old
		/// head through prev, so Links yields links in reverse order of the native walk.
		/// </summary>
		private Link m_link = null;

		/////////////////////////////////////////////////////
		public virtual LatLon Location { get; set; }

		/////////////////////////////////////////////////////
		public override bool Equals(object obj)
		{
			var that = obj as Intersection;
			if((object)that != null)
			{
				if(that.Ptr == Ptr)
				{
					return true;
				}
			}

			return false;
		}

		/////////////////////////////////////////////////////
		public override int GetHashCode()
		{
			return Ptr.GetHashCode();
		}

		/////////////////////////////////////////////////////
		public static bool operator ==(Intersection lhs, Intersection rhs)
		{
			// The casts to object keep the null checks from recursing into this operator.
			if(ReferenceEquals(lhs, rhs))
			{
				return true;
			}
			if((object)lhs == null || (object)rhs == null)
			{
				return false;
			}

			return lhs.Equals(rhs);
		}

		/////////////////////////////////////////////////////
		public static bool operator !=(Intersection lhs, Intersection rhs)
		{
			return !(lhs == rhs);
		}

		/////////////////////////////////////////////////////
		public virtual bool IsEndPoint
		{
			get
			{
				return false;
			}
		}

		/////////////////////////////////////////////////////
		internal List<Intersection> GetLinkedIntersections(IRouteCalculator2 route, List<LocalStreetLink> allLinks)
		{
			return GetLinkedIntersections(route, allLinks, null);
		}

		/////////////////////////////////////////////////////
		internal List<Intersection> GetLinkedIntersections(IRouteCalculator2 route, List<LocalStreetLink> allLinks, List<LocalStreetLink> links)
		{
			List<Intersection> ret = new List<Intersection>();
			var inter = this;
			// An overlay node with an underlying intersection is searched through that node, but
			// the box query below still uses this node's Location.
			ComplexIntersection vi = this as ComplexIntersection;
			if((object)vi != null)
			{
				if(vi.UnderylyingIntersection != null)
				{
					inter = vi.UnderylyingIntersection;
				}
			}

			var allLinksTmp = allLinks;
			// With no candidate links given, it fetches those in a zero-size box at this location.
			if(allLinks == null || allLinks.Count == 0)
			{
				allLinksTmp = new List<LocalStreetLink>();
				var res = DataQuery.QueryLinks(new BoundingBox(new LatLon[] { Location.WithNoOverlay, Location.WithNoOverlay}));
				foreach(var link in res)
				{
					allLinksTmp.Add((LocalStreetLink)link);
				}
			}



			for(int i = 0; i < allLinksTmp.Count; i++)
			{
				LocalStreetLink link = allLinksTmp[i];
				// A virtual node accepts every candidate and takes its last point as the far end.
				// A plain node only accepts links starting or ending at its location and takes the
				// opposite end.
				if(inter is VirtualIntersection2 || link.Points[0].Equals(inter.Location) || link.Points[link.Points.Length - 1].Equals(inter.Location))
				{
					Intersection other;
					if(link.Points[0].Equals(inter.Location) || inter is VirtualIntersection2)
					{
						other = route.FindIntersection(link.Points[link.Points.Length - 1]);
					}
					else
					{
						other = route.FindIntersection(link.Points[0]);
					}
					if(other == null)
					{
						continue;
					}
					var check = true;
					if(inter is VirtualIntersection2)
					{
						check = inter.IsJoinedByLink(link, other);
					}
					if(check)
					{
						// When links is given, each neighbour added to ret in any pass gets its
						// street link appended at the same index.
						if(links != null)
						{
							links.Add(link);
						}
						ret.Add(other);

						// A virtual node also adds the node nearest the link's first point, or
						// else its last point, if that node is joined by the same link.
						if(inter is VirtualIntersection2)
						{
							other = route.NearestIntersection(link.FirstPoint);
							if(other == null)
							{
								other = route.NearestIntersection(link.LastPoint);
							}

							if(other != null && inter.IsJoinedByLink(link, other))
							{
								if(links != null)
								{
									links.Add(link);
								}
								ret.Add(other);
							}
						}
					}
				}
			}

			// This pass adds the node's own link targets and, unlike the first pass, skips nodes
			// already in ret.
			foreach(var l in Links)
			{
				var otherInter =  l.other;
				if(!ret.Contains(otherInter))
				{
					if(links != null)
					{
						links.Add(LocalStreetLink.GetStreetLink(l.FirstStreet, l.FirstLinkNo));
					}

					ret.Add(l.other);
				}
			}

			// Adds the route's virtual nodes that link to inter, recording that link's last street
			// and link number.
			foreach(VirtualIntersection2 vir in route.Virtuals)
			{
				if(vir.HasLinkTo(inter) && !ret.Contains(vir))
				{
					if(links != null)
					{
						var link = vir.LinkTo(inter);
						links.Add(LocalStreetLink.GetStreetLink(link.LastStreet, link.LastLinkNo));
					}
					ret.Add(vir);
				}
			}
			return ret;
		}

		/////////////////////////////////////////////////////
		private bool IsJoinedByLink(LocalStreetLink sl, Intersection other)
		{
			// Requires a link of this node matching the candidate's street and link number. The
			// other node is checked only when it has loaded links and DIR_TRAVEL is 'B', and then
			// it must carry the same link.
			var found = false;
			foreach(var link in Links)
			{
				if(link.FirstStreet == sl.linkid)
				{
					if(link.FirstLinkNo == sl.linkno)
					{
						found = true;
						break;
					}
				}
			}

			if(!found)
			{
				return false;
			}

			//no links on other ? true.
			if(!other.HasLinks || (sl.Flags.DIR_TRAVEL != 'B'))
			{
				return true;
			}

			// HasLinks does not call InitLinks, so other counts as linkless until its links are
			// loaded.
			var found2 = false;
			foreach(var link in other.Links)
			{
				if(link.FirstStreet == sl.linkid)
				{
					if(link.FirstLinkNo == sl.linkno)
					{
						found2 = true;
						break;
					}
				}
			}

			return found2;
		}

		/////////////////////////////////////////////////////
		public double Lat
		{
			get
			{
				return Location.Lat;
			}
		}

		/////////////////////////////////////////////////////
		public double Lon
		{
			get
			{
				return Location.Lon;
			}
		}

		/////////////////////////////////////////////////////
		public bool LinksInited
		{
			get;
			private set;
		}

		/////////////////////////////////////////////////////
		public void InitLinks()
		{
			if(LinksInited)
			{
				return;
			}

			// Walks the native link list from this node until the next pointer is zero.
			var ptr = routing.GetNextIntersection(Ptr);

			IntPtr end, linkptr;
			var doJava = routing.GotDirections;
			while(ptr != IntPtr.Zero)
			{
				linkptr = IntPtr.Zero;
				end = IntPtr.Zero;
				// When the route has directions, links the native side reports as super links are
				// skipped via the pointer it returns.
				if(doJava && RoutingNativeMethods.IsSuper(ptr, ref end, ref linkptr) != 0)
				{
					ptr = linkptr;
					continue;
				}
				Link link = new Link();

				IntPtr nativeitr = IntPtr.Zero;
				// One native call fills distance, id, number, street, mask, and the end and next
				// pointers. The item pointer then looks up route flags in the repository for the
				// street's file.
				RoutingNativeMethods.GetLinkUniDetails(routing.Handle, ptr, ref link.distance, ref link.LinkId, ref nativeitr, ref link.LinkNo, ref link.Street, ref end, ref linkptr, ref link.isMask);
				link.flags = SimpleRepository.ForFile(link.Street.file).GetRouteFlag(nativeitr, 0);

				link.Ptr = ptr;
				link.other = routing.FindIntersection(end);
				link.prev = m_link;
				m_link = link;

				ptr = linkptr;
			}
			// Set only after the walk, so repeat calls return at once; ResetLinks clears the chain
			// and this flag to force a fresh read.
			LinksInited = true;
		}

		/////////////////////////////////////////////////////
		internal void ResetLinks()
		{
			m_link = null;
			LinksInited = false;
		}

		/////////////////////////////////////////////////////
		internal static Intersection ConstructFromUnmanaged(IRouteCalculator2 r, IntersectionUnmanaged inter)
		{
			Intersection Inter;
			switch(inter.type)
			{
			case IntersectionClass.Intersection:
				Inter = new Intersection();
				break;
			case IntersectionClass.VirtualIntersection:
				Inter = new VirtualIntersection2();
				break;
			case IntersectionClass.StopIntersection:
				{
					Inter = new StopIntersection();
					// The first route stop at the same location becomes EndPoint. With no match it
					// stays null and IsEndPoint is false.
					if(inter.isEndPoint == 1 || inter.isWaypoint == 1)
					{
						RouteStop end = null;
						for(int i = 0; i < r.FullStops.Length; i++)
						{
							if(r.FullStops[i].StopData.Location == inter.location)
							{
								end = r.FullStops[i].StopData;
								break;
							}
						}
						((StopIntersection)Inter).EndPoint = end;
					}
				}
				break;
			case IntersectionClass.OverlayIntersection:
				{
					Intersection underlying = null;
					// The underlying node is looked up only when the location carries an overlay,
					// and the overlay node is real only if that node is.
					if(inter.location != inter.location.WithNoOverlay)
					{
						underlying = r.NearestIntersection(inter.location.WithNoOverlay);
					}

					Inter = new ComplexIntersection(underlying);
					(Inter as ComplexIntersection).OverlayLevel = inter.location.OverlayLevel;
					Inter.isRealIntersection = underlying != null && underlying.isRealIntersection;
				}
				break;
			default:
				throw new InternalRoutingException("Unknown intersection class");
			}
			Inter.Ptr = inter.native;
			// Every node stores its location without overlay; overlay nodes keep their level
			// separately.
			Inter.Location = inter.location.WithNoOverlay;

			if(!(Inter is ComplexIntersection))
			{
				Inter.isRealIntersection = inter.isRealIntersection == 1;
			}
			Inter.LinkHandle = IntPtr.Zero;
			Inter.routing = r;

			// This also holds for StopIntersection, which derives from VirtualIntersection2; the
			// address is filled from the location with its overlay still attached.
			if(Inter is VirtualIntersection2)
			{
				VirtualIntersection2 Vinter = (VirtualIntersection2)Inter;
				GBMarshalHelper.gb_address addr = new GBMarshalHelper.gb_address();
				GBMarshalHelper.GbEdgeInfo properties = new GBMarshalHelper.GbEdgeInfo();
				r.FillAddress(inter.location, ref addr, ref properties);

				Vinter.SetFromNative(addr, properties);
			}

			return Inter;
		}

		/////////////////////////////////////////////////////
		public int NumLinks
		{
			// Counts by enumerating Links, which loads them on first use.
			get
			{
				var ret = 0;
				foreach(var link in Links)
				{
					ret++;
				}
				return ret;
			}
		}

		/////////////////////////////////////////////////////
		internal int NumOtherLinks(DirectionLink link)
		{
			int count = 0;
			foreach(var l in Links)
			{
				// Counts only links that differ from link in LinkId or LinkNo.
				if(l.LinkId != link.LinkId || l.LinkNo != link.LinkNo)
				{
					count++;
				}
			}
			return count;
		}

		/////////////////////////////////////////////////////
		public RouteFlag FlagsTo(Intersection other)
		{
			var link = LinkTo(other);
			if(link != null)
			{
				return link.Flags;
			}
			throw new InternalRoutingException("Other intersection not found");
		}

		/////////////////////////////////////////////////////
		public Link LinkTo(Intersection other)
		{
			foreach(var link in Links)
			{
				// Matches with ==, so by native pointer; the first match in Links order wins.
				if(link.other == other)
				{
					return link;
				}
			}
			return null;
		}

		/////////////////////////////////////////////////////
		public Link LinkTo(LatLon point)
		{
			foreach(var link in Links)
			{
				if(link.other.Location == point)
				{
					return link;
				}
			}
			return null;
		}

		/////////////////////////////////////////////////////
		public bool HasLinkTo(Intersection other)
		{
			return LinkTo(other) != null;
		}

		/////////////////////////////////////////////////////
		private bool HasLinks
		{
			get
			{
				return m_link != null;
			}
		}

		/////////////////////////////////////////////////////
		internal virtual IEnumerable<Link> Links
		{
			get
			{
				// InitLinks runs when enumeration starts, not when the property is read.
				InitLinks();

				var link = m_link;

				while(link != null)
				{
					yield return link;
					link = link.prev;
				}
			}
		}

		public virtual Address DirectionsGenerationAddress
		{
			get
			{
				return null;
			}
		}

		[Unobfuscated]
		/////////////////////////////////////////////////////
		[Flags]
		[MakeNativeEnum("LinkMaskFlags.h", "LinkFlagBits")]
		internal enum LinkMaskFlags : int
		{
			LINK_MASK_SUPERLINK						= (1 << 0),
			LINK_MASK_DONTROUTE						= (1 << 1),
			LINK_MASK_SEEN_UNCONSTRAINED			= (1 << 2),
			LINK_MASK_UNIVERSE_BIRTHPLACE			= (1 << 3),
			LINK_MASK_ROAD_CROSSING_DISCOURAGED		= (1 << 4),
			LINK_MASK_VIRTUAL_UNILINK				= (1 << 5),
			LINK_MASK_NEVER_ROUTE					= (1 << 6),
			LINK_MASK_PENALIZED						= (1 << 7),
			LINK_MASK_TIMEZONE						= (0xff << 8),
			LINK_MASK_FROM_REF						= (1 << 16),
			LINK_MASK_TO_REF						= (1 << 17),
			LINK_MASK_NO_TMC						= (1 << 18),
			LINK_MASK_ROUTABLE						= (1 << 19),
			LINK_MASK_ROUTE_CLASSIFICATION			= (0xf << 20),
			LINK_MASK_IGNORE_RESTRICTED_LINK_PENALTY = (1 << 20),
			LINK_MASK_PRIVATE_CUSTOM_ROUTING_LINK	= (1 << 21),
		}

		[Unobfuscated]
		[JSONSerializable]
		internal class Link
		{
			public Intersection other;

			internal IntPtr Ptr;

			internal FeatureInfo Street;
			public ushort LinkNo;

			[Serialize(OnlyIf = GeoStreamMode.Navigation)]
			public uint distance;
			public Link prev;

			[Serialize]
			public RouteFlag flags;
			[Serialize(OnlyIf = GeoStreamMode.Navigation)]
			public ulong LinkId;

			internal uint isMask;


			public static readonly ulong OffStreetLinkId = 1;
			internal TrafficDirectionType TrafficDirection
			{
				get
				{
					// FromRef is tested first, so with both bits set, as in isMask 0x30500, the
					// result is FromRef.
					if((isMask & (uint)LinkMaskFlags.LINK_MASK_FROM_REF) != 0)
					{
						return TrafficDirectionType.FromRef;
					}
					else if((isMask & (uint)LinkMaskFlags.LINK_MASK_TO_REF) != 0)
					{
						return TrafficDirectionType.ToRef;
					}
					return TrafficDirectionType.NotSpecified;
				}
			}

			internal bool IsOffStreet
			{
				get
				{
					return LinkId == OffStreetLinkId;
				}
			}

			//////////////////////////////
			public RouteFlag Flags
			{
				get
				{
					return flags;
				}
			}

			//////////////////////////////
			public virtual RouteFlag LastFlags
			{
				// The First and Last members here all return the same street, number, id and
				// flags.
				get
				{
					return flags;
				}
			}

			//////////////////////////////
			public virtual ushort LastLinkNo
			{
				get
				{
					return LinkNo;
				}
			}

			//////////////////////////////
			public virtual ulong LastLinkId
			{
				get
				{
					return LinkId;
				}
			}

			//////////////////////////////
			public virtual FeatureInfo LastStreet
			{
				get
				{
					return Street;
				}
			}

			//////////////////////////////
			public virtual FeatureInfo FirstStreet
			{
				get
				{
					return Street;
				}
			}

			//////////////////////////////
			public virtual ushort FirstLinkNo
			{
				get
				{
					return LinkNo;
				}
			}

			//////////////////////////////
			public virtual LatLon FirstEndLocation
			{
				get
				{
					return other.Location;
				}
			}

			//////////////////////////////
			internal int TimeZone
			{
				get
				{
					// Takes bits 8 to 15 of isMask; isMask 0x30500 gives 5.
					return (int)(isMask >> 8) & 255;
				}
			}
		}
	}
}
