/*
 * Maps rectangles in a 32-bit x/y grid to keys along a Hilbert curve, and covers a query rectangle
 * with a bounded list of key ranges. A four-state table built in the static constructor drives
 * every descent: at each level the quadrant picks a child that supplies a two-bit curve digit and
 * the state for the next level down. ComputeKey walks that table for one box until its corners
 * fall in different quadrants. GetHilbertRanges splits the grid breadth-first in CollectCells, and
 * BuildRanges then clamps, sorts and merges the resulting cells into contiguous ranges. A box with
 * minX above maxX is split into two halves at the _x values of the two LatLon ends.
 */
using System;
using System.Collections.Generic;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Indexes;
using Zennetia.SyraLor.Internal;

namespace Support
{
    internal class HilbertCurve
    {
        /// <summary>
        /// Highest coordinate bit; ComputeKey starts its descent here and goes down one level per
        /// bit.
        /// </summary>
        private const int TopBit = 31;

        private const int MinScale = 4;

        internal const ulong ByteMask = 0xFF;

        private static readonly QuadNode State0;

        private static readonly QuadNode State1;

        private static readonly QuadNode State2;

        private static readonly QuadNode State3;

        /// <summary>
        /// Cached sort delegate, created on first use in BuildRanges and reused afterwards.
        /// </summary>
        private static Comparison<QuadCell> cellComparison;

        /// <summary>
        /// State0 is the start state of every descent. Each state's four children are indexed by
        /// quadrant (2*yBit + xBit), and each child gives the Hilbert digit for that quadrant and
        /// the state to use one level finer.
        /// </summary>
        static HilbertCurve()
        {
            HilbertCurve.State0 = new QuadNode();
            HilbertCurve.State1 = new QuadNode();
            HilbertCurve.State2 = new QuadNode();
            HilbertCurve.State3 = new QuadNode();
            HilbertCurve.State0.SetChildren(new QuadChild[]
            {
                new QuadChild(0u, HilbertCurve.State3),
                new QuadChild(3u, HilbertCurve.State1),
                new QuadChild(1u, HilbertCurve.State0),
                new QuadChild(2u, HilbertCurve.State0)
            });
            HilbertCurve.State1.SetChildren(new QuadChild[]
            {
                new QuadChild(2u, HilbertCurve.State1),
                new QuadChild(3u, HilbertCurve.State0),
                new QuadChild(1u, HilbertCurve.State1),
                new QuadChild(0u, HilbertCurve.State2)
            });
            HilbertCurve.State2.SetChildren(new QuadChild[]
            {
                new QuadChild(2u, HilbertCurve.State2),
                new QuadChild(1u, HilbertCurve.State2),
                new QuadChild(3u, HilbertCurve.State3),
                new QuadChild(0u, HilbertCurve.State1)
            });
            HilbertCurve.State3.SetChildren(new QuadChild[]
            {
                new QuadChild(0u, HilbertCurve.State0),
                new QuadChild(1u, HilbertCurve.State3),
                new QuadChild(3u, HilbertCurve.State2),
                new QuadChild(2u, HilbertCurve.State3)
            });
        }

        /// <summary>
        /// Returns the Hilbert digits of the smallest cell holding the whole box, OR-ed with that
        /// cell's scale. Digits go at bit*2, so bits 31 down to 4 fill key bits 63 down to 8 and
        /// leave the low byte for the scale. Throws when minY exceeds maxY; when minX exceeds maxX
        /// the result is key 0 with scale 32, the whole grid.
        /// </summary>
        internal static ulong ComputeKey(uint minX, uint minY, uint maxX, uint maxY)
        {
            SyraLorLicense.CheckCanUseTransactional();
            bool invalid = minY > maxY;
            if (invalid)
            {
                throw new ArgumentException();
            }
            uint scale = 32u;
            ulong key = 0uL;
            bool ordered = minX <= maxX;
            if (ordered)
            {
                scale = 4u;
                QuadNode node = HilbertCurve.State0;
                // The loop stops at bit 4, so a point, or any box that never splits, ends with
                // scale 4. Example: if minX and maxX first differ at bit 20, digits for bits 31 to
                // 21 are set and scale becomes 21.
                for (int bit = HilbertCurve.TopBit; bit >= 4; bit--)
                {
                    uint minXBit = minX >> bit & 1u;
                    uint maxXBit = maxX >> bit & 1u;
                    uint minYBit = minY >> bit & 1u;
                    uint maxYBit = maxY >> bit & 1u;
                    bool splits = minXBit != maxXBit || minYBit != maxYBit;
                    if (splits)
                    {
                        scale = (uint)(bit + 1);
                        break;
                    }
                    // The child supplies both the digit for this level and the state used at the
                    // next finer level.
                    QuadChild child = node.Children[(int)((ulong)(2u * minYBit + minXBit))];
                    key |= (ulong)child.Index << bit * 2;
                    node = child.Node;
                }
            }
            return key | scale;
        }

        /// <summary>
        /// Throws when minY exceeds maxY or when maxRanges is below 1. maxRanges caps the number of
        /// cells CollectCells works toward, which in turn limits how many ranges BuildRanges can
        /// produce.
        /// </summary>
        internal static List<HilbertRange> GetHilbertRanges(uint minX, uint minY, uint maxX, uint maxY, int maxRanges)
        {
            SyraLorLicense.CheckCanUseTransactional();
            bool invalid = minY > maxY || maxRanges < 1;
            if (invalid)
            {
                throw new ArgumentException();
            }
            bool ordered = minX <= maxX;
            List<QuadCell> cells;
            if (ordered)
            {
                cells = HilbertCurve.CollectCells(minX, minY, maxX, maxY, maxRanges);
            }
            else
            {
                cells = new List<QuadCell>();
                // Each half of a wrapped box gets half the budget. With a budget of 1 both halves
                // get 0, so CollectCells returns only the whole-grid root cell for each.
                cells.AddRange(HilbertCurve.CollectCells(new LatLon(0.0, -180.0)._x, minY, maxX, maxY, maxRanges / 2));
                cells.AddRange(HilbertCurve.CollectCells(minX, minY, new LatLon(0.0, 180.0)._x, maxY, maxRanges / 2));
            }
            return HilbertCurve.BuildRanges(cells);
        }

        /// <summary>
        /// Splits the grid breadth-first from a root cell covering all 32-bit coordinates and
        /// returns cells that together cover the query box.
        /// </summary>
        private static List<QuadCell> CollectCells(uint minX, uint minY, uint maxX, uint maxY, int maxCells)
        {
            List<QuadCell> list = new List<QuadCell>();
            Queue<QuadCell> queue = new Queue<QuadCell>();
            queue.Enqueue(new QuadCell
            {
                Node = HilbertCurve.State0,
                MinX = 0u,
                MinY = 0u,
                MaxX = uint.MaxValue,
                MaxY = uint.MaxValue,
                Key = 0uL,
                Scale = 32
            });
            // Each pass removes one queued cell and adds it back plus up to four children, so the
            // total grows by at most four. The check keeps that total within maxCells. Because the
            // queue is breadth-first, scales never rise from front to back; once the front cell
            // reaches scale 4, every queued cell has too.
            while (queue.Count > 0 && queue.Count + list.Count + 4 <= maxCells)
            {
                bool smallest = queue.Peek().Scale <= 4;
                if (smallest)
                {
                    break;
                }
                QuadCell parent = queue.Dequeue();
                // The split parent is also kept, with its scale folded into its key and Scale set
                // to 0.
                list.Add(new QuadCell
                {
                    Node = parent.Node,
                    MinX = parent.MinX,
                    MinY = parent.MinY,
                    MaxX = parent.MaxX,
                    MaxY = parent.MaxY,
                    Key = (parent.Key | (ulong)parent.Scale),
                    Scale = 0
                });
                int scale = parent.Scale - 1;
                // Example: from the root (scale 32) a child has scale 31 and extent 0x7FFFFFFF.
                // Quadrant 3 sets bit 31 of both minima, so that child spans 0x80000000 to
                // 0xFFFFFFFF.
                uint extent = (uint)((1L << (scale & 31)) - 1L);
                for (uint quadrant = 0u; quadrant <= 3u; quadrant += 1u)
                {
                    QuadChild child = parent.Node.Children[(int)quadrant];
                    uint cellMinX = parent.MinX | (quadrant & 1u) << scale;
                    uint cellMinY = parent.MinY | (quadrant & 2u) >> 1 << scale;
                    QuadCell cell = new QuadCell
                    {
                        Node = child.Node,
                        MinX = cellMinX,
                        MinY = cellMinY,
                        MaxX = cellMinX + extent,
                        MaxY = cellMinY + extent,
                        Scale = scale,
                        Key = (parent.Key | (ulong)child.Index << scale * 2)
                    };
                    // Cells outside the query are dropped. Cells fully inside are final, and
                    // partly covered cells are queued to be split further.
                    bool overlaps = maxX >= cell.MinX && minX <= cell.MaxX && maxY >= cell.MinY && minY <= cell.MaxY;
                    if (overlaps)
                    {
                        bool contained = cell.MinX >= minX && cell.MaxX <= maxX && cell.MinY >= minY && cell.MaxY <= maxY;
                        if (contained)
                        {
                            list.Add(cell);
                        }
                        else
                        {
                            queue.Enqueue(cell);
                        }
                    }
                }
            }
            // Cells still queued when the budget or the scale limit stops the loop are kept whole,
            // so the result can cover more area than the query.
            list.AddRange(queue);
            return list;
        }

        /// <summary>
        /// Clamps every cell's bounds to the _x and _y of the two LatLon corners and sorts the
        /// cells by LowKey, then HighKey. It then merges runs whose key intervals overlap or touch
        /// into one HilbertRange that holds its member cells. An empty list gives no ranges.
        /// </summary>
        private static List<HilbertRange> BuildRanges(List<QuadCell> cells)
        {
            LatLon lowerBound = new LatLon(-90.0, -180.0);
            LatLon upperBound = new LatLon(90.0, 180.0);
            foreach (QuadCell cell in cells)
            {
                cell.MinX = Math.Min(upperBound._x, Math.Max(lowerBound._x, cell.MinX));
                cell.MaxX = Math.Min(upperBound._x, Math.Max(lowerBound._x, cell.MaxX));
                cell.MinY = Math.Min(upperBound._y, Math.Max(lowerBound._y, cell.MinY));
                cell.MaxY = Math.Min(upperBound._y, Math.Max(lowerBound._y, cell.MaxY));
            }
            if (HilbertCurve.cellComparison == null)
            {
                HilbertCurve.cellComparison = new Comparison<QuadCell>(HilbertCurve.CompareCells);
            }
            cells.Sort(HilbertCurve.cellComparison);
            List<HilbertRange> ranges = new List<HilbertRange>();
            if (cells.Count > 0)
            {
                ulong low = cells[0].LowKey;
                ulong high = cells[0].HighKey;
                List<QuadCell> members = new List<QuadCell> { cells[0] };
                // The loop revisits cells[0]. The equality check skips it, and any other cell with
                // an identical key interval, so such cells are not added twice.
                foreach (QuadCell cell in cells)
                {
                    // Key intervals that touch are merged. With high at 10, a cell starting at 11
                    // extends the range, while one starting at 12 begins a new range.
                    bool gap = high < cell.LowKey - 1uL;
                    if (gap)
                    {
                        ranges.Add(new HilbertRange(low, high, members));
                        low = cell.LowKey;
                        high = cell.HighKey;
                        members = new List<QuadCell> { cell };
                    }
                    else if (low != cell.LowKey || high != cell.HighKey)
                    {
                        high = Math.Max(high, cell.HighKey);
                        members.Add(cell);
                    }
                }
                // Adds the last open range.
                ranges.Add(new HilbertRange(low, high, members));
            }
            return ranges;
        }

        /// <summary>
        /// Orders cells by LowKey and breaks ties by HighKey, so each range begins with the cell
        /// that has the smallest start.
        /// </summary>
        private static int CompareCells(QuadCell first, QuadCell second)
        {
            ulong lowKey = first.LowKey;
            int result = lowKey.CompareTo(second.LowKey);
            bool same = result == 0;
            if (same)
            {
                result = first.HighKey.CompareTo(second.HighKey);
            }
            return result;
        }
    }
}
