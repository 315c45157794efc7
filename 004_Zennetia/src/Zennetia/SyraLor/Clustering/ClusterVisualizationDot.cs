/*
 * Draws a cluster marker into a bitmap whose size, dot center and item count all come from a
 * colon-joined image ID. GetImageId packs the cluster's rectangle size, center-of-gravity offset
 * and count into that string. GetImage parses it back, asks the overridable GetDotStyle for a
 * DotStyle, and paints each style member that is set. Two clusters with the same size, offset and
 * count therefore share one ID and one picture.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor;
using System.Drawing.Text;

namespace Zennetia.SyraLor.Clustering
{
    using Rectangle = System.Drawing.Rectangle;
    /// <summary>
    /// Represents a non-transparent 70x70 square which contains a large colored dot to
    /// represent a cluster.
    /// </summary>
    public class ClusterVisualizationDot : ClusterVisualization
    {
        public ClusterVisualizationDot()
            : base( 70, 70 )
        {
        }

        /// <summary>
        /// Determines the size, color, and other information about the rendering of a dot
        /// base on the number of items that the dot represents.
        /// </summary>
        /// <param name="graphics">The graphics in which the dot will be drawn</param>
        /// <param name="count">The number of items which the dot represents</param>
        protected virtual DotStyle GetDotStyle( Graphics graphics, int count )
        {
            DotStyle style = new DotStyle();
            // A single item with a feature image is drawn as that image only: no shell, dot, font
            // or label is set, so GetImage skips those steps.
            if ( count == 1 && FeatureImage != null )
            {
                style.Image = FeatureImage;
                style.ImageAnchor = FeatureImageAnchor;
            }
            else
            {
                style.ShellFill = new SolidBrush( Color.FromArgb( 25, 0, 0, 0 ) );
                style.ShellOutline = new Pen( new SolidBrush( Color.FromArgb( 128, 0, 0, 0 ) ), 1 );
                style.Font = new Font( "Arial", 16, FontStyle.Bold );
                style.Label = count.ToString();
                // The cast applies to the measured width before halving, so a label measured at
                // 19.6 pixels gives 19 / 2 + 2 = 11, which the tier below then raises to its
                // minimum.
                style.Radius = (int)graphics.MeasureString( style.Label, style.Font ).Width / 2 + 2;

                Color color;

                // Tiers by count: under 10, under 100, under 1000, then the rest, with minimum
                // radii 18, 22, 26 and 30. A wide label can still grow the dot: a 70-pixel label
                // gives 70 / 2 + 2 = 37, above the 30 floor.
                if ( count < 10 )
                {
                    color = Color.FromArgb( 102, 197, 71 );
                    style.Radius = Math.Max( style.Radius, 18 );
                }
                else if ( count < 100 )
                {
                    color = Color.Yellow;
                    style.Radius = Math.Max( style.Radius, 22 );
                }
                else if ( count < 1000 )
                {
                    color = Color.Orange;
                    style.Radius = Math.Max( style.Radius, 26 );
                }
                else
                {
                    color = Color.FromArgb( 243, 70, 72 );
                    style.Radius = Math.Max( style.Radius, 30 );
                }

                style.DotFill = new SolidBrush( color );
                style.DotOutline = new Pen( Color.Black, 2 );
            }

            return style;
        }

        public override string GetImageId( Cluster cluster )
        {
            // The license check comes before any work here and again in GetImage, which receives
            // only the ID.
            SyraLorLicense.CheckCanCluster();
            object[] args ={
                cluster.Rectangle.Size.Width, cluster.Rectangle.Size.Height,
                cluster.CenterOfGravityOffset.X, cluster.CenterOfGravityOffset.Y,
                cluster.Count
            };

            // Example: a 70x70 rectangle, offset (35, 35) and 12 items give "70:70:35:35:12".
            return string.Join( ":", Array.ConvertAll( args, delegate( object o ) { return o.ToString(); } ) );
        }

        public override Image GetImage( string imageId )
        {
            SyraLorLicense.CheckCanCluster();
            // The split limit of 5 matches the five fields GetImageId writes; a shorter or
            // non-numeric ID makes the indexing or int.Parse below throw.
            string[] args = imageId.Split( ":".ToCharArray(), 5 );

            Size size = new Size( int.Parse( args[ 0 ] ), int.Parse( args[ 1 ] ) );
            Point p = new Point( int.Parse( args[ 2 ] ), int.Parse( args[ 3 ] ) );
            int count = int.Parse( args[ 4 ] );
            
            Bitmap image = new Bitmap( size.Width, size.Height, PixelFormat.Format32bppArgb );

            using ( Graphics graphics = Graphics.FromImage( image ) )
            {
                graphics.SmoothingMode = SmoothingMode.HighQuality;

                DotStyle style = GetDotStyle( graphics, count );
                // The shell fill covers the whole bitmap. Its outline uses width - 1 and height -
                // 1 because DrawRectangle also paints the right and bottom edge pixels.
                if ( style.ShellFill != null )
                    graphics.FillRectangle( style.ShellFill, 0, 0, size.Width, size.Height );

                if ( style.ShellOutline != null )
                    graphics.DrawRectangle( style.ShellOutline, 0, 0, size.Width - 1, size.Height - 1 );

                // Square of side 2r+1 centred on the offset point: radius 18 at (35, 35) gives
                // (17, 17, 37, 37).
                Rectangle rect = new Rectangle( p.X - style.Radius, p.Y - style.Radius, style.Radius * 2 + 1, style.Radius * 2 + 1 );

                if ( style.DotFill != null )
                    graphics.FillEllipse( style.DotFill, rect );

                if ( style.DotOutline != null )
                    graphics.DrawEllipse( style.DotOutline, rect );

                // Shifts the image so its anchor pixel lands on the offset point.
                if ( style.Image != null )
                    graphics.DrawImage( style.Image, p.X - style.ImageAnchor.X, p.Y - style.ImageAnchor.Y );

                // The label is drawn last, over the dot, by the pie-chart visualization's helper.
                if ( style.Font != null && !string.IsNullOrEmpty( style.Label ) )
                    ClusterVisualizationPieChart.DrawLabel( style.Label, style.Font, p, graphics );
            }
            return image;
        }

        /// <summary>
        /// Fields and properties which can be drawn onto a group of clustered items to represent
        /// their cluster.
        /// </summary>
        protected class DotStyle     
        {
            public int Radius { get; set; }
            public Brush DotFill { get; set; }
            public Pen DotOutline { get; set; }
            public Brush ShellFill { get; set; }
            public Pen ShellOutline { get; set; }
            public Font Font { get; set; }
            public Image Image { get; set; }
            public Point ImageAnchor { get; set; }
            public string Label { get; set; }
        }
    }
}
