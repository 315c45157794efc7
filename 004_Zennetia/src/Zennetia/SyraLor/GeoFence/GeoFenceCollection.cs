using System.Collections.Generic;

namespace Zennetia.SyraLor.GeoFence
{
	/// <summary>
	/// A set of fences treated as one area: a point is inside when any fence contains it.
	/// </summary>
	public class GeoFenceCollection : List<IGeoFence>
	{
		public bool Contains(LatLon point)
		{
			foreach (var fence in this)
				if (fence.Contains(point))
					return true;
			return false;
		}

		/// <summary>
		/// The box around all the fences, or null when there are none.
		/// </summary>
		public BoundingBox BoundingBox
		{
			get
			{
				BoundingBox box = null;
				foreach (var fence in this)
				{
					var b = fence.BoundingBox;
					if (b == null) continue;
					if (box == null) box = new BoundingBox(b.TopLeft, b.BottomRight);
					else box.AddBox(b);
				}
				return box;
			}
		}
	}
}
