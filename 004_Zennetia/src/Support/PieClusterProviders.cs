/*
 * Models a pie chart as concentric rings, each a list of colored slices with non-negative counts.
 * A chart accepts a ring only when the ring's counts add up to the chart's fixed total, so every
 * ring divides the same number of items.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Support;

namespace Support
{
    internal class PieSlice
    {
        internal Color color;
        internal int count;
        internal double fraction;

        public PieSlice(Color color, int count)
        {
            // Zero is allowed, so a ring may hold empty slices; a negative count throws before any
            // field is set.
            if (count < 0)
            {
                throw new ArgumentException("Count should be >= 0");
            }
            this.color = color;
            this.count = count;
        }
    }
}

namespace Zennetia.SyraLor.Clustering
{
    public class PieRing
    {
        internal int radius;
        internal List<PieSlice> slices;

        public PieRing(int radius)
        {
            slices = new List<PieSlice>();
            this.radius = radius;
        }

        /// <summary>
        /// Sums on each call with no caching, so slices added later are counted; an empty ring
        /// totals 0.
        /// </summary>
        internal int TotalCount()
        {
            int total = 0;
            foreach (PieSlice slice in slices)
            {
                total += slice.count;
            }
            return total;
        }

        public void AddSlice(Color sectionColor, int count)
        {
            slices.Add(new PieSlice(sectionColor, count));
        }
    }

    public class PieChart
    {
        private List<PieRing> rings;
        internal Size size;
        internal Point location;
        internal int sliceCount;

        public PieChart(int count)
        {
            rings = new List<PieRing>();
            sliceCount = count;
        }

        internal List<PieRing> Rings
        {
            get { return rings; }
        }

        public void AddRing(PieRing ring)
        {
            // Example: a chart built with count 10 accepts slices 4 and 6 but throws for 4 and 5,
            // and the rejected ring is not added.
            if (ring.TotalCount() != sliceCount)
            {
                throw new ApplicationException(string.Format(
                    "PieRing count of {0} did not match PieChart count of {1}.",
                    ring.TotalCount(),
                    sliceCount));
            }
            rings.Add(ring);
        }
    }
}
