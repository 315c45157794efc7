/*
 * MultiSuperTile combines two or more child super tiles of the same metre size into a single tile.
 * Rendering first renders any child that is not yet rendered and finds the widest first image.
 * Children whose images are narrower are rescaled to that size. The merged tile then has one image
 * per row, and row i is built from image i of every child.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Support;

namespace Zennetia.SyraLor.GeoStream.Server
{
	public class MultiSuperTile : SuperTile
	{
		/// <summary>
		/// A copy of the constructor's array, in the same order as the arguments; that order sets
		/// the order of parts within each merged row.
		/// </summary>
		private List<SuperTile> childSuperTiles;

		public MultiSuperTile(TileCacheSettings cacheSettings, params SuperTile[] childSuperTiles) 
			: base(GetParams(childSuperTiles), cacheSettings)
		{
			this.childSuperTiles = new List<SuperTile>(childSuperTiles);
			if (this.childSuperTiles.Exists(st => st._metreSize != childSuperTiles[0]._metreSize))
				throw new Exception("Cannot create MultiSuperTile from SuperTiles of different sizes");

		}

		/// <summary>
		/// Runs before the base constructor, so fewer than two children fail here before the size
		/// check; the merged tile uses the first child's parameters.
		/// </summary>
		private static SuperTileParams GetParams(SuperTile[] childSuperTiles)
		{
			if (childSuperTiles.Length < 2)
				throw new ArgumentException("MultiSuperTiles must be created from at least 2 SuperTiles");
			return childSuperTiles[0]._superTileParams;
		}

		private Size GetImageSize(ImageTile image)
        {

            Size imageSize;
            // Reads the size under a lock on the Bitmap, the same lock used when the bitmap is
            // copied in DoRender.
            lock (image.Image)
            {
                imageSize = image.Image.Size;
            }

            return imageSize;
        }


		protected override void DoRender(MapStyle style)
		{
			var allLeftParts = new List<ImageTile[]>();
			int shift = 1;

            // The image is replaced only by a strictly wider one; the whole Size, including
            // height, is kept as the target for rescaling.
            var largestImage = Size.Empty;

            foreach (var childSuperTile in childSuperTiles)
            {
                if (!childSuperTile.IsRendered)
                    childSuperTile.Render(style);
                if (childSuperTile.baseImages.Length > 0)
                {
                    var imageSize = GetImageSize(childSuperTile.baseImages[0]);
                    if (imageSize.Width > largestImage.Width)
                        largestImage = imageSize;
                }
            }

			foreach (var childSuperTile in childSuperTiles)
			{
				var imagesToUse = childSuperTile.baseImages;

				if (childSuperTile.baseImages.Length > 0)
				{
				    //If we have multiple supertiles rendered in the same request, we need to ensure that the image sizes are the same.
				    if (GetImageSize(childSuperTile.baseImages[0]).Width < largestImage.Width)
				    {
				        imagesToUse = new ImageTile[childSuperTile.baseImages.Length];
				        for (int i = 0; i < childSuperTile.baseImages.Length; i++)
				        {
                            lock(childSuperTile.baseImages[i].Image)
                                imagesToUse[i] = new ImageTile(new Bitmap(childSuperTile.baseImages[i].Image, largestImage));
				        }
				    }
				}

                allLeftParts.Add(imagesToUse);

				// The row count is the largest shift reported by any child, and never less than 1.
				var partShift = childSuperTile.GetMergeImagesShift();
				if (partShift > shift)
					shift = partShift;
			}

			//We have to merge each row of the image separately.
			baseImages = new ImageTile[shift];
			//Note: This code is a bit complicated, but it is basically a matrix transpose, by different images.
			for (int i = 0; i < shift; i++)
			{
				// For children [A0, A1] and [B0, B1] with shift 2, row 0 is built from [A0, B0]
				// and row 1 from [A1, B1]; every child needs at least shift images, otherwise p[i]
				// throws IndexOutOfRangeException.
				baseImages[i] = new ImageTile(allLeftParts.ConvertAll(p => p[i]).ToArray());
			}
		}
	}
}
