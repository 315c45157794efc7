using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Support;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Geometry;
using Zennetia.SyraLor.Traffic;
using Zennetia.SyraLor.Transactional;

namespace Zennetia.SyraLor.Routing.LinkEdit
{
	/// <summary>
	/// Once compiled, this is crazy-fast for lookups, much faster than LinkEdits
	/// </summary>
	public class CompiledLinkEdits : IDisposable
	{
		private bool m_Disposed;

		internal delegate void WarningDelegate(int rowId, string reason);
		internal delegate void PolygonQueryDelegate(int rowId, string polygonWKT, out IntPtr linkId, out int numLinks);

        private CompiledLinkEdits()
        {
            handle = RoutingNativeMethods.LinkEditCreate();
        }
		
		internal IntPtr handle;

        private LinkEditWarning[] warnings;

	    public LinkEditWarning[] Warnings
	    {
	        get { return warnings; }
	        internal set { warnings = value; }
	    }

	    ~CompiledLinkEdits()
	    {
	        Dispose(false);
	    }

        /// <summary>
        /// Will return true if there is an override for this link, will set speed to -1 if the link is forbidden
        /// </summary>
        /// <param name="linkid">The link ID to lookup, eg, StreetLink.LinkId</param>
        /// <param name="units">The desired units eg, MilesPerHour or KilometersPerHour</param>
        /// <param name="speed">The replacement speed, or -1 if the link is forbidden</param>
        /// <param name="direction">Whether this lookup is in a forward or backward direction along the link geometry</param>
		public bool Lookup(UInt64 linkid, TrafficDirectionType direction, SpeedUnit units, out double speed)
		{
			int mph;
			var hasOverride = RoutingNativeMethods.LinkEditLookup(handle, linkid, direction, out mph) != 0;
		    // Stored speeds are in miles per hour; when there is no override, speed is -1.
		    speed = hasOverride && mph != -1 ? MathUtil.ConvertUnits(mph, SpeedUnit.MilesPerHour, units) : -1;
		    return hasOverride;
		}

		/// <summary>
		/// Builds the native table in one call; the native side calls back to report per-row
		/// warnings and to resolve closure polygons into link IDs.
		/// </summary>
		private void addAllLinkEdits(TransactionalRepository repo)
        {
            var linkEditsTable = repo.Tables["linkedits"];
            var warningList = new List<LinkEditWarning>();

            GCHandle hLinkIds = new GCHandle();
            try
            {
                var callback = new WarningDelegate((rowId, reason) => { addWarning(linkEditsTable, warningList, rowId, reason); });

                var spatialLookup = new PolygonQueryDelegate((int rowId, string polygonWkt, out IntPtr linkIds, out int numLinks) =>
            	{
            		try
					{
						var links = FindLinksInPolygon(polygonWkt);
						// Only one pinned array is held at a time, so the native side must be done
						// with the previous array before the next polygon callback.
						if (hLinkIds.IsAllocated) { hLinkIds.Free(); }
						hLinkIds = GCHandle.Alloc(links.ToArray(), GCHandleType.Pinned);
						linkIds = hLinkIds.AddrOfPinnedObject();
						numLinks = links.Count;
					}
					catch (Exception ex)
					{
						addWarning(linkEditsTable, warningList, rowId, ex.Message);
						linkIds = IntPtr.Zero;
						// Failure is reported to the native side as a null pointer with a count of
						// -1, after recording the row's warning.
						numLinks = -1;
					}
				});

                RoutingNativeMethods.LinkEditBuild(handle, repo.Native, callback, spatialLookup);

                // The native build holds pointers to both delegates; keeping them reachable until
                // it returns stops the GC from collecting them mid-build.
                GC.KeepAlive(callback);
                GC.KeepAlive(spatialLookup);
            }
            finally
            {
                // Unpins the array from the last polygon callback.
                if (hLinkIds.IsAllocated)
                {
                    hLinkIds.Free();
                }

                // Runs even if the build throws, so warnings gathered before the failure are still
                // assigned.
                Warnings = warningList.ToArray();
            }
        }

        private static void addWarning(Table linkEditsTable, List<LinkEditWarning> warningList, int rowId, string reason)
        {
            var linkEdit = new LinkEdit(linkEditsTable, linkEditsTable.ReadRecord(rowId));
            warningList.Add(new LinkEditWarning(linkEdit, reason));
        }

	    /// <summary>
		/// Opens a SQLite file containing link edits and provides a list of Warning records for in error or no-op link edits
		/// </summary>
		public static CompiledLinkEdits Create(string filename)
        {
			using (var repo = new TransactionalRepository(filename))
			{
				// The returned object keeps no reference to repo, so disposing it here is fine.
				return LoadFromRepository(repo);
			}
        }

		internal static CompiledLinkEdits LoadFromRepository(TransactionalRepository repo)
        {
            // Warning callbacks read rows by ID during the build, so the build runs inside this
            // transaction.
            using (new EnsureTransaction(repo))
            {
                var linkEdits = new CompiledLinkEdits();
                linkEdits.addAllLinkEdits(repo);
				return linkEdits;
            }
        }

        internal List<ulong> FindLinksInPolygon(string polyWKT)
        {
            var linkList = new List<ulong>();
            var poly = new Geometry.Polygon(polyWKT);
            // The bounding-box query only narrows the candidates; the exact test is the
            // intersection check below.
            var streets = DataQuery.QueryStreets(poly.BoundingBox, StreetType.ALL);
            foreach (var street in streets)
            {
                foreach (var link in street.Links)
                {
                    if (poly.Intersects(link.Points)) { linkList.Add(link.LinkId); }
                }
            }

            return linkList;
        }

		public void Dispose()
        {
            Dispose(true);
			GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Both Dispose() and the finalizer come here; the flag stops the native table from
            // being deleted twice.
            if (m_Disposed) { return; }

            RoutingNativeMethods.LinkEditDelete(handle);
            m_Disposed = true;
        }
	}
}
