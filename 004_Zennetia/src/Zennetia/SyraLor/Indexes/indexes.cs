using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Support;
using Zennetia.SyraLor.Mapping;

namespace Zennetia.SyraLor.Indexes {
    /// <summary>
    /// Represents a Hilbert Spatial index 
    /// </summary>
    public class HilbertIndex {
        /// <summary>
        /// Initialises an instance of the HilbertIndex object
        /// </summary>
        public HilbertIndex() {
        }
        /// <summary>
        /// Returns the spatial key for a bounding box
        /// </summary>
        public ulong GetKey(BoundingBox box) {
            return HilbertCurve.ComputeKey(box.P1._x, box.P1._y, box.P2._x, box.P2._y);
        }

        /// <summary>
        /// Returns the spatial key for a point
        /// </summary>
        public ulong GetKey(LatLon loc) {
            // A point is keyed as a degenerate box whose two corners are the same location.
            return HilbertCurve.ComputeKey(loc._x, loc._y, loc._x, loc._y);
        }

        /// <summary>
        /// Returns a Hilbert Query for a point
        /// </summary>
        /// <param name="loc"></param>
        /// <param name="maxNumRanges">Maximum number of ranges to use</param>
        /// <returns></returns>
        public HilbertQuery Query(LatLon loc, int maxNumRanges) {
            // A single-location box lets point and area queries share one range computation.
            return Query(new BoundingBox(new LatLon[] { loc }), maxNumRanges);
        }

        /// <summary>
        /// Returns a Hilbert Query for a bounding box
        /// </summary>
        /// <param name="box"></param>
        /// <param name="maxNumRanges">Maximum number of ranges to use</param>
        /// <returns></returns>
        public HilbertQuery Query(BoundingBox box, int maxNumRanges) {
            List<HilbertRange> ranges = HilbertCurve.GetHilbertRanges(box.P1._x, box.P1._y, box.P2._x, box.P2._y, maxNumRanges);
            // The ranges are exposed read-only so a query cannot be changed after it is built.
            return new HilbertQuery(box, ranges.AsReadOnly());
        }
    }

    /// <summary>
    /// Represents a query box and the Hilbert ranges that cover it
    /// </summary>
    public class HilbertQuery {
        BoundingBox queryBox;
        IList<HilbertRange> ranges;
        internal HilbertQuery(BoundingBox queryBox, IList<HilbertRange> ranges) {
            this.QueryBox = queryBox;
            this.Ranges = ranges;
        }
        public BoundingBox QueryBox {
            get { return queryBox; }
            private set { queryBox = value; }
        }
        public IList<HilbertRange> Ranges {
            get { return ranges; }
            private set { ranges = value; }
        }
    }

    public class HilbertQueryRenderer : IMapRenderer {
        RendererList children;
        public HilbertQueryRenderer(HilbertQuery query) {
            children = new RendererList();
            // The fixed seed gives each range the same color on every render, so repeated
            // inspections of a query look alike.
            Random rand = new Random(0);

            Dictionary<Object, Color> colors = new Dictionary<Object, Color>();

            foreach (var range in query.Ranges) {
                colors[range] = Color.FromArgb(rand.Next(256), rand.Next(256), rand.Next(256));
            }

            // Cells are added from level 28 down to 0, so lower levels draw later and sit on top.
            // Level-0 cells get a black border and all others a white one.
            for (int level = 28; level >= 0; --level) {
                foreach (var range in query.Ranges) {
                    foreach (var quad in range.Quads) {
                        if (quad.Level == level) {
                            var bb = quad.Box;
                            bb.BorderWidth = 1;
                            bb.InnerColor = colors[range];
                            bb.Color = level == 0 ? Color.Black : Color.White;
                            children.Add(bb);
                        }
                    }
                }
            }
            // The query box is added last so its red outline is drawn above every cell.
            children.Add(new BoundingBox { P1 = query.QueryBox.P1, P2 = query.QueryBox.P2, Color = Color.Red, BorderWidth = 1 });
        }
        public void Render(Graphics graphics, RenderContext rc) {
            children.Render(graphics, rc);
        }
        /// <summary>
        /// The render modes required by the child renderers
        /// </summary>
        public RenderMode RequiredRendermodes { get { return children.RequiredRendermodes; } }
    }

    /// <summary>
    /// Represents a range of hilbert curve values from low to high
    /// </summary>
    public class HilbertRange {
        ulong low;
        ulong high;
        IList<QuadCell> quads;
        internal HilbertRange(ulong low, ulong high, List<QuadCell> quads) {
            this.Low = low;
            this.High = high;
            this.Quads = quads.AsReadOnly();
        }
        public UInt64 Low {
            get { return low; }
            private set { low = value; }
        }
        public UInt64 High {
            get { return high; }
            private set { high = value; }
        }
        internal IList<QuadCell> Quads {
            get { return quads; }
            private set { quads = value; }
        }
    }
}
namespace Support {
    using Zennetia.SyraLor;

    class QuadCell {
        internal QuadNode Node;
        internal uint MinX;
        internal uint MinY;
        internal uint MaxX;
        internal uint MaxY;
        internal int Scale;
        internal ulong Key;

        public QuadCell() {
        }

        internal ulong LowKey {
            get {
                return Key;
            }
        }
        internal ulong HighKey { //Upper bound of this quad's range
            get {
                // A cell at Scale s spans 4^s consecutive keys. For example, Scale 2 covers Key to
                // Key+15.
                return (Key + ((1UL << (Scale * 2)) - 1));
            }
        }

        public Int32 Level {
            // The level is read from the low byte of the key itself, so it is 0 to 255.
            get { return (Int32)(Key & 0x00000000000000FF); }
        }

        internal BoundingBox Box {
            get {
                return new BoundingBox { P1 = LatLon.FromXY(MinX, MinY), P2 = LatLon.FromXY(MaxX, MaxY) };
            }
        }
    }


    struct QuadChild { // represents giving a range of data values to a particular node
        internal readonly uint Index; // Value to fill Node
        internal readonly QuadNode Node; // Node to fill
        /// <summary>
        /// Index is the value assigned to the node for this child's part of the range.
        /// </summary>
        internal QuadChild(uint fillValue, QuadNode fillNode) {
            this.Index = fillValue;
            this.Node = fillNode;
        }
    }
    class QuadNode {
        internal readonly QuadChild[] Children = new QuadChild[4];
        public QuadNode() {
        }

        internal void SetChildren(params QuadChild[] partition) {
            for (uint i = 0; i < 4; ++i) {
                // Exactly four children are copied; fewer than four arguments throw, and any
                // beyond four are ignored.
                Children[i] = partition[i];
            }
        }
    }
}
