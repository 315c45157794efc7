/*
 * Implements ISuggestionStore over a native point label reached through a stored pointer. Reads
 * copy the native point and lat/lon arrays into new managed lists. Writes copy list items back
 * into the native arrays at matching indices. The name is resolved from the native struct on each
 * call.
 */
using System;
using System.Collections.Generic;

using Zennetia.SyraLor;
using Zennetia.SyraLor.Mapping;

namespace Support 
{
    /// <summary>
    /// class for passing point label to c dlls
    /// </summary>
    class PointLabelAdapter : ISuggestionStore
    {
        // The Native point label contains pointers to 
        // structs in unamanged memory

        unsafe GBMarshalHelper.NativePointLabel* m_pointLabel;
        public unsafe PointLabelAdapter(GBMarshalHelper.NativePointLabel* label)
        {
            m_pointLabel = label;
        }

        /// <summary>
        /// Get the native label wrapped by this object
        /// </summary>
        /// <param name="pointer">not used</param>
        /// <returns>the wrapped native label</returns>
        public unsafe GBMarshalHelper.NativePointLabel* GetNativeLabel(IntPtr pointer)
        {
            return m_pointLabel;
        }

        public unsafe void SetSuggestions(List<IntPoint> points)
        {
            // The loop bound is the list's count, not the native num_points, and num_points is
            // left unchanged, so GetSuggestions still returns num_points entries afterwards.
            for (int i = 0; i < points.Count; i++)
            {
                m_pointLabel->points->points[i].X = points[i].X;
                m_pointLabel->points->points[i].Y = points[i].Y;
            }
        }

        public unsafe void SetLocations(List<LatLon> mapPoints)
        {
            // The flag is set before the copy, so after any call, even with an empty list,
            // GetLocations returns the native array instead of null.
            m_pointLabel->hasMapLocation = true;
            for (int i = 0; i < mapPoints.Count; i++)
            {
                m_pointLabel->latLonPoints->points[i].x = mapPoints[i].x;
                m_pointLabel->latLonPoints->points[i].y = mapPoints[i].y;
            }
        }

        public unsafe string GetLabel()
        {
            return StringUtil.ResolveSyraLorString(m_pointLabel->name);
        }

        public unsafe List<IntPoint> GetSuggestions()
        {
            List<IntPoint> list = new List<IntPoint>();
            // The list gets exactly num_points entries; with 0 it comes back empty, not null.
            for (int i = 0; i < m_pointLabel->points->num_points; i++)
            {
                list.Add(m_pointLabel->points->points[i]);
            }
            return list;
        }

        public unsafe List<LatLon> GetLocations()
        {
            // Returning null rather than an empty list lets callers tell "no map location" apart
            // from a location array with no points.
            if (!m_pointLabel->hasMapLocation)
                return null;

            List<LatLon> list = new List<LatLon>();
            for (int i = 0; i < m_pointLabel->latLonPoints->num_points; i++)
            {
                list.Add(m_pointLabel->latLonPoints->points[i]);
            }
            return list;
        }
    }
}
