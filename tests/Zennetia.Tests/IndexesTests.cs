using System.Collections.Generic;
using System.Linq;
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

        private static bool Meets(RTreeRect a, RTreeRect b)
        {
            return a.X.LowerBound <= b.X.UpperBound && b.X.LowerBound <= a.X.UpperBound
                && a.Y.LowerBound <= b.Y.UpperBound && b.Y.LowerBound <= a.Y.UpperBound;
        }
    }
}
