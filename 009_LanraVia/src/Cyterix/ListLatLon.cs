/*
 * Stores a polyline or multi-ring polygon as LatLon points and converts it to and from byte arrays
 * of two floats per point. Ring breaks appear in two forms: as LatLon.Empty separator points
 * (added by AddList) or, after CreateFromBytes, as OuterInnerIdx offsets with the separators
 * removed. Reduce relies on the offsets. The lazy Boundingbox feeds Center, LabelPoint and Cut.
 * Joining mutates in place: JoinDirected may reverse both lists, and the join helpers consume
 * their input list.
 */
namespace LanraVia.Cyterix
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Newtonsoft.Json;
    using LanraVia.Geo;

    public class ListLatLon : List<LanraVia.Cyterix.LatLon>
    {
        /// <summary>
        /// Reads 8 bytes per point, a latitude float then a longitude float, in machine byte order.
        /// A point equal to LatLon.Empty isn't stored and becomes a ring boundary. For example, A B
        /// Empty C D E gives points A..E and OuterInnerIdx {0,2,5}. With no separator,
        /// OuterInnerIdx stays null. A trailing fragment shorter than 4 bytes makes BitConverter
        /// throw.
        /// </summary>
        public static ListLatLon CreateFromBytes(byte[] coords)
        {
            if (coords == null)
                return new ListLatLon();

            var ll = new ListLatLon();

            List<int> outer = null;
            for (int i = 0; i < coords.Length; )
            {
                LanraVia.Cyterix.LatLon llat = new LatLon();
                llat.Lat = BitConverter.ToSingle(coords, i); i += 4;
                llat.Lon = BitConverter.ToSingle(coords, i); i += 4;

                if(llat.Equals(LanraVia.Cyterix.LatLon.Empty))
                {
                    if (outer == null)
                        outer = new List<int>() { 0 };
                    outer.Add(ll.Count);
                }
                else
                {
                    ll.Add(llat);
                }
            }
            if(outer != null)
            {
                outer.Add(ll.Count);
                ll.OuterInnerIdx = outer.ToArray();
            }
            return ll;
        }


        /// <summary>
        /// Encodes steps between neighbours as integers at 100000 per degree, so a step of 0.00012
        /// becomes 12. Layout: an int marker (1 if every step fits sbyte, 2 if it fits Int16), the
        /// first point's floats, one longitude/latitude value pair per step, then the last point's
        /// floats. Fewer than 4 points, or any step beyond Int16, gives plain ToBytesArray output
        /// with no marker.
        /// </summary>
        public byte[] ToBytesArrayTestCompress()
        {
            if (this.Count < 4)
                return ToBytesArray();

            int FACTOR = 100000; // = 1m Precisison
            List<int> deltalon = new List<int>();
            List<int> deltalat = new List<int>();
            var last = this[0];
            for (int i = 1; i < Count; i++)
            {
                int dlon = (int)(Math.Round((this[i].Lon - last.Lon) * FACTOR, 0));
                int dlat = (int)(Math.Round((this[i].Lat - last.Lat) * FACTOR, 0));
                deltalon.Add(dlon);
                deltalat.Add(dlat);
                last = this[i];
            }
            var min = Math.Min(deltalon.Min(), deltalat.Min());
            var max = Math.Max(deltalon.Max(), deltalat.Max());


            bool run8 = min >= sbyte.MinValue && max <= sbyte.MaxValue;
            bool run16 = min >= Int16.MinValue && max <= Int16.MaxValue;

            if (!run8 && !run16)
                return ToBytesArray();

            var res = new List<byte>();
            if (run8)
                res.AddRange(BitConverter.GetBytes(1));
            else if (run16)
                res.AddRange(BitConverter.GetBytes(2));

            res.AddRange(BitConverter.GetBytes(this[0].Lat));
            res.AddRange(BitConverter.GetBytes(this[0].Lon));
            for (int i = 0; i < deltalon.Count; i++)
            {
                if (run8)
                {
                    // The +128 shifts -128..127 into 0..255 before the byte cast, and each value
                    // is still written as a two-byte Int16.
                    res.AddRange(BitConverter.GetBytes((Int16)(byte)(deltalon[i] + 128)));
                    res.AddRange(BitConverter.GetBytes((Int16)(byte)(deltalat[i] + 128)));
                }
                else if (run16)
                {
                    res.AddRange(BitConverter.GetBytes((Int16)(deltalon[i])));
                    res.AddRange(BitConverter.GetBytes((Int16)(deltalat[i])));
                }

            }
            res.AddRange(BitConverter.GetBytes(this[this.Count - 1].Lat));
            res.AddRange(BitConverter.GetBytes(this[this.Count - 1].Lon));
            return res.ToArray();
        }
        private static int total0 = 0;
        private static int total1 = 0;
        private static double max = 0;
        
        public byte[] ToBytesArrayNew_zip()
        {
            var zi = this.ToBytesArray();
            return LanraVia.Crypt.Zip.ZipTools.Compress(zi);
        }




        /// <summary>
        /// Builds one chain. Each pass takes the first remaining piece with an end within 10 m of a
        /// chain end, removes it from the caller's list and rescans; the first piece is taken
        /// whole. It stops when no piece fits, and unjoined pieces stay in the list.
        /// </summary>
        public static ListLatLon PolygonSingleFromUnsortedList(List<ListLatLon> unsorted_listlatlon)
        {
            ListLatLon outer = new ListLatLon();

            while( unsorted_listlatlon.Count > 0)
            {
                bool bfound = false;
                for (int i = 0; i < unsorted_listlatlon.Count; i++)
                {
                    if (bfound = outer.JoinDirected(unsorted_listlatlon[i]))
                    {
                            unsorted_listlatlon.RemoveAt(i);
                            break; // foreach
                    }
                }
                if (!bfound)
                    break; // while
            }
            return outer;
        }

        /// <summary>
        /// Makes a single forward sweep. Each non-null piece starts a chain, and later pieces that
        /// fit at the moment they are visited are appended and set to null. Chains are then
        /// separated by LatLon.Empty via AddList.
        /// </summary>
        public static ListLatLon PolyMultiFromUnsortedList(List<ListLatLon> unsorted_listlatlon)
        {
            ListLatLon outer = new ListLatLon();
            int nDone = 0;

            // for all elements do
            for (int cur = 0; cur < unsorted_listlatlon.Count; cur++)
            {
                if (unsorted_listlatlon[cur] == null)
                    // there are the "holes" later containing null
                    continue;

                var pol0 = new ListLatLon();
                for (int cur2 = cur; cur2 < unsorted_listlatlon.Count; cur2++)
                {
                    if (pol0.JoinDirected(unsorted_listlatlon[cur2]))
                    {
                        unsorted_listlatlon[cur2] = null;
                        nDone++;
                    }
                }
                outer.AddList(pol0);
            }
            return outer;
        }

        /// <summary>
        /// Ignores null or empty input. A separator goes in only when this list already has points,
        /// so the result never starts with one.
        /// </summary>
        public void AddList(ListLatLon lll)
        {
            if(lll != null && lll.Count > 0)
            {
                if (Count > 0)
                    Add(LatLon.Empty);
                this.AddRange(lll);
            }
        }
    


        /// <summary>
        /// Sums the meter distances between consecutive points, giving 0 for fewer than two.
        /// dontrender turns true when any single step exceeds 100000 m.
        /// </summary>
        public double Distance(out bool dontrender)
        {
            dontrender = false;
            double dist = 0;
            for (int i = 0; i < Count-1; ++i)
            {
                var d = Calculations.CalcDistanceMeter(this[i].Lat, this[i].Lon, this[i + 1].Lat, this[i + 1].Lon);
                dist += d;
                
                // Fast ignore too long lines
                if (d > 100000)
                    dontrender = true;
            }
            return dist;
        }

        /// <summary>
        /// Compares first-first, first-last, last-first and last-last distances (indices 0–3), and
        /// the earliest index wins ties. Based on which pair is closest, it reverses this list
        /// and/or lll so the touching ends meet in the middle. If even the closest pair is beyond
        /// maxdist_meter, it returns false and changes nothing.
        /// </summary>
        private bool JoinDirected(ListLatLon lll, double maxdist_meter=10)
        {
            if (lll == null)
                return false;

            if (this.Count == 0)
            {
                AddRange(lll);
                return true;
            }

            var dists = new List<double>();

            dists.Add(Calculations.CalcDistanceMeter(FirstPoint.Lat, FirstPoint.Lon, lll.FirstPoint.Lat, lll.FirstPoint.Lon));
            dists.Add(Calculations.CalcDistanceMeter(FirstPoint.Lat, FirstPoint.Lon, lll.LastPoint.Lat, lll.LastPoint.Lon));

            dists.Add(Calculations.CalcDistanceMeter(LastPoint.Lat, LastPoint.Lon, lll.FirstPoint.Lat, lll.FirstPoint.Lon));
            dists.Add(Calculations.CalcDistanceMeter(LastPoint.Lat, LastPoint.Lon, lll.LastPoint.Lat, lll.LastPoint.Lon));

            double distmin = dists.Min();
            if (distmin > maxdist_meter)
                return false;

            int idx_distmin = dists.IndexOf(distmin);

            if (idx_distmin == 0)
            {
                Reverse();
                this.AddRange(lll);
            }
            else if (idx_distmin == 1)
            {
                Reverse();
                lll.Reverse();
                this.AddRange(lll);
            }
            else if (idx_distmin == 2)
            {
                this.AddRange(lll);
            }
            else if (idx_distmin == 3)
            {
                lll.Reverse();
                this.AddRange(lll);
            }

            return true;
        }

        /// <summary>
        /// Ascending ring offsets from 0 to Count, e.g. {0,2,5}.
        /// </summary>
        int[] _outerInnerIdx;
        public int[] OuterInnerIdx
        {
            get
            {
                return _outerInnerIdx;
            }
            set
            {
                _outerInnerIdx = value;
            }
        }
        
        /// <summary>
        /// Writes 8 bytes per point, latitude then longitude: the layout that CreateFromBytes
        /// reads.
        /// </summary>
        public byte[] ToBytesArray()
        {
            var bytes_for_coords = new byte[this.Count * 8];
            int byteIdx = 0;
            foreach(var a in this)
            {
                BitConverter.GetBytes(a.Lat).CopyTo(bytes_for_coords, byteIdx); byteIdx += 4;
                BitConverter.GetBytes(a.Lon).CopyTo(bytes_for_coords, byteIdx); byteIdx += 4;
            }
            return bytes_for_coords;
        }

        /// <summary>
        /// Splits into segments where neighbours share one endpoint. For 10 points and 4 per
        /// segment: cuts = 3, len = max(2, 10/3+1) = 4, step 3, giving points 0–3, 3–6 and 6–9.
        /// Zero points_per_segment throws, and fewer than two points give an empty list.
        /// </summary>
        public List<ListLatLon> Cut(int points_per_segment)
        {
            var ret = new List<ListLatLon>();

            var cuts = Count / (int)points_per_segment + 1;
            var len = Math.Max(2, Count / cuts + 1); // +1 (need middle for only 2 points cuts)

            for (int i = 0; i < Count - 1; i += (len - 1)) // - 1 == overlap
            {
                var len_corrected = (i + len) < Count ? len : (Count - i);
                var lat = GetRange(i, len_corrected);
                var lll = new ListLatLon();
                lll.AddRange(lat);
                // Reading lll.Boundingbox first computes it from the segment's own points; only
                // its Z range is then overwritten with the whole list's.
                lll.Boundingbox.Z0 = Boundingbox.Z0;
                lll.Boundingbox.Z1 = Boundingbox.Z1;

                ret.Add(lll);
            }
            return ret;
        }

        BoundingBox _bb;
        /// <summary>
        /// Computed once from the non-separator points, it isn't refreshed when points change until
        /// null or a new box is assigned. Min throws on a list with no such points.
        /// </summary>
        public BoundingBox Boundingbox
        {
            get
            {
                if (_bb == null)
                {
                    var llwithnaans = this.Where(x => !x.Equals(LatLon.Empty)).ToList();
                    _bb = new BoundingBox()
                    {
                        X0 = llwithnaans.Min(x => x.Lon),
                        X1 = llwithnaans.Max(x => x.Lon),
                        Y0 = llwithnaans.Min(x => x.Lat),
                        Y1 = llwithnaans.Max(x => x.Lat),
                        Z0 = llwithnaans.Min(x => x.Alt),
                        Z1 = llwithnaans.Max(x => x.Alt)
                    };
                }
                return _bb;
            }
            set
            {
                _bb = value;
            }

        }







        /// <summary>
        /// Closed rings, compared by coordinates, and forced areas use the bounding-box center.
        /// Others use the middle vertex, so 5 points give index 2.
        /// </summary>
        public Coordinate LabelPoint(bool overrideisarea)
        {
            var a = this.FirstOrDefault();
            var b = this.LastOrDefault();
            if (overrideisarea
                ||
                (a.Lat == b.Lat && a.Lon == b.Lon))
            {
                var center = this.Center;
                return new Coordinate(center.Lat, center.Lon);
            }
            else
            {
                var l = this.Count/2;
                var v = this[l];
                return new Coordinate(v.Lat, v.Lon);
            }
        }

        /// <summary>
        /// The box midpoint, not a centroid: latitudes 10..20 give 15.
        /// </summary>
        public LatLon Center
        {
            get
            {
                return new LatLon()
                {
                    Lat = (Boundingbox.Y0 + Boundingbox.Y1) / 2f,
                    Lon = (Boundingbox.X0 + Boundingbox.X1) / 2f,
                };
            }
        }


        public LatLon FirstPoint
        {
            get
            {
                if (this.Count > 0)
                    return this[0];
                return null;
            }
        }


        public LatLon LastPoint
        {
            get
            {
                if (this.Count > 0)
                    return this[this.Count - 1];
                return null;
            }
        }

        public bool IsClosed
        {
            get
            {
                return this.Count > 2 && FirstPoint.Equals(LastPoint);
            }
        }

        /// <summary>
        /// A linear scan with CalcDistDegreeQuick, where the first of equal minima wins. An empty
        /// list returns double.MaxValue with idx -1.
        /// </summary>
        public double GetClosestPointDistance(double lat, double lon, out int idx)
        {
            double mindist = double.MaxValue;
            idx = -1;
            for (int i = 0; i < this.Count; i++)
            {
                double dist;
                dist = Calculations.CalcDistDegreeQuick(lat, lon, this[i].Lat, this[i].Lon);
                if (dist < mindist)
                {
                    mindist = dist;
                    idx = i;
                }
            }
            return mindist;
        }

        public void CloseIfOpen()
        {
            if (!IsClosed)
                Add(this[0]);
        }


        /// <summary>
        /// The tolerance is the smaller degrees-per-pixel value, doubled above 10000 points: 0.0001
        /// and 0.0002 give 0.0001, or 0.0002 for 12000 points. A zero scale changes nothing.
        /// countreduced is the new count minus the old, so 100 points reduced to 60 reports -40.
        /// </summary>
        public void Reduce(double latperpixel, double lonperpixel, out int countreduced)
        {
            countreduced = 0;
            if(latperpixel == 0 || lonperpixel == 0)
            {
                // no reduce, return complete way
                return;
            }
            // for preReduce only:
            double factor = 1;
            if (this.Count > 10000)
                factor = 2;

            var maxDistance = factor*Math.Min(latperpixel, lonperpixel);

            int inCnt = this.Count;

            // Rings are simplified separately, and a null result keeps the ring unchanged. Rings
            // with fewer than two points left are dropped, and the offsets are rebuilt as running
            // totals.
            if (OuterInnerIdx != null)
            {
                List<LanraVia.Cyterix.LatLon> llres = new List<LanraVia.Cyterix.LatLon>();
                List<int> logicidx = new List<int>() { 0 };

                for (int i = 1; i < OuterInnerIdx.Length; i++)
                {
                    List<LanraVia.Cyterix.LatLon> ll = new List<LanraVia.Cyterix.LatLon>();
                    for (int j = OuterInnerIdx[i - 1]; j < OuterInnerIdx[i]; j++)
                        ll.Add(this[j]);

                    double maxDistance2;
                    var _lll = LanraVia.Geo.DouglasPeuckerLLL.Reduce(ll, maxDistance, out maxDistance2);
                    if (_lll == null)
                        _lll = ll;
                    
                    if (_lll.Count > 1)
                    {
                        llres.AddRange(_lll);
                        logicidx.Add(logicidx.Last() + _lll.Count );
                    }
                }
                Clear();
                this.AddRange(llres);
                OuterInnerIdx = logicidx.ToArray();
            }
            else
            {
                // Single and simple Line - only output data
                double maxDistance2;
                var llres2 = LanraVia.Geo.DouglasPeuckerLLL.Reduce(this, maxDistance, out maxDistance2);
                if(llres2 != null)
                {
                    Clear();
                    this.AddRange(llres2);
                }
            }

            int outCnt = this.Count;
            countreduced = outCnt - inCnt;
        }

        public void Clip(double north, double south, double east, double west)
        {
        }



    }
}
