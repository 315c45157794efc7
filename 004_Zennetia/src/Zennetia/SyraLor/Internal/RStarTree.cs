/*
 * Wraps a native R*-tree, held as the handle _RSTree and created or opened by file name, and
 * exposes inserts, rectangle queries, full scans and file copying through RStarTreeInterop. Query,
 * All, Dump and GetRects pass callbacks that native code calls once per stored rectangle. These
 * callbacks collect results into managed lists or files and leave both out flags at zero. SaveAs
 * moves the handle onto a copy of the files. CloseAndRemove, Dispose and the finalizer each close
 * the handle at most once, guarded by _disposed, after which the checked methods throw
 * ObjectDisposedException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Support;

namespace Zennetia.SyraLor.Internal
{
    [Unobfuscated]
    internal class RStarTree : IDisposable
    {
        /// <summary>
        /// GetRects skips boxes wider than this many degrees.
        /// </summary>
        private const int HemisphereDegrees = 180;

        private IntPtr _RSTree;
        private string _RSTreeName;
        private bool _disposed;

        [Unobfuscated]
        public RStarTree(string name, RSTreeOpenMethod method)
        {
            // CreateNew builds the file first and then opens it with flag 0. Any other method
            // opens an existing file with flag 1.
            if (method == RSTreeOpenMethod.CreateNew)
            {
                _RSTreeName = name;
                RStarTreeInterop.DisableRStarTree(ref _RSTree);
                RStarTreeInterop.CreateRStarTree(name, 4096, 0);
                RStarTreeInterop.OpenRStarTree(ref _RSTree, name, 0);
            }
            else
            {
                _RSTreeName = name;
                RStarTreeInterop.DisableRStarTree(ref _RSTree);
                RStarTreeInterop.OpenRStarTree(ref _RSTree, name, 1);
            }
            _disposed = false;
        }

        [Unobfuscated]
        public bool Insert(typrect rectangle, typinfo info)
        {
            if (_disposed)
                throw new ObjectDisposedException("The RStarTree has been disposed.");

            int status = 0;
            // status is passed in by reference and then overwritten by the return value. Only a
            // return of 1 counts as success.
            status = RStarTreeInterop.InsertRecord(_RSTree, ref rectangle, ref info, ref status);
            return status == 1;
        }

        [Unobfuscated]
        public KeyValuePair<typrect, typinfo>[] Query(typrect rect)
        {
            if (_disposed)
                throw new ObjectDisposedException("The RStarTree has been disposed.");

            var pairs = new List<KeyValuePair<typrect, typinfo>>();

            // The same rectangle is passed as both query rectangles, and Intersects filters both
            // directory and data entries, so every stored box that overlaps or touches rect is
            // collected.
            RStarTreeInterop.RegionQuery(_RSTree,
                                              ref rect,
                                              ref rect,
                                              Intersects,
                                              Intersects,
                                              (IntPtr rstree,
                                               ref typrect box,
                                               ref typinfo info,
                                               IntPtr arg,
                                               out int modify,
                                               out int finish) =>
                                                  {
                                                      pairs.Add(new KeyValuePair<typrect, typinfo>(box, info));
                                                      modify = 0;
                                                      finish = 0;
                                                  },
                                              IntPtr.Zero);

            return pairs.ToArray();
        }

        [Unobfuscated]
        public KeyValuePair<typrect, typinfo>[] All()
        {
            var pairs = new List<KeyValuePair<typrect, typinfo>>();

            // Visits every stored record with no filter and returns them in the order the native
            // callback delivers them.
            RStarTreeInterop.AllQuery(_RSTree,
                                              (IntPtr rstree,
                                               ref typrect box,
                                               ref typinfo info,
                                               IntPtr arg,
                                               out int modify,
                                               out int finish) =>
                                                  {
                                                      pairs.Add(new KeyValuePair<typrect, typinfo>(box, info));
                                                      modify = 0;
                                                      finish = 0;
                                                  },
                                              IntPtr.Zero);

            return pairs.ToArray();
        }

        [Unobfuscated]
        public void Dump()
        {
            if (_disposed)
                throw new ObjectDisposedException("The RStarTree has been disposed.");

            var writers = new Dictionary<string, StreamWriter>();
            RStarTreeInterop.AllRectQuery(_RSTree,
                                            (IntPtr rstree,
                                             ref typrect rectangle,
                                             uint depth,
                                             IntPtr pointer,
                                             out int modify,
                                             out int finish) =>
                                                {
                                                    modify = 0;
                                                    finish = 0;
                                                    // Writes one file per tree depth, named like
                                                    // level2.txt in the current directory. Each file is
                                                    // created on first use and replaces any existing
                                                    // file of that name.
                                                    string filename = "level" + depth + ".txt";
                                                    if (!writers.ContainsKey(filename))
                                                        writers[filename] = new StreamWriter(filename);
                                                    StreamWriter writer = writers[filename];
                                                    // Each box is written as a WKT polygon whose ring
                                                    // walks the four corners and repeats the first to
                                                    // close itself.
                                                    writer.WriteLine("POLYGON(({0}))",
                                                    string.Join(",", new[]{
                                    rectangle.lx + " " + rectangle.ly,
                                    rectangle.lx + " " + rectangle.hy,
                                    rectangle.hx + " " + rectangle.hy,
                                    rectangle.hx + " " + rectangle.ly,
                                    rectangle.lx + " " + rectangle.ly}));
                                                },
                                           IntPtr.Zero);
            // Writers stay open for the whole traversal and are closed only after it returns.
            foreach (KeyValuePair<string, StreamWriter> writer in writers)
                writer.Value.Close();
        }

        [Unobfuscated]
        public struct typrect
        {
            [Unobfuscated]
            public uint lx;
            [Unobfuscated]
            public uint hx;
            [Unobfuscated]
            public uint ly;
            [Unobfuscated]
            public uint hy;

            /// <summary>
            /// P1 supplies the low corner and P2 the high one. The raw unsigned _x and _y values
            /// are copied without conversion.
            /// </summary>
            [Unobfuscated]
            public static typrect FromBoundingBox(BoundingBox boundingBox)
            {
                var box = new typrect();
                box.hx = boundingBox.P2._x;
                box.lx = boundingBox.P1._x;
                box.hy = boundingBox.P2._y;
                box.ly = boundingBox.P1._y;
                return box;
            }
        }

        /// <summary>
        /// Returns maxDepth lists, where list i holds the boxes found at tree depth i+1, converted
        /// to BoundingBox values in degrees.
        /// </summary>
        [Unobfuscated]
        internal List<List<BoundingBox>> GetRects(int maxDepth)
        {
            if (_disposed)
                throw new ObjectDisposedException("The RStarTree has been disposed.");

            var rects = new List<List<BoundingBox>>();
            for (int i = 0; i < maxDepth; i++)
                rects.Add(new List<BoundingBox>());

            // Linear map from the stored unsigned value to degrees, used for both axes despite its
            // name. A value of 0 maps to -180.
            Func<uint, double> longitude = value => (value / 1.1930464e+07) - 180;
            // Holds the depths of boxes skipped for being too wide, newest first. Their children
            // are collected in their place.
            List<uint> levelsToRemove = new List<uint>();
            RStarTreeInterop.AllRectQuery(_RSTree,
                (IntPtr rstree,
                 ref typrect rectangle,
                 uint depth,
                 IntPtr pointer,
                 out int modify,
                 out int finish) =>
                {
                    modify = 0;
                    finish = 0;
                    // Once the walk returns to a depth at or above a recorded level, that level no
                    // longer applies and is dropped.
                    while (levelsToRemove.Count > 0 && depth <= levelsToRemove[0])
                        levelsToRemove.RemoveAt(0);
                    // Boxes deeper than maxDepth are still taken when they sit one level below the
                    // newest skipped box.
                    if (depth <= maxDepth  || (levelsToRemove.Count > 0 && depth == levelsToRemove[0]+1))
                    {
                        var rect = new BoundingBox { P1 = new LatLon(longitude(rectangle.ly), longitude(rectangle.lx)), P2 = new LatLon(longitude(rectangle.hy), longitude(rectangle.hx)) };
                        // Example: with maxDepth 2, a 200-degree box at depth 2 is skipped and
                        // depth 2 is recorded. Its normal-width depth-3 children then pass the
                        // check above and go into the depth-2 list. The next box at depth 2 drops
                        // the record.
                        if (rect.Width > HemisphereDegrees)
                        {
                            levelsToRemove.Insert(0, depth);
                            return;
                        }
                        if (depth <= maxDepth)
                            rects[(int)depth-1].Add(rect);
                        // Each recorded level within maxDepth receives the box, provided the box
                        // is one level below the newest recorded level.
                        foreach (uint r in levelsToRemove)
                        {
                            if (r <= maxDepth && depth == levelsToRemove[0] + 1)
                                rects[(int)r-1].Add(rect);
                        }
                    }
                },
                IntPtr.Zero);
            return rects;
        }

        [Unobfuscated]
        public void SaveAs(string name)
        {
            if (_disposed)
                throw new ObjectDisposedException("The RStarTree has been disposed.");

            // The handle is closed before copying and reopened on the copy, so later calls work on
            // the new files and the old ones stay on disk. Existing destination files are
            // overwritten.
            RStarTreeInterop.CloseRStarTree(ref _RSTree);
            File.Copy(_RSTreeName, name, true);
            File.Copy(_RSTreeName + ".data", name + ".data", true);
            File.Copy(_RSTreeName + ".datapd", name + ".datapd", true);
            File.Copy(_RSTreeName + ".dirpd", name + ".dirpd", true);
            RStarTreeInterop.OpenRStarTree(ref _RSTree, name, 0);
            _RSTreeName = name;
        }

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool DataQueryProc(IntPtr rstree, ref typrect datarect, ref typrect queryrect1, ref typrect queryrect2);

        [Unobfuscated]
        private static bool Intersects(IntPtr rstree, ref typrect rstRect, ref typrect queryrect, ref typrect queryrect2)
        {
            // Closed-interval overlap test on both axes, so shared edges count: data x 10..20 and
            // query x 20..30 give true. queryrect2 is not used.
            if (rstRect.lx > queryrect.hx || rstRect.hx < queryrect.lx || rstRect.ly > queryrect.hy || rstRect.hy < queryrect.ly)
                return false;
            return true;
        }

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool DirQueryProc(IntPtr rstree, ref typrect dirrect, ref typrect queryrect1, ref typrect queryrect2);

        /// <summary>
        /// Per-record callback used by Query and All. modify and finish are out values that the
        /// native traversal receives after each call.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void QueryManageProc(IntPtr rstree, ref typrect rectangle, ref typinfo info, IntPtr pointer, out int modify, out int finish);

        [Unobfuscated]
        public enum RSTreeOpenMethod
        {
            [Unobfuscated]
            CreateNew,
            [Unobfuscated]
            OpenExisting,
        }

        [Unobfuscated]
        public struct typinfo
        {
            [Unobfuscated]
            public uint contents;
        }

        /// <summary>
        /// Like QueryManageProc, but receives the node depth instead of a record payload, for walks
        /// over all rectangles.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void RectQueryManageProc(IntPtr rstree, ref typrect rectangle, uint depth, IntPtr pointer, out int modify, out int finish);

        [Unobfuscated]
        public void CloseAndRemove()
        {
            // Besides closing the handle, deletes the tree's files by name. Afterwards Dispose and
            // the finalizer do nothing.
            if (!_disposed)
            {
                RStarTreeInterop.CloseRStarTree(ref _RSTree);
                RStarTreeInterop.RemoveRStarTree(_RSTreeName);
                _RSTree = IntPtr.Zero;
                _disposed = true;
            }
        }

        private void Close()
        {
            // The _disposed check means repeated calls from Dispose and the finalizer close the
            // handle only once.
            if (!_disposed)
            {
                RStarTreeInterop.CloseRStarTree(ref _RSTree);
                _RSTree = IntPtr.Zero;
                _RSTreeName = String.Empty;
                _disposed = true;
            }
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// Closes the native handle if Dispose was never called.
        /// </summary>
        ~RStarTree()
        {
            Close();
        }
    }
}
