/*
 * Holds images by string key in an ExpiringDictionary bounded by a capacity, calling RemoveOldest
 * until the count fits after each insert. A miss asks the Next layer and copies any hit back into
 * this layer with Put, and Put writes through to as many following layers as its levels argument
 * allows.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Drawing;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Geometry;
using System.Web.Hosting;
using Zennetia.SyraLor.ImageUtils;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Reflection;
using System.Runtime.CompilerServices;
using Zennetia.SyraLor.Internal;
using Assembly = System.Reflection.Assembly;

namespace Support {
	/// <summary>
	/// MRU Cache consumes memory, therefore MRU Cache should be used for small amounts of frequently changing data;
	/// </summary>
	class BoundedImageCache : CacheLayer
	{
		#region Construction
		public BoundedImageCache( int capacity )
		{
			this.capacity = capacity;
		}

		#endregion

		#region Fields

		private int capacity;
		private ExpiringDictionary entries = new ExpiringDictionary();

		#endregion

		#region Methods
        
		public override void Put( string key, Image image )
		{
			// Levels of -1 writes through the whole chain, since negative levels are passed on
			// unchanged.
			Put( key, image, -1, TimeSpan.FromDays( 1000 ) );
		}

		public override void Put( string key, Image image, int levels, TimeSpan expiry )
		{			
			// An existing key is left as it is, neither refreshed nor forwarded.
			if (!entries.Contains( key ))
			{
				entries.AddWithExpiry( key, image, expiry );
				if (levels != 0 && Next != null)
				{
                    // Levels count down per layer: 2 reaches the next two layers (2 → 1 → 0), and
                    // 0 stops here.
                    Next.Put(
                        key,
                        image,
                        ((levels > 0) ? (levels - 1) : levels),
                        expiry
                        );
				}
				while (entries.Count > Capacity)
				{
					entries.RemoveOldest( );
				}
			}
		}
        
		public override System.Drawing.Image Get ( string key )
		{
			Image retval = (Image)(entries[key]);
			if (retval != null) return retval;
			if (Next != null)
			{
				Image img = Next.Get(key);
				if (img != null) Put(key, img);
				return img;
			}
			return null;
		}
        
		public override void Clear ( )
		{
			entries.Clear();
		}

		#endregion

		#region Properties

		public int Capacity
		{
			get { return capacity; }
			set
			{
				capacity = value;
				while (entries.Count > capacity)
				{
					entries.RemoveOldest();
				}
			}
		}

		#endregion
	}
}
