using System;
using System.Drawing;
using System.IO;
using System.Net;
using Zennetia.SyraLor;
using Zennetia.SyraLor.GeoStream.Server;

namespace Support
{
	/// <summary>
	/// Draws an image under the map of a super tile: the style key of such a tile request is the
	/// address of the imagery, with {0}, {1} and {2} standing for the super tile's column, row and
	/// zoom (the number of super tiles across the world).
	/// </summary>
	internal class ImageUnderlayRules : IMapRenderer
	{
		private readonly SuperTileParams tileParams;
		private readonly string underlayUrl;

		internal ImageUnderlayRules(SuperTileParams tileParams, string underlayUrl)
		{
			this.tileParams = tileParams;
			this.underlayUrl = underlayUrl;
		}

		/// <summary>Whether a tile request with this style key is an image underlay tile.</summary>
		internal static bool IsImageTile(int worldSize, int displayScale, string styleKey)
		{
			return worldSize > 0 && displayScale > 0 && !string.IsNullOrEmpty(styleKey)
				&& (styleKey.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || styleKey.StartsWith("https://", StringComparison.OrdinalIgnoreCase));
		}

		public RenderMode RequiredRendermodes
		{
			get { return RenderMode.PreMap; }
		}

		public void Render(Graphics graphics, RenderContext rc)
		{
			if (rc.Mode != RenderMode.PreMap) return;
			string url = string.Format(underlayUrl, tileParams.X, tileParams.Y, tileParams.Zoom);
			var request = WebRequest.Create(url);
			using (WebResponse response = request.GetResponse())
			using (Stream stream = response.GetResponseStream())
			using (Image image = Image.FromStream(stream))
			{
				graphics.DrawImage(image, new System.Drawing.Rectangle(0, 0, rc.Map.Size.Width, rc.Map.Size.Height));
			}
		}
	}
}
