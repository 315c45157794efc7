/*
 * Holds one image together with a flag saying whether it counts as blank, and can merge several
 * tiles into one. The params constructor passes every input tile's image to
 * ASPGraphicsUtils.MergeImages in array order and works out the blank flag from the inputs. Both
 * properties are set only by the constructors.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

using Zennetia.SyraLor;
using Zennetia.SyraLor.ImageUtils;

namespace Support
{
    class ImageTile
    {
        bool _isBlank;
        Image m_image;

        public ImageTile()//will by a "blank" image
        {
            Image = null;
            IsBlank = true;
        }

        public ImageTile(Image image)
        {
            Image = image;
            IsBlank = false;
        }

        public ImageTile(Image image, bool isBlank)
        {
            Image = image;
            IsBlank = isBlank;
        }

        public ImageTile(params ImageTile[] multipleImages)
        {
            // The result starts as blank and turns non-blank at the first non-blank input; with
            // zero tiles it stays blank and an empty array goes to MergeImages.
            IsBlank = true;
            Image[] images = new Image[multipleImages.Length];
            for (int i = 0; i < multipleImages.Length; i++)
            {
                ImageTile multipleImage = multipleImages[i];
                // Images of blank tiles are included too, so a tile from the parameterless
                // constructor contributes a null entry.
                images[i] = multipleImage.Image;
                if (multipleImage.IsBlank == false)
                    IsBlank = false;
            }
            Image = ASPGraphicsUtils.MergeImages(images);
        }

        public bool IsBlank
        {
            get { return _isBlank; }
            private set { _isBlank = value; }
        }

        public Image Image
        {
            get { return m_image; }
            private set { m_image = value; }
        }
    }

}
