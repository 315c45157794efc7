/*
 * Converts polygons held as ArrayLists of LatLon points into native gpc_polygon structures in
 * CoTask memory, runs set operations on them through NativeBindings, and reads the results back
 * into ArrayLists. The public union methods convert every input, combine the inputs pairwise or by
 * recursive halving, then read back outer contours. Afterwards they free both the inputs built
 * here and the results produced by native code. PolygonHolder records which allocator owns each
 * polygon, so Release calls Free_gpc_polygon for polygons built here and ReleasePolygon for those
 * filled by native code. Input rings are expected closed: the repeated last point is dropped on
 * the way in and the first point is appended again on the way out.
 */
using Zennetia.SyraLor;
using System;
using Zennetia.SyraLor.Internal;
using System.Collections;
using System.Runtime.InteropServices;
namespace Zennetia.SyraLor
{
    [Unobfuscated]
    internal class GpcWrapper
    {
        public GpcWrapper()
        {
        }
        /// <summary>
        /// Meant for polygons filled by a native operation; polygons built by PolygonTo_gpc_polygon
        /// are freed with Free_gpc_polygon instead, as PolygonHolder.Release shows.
        /// </summary>
        [Unobfuscated]
        internal static void FreePolygon(ref GpcWrapper.gpc_polygon poly)
        {
            Support.NativeBindings.ReleasePolygon(ref poly);
        }
        /// <summary>
        /// The native call writes into result, and the caller then owns it and must free it with
        /// FreePolygon.
        /// </summary>
        [Unobfuscated]
        internal static void ClipPoly(GpcWrapper.GpcOperation setOperation, ref GpcWrapper.gpc_polygon subject, ref GpcWrapper.gpc_polygon clip, ref GpcWrapper.gpc_polygon result)
        {
            Support.NativeBindings.ApplyPolygonOperationInPlace(setOperation, ref subject, ref clip, ref result);
        }
        /// <summary>
        /// Same operation, but the stack size is passed to the ApplyPolygonOperation variant
        /// instead of the in-place one.
        /// </summary>
        [Unobfuscated]
        internal static void ClipPolyStackSize(int stackSize, GpcWrapper.GpcOperation setOperation, ref GpcWrapper.gpc_polygon subject, ref GpcWrapper.gpc_polygon clip, ref GpcWrapper.gpc_polygon result)
        {
            Support.NativeBindings.ApplyPolygonOperation(stackSize, setOperation, ref subject, ref clip, ref result);
        }
        /// <summary>
        /// Converts both inputs, logs the operation and the input sizes, applies the operation, and
        /// converts the result back before any freeing. Inputs built here are released with CoTask
        /// frees, and the native result is released with ReleasePolygon.
        /// </summary>
        private static ArrayList clip(GpcWrapper.GpcOperation operation, ArrayList subject_polygon, ArrayList clip_polygon)
        {
            GpcWrapper.gpc_polygon result;
            result = default(GpcWrapper.gpc_polygon);
            GpcWrapper.gpc_polygon gpc_subject = PolygonTo_gpc_polygon(subject_polygon);
            GpcWrapper.gpc_polygon gpc_clip = PolygonTo_gpc_polygon(clip_polygon);
            // Write leaves the line open; the result count below finishes it, and only when a
            // polygon came back.
            Console.Write("op:{0} p1:{1} p2:{2} ({3})", new object[]
            {
                operation,
                subject_polygon.Count,
                clip_polygon.Count,
                DateTime.Now.ToString()
            });
            Support.NativeBindings.ApplyPolygonOperationInPlace(operation, ref gpc_subject, ref gpc_clip, ref result);
            ArrayList polygon = gpc_polygon_ToPolygon(result);
            Free_gpc_polygon(gpc_subject);
            Free_gpc_polygon(gpc_clip);
            Support.NativeBindings.ReleasePolygon(ref result);
            // A null result means either an empty native result or one with no outer contour; in
            // that case no newline is written.
            if (polygon != null)
            {
                Console.WriteLine(" = {0}", polygon.Count);
            }
            return polygon;
        }
        /// <summary>
        /// When one argument is null, the other argument is returned as the same instance, without
        /// calling native code; when both are null the result is null.
        /// </summary>
        public static ArrayList unionPolygons(ArrayList polygon1, ArrayList polygon2)
        {
            ArrayList result;
            if (polygon1 == null)
            {
                result = polygon2;
            }
            else
            {
                if (polygon2 == null)
                {
                    result = polygon1;
                }
                else
                {
                    result = GpcWrapper.clip(GpcWrapper.GpcOperation.Union, polygon1, polygon2);
                }
            }
            return result;
        }
        /// <summary>
        /// Null or empty input gives null. Every input is wrapped as self-allocated, unioned by
        /// halving, and only the first outer contour of the union is returned; the final holder is
        /// released after conversion. With one input, the union step returns that same holder, so
        /// the result is just the input ring read back.
        /// </summary>
        public static ArrayList unionPolygons(ArrayList[] polygons)
        {
            if (polygons == null || polygons.Length == 0)
            {
                return null;
            }
            GpcWrapper.PolygonHolder[] array = new GpcWrapper.PolygonHolder[polygons.Length];
            for (int i = 0; i < polygons.Length; i++)
            {
                array[i] = new GpcWrapper.PolygonHolder(GpcWrapper.PolygonTo_gpc_polygon(polygons[i]), true);
            }
            GpcWrapper.PolygonHolder union = GpcWrapper.unionPolygons(array, 0, array.Length);
            ArrayList result = GpcWrapper.gpc_polygon_ToPolygon(union.GetPolygon());
            union.Release();
            return result;
        }
        /// <summary>
        /// Like the single-ring union, but every outer contour is returned. Null or empty input
        /// gives an empty array, while an empty native union gives null from
        /// gpc_polygon_ToMultiPolygon.
        /// </summary>
        public static ArrayList[] unionToMultiPolygon(ArrayList[] polygons)
        {
            if (polygons == null || polygons.Length == 0)
            {
                return new ArrayList[0];
            }
            GpcWrapper.PolygonHolder[] array = new GpcWrapper.PolygonHolder[polygons.Length];
            for (int i = 0; i < polygons.Length; i++)
            {
                array[i] = new GpcWrapper.PolygonHolder(GpcWrapper.PolygonTo_gpc_polygon(polygons[i]), true);
            }
            GpcWrapper.PolygonHolder union = GpcWrapper.unionPolygons(array, 0, array.Length);
            ArrayList[] result = GpcWrapper.gpc_polygon_ToMultiPolygon(union.GetPolygon());
            union.Release();
            return result;
        }
        /// <summary>
        /// Unions polys over the half-open range from first up to last, which must hold at least
        /// one element. Each merge releases both halves right after the native call, so only the
        /// returned holder is still live. Example with 5 inputs: the range 0..5 splits into 0..2
        /// and 2..5, and 2..5 splits into 2..3 and 3..5.
        /// </summary>
        private static GpcWrapper.PolygonHolder unionPolygons(GpcWrapper.PolygonHolder[] polys, int first, int last)
        {
            GpcWrapper.PolygonHolder result;
            if (first + 1 == last)
            {
                result = polys[first];
            }
            else
            {
                // Integer division puts the extra element on the right: first 0 and last 5 give
                // middle 2.
                int middle = (first + last) / 2;
                GpcWrapper.PolygonHolder left = GpcWrapper.unionPolygons(polys, first, middle);
                GpcWrapper.PolygonHolder right = GpcWrapper.unionPolygons(polys, middle, last);
                GpcWrapper.gpc_polygon mergedPolygon;
                mergedPolygon = default(GpcWrapper.gpc_polygon);
                GpcWrapper.gpc_polygon leftPolygon = left.GetPolygon();
                GpcWrapper.gpc_polygon rightPolygon = right.GetPolygon();
                Support.NativeBindings.ApplyPolygonOperationInPlace(GpcWrapper.GpcOperation.Union, ref leftPolygon, ref rightPolygon, ref mergedPolygon);
                // The merged polygon was allocated by native code, so it is marked false and later
                // freed with ReleasePolygon.
                GpcWrapper.PolygonHolder merged = new GpcWrapper.PolygonHolder(mergedPolygon, false);
                left.Release();
                right.Release();
                result = merged;
            }
            return result;
        }
        /// <summary>
        /// Builds a single outer contour from the first Count minus 1 points, assuming the last
        /// point repeats the first. For example, a ring A, B, C, D, A becomes 4 vertices. All three
        /// blocks (contour, vertices, hole flag) come from CoTask memory and must be freed with
        /// Free_gpc_polygon.
        /// </summary>
        private static GpcWrapper.gpc_polygon PolygonTo_gpc_polygon(ArrayList polygon)
        {
            GpcWrapper.gpc_polygon result;
            result = default(GpcWrapper.gpc_polygon);
            // One contour with hole flag 0, which is the value the read-back methods treat as an
            // outer contour.
            result.num_contours = 1;
            int[] holeFlags = new int[1];
            holeFlags[0] = 0;
            result.contour = Support.NativeMemory.AllocCoTask(Marshal.SizeOf(default(GpcWrapper.GpcContour)));
            // The contour address is kept because the contour struct is copied into it only after
            // its vertex block has been filled.
            IntPtr contour = result.contour;
            GpcWrapper.GpcContour gpcContour;
            gpcContour = default(GpcWrapper.GpcContour);
            gpcContour.VertexCount = polygon.Count - 1;
            // The vertex block holds VertexCount entries sized by the marshaled GpcVertex layout;
            // the loop below writes them one after another.
            gpcContour.Vertices = Support.NativeMemory.AllocCoTask(gpcContour.VertexCount * Marshal.SizeOf(default(GpcWrapper.GpcVertex)));
            IntPtr vertexPtr = gpcContour.Vertices;
            for (int i = 0; i < gpcContour.VertexCount; i++)
            {
                GpcWrapper.GpcVertex vertex;
                vertex = default(GpcWrapper.GpcVertex);
                LatLon latLon = (LatLon)polygon[i];
                vertex.X = latLon.x;
                vertex.Y = latLon.y;
                Marshal.StructureToPtr(vertex, vertexPtr, false);
                // Pointers are advanced through ToInt64, which holds addresses of any width.
                vertexPtr = (IntPtr)(vertexPtr.ToInt64() + Marshal.SizeOf(vertex));
            }
            // The struct is copied only now, after Vertices holds the allocated block, so the
            // native copy contains both the count and the pointer.
            Marshal.StructureToPtr(gpcContour, contour, false);
            result.hole = Support.NativeMemory.AllocCoTask(Marshal.SizeOf(holeFlags[0]));
            Marshal.Copy(holeFlags, 0, result.hole, 1);
            return result;
        }
        /// <summary>
        /// Returns only the first outer contour as a closed ring by appending the first point
        /// again; any other contours are ignored. A zero hole pointer means an empty result and
        /// gives null. When the result is nonempty, it has at least one vertex, or polygon[0]
        /// would throw.
        /// </summary>
        private static ArrayList gpc_polygon_ToPolygon(GpcWrapper.gpc_polygon gpc_polygon)
        {
            if (gpc_polygon.hole == IntPtr.Zero)
            {
                return null;
            }
            // One flag per contour is copied into a managed array so each contour can be checked
            // without more pointer reads.
            int[] holeFlags = new int[gpc_polygon.num_contours];
            Marshal.Copy(gpc_polygon.hole, holeFlags, 0, gpc_polygon.num_contours);
            ArrayList polygon = new ArrayList();
            IntPtr contourPtr = gpc_polygon.contour;
            for (int i = 0; i < gpc_polygon.num_contours; i++)
            {
                GpcWrapper.GpcContour gpcContour = (GpcWrapper.GpcContour)Marshal.PtrToStructure(contourPtr, typeof(GpcWrapper.GpcContour));
                if (holeFlags[i] == 0)
                {
                    IntPtr vertexPtr = gpcContour.Vertices;
                    for (int j = 0; j < gpcContour.VertexCount; j++)
                    {
                        GpcWrapper.GpcVertex vertex = (GpcWrapper.GpcVertex)Marshal.PtrToStructure(vertexPtr, typeof(GpcWrapper.GpcVertex));
                        polygon.Add(new LatLon(vertex.Y, vertex.X));
                        vertexPtr = (IntPtr)(vertexPtr.ToInt64() + Marshal.SizeOf(vertex));
                    }
                    polygon.Add(polygon[0]);
                    return polygon;
                }
                // The pointer only moves past hole contours, because the first outer contour
                // returns from inside the loop.
                contourPtr = (IntPtr)(contourPtr.ToInt64() + Marshal.SizeOf(gpcContour));
            }
            return null;
        }
        /// <summary>
        /// Returns each outer contour as its own closed ring, in native order, dropping holes.
        /// Unlike gpc_polygon_ToPolygon, it walks contours and vertices with typed pointers, so
        /// contours + i advances by whole GpcContour structs. A zero hole pointer gives null.
        /// </summary>
        private unsafe static ArrayList[] gpc_polygon_ToMultiPolygon(GpcWrapper.gpc_polygon gpc_polygon)
        {
            ArrayList[] result;
            if (gpc_polygon.hole == IntPtr.Zero)
            {
                result = null;
            }
            else
            {
                int[] holeFlags = new int[gpc_polygon.num_contours];
                Marshal.Copy(gpc_polygon.hole, holeFlags, 0, gpc_polygon.num_contours);
                ArrayList rings = new ArrayList();
                GpcWrapper.GpcContour* contours = (GpcWrapper.GpcContour*)gpc_polygon.contour.ToPointer();
                for (int i = 0; i < gpc_polygon.num_contours; i++)
                {
                    GpcWrapper.GpcContour* contour = contours + i;
                    if (holeFlags[i] == 0)
                    {
                        ArrayList ring = new ArrayList();
                        GpcWrapper.GpcVertex* vertices = (GpcWrapper.GpcVertex*)(*contour).Vertices.ToPointer();
                        for (int j = 0; j < (*contour).VertexCount; j++)
                        {
                            GpcWrapper.GpcVertex* vertex = vertices + j;
                            ring.Add(new LatLon((*vertex).Y, (*vertex).X));
                        }
                        // Closing each ring reads ring[0], so a contour with zero vertices would
                        // throw here.
                        ring.Add(ring[0]);
                        rings.Add(ring);
                    }
                }
                result = (ArrayList[])rings.ToArray(typeof(ArrayList));
            }
            return result;
        }
        /// <summary>
        /// Mirrors the layout made by PolygonTo_gpc_polygon. Each contour is read to get its vertex
        /// pointer before the contour array itself is freed; freeing the array first would leave
        /// those pointers unreadable.
        /// </summary>
        private static void Free_gpc_polygon(GpcWrapper.gpc_polygon gpc_pol)
        {
            Support.NativeMemory.FreeCoTask(gpc_pol.hole);
            IntPtr contourPtr = gpc_pol.contour;
            for (int i = 0; i < gpc_pol.num_contours; i++)
            {
                GpcWrapper.GpcContour gpcContour = (GpcWrapper.GpcContour)Marshal.PtrToStructure(contourPtr, typeof(GpcWrapper.GpcContour));
                Support.NativeMemory.FreeCoTask(gpcContour.Vertices);
                contourPtr = (IntPtr)(contourPtr.ToInt64() + Marshal.SizeOf(gpcContour));
            }
            Support.NativeMemory.FreeCoTask(gpc_pol.contour);
        }
        /// <summary>
        /// Pairs a polygon with the allocator that owns it, so the recursive union can release
        /// inputs and intermediate results the right way.
        /// </summary>
        private class PolygonHolder
        {
            private GpcWrapper.gpc_polygon polygon;
            /// <summary>
            /// True for polygons built here with CoTask memory, false for polygons filled by native
            /// operations.
            /// </summary>
            private bool managedAllocation;
            public PolygonHolder(GpcWrapper.gpc_polygon polygon, bool managedAllocation)
            {
                this.polygon = polygon;
                this.managedAllocation = managedAllocation;
            }
            /// <summary>
            /// Call once per holder; nothing clears the stored pointers, so a second call would
            /// free the same memory again.
            /// </summary>
            public void Release()
            {
                if (managedAllocation)
                {
                    GpcWrapper.Free_gpc_polygon(polygon);
                    return;
                }
                Support.NativeBindings.ReleasePolygon(ref polygon);
            }
            /// <summary>
            /// Returns a copy of the struct, but the copy shares the hole and contour pointers, so
            /// it becomes invalid once Release runs.
            /// </summary>
            public GpcWrapper.gpc_polygon GetPolygon()
            {
                return polygon;
            }
        }
        /// <summary>
        /// Values follow enum numbering: Difference 0, Intersection 1, XOr 2, Union 3; the
        /// NativeType tag names the native gpc_op type these values are passed as.
        /// </summary>
        [Support.NativeType("gpc_op")]
        [Unobfuscated]
        internal enum GpcOperation
        {
            [Unobfuscated]
            Difference,
            [Unobfuscated]
            Intersection = 1,
            [Unobfuscated]
            XOr,
            [Unobfuscated]
            Union
        }
        /// <summary>
        /// Field order and types must match the native contour layout: a vertex count followed by a
        /// pointer to that many vertices.
        /// </summary>
        private struct GpcContour
        {
            public int VertexCount;
            public IntPtr Vertices;
        }
        private struct GpcContourHeader
        {
            public int Count;
            public IntPtr Data;
        }
        /// <summary>
        /// Two doubles per vertex, read and written in the order X then Y.
        /// </summary>
        private struct GpcVertex
        {
            public double X;
            public double Y;
        }
        private enum GpcLegacyOperation
        {
            Difference2 = 0,
            Intersection2 = 1,
            ExclusiveOr = 2,
            Union2 = 3
        }
        /// <summary>
        /// The hole and contour pointers each point to num_contours entries at matching indexes; a
        /// zero hole pointer is read as an empty polygon.
        /// </summary>
        [Unobfuscated]
        internal struct gpc_polygon
        {
            [Unobfuscated]
            public int num_contours;
            [Unobfuscated]
            public IntPtr hole;
            [Unobfuscated]
            public IntPtr contour;
        }
    }
}
