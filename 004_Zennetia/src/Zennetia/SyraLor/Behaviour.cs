using System;
using System.Windows.Forms;
using Support;
namespace Zennetia.SyraLor {
    /// <summary>
    /// Relays map mouse events to host handlers. Each Fire method is a no-op when nobody has
    /// subscribed, so callers need not check first.
    /// </summary>
    public class MapMouseEventsHandler{
        public event EventHandler Click;
        public event EventHandler DoubleClick;
        public event MouseEventHandler MouseDown;
        public event MouseEventHandler MouseUp;
        public event MouseEventHandler MouseMove;
        public event EventHandler OnMouseEnter;
        public event EventHandler OnMouseLeave;
        
        // Methods to raise the event
        public void FireClick(object sender, EventArgs e){
            // The null check and the call read the field twice, so a handler removed on another
            // thread between them can still cause a null call.
            if (Click != null)
                Click(sender, e);
        }
        public void FireDoubleClick(object sender, EventArgs e){
            if (DoubleClick != null)
                DoubleClick(sender, e);
        }
        public void FireMouseDown(object sender, MouseEventArgs e){
            if (MouseDown != null)
                MouseDown(sender, e);
        }
        public void FireMouseUp(object sender, MouseEventArgs e){
            if (MouseUp != null)
                MouseUp(sender, e);
        }
        public void FireMouseMove(object sender, MouseEventArgs e){
            if (MouseMove != null)
                MouseMove(sender, e);
        }
        public void FireOnMouseEnter(object sender, EventArgs e){
            if (OnMouseEnter != null)
                OnMouseEnter(sender, e);
        }
        public void FireOnMouseLeave(object sender, EventArgs e){
            if (OnMouseLeave != null)
                OnMouseLeave(sender, e);
        }
        
        /// <summary>
        /// Peek if there are any event listeners
        /// </summary>
        internal bool HasHandlers {
            // True if at least one of the seven events has a subscriber. All seven are ORed, so
            // the order of the checks does not change the result.
            get {
                bool hasListener = false;
                hasListener |= (Click != null);
                hasListener |= (DoubleClick != null);
                hasListener |= (MouseDown != null);
                hasListener |= (MouseMove != null);
                hasListener |= (MouseUp != null);
                hasListener |= (OnMouseEnter != null);
                hasListener |= (OnMouseLeave != null);
                return hasListener;
            }
        }
        
    }
    /// <summary>
    /// Class containing methods that the underlaying native implementation can use to relate a block with
    /// standard c# methods.
    /// You only use methods from this class if you wish to use elements in you own code that your want to also work
    /// with the undelaying implementation (non trivial use)
    /// </summary>
    public class BehaviorAdapter{

        /// <summary>
        /// Unlike the documented events below, mouse wheel has no summary, but it is reported and
        /// raised like the others.
        /// </summary>
        public event MouseEventHandler MouseWheelEvent;

        /// <summary>
        /// Invokes the mouse leave delegate
        /// </summary>
        public event EventHandler MouseLeaveEvent;

        /// <summary>
        /// Invokes the mouse up delegate
        /// </summary>
        public event MouseEventHandler MouseUpEvent;

        /// <summary>
        /// Invokes the mouse down delegate
        /// </summary>
        public event MouseEventHandler MouseDownEvent;

        /// <summary>
        /// Invokes the mouse move event handler
        /// </summary>
        public event MouseEventHandler MouseMoveEvent;

        /// <summary>
        /// Invokes the key up event handler
        /// </summary>
        public event KeyEventHandler KeyUpEvent;


        /// <summary>
        ///     Invokes the key down event handler
        /// </summary>
        public event KeyEventHandler KeyDownEvent;


        /// <summary>
        /// Internal so only the library creates adapters; host code can subscribe to them but
        /// cannot build one.
        /// </summary>
        internal BehaviorAdapter(){

        }

        /// <summary>
        /// Each State property maps "has a subscriber" to Outbound and "no subscriber" to Inbound,
        /// so the native side can tell whether an event should be passed out to managed code.
        /// </summary>
        internal TravelSide MouseWheelState
        {
            get { return MouseWheelEvent != null ? TravelSide.Outbound : TravelSide.Inbound; }
        }

        internal TravelSide MouseLeaveState
        {
            get { return MouseLeaveEvent != null ? TravelSide.Outbound : TravelSide.Inbound; }
        }
        internal TravelSide MouseUpState
        {
            get { return MouseUpEvent != null ? TravelSide.Outbound : TravelSide.Inbound; }
        }
        internal TravelSide MouseDownState
        {
            get { return MouseDownEvent != null ? TravelSide.Outbound : TravelSide.Inbound; }
        }
        internal TravelSide MouseMoveState
        {
            get { return MouseMoveEvent != null ? TravelSide.Outbound : TravelSide.Inbound; }
        }

        internal TravelSide KeyUpState
        {
            get { return KeyUpEvent != null ? TravelSide.Outbound : TravelSide.Inbound; }
        }
        internal TravelSide KeyDownState
        {
            get { return KeyDownEvent != null ? TravelSide.Outbound : TravelSide.Inbound; }
        }


        #region callers
        /// <summary>
        /// Raise methods silently do nothing when there are no subscribers, which matches the
        /// Inbound state reported above.
        /// </summary>
        internal void RaiseMouseWheel(object sender, MouseEventArgs eventArgs){
            if(MouseWheelEvent != null)MouseWheelEvent(sender, eventArgs);
        }
        internal void RaiseMouseLeave(object sender, EventArgs eventArgs){
            if(MouseLeaveEvent != null)MouseLeaveEvent(sender, eventArgs);
        }
        internal void RaiseMouseUp(object sender, MouseEventArgs eventArgs){
            if(MouseUpEvent != null)MouseUpEvent(sender, eventArgs);
        }
        internal void RaiseMouseDown(object sender, MouseEventArgs eventArgs){
            if(MouseDownEvent != null) MouseDownEvent(sender, eventArgs);
        }
        internal void RaiseMouseMove(object sender, MouseEventArgs eventArgs){
            if(MouseMoveEvent != null) MouseMoveEvent(sender, eventArgs);
        }

        internal void RaiseKeyUp(object sender, KeyEventArgs eventArgs){
            if(KeyUpEvent != null) KeyUpEvent(sender, eventArgs);
        }
        internal void RaiseKeyDown(object sender, KeyEventArgs eventArgs){
            if(KeyDownEvent != null)KeyDownEvent(sender, eventArgs);
        }
        #endregion
    }
}
