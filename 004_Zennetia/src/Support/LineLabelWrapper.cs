/*
 * Wraps a pointer to a native line label and moves its data between native memory and managed
 * types: point suggestions and lat/lon locations are copied out into new lists on reads and
 * written back into the existing native arrays on writes, and the name goes through StringUtil.
 * Nothing here allocates or frees the native struct, so the pointer must stay valid for as long as
 * the wrapper is used.
 */
using System;
using System.Collections.Generic;
using Zennetia.SyraLor;


namespace Support {
    internal class LineLabelWrapper : ISuggestionStore {
        private unsafe Zennetia.SyraLor.GBMarshalHelper.NativeLineLabel* nativeLabel;
        
        public unsafe LineLabelWrapper(Zennetia.SyraLor.GBMarshalHelper.NativeLineLabel* label) {
            nativeLabel = label;
        }
        
        public unsafe List<IntPoint> GetSuggestions() {
            List<IntPoint> suggestions = new List<IntPoint>();
            for (int i = 0; i < (*(*nativeLabel).points).Count; i++) {
                suggestions.Add((*(*nativeLabel).points).Points[i]);
            }
            return suggestions;
        }
        
        /// <summary>
        /// Overwrites X and Y of the first suggestions.Count native points in place, so the native
        /// array must already hold at least that many entries; the native Count field is left as it
        /// was.
        /// </summary>
        public unsafe void SetSuggestions(List<IntPoint> suggestions) {
            for (int i = 0; i < suggestions.Count; i++) {
                (*(*nativeLabel).points).Points[i].X = suggestions[i].X;
                (*(*nativeLabel).points).Points[i].Y = suggestions[i].Y;
            }
        }
        
        /// <summary>
        /// Sets hasMapLocation before copying so that a later GetLocations returns the points
        /// instead of null.
        /// </summary>
        public unsafe void SetLocations(List<LatLon> locations) {
            (*nativeLabel).hasMapLocation = true;
            for (int i = 0; i < locations.Count; i++) {
                (*(*nativeLabel).latLonPoints).points[i].x = locations[i].x;
                (*(*nativeLabel).latLonPoints).points[i].y = locations[i].y;
            }
        }
        
        public unsafe string GetLabel() {
            return StringUtil.ResolveSyraLorString((*nativeLabel).name);
        }
        
        public unsafe List<LatLon> GetLocations() {
            // A label without a map location yields null, not an empty list, so callers must check
            // for null.
            if (!(*nativeLabel).hasMapLocation) {
                return null;
            }
            List<LatLon> locations = new List<LatLon>();
            for (int i = 0; i < (long)(ulong)(*(*nativeLabel).latLonPoints).num_points; i++) {
                locations.Add((*(*nativeLabel).latLonPoints).points[i]);
            }
            return locations;
        }
        
        public unsafe Zennetia.SyraLor.GBMarshalHelper.NativeLineLabel* GetNativeLabel(IntPtr handle) {
            return nativeLabel;
        }
    }
}
