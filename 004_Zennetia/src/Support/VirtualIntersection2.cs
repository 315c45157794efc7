/*
 * Represents a routing point partway along a street link, built from native address and edge data.
 * Intersection.ConstructFromUnmanaged creates it and then calls SetFromNative. The geometry
 * methods cut the street link's shape points at this location, so a route leg can start or end
 * mid-link.
 */
using Zennetia.SyraLor;
using Zennetia.SyraLor.Routing;

namespace Support
{
	internal class VirtualIntersection2 : Intersection
	{
		/// <summary>
		/// Filled lazily from origAddr by AddressDetails and then cached, so SetFromNative has to
		/// run before the first read.
		/// </summary>
		AddressEx addr = null;
		uint linkNo;
		FeatureInfo offset;
		/// <summary>
		/// Shape-point index on the street link, taken from the native edge data; the geometry code
		/// treats it as the point at or before this location.
		/// </summary>
		int pointNo;
		GBMarshalHelper.gb_address origAddr = new GBMarshalHelper.gb_address();

		internal VirtualIntersection2()
		{
		}

		public AddressEx AddressDetails
		{
			get
			{
				if(addr == null)
				{
					addr = GBMarshalHelper.gb_addressToAddressEx(origAddr);
				}
				return addr;
			}
		}

		public uint Sequence
		{
			get
			{
				return linkNo;
			}
		}

		public FeatureInfo Street2
		{
			get
			{
				return offset;
			}
		}

		public int PointIndex
		{
			get
			{
				return pointNo;
			}
		}

		public void SetFromNative(GBMarshalHelper.gb_address addr, GBMarshalHelper.GbEdgeInfo properties)
		{
			offset = addr.offset;
			linkNo = properties.linkNo;
			pointNo = properties.pointNo;
			origAddr = addr;
		}

		public LatLon[] GetLinkGeometry(FeatureInfo streetLinkID, ushort streetLinkNo, Intersection prevInter, Intersection nextInter)
		{
			var link = LocalStreetLink.GetStreetLink(streetLinkID, streetLinkNo);
			return GetLinkGeometry(link, prevInter, nextInter);
		}
		/// <summary>
		/// Picks a case by comparing the link's end points with the neighbours' overlay-free
		/// locations. When neither neighbour is a link end, nextInter is cast to
		/// VirtualIntersection2, so it must be one or the cast throws.
		/// </summary>
		internal LatLon[] GetLinkGeometry(LocalStreetLink sl, Intersection prevInter, Intersection nextInter)
		{
			var la = prevInter.Location.WithNoOverlay;
			var lb = nextInter.Location.WithNoOverlay;

			var p0 = sl.Points[0];
			var pe = sl.Points[sl.Points.Length - 1];


			var thisLocation = this.Location;

			if(p0 == la && pe == lb)//correct direction
			{
				return sl.Points;
			}
			else if(p0 == lb && pe == la)//oposite direction
			{
				// Link runs lb to la, so a reversed copy is built; points A, B, C become C, B, A.
				var ret = new LatLon[sl.Points.Length];
				int j = sl.Points.Length - 1;
				foreach(var ll in sl.Points)
				{
					ret[j--] = ll;
				}
				return ret;
			}
			else
			{
				int pointNo;
				MathUtil.Distance(sl.Points, out pointNo, this.Location);

				// Next neighbour is the link start, so the result is this location followed by
				// points pointNo down to 0; pointNo 2 gives this, p2, p1, p0.
				if(p0 == lb)
				{
					int len1 = 0;
					var ret1 = new LatLon[pointNo + 2];
					ret1[len1++] = this.Location;
					for(int i = pointNo; i >= 0; i--)
					{
						ret1[len1++] = sl.Points[i];
					}
					return ret1;
				}
				else if(pe == lb)
				{
					// A following shape point equal to this location is skipped by advancing
					// pointNo. The link's final point is compared with ==, while inner points use
					// EqualsNoZ.
					var pointNs = sl.Points[pointNo + 1];
					if(pointNo+1 == sl.Points.Length-1)
					{
						if(thisLocation == pointNs)
						{
							pointNo++;
						}
					}
					else if(thisLocation.EqualsNoZ(pointNs))
					{
						pointNo++;
					}

					// This location plus points pointNo+1 to the end; 6 points with pointNo 2 give
					// this, p3, p4, p5.
					var ret1 = new LatLon[sl.Points.Length - pointNo];
					int len1 = 0;
					ret1[len1++] = this.Location;
					for(int i = pointNo + 1; i < sl.Points.Length; i++)
					{
						ret1[len1++] = sl.Points[i];
					}
					return ret1;
				}
				else if(p0 == la)
				{
					var ret1 = new LatLon[pointNo + 2];
					int len1 = 0;
					for(var i = 0; i < pointNo + 1; i++)
					{
						ret1[len1++] = sl.Points[i];
					}
					ret1[len1++] = this.Location;
					return ret1;
				}
				else if(pe == la)
				{
					// Same skip of a coincident following point, then points from the end down to
					// pointNo + 1, closing with this location.
					var pointNs = sl.Points[pointNo + 1];

					if(pointNo+1 == sl.Points.Length-1)
					{
						if(thisLocation == pointNs)
						{
							pointNo++;
						}
					}
					else if(thisLocation.EqualsNoZ(pointNs))
					{
						pointNo++;
					}

					var ret1 = new LatLon[sl.Points.Length - pointNo];
					int len1 = 0;
					for(var i = sl.Points.Length - 1; i > pointNo; i--)
					{
						ret1[len1++] = sl.Points[i];
					}
					ret1[len1++] = this.Location;
					return ret1;
				}
				else
				{
					//underlying are the same, based on underlying do half streets
					return GetGeometryTo((VirtualIntersection2)nextInter);
				}
			}
		}

		public LatLon[] GetGeometryTo(VirtualIntersection2 otherIntersection)
		{
			// The same link number and street mean both points lie on one street link, so its
			// shape points between them are copied. Otherwise a straight two-point segment is
			// returned.
			if(linkNo == otherIntersection.linkNo && offset == otherIntersection.offset)
			{
				LatLon[] ll;
				if(pointNo <= otherIntersection.pointNo)
				{
					// pointNo 2 and other 5 give this, p3, p4, p5, other.
					ll = new LatLon[2 + (otherIntersection.pointNo - pointNo)];
					int n = 0;
					var sl2 = LocalStreetLink.GetStreetLink(offset, linkNo);
					ll[n++] = this.Location;
					for(int i = pointNo + 1; i <= otherIntersection.pointNo; i++)
					{
						ll[n++] = sl2.Points[i];
					}
					ll[n++] = otherIntersection.Location;
					return ll;
				}
				else
				{
					// The backward walk starts at pointNo itself; 5 and 2 give this, p5, p4, p3,
					// other.
					ll = new LatLon[2 + (pointNo - otherIntersection.pointNo)];
					int n = 0;
					var sl2 = LocalStreetLink.GetStreetLink(offset, linkNo);
					ll[n++] = this.Location;
					for(int i = pointNo; i > otherIntersection.pointNo; i--)
					{
						ll[n++] = sl2.Points[i];
					}
					ll[n++] = otherIntersection.Location;
					return ll;
				}
			}
			return new LatLon[] { this.Location, otherIntersection.Location };
		}

		public virtual bool HasSamePrimaryName(VirtualIntersection2 other)
		{
			return (AddressDetails.m_addr.PrimaryName == other.AddressDetails.m_addr.PrimaryName);
		}
	}
}
