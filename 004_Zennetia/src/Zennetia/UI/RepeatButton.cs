/*
 * A push button that raises Click once when pressed and again on each timer tick while it is held.
 * The first repeat comes after 500 ms and later ones every 250 ms. With AcceleratedRepeat set, the
 * rate rises to 100 ms after the tenth tick of a hold.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zennetia.UI
{
    public class RepeatButton : Control
    {
        /// <summary>
        /// True from mouse down until mouse up, and OnPaint draws the Down style while it is set.
        /// </summary>
        protected internal bool bDown = false;

        System.Windows.Forms.Timer timer;
        bool acceleratedRepeat;
        int acceleratedRepeatMultiplyCounter;

        public ControlStyle ControlStyle = new GelButtonControlStyle();
        Pen textPen = new Pen(Color.Black);

        public RepeatButton()
        {
        }

        public override Color ForeColor
        {
            get
            {
                return base.ForeColor;
            }
            set
            {
                base.ForeColor = value;
                textPen = new Pen(value);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            ControlStyle.RenderBox(e.Graphics, 0, 0, this.Width, this.Height,
               bDown ? ControlStyleStatus.Down : ControlStyleStatus.Enabled);
        }

        void OnClick()
        {
            base.OnClick(new EventArgs());
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Call this one anyway, since .Net won't know.
            OnClick();

            // The timer and its Tick handler are created once and then reused, so repeated presses
            // do not stack handlers.
            if (timer == null)
            {
                timer = new System.Windows.Forms.Timer();
                timer.Tick += new EventHandler(timer_Tick);
            }

            // Reset on every press, so each hold starts again with the slow 500 ms delay.
            timer.Interval = 500;
            timer.Enabled = true;
            bDown = true;

            Invalidate(); // Redraw to show depressed state
        }

        public bool AcceleratedRepeat
        {
            get
            {
                return acceleratedRepeat;
            }
            set
            {
                acceleratedRepeat = value;
            }
        }

        void timer_Tick(object sender, EventArgs e)
        {
            OnClick();

            // The first tick of a hold lowers 500 to 250 and sets the counter to 1.
            if (timer.Interval > 250)
            {
                acceleratedRepeatMultiplyCounter = 1;
                timer.Interval -= 250;
            }
            else
            {
                // Each tick at 250 ms raises the counter, and the tenth tick of the hold reaches
                // 10 and switches to 100 ms. After that, neither branch changes the interval
                // again.
                if (AcceleratedRepeat && timer.Interval == 250)
                {
                    ++acceleratedRepeatMultiplyCounter;

                    if (acceleratedRepeatMultiplyCounter >= 10)
                    {
                        // Onto 100ms repeat, go real fast :)
                        timer.Interval = 100;	// default 250
                    }
                }
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            timer.Enabled = false;
            bDown = false;
            this.Invalidate(); // Redraw to show unpressed state
        }

        /// <summary>
        /// Left empty so that the framework's own click does nothing, and Click is raised only
        /// through the private OnClick.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            // CAN'T USE THE CLICK EVENT ON THIS :)
        }
    }
}
