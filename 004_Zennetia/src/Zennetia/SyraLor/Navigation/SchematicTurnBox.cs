/*
 * A Windows Forms control that shows the turn image for the next navigation event inside a
 * container image, with an optional progress image as the turn nears. Setting Event decides
 * whether anything shows and chooses a layout with no progress image, side by side or stacked. It
 * then stores a drawing delegate and sizes the control to fit. Render calls that delegate only
 * during the post-labelling render mode. The show and progress distances are stored in meters and
 * converted at the public getters and setters.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Zennetia.SyraLor;

namespace Zennetia.SyraLor.Navigation
{
    /// <summary>
    /// The Left and Top values of the control place the drawing; the control itself does not paint
    /// through OnPaint here.
    /// </summary>
    public class SchematicTurnBox : UserControl, IMapRenderer
    {
        NavigationEvent _event;
        MovementCategorizer movementCategorizer;
        Action<Graphics> renderAction;
        double receiveDistance;
        double progressDistance;
        private bool _progressBarVisible;

        public SchematicTurnBox()
            : this(new MovementCategorizer())
        {
        }

        public SchematicTurnBox(string imagesPath)
            : this(new MovementCategorizer(imagesPath))
        {
        }

        public SchematicTurnBox(MovementCategorizer movementCategorizer)
        {
            this.movementCategorizer = movementCategorizer;
            ProgressBarVisible = true;
            // Both thresholds start at 500 meters.
            receiveDistance = progressDistance = 500d;
            // Stays zero-sized until a valid event is set.
            this.Width = 0;
            this.Height = 0;
        }

        public NavigationEvent Event
        {
            get { return _event; }
            set
            {
                _event = value;

                var distance = _event != null ? _event.GetDistance(DistanceUnit.METERS) : 0;

                // A departure, or an event farther away than receiveDistance, hides the control;
                // an event exactly at that distance still shows.
                var valid = _event != null
                            && !_event.Dir.IsDeparture
                            && distance <= receiveDistance;

                if (!valid)
                {
                    this.Size = Size.Empty;
                    renderAction = null;

                    return;
                }

                Image progressImage = null;

                // The progress fraction rises as the turn nears: 100 m left of 500 gives 0.8. The
                // image appears only strictly inside progressDistance.
                if (ProgressBarVisible
                    && progressDistance > 0d
                    && distance < progressDistance)
                {
                    progressImage = movementCategorizer.GetProgressImage(1d - distance / progressDistance);
                }

                var leftImage = movementCategorizer.ContainerImage;
                var rightImage = movementCategorizer.GetEventImage(_event);
                var size = rightImage.Size;

                // The horizontal layout is used when the container is wide enough for both images.
                // For a container 80 wide, a turn image 48 wide and a progress image 24 wide, 72 ≤
                // 80, so they go side by side; otherwise they are stacked.
                if (progressImage == null)
                {
                    renderAction = r => DrawImagesNoProgressImage(r, leftImage, rightImage);
                }
                else if (leftImage.Width >= rightImage.Width + progressImage.Width)
                {
                    renderAction = r => DrawImagesHorizontal(r, leftImage, rightImage, progressImage);
                    size.Width += progressImage.Width;
                    size.Height = Math.Max(size.Height, progressImage.Height);
                }
                else
                {
                    renderAction = r => DrawImagesVertical(r, leftImage, rightImage, progressImage);
                    size.Width = Math.Max(size.Width, progressImage.Width);
                    size.Height += progressImage.Height;
                }

                // The control is never smaller than the container image.
                size.Width = Math.Max(size.Width, leftImage.Width);
                size.Height = Math.Max(size.Height, leftImage.Height);

                this.Size = new Size(size.Width, size.Height);
            }
        }

        public bool ProgressBarVisible
        {
            get { return _progressBarVisible; }
            set { _progressBarVisible = value; }
        }

        public RenderMode RequiredRendermodes
        {
            get { return RenderMode.PostLabelling; }
        }

        public double GetVisibleDistance(DistanceUnit units)
        {
            return MathUtil.ConvertUnits(receiveDistance, DistanceUnit.METERS, units);
        }

        public void SetVisibleDistance(double distance, DistanceUnit units)
        {
            receiveDistance = MathUtil.ConvertUnits(distance, units, DistanceUnit.METERS);
        }

        public double GetProgressVisibleDistance(DistanceUnit units)
        {
            return MathUtil.ConvertUnits(progressDistance, DistanceUnit.METERS, units);
        }

        public void SetProgressVisibleDistance(double distance, DistanceUnit units)
        {
            progressDistance = MathUtil.ConvertUnits(distance, units, DistanceUnit.METERS);
        }

        public bool IsVisible()
        {
            return Visible && renderAction != null;
        }

        public void Render(Graphics graphics, RenderContext rc)
        {
            // Flag test, so a combined mode that includes PostLabelling still renders.
            if ((rc.Mode & RequiredRendermodes) == 0)
                return;

            if (Visible && renderAction != null)
            {
                renderAction(graphics);
            }
        }

        /// <summary>
        /// Centers the turn image inside the container; integer division rounds the offset down.
        /// </summary>
        void DrawImagesNoProgressImage(Graphics graphics, Image leftImage, Image rightImage)
        {
            graphics.DrawImage(leftImage, this.Left, this.Top, leftImage.Width, leftImage.Height);
            graphics.DrawImage(rightImage,
                this.Left + (leftImage.Width - rightImage.Width) / 2,
                this.Top + (leftImage.Height - rightImage.Height) / 2,
                rightImage.Width, rightImage.Height);
        }

        void DrawImagesHorizontal(Graphics graphics, Image leftImage, Image rightImage, Image progressImage)
        {
            var combinedWidth = rightImage.Width + progressImage.Width;
            // With the container 80 wide and the pair 72 wide, the pair starts at 4, and the
            // progress image sits at 4 + 48 = 52.
            var combinedLeft = (leftImage.Width - combinedWidth) / 2;

            graphics.DrawImage(leftImage, this.Left, this.Top, leftImage.Width, leftImage.Height);
            graphics.DrawImage(rightImage,
                this.Left + combinedLeft,
                this.Top + (leftImage.Height - rightImage.Height) / 2,
                rightImage.Width, rightImage.Height);
            graphics.DrawImage(progressImage,
                this.Left + combinedLeft + rightImage.Width,
                this.Top + (leftImage.Height - progressImage.Height) / 2,
                progressImage.Width, progressImage.Height);
        }

        void DrawImagesVertical(Graphics graphics, Image leftImage, Image rightImage, Image progressImage)
        {
            var combinedHeight = rightImage.Height + progressImage.Height;
            // Same centering as the horizontal layout, applied down the container's height with
            // the turn image on top.
            var combinedTop = (leftImage.Height - combinedHeight) / 2;

            graphics.DrawImage(leftImage, this.Left, this.Top, leftImage.Width, leftImage.Height);
            graphics.DrawImage(rightImage,
                this.Left + (leftImage.Width - rightImage.Width) / 2,
                this.Top + combinedTop,
                rightImage.Width, rightImage.Height);
            graphics.DrawImage(progressImage,
                this.Left + (leftImage.Width - progressImage.Width) / 2,
                this.Top + combinedTop + rightImage.Height,
                progressImage.Width, progressImage.Height);
        }

        /// <summary>
        /// Builds a new categorizer with default settings on every call.
        /// </summary>
        [Obsolete("Use MovementCategorizer directly")]
        public static string GetFilename(NavigationEvent ev)
        {
            var mc = new MovementCategorizer();
            return mc.GetEventFilename(ev);
        }
    }
}
