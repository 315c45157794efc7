/*
 * Wraps a pointer to a native polygon label and exposes it through the suggestion-store interface:
 * setters write a one-item list into the native struct, getters rebuild a one-item list from it.
 * The pointer is kept as given, so it must stay valid while the wrapper is used.
 */
using System.Collections.Generic;
using Zennetia.SyraLor;

namespace Support
{
	internal class PolyLabelWrapper : ISuggestionStore
	{
		unsafe private Zennetia.SyraLor.GBMarshalHelper.NativePolyLabel* nativeLabel;

		public unsafe PolyLabelWrapper(Zennetia.SyraLor.GBMarshalHelper.NativePolyLabel* label)
		{
			nativeLabel = label;
		}

		public unsafe Zennetia.SyraLor.GBMarshalHelper.NativePolyLabel* GetNativeLabel(System.IntPtr p) 
		{
			return nativeLabel;
		}
		
		public unsafe void SetSuggestions(List<IntPoint> points)
		{
			// Only lists longer than one are rejected here; an empty list fails at the index
			// below.
			if (points.Count > 1)
				throw new System.ArgumentOutOfRangeException("A polygon label can only have one point.");

			nativeLabel->loc.X = points[0].X;
			nativeLabel->loc.Y = points[0].Y;
		}
		
		public unsafe void SetLocations(List<LatLon> latLons)
		{
			if (latLons.Count > 1)
				throw new System.ArgumentOutOfRangeException("A polygon label can only have one latlon location.");

			// Setting this flag is what makes GetLocations return the stored value instead of
			// null.
			nativeLabel->hasLatLons = true;
			nativeLabel->ll_loc = latLons[0].AsInt64;
		}

		public unsafe string GetLabel()
		{
			return StringUtil.ResolveSyraLorString(new Zennetia.SyraLor.GBMarshalHelper.gb_string() { stringId = nativeLabel->id });
		}

		public unsafe List<IntPoint> GetSuggestions()
		{
			return new List<IntPoint>() { nativeLabel->loc };
		}

		public unsafe List<LatLon> GetLocations()
		{
			return nativeLabel->hasLatLons ? new List<LatLon>() { new LatLon(nativeLabel->ll_loc) } : null;
		}
	}
}
