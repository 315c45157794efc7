using System.Collections.Generic;
using System.Linq;
using LanraVia.Db;

namespace LanraVia.Geo
{
    /// <summary>
    /// The points of a track or route as a list of segments. A track point with Fp set starts a
    /// new segment; a route has one segment per route waypoint (Segment.RouteWP set). Point
    /// indexes run over all segments in order.
    /// </summary>
    public class Segments : List<Segment>
    {
        public Segments() { }

        public Segments(IEnumerable<Trackpoint> points)
        {
            foreach (var p in points)
                AddPoint(p);
        }

        /// <summary>Only the first segment is checked. An empty list is never a route.</summary>
        public bool IsRoute { get { return Count > 0 && this[0].RouteWP != null; } }

        /// <summary>Appends the segments of another track.</summary>
        public void Add(Segments segments)
        {
            AddRange(segments);
        }

        public int CountPoints { get { return this.Sum(s => s.Count); } }

        /// <summary>Appends to the last segment; a track point with Fp set opens a new one.</summary>
        public void AddPoint(IMarkPoint point)
        {
            if (Count == 0 || (point is Trackpoint tp && tp.Fp && this[Count - 1].Count > 0))
                Add(new Segment());
            this[Count - 1].Add(point);
        }

        public IMarkPoint GetPoint(int index)
        {
            foreach (var s in this)
            {
                if (index < s.Count)
                    return s[index];
                index -= s.Count;
            }
            throw new System.ArgumentOutOfRangeException(nameof(index));
        }

        /// <summary>Inserts at the overall index; an index past the end appends.</summary>
        public void InsertPoint(IMarkPoint point, int index)
        {
            foreach (var s in this)
            {
                if (index <= s.Count)
                {
                    s.Insert(index, point);
                    return;
                }
                index -= s.Count;
            }
            AddPoint(point);
        }

        public void RemovePoints(List<IMarkPoint> points)
        {
            var remove = new HashSet<IMarkPoint>(points);
            foreach (var s in this)
            {
                s.RemoveAll(p => remove.Contains(p));
                s.SetDirty();
            }
            RemoveAll(s => s.Count == 0);
        }

        public Coordinate FirstPoint { get { return this.FirstOrDefault(s => s.Count > 0)?.First().Coordinate; } }

        public Coordinate LastPoint { get { return this.LastOrDefault(s => s.Count > 0)?.Last().Coordinate; } }

        public LocationArea BoundingBox { get { return new LocationArea(this.Where(s => s.Count > 0).Select(s => s.BoundingBox).ToList()); } }

        /// <summary>All points in one list, in order.</summary>
        public List<IMarkPoint> GetList()
        {
            return this.SelectMany(s => s).ToList();
        }

        /// <summary>All points joined into one segment.</summary>
        public Segment AllJoined()
        {
            var r = new Segment();
            foreach (var p in GetList())
                r.Add(p);
            return r;
        }

        /// <summary>Numbers the points 1, 2, 3, ... over all segments, as the database does.</summary>
        public void RenumberPos()
        {
            int pos = 1;
            foreach (var s in this)
                foreach (var p in s)
                    p.Pos = pos++;
        }

        /// <summary>The points as track points of the given parent, numbered from 1.</summary>
        public List<Trackpoint> GetRenumberedList(int idparent)
        {
            RenumberPos();
            var r = new List<Trackpoint>();
            foreach (var p in GetList().OfType<Trackpoint>())
            {
                p.IdParent = idparent;
                r.Add(p);
            }
            return r;
        }

        /// <summary>
        /// Closes the gaps: clears Fp on every point but the first and joins all segments into one.
        /// Returns the number of gaps closed.
        /// </summary>
        public int CloseAllFps()
        {
            int closed = 0;
            var all = AllJoined();
            for (int i = 1; i < all.Count; i++)
            {
                if (all[i] is Trackpoint tp && tp.Fp)
                {
                    tp.Fp = false;
                    closed++;
                }
            }
            if (closed > 0)
            {
                Clear();
                Add(all);
            }
            return closed;
        }

        public Segments Reduced(double min_distance_degree)
        {
            var r = new Segments();
            foreach (var s in this)
                r.Add(s.Reduced(min_distance_degree));
            return r;
        }

        public Segments Clone
        {
            get
            {
                var r = new Segments();
                foreach (var s in this)
                {
                    var c = s.Clone;
                    c.RouteWP = s.RouteWP;
                    r.Add(c);
                }
                return r;
            }
        }

        public void SetDirty()
        {
            foreach (var s in this)
                s.SetDirty();
        }
    }
}
