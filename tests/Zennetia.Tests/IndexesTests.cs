using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Support;
using Xunit;
using Zennetia.SyraLor.Indexes;

namespace Zennetia.Tests
{
    public class IndexesTests
    {
        [Fact]
        public void RTreeFindsExactlyTheBoxesThatMeetTheQueryAfterSplitting()
        {
            var tree = new RTree();
            var boxes = new List<RTreeRect>();
            // Enough boxes to make the nodes split several times.
            for (uint x = 0; x < 20; x++)
                for (uint y = 0; y < 20; y++)
                {
                    var box = new RTreeRect(x * 100, y * 100, x * 100 + 50, y * 100 + 50);
                    boxes.Add(box);
                    tree.Insert(box, (int)(x * 20 + y));
                }

            var query = new RTreeRect(420, 980, 760, 1320);
            var found = tree.Search(query).Select(item => (int)((RTreeContainer)item).data).OrderBy(i => i).ToList();
            var expected = Enumerable.Range(0, boxes.Count).Where(i => Meets(boxes[i], query)).ToList();
            Assert.Equal(expected, found);
            Assert.Equal(16, found.Count);
            Assert.Empty(tree.Search(new RTreeRect(60, 60, 90, 90)));
        }

        [Fact]
        public void HilbertCellsOfABoxThatIsAWholeQuadrantStopWhenNoneIsLeftToSplit()
        {
            // Behind GetHilbertRanges' licence check: the lower-left quadrant of the index space, with room for 10 cells.
            var collect = typeof(HilbertCurve).GetMethod("CollectCells", BindingFlags.NonPublic | BindingFlags.Static);
            var cells = (List<QuadCell>)collect.Invoke(null, new object[] { 0u, 0u, (uint)int.MaxValue, (uint)int.MaxValue, 10 });
            Assert.Equal(2, cells.Count);
            Assert.Equal(31, cells[1].Scale);
            Assert.Equal((uint)int.MaxValue, cells[1].MaxX);
        }

        private static bool Meets(RTreeRect a, RTreeRect b)
        {
            return a.X.LowerBound <= b.X.UpperBound && b.X.LowerBound <= a.X.UpperBound
                && a.Y.LowerBound <= b.Y.UpperBound && b.Y.LowerBound <= a.Y.UpperBound;
        }
    }
}
