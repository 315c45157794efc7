// Stands in for ClipperLib (Angus Johnson's Clipper 6 with use_xyz, not served): the members that
// LanraVia and CyterixCompiler call, handed on to Clipper2 (Clipper2Lib). Clipper2's package keeps
// no Z, so result points carry Z = 0.
using System.Collections.Generic;
using Clipper2Lib;

namespace ClipperLib
{
    public enum PolyType { ptSubject, ptClip }

    public enum ClipType { ctIntersection, ctUnion, ctDifference, ctXor }

    public enum PolyFillType { pftEvenOdd, pftNonZero, pftPositive, pftNegative }

    public struct IntPoint
    {
        public long X;
        public long Y;
        public long Z;

        /// <summary>As in Clipper 6, doubles are truncated to integers.</summary>
        public IntPoint(double x, double y, double z = 0)
        {
            X = (long)x;
            Y = (long)y;
            Z = (long)z;
        }
    }

    /// <summary>A node of a clipping result: its outline and the nodes inside it.</summary>
    public class PolyNode
    {
        public List<IntPoint> Contour { get; } = new List<IntPoint>();
        public List<PolyNode> Childs { get; } = new List<PolyNode>();
        public int ChildCount => Childs.Count;
        public PolyNode Parent { get; internal set; }
        public bool IsOpen { get; internal set; }
    }

    /// <summary>
    /// The root of a clipping result. Closed polygons hang below it by nesting; open result paths
    /// are direct children.
    /// </summary>
    public class PolyTree : PolyNode
    {
    }

    public class Clipper
    {
        readonly Paths64 _subjects = new Paths64();
        readonly Paths64 _openSubjects = new Paths64();
        readonly Paths64 _clips = new Paths64();

        /// <summary>
        /// initOptions is ignored here; Clipper 6 applies them, such as reversing or strictly
        /// simple output.
        /// </summary>
        public Clipper(int initOptions = 0)
        {
        }

        /// <summary>Clip paths must be closed; open subject paths are clipped as polylines.</summary>
        public bool AddPath(List<IntPoint> pg, PolyType polyType, bool closed)
        {
            if (pg == null || pg.Count < (closed ? 3 : 2))
                return false;
            var path = ToPath(pg);
            if (polyType == PolyType.ptClip)
            {
                // An open clip path returns false here, where Clipper 6 throws a ClipperException.
                if (!closed) return false;
                _clips.Add(path);
            }
            else if (closed)
                _subjects.Add(path);
            else
                _openSubjects.Add(path);
            return true;
        }

        public bool Execute(ClipType clipType, List<List<IntPoint>> solution, PolyFillType fillType = PolyFillType.pftEvenOdd)
        {
            solution.Clear();
            var c = CreateClipper();
            var closed = new Paths64();
            // Open subject results are dropped here; Clipper 6 throws when open paths meet an
            // Execute without a PolyTree.
            if (!c.Execute(ToClipType(clipType), ToFillRule(fillType), closed))
                return false;
            foreach (var p in closed)
                solution.Add(FromPath(p));
            return true;
        }

        public bool Execute(ClipType clipType, PolyTree polytree, PolyFillType fillType = PolyFillType.pftEvenOdd)
        {
            polytree.Childs.Clear();
            polytree.Contour.Clear();
            var c = CreateClipper();
            var tree = new PolyTree64();
            var open = new Paths64();
            if (!c.Execute(ToClipType(clipType), ToFillRule(fillType), tree, open))
                return false;
            AddChildren(polytree, tree);
            foreach (var p in open)
            {
                var node = new PolyNode { Parent = polytree, IsOpen = true };
                node.Contour.AddRange(FromPath(p));
                polytree.Childs.Add(node);
            }
            return true;
        }

        /// <summary>The signed area (positive for counter-clockwise rings in a y-up system).</summary>
        public static double Area(List<IntPoint> poly)
        {
            return Clipper2Lib.Clipper.Area(ToPath(poly));
        }

        Clipper64 CreateClipper()
        {
            var c = new Clipper64();
            if (_subjects.Count > 0) c.AddSubject(_subjects);
            if (_openSubjects.Count > 0) c.AddOpenSubject(_openSubjects);
            if (_clips.Count > 0) c.AddClip(_clips);
            return c;
        }

        static void AddChildren(PolyNode parent, PolyPathBase source)
        {
            foreach (PolyPath64 child in source)
            {
                var node = new PolyNode { Parent = parent };
                node.Contour.AddRange(FromPath(child.Polygon));
                parent.Childs.Add(node);
                AddChildren(node, child);
            }
        }

        static Path64 ToPath(List<IntPoint> pg)
        {
            var path = new Path64(pg.Count);
            foreach (var p in pg)
                path.Add(new Point64(p.X, p.Y));
            return path;
        }

        static List<IntPoint> FromPath(Path64 path)
        {
            var r = new List<IntPoint>(path.Count);
            foreach (var p in path)
                r.Add(new IntPoint(p.X, p.Y, 0));
            return r;
        }

        static Clipper2Lib.ClipType ToClipType(ClipType ct)
        {
            switch (ct)
            {
                case ClipType.ctUnion: return Clipper2Lib.ClipType.Union;
                case ClipType.ctDifference: return Clipper2Lib.ClipType.Difference;
                case ClipType.ctXor: return Clipper2Lib.ClipType.Xor;
                default: return Clipper2Lib.ClipType.Intersection;
            }
        }

        static FillRule ToFillRule(PolyFillType ft)
        {
            switch (ft)
            {
                case PolyFillType.pftNonZero: return FillRule.NonZero;
                case PolyFillType.pftPositive: return FillRule.Positive;
                case PolyFillType.pftNegative: return FillRule.Negative;
                default: return FillRule.EvenOdd;
            }
        }
    }
}
