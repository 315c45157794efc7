/*
 * Keeps images as PNG bytes in an expiring table of bounded size, in front of an optional chain of
 * further layers reached through Next. Put forwards each new image to lower layers and evicts the
 * oldest entries. On a miss, Get falls back down the chain and copies a found image back into this
 * layer.
 */
using System;
using System.Drawing;
namespace Support {
	internal class ImageCache : CacheLayer {
		private int capacity;
		private ExpiringDictionary table = new ExpiringDictionary();
		public ImageCache(int capacity) {
			this.capacity = capacity;
		}
		public override void Put(string key, System.Drawing.Image image) {
			Put(key, image, -1, System.TimeSpan.FromDays(1000));
		}
		public override void Put(string key, System.Drawing.Image image, int depth, System.TimeSpan expiry) {
			if (!table.Contains(key)) {
				System.IO.MemoryStream stream = new System.IO.MemoryStream();
				image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
				table.AddWithExpiry(key, stream.GetBuffer(), expiry);
				// A negative depth reaches every layer below, zero stops here, and n reaches n
				// more: depth 2 gives Next 1 and its successor 0.
				if (depth != 0 && Next != null) {
					Next.Put(key, image, depth > 0 ? depth - 1 : depth, expiry);
				}
				while (table.Count > Capacity) {
					table.RemoveOldest();
				}
			}
		}
		public override System.Drawing.Image Get(string key) {
			byte[] data = (byte[])table[key];
			if (data != null) {
				System.IO.MemoryStream stream = new System.IO.MemoryStream(data, false);
				return new System.Drawing.Bitmap(stream);
			} else if (Next != null) {
				System.Drawing.Image image = Next.Get(key);
				if (image != null) {
					Put(key, image);
				}
				return image;
			}
			return null;
		}
		public override void Clear() {
			table.Clear();
		}
		public int Capacity {
			get {
				return capacity;
			}
			set {
				capacity = value;
				while (table.Count > capacity) {
					table.RemoveOldest();
				}
			}
		}
	}
}
