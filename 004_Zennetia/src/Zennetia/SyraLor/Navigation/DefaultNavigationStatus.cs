using System;
using System.Drawing;
using System.Windows.Forms;
using Zennetia.SyraLor.Addresses;
using Zennetia.SyraLor.Internationalization;
using Zennetia.UI;


namespace Zennetia.SyraLor.Navigation
{
    /// <summary>
    /// Displays navigation instructions on a map
    /// </summary>
    public class DefaultNavigationStatus : INavigationStatus, IMapRenderer, IMapMouseHandler
    {
        #region Not serialized
        private LabelBox mInstructions;
        private LabelBox mAddress;
        private LabelBox mSpeed;
        private TurnBox mTurn;
        public bool RenderInstructionsBox = true;
        public bool RenderAddressBox = true;
        public bool RenderSpeedBox = true;
        public bool RenderEtaBox = true;
        public bool RenderTurnBox = true;
        #endregion

        /// <summary>
        /// Gets or sets the label brush used for button controls.
        /// </summary>
        public Brush ButtonBrush = Brushes.White;

        /// <summary>
        /// Gets or sets the label style used for information controls.
        /// </summary>
        public ControlStyle InformationStyle;

        /// <summary>
        /// Gets or sets the tile brush used for information controls.
        /// </summary>
        public Brush InformationBrush = Brushes.Black;

        /// <summary>
        /// Gets or sets the label style used for button controls.
        /// </summary>
        public ControlStyle ButtonStyle;

        private LabelBox mEta;

        /// <summary>
        /// Initialises a new Navigation Status object
        /// </summary>
        public DefaultNavigationStatus(LabelBox instructions, LabelBox address, LabelBox speed, TurnBox turn, LabelBox eta, MessagesBundle messagesBundle)
        {
            if (mInstructions != null) mInstructions.MouseUp -= instructions_Click;
            // Alpha 140 of 255 gives a semi-transparent white panel, so the map stays partly
            // visible behind the information boxes.
            InformationStyle = new FlatRoundControlStyle {Background = new SolidBrush(Color.FromArgb(140, 255, 255, 255))};
            ButtonStyle = new GelButtonControlStyle();
            mInstructions = instructions;
            mAddress = address;
            mSpeed = speed;
            mTurn = turn;
            mEta = eta;
            MessagesBundle = messagesBundle;

            // Clicking the instructions box raises RequestDirections. The handler fires in every
            // style, and nothing happens when no one has subscribed.
            if (mInstructions != null) mInstructions.MouseUp += instructions_Click;
        }

        private MessagesBundle messagesBundle;

        /// <summary>
        /// Gets or sets the messages bundle used when rendering instructions
        /// </summary>
        public MessagesBundle MessagesBundle
        {
            get { return messagesBundle; }
            set { messagesBundle = value; }
        }

        private void instructions_Click(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // The event is raised with the box as sender and the MouseEventArgs as the event data.
            if (RequestDirections != null)
                RequestDirections(sender, e);
        }

        #region GPS Status

        #region Getting/Setting Address

        /// <summary>
        /// Sets the address which will be displayed in the lower information box.
        /// </summary>
        /// <param name="address">Location of your device</param>
        /// <param name="displayNameMode">How the address is shown</param>
        public virtual void SetAddress(Address address, DisplayNameMode displayNameMode)
        {
            if (mAddress != null)
            {
                mAddress.ControlStyle = InformationStyle;
                mAddress.MajorBrush = mAddress.MinorBrush = InformationBrush;

                if (address != null)
                {
                    // PrimaryName mode returns early and shows only the name with its number.
                    // Every other mode goes through the geocode result and the default formatter.
                    if (displayNameMode == DisplayNameMode.PrimaryName)
                    {
                        mAddress.MajorText = address.PrimaryNameWithNumber;
                        return;
                    }

                    var res = address.ToGeocodeResult();


                    mAddress.MajorText = AddressFormatter.Default.GetShortLineForm(res.FoundAddress, "en-US");

                }
                else
                {
                    // A null address clears only the major line. The minor line set by SetGpsInfo
                    // is kept.
                    mAddress.MajorText = string.Empty;
                }
            }
        }
        #endregion

        /// <summary>
        /// Will change the address box text to the supplied text
        /// </summary>
        /// <param name="info">Text to show</param>
        /// <remarks>Will not change text if the address box Tag is set (not null)</remarks>
        public virtual void SetGpsInfo(string info)
        {
            // A non-null Tag on the address box blocks GPS text from overwriting its minor line.
            if (mAddress != null && mAddress.Tag == null)
                mAddress.MinorText = info;
        }





        /// <summary>
        /// Sets the speed limit and the vehicle speed shown in the speed box
        /// </summary>
        public virtual void SetSpeed(int speedLimit, bool limitIsPosted, int vehicleSpeed, SpeedUnit units)
        {
            if (mSpeed != null)
            {
                mSpeed.ControlStyle = InformationStyle;
                mSpeed.MajorBrush = mSpeed.MinorBrush = InformationBrush;
                // When the limit is not posted, the major line is blanked rather than showing
                // speedLimit.
                if (limitIsPosted)
                    mSpeed.MajorText = speedLimit.ToString();
                else
                    mSpeed.MajorText = string.Empty;

                // MessagesBundle must be set before this point; SetEta and SetNavigationOff also
                // need it.
                mSpeed.MinorText = MessagesBundle.GetString("Strings", "gb_your_speed", new SpeedValue(vehicleSpeed, units));
            }
        }

        #region Navigation

        /// <summary>
        /// Sets the upper box with the required text.
        /// </summary>
        /// <param name="distance">Distance to next turn eg 2.5kms</param>
        /// <param name="instruction">Instruction eg Turn left HUNTER ROAD</param>
        public virtual void SetInstruction(string distance, string instruction)
        {
            if (mInstructions != null)
            {
                mInstructions.ControlStyle = InformationStyle;
                mInstructions.MajorBrush = mInstructions.MinorBrush = InformationBrush;

                mInstructions.MajorText = distance;
                mInstructions.MinorText = instruction;
            }
        }

        /// <summary>
        /// Sets your remaining Estimated Time and Distance
        /// </summary>
        public virtual void SetEta(TimeSpan eta, string distRemaining)
        {
            if (mEta != null)
            {
                // This makes the box visible again, undoing HideEta, so an update after hiding
                // shows the box once more.
                mEta.Visible = true;
                mEta.ControlStyle = InformationStyle;
                mEta.MajorBrush = mEta.MinorBrush = InformationBrush;

                // Whole hours come from TotalHours and not Hours, so durations past a day keep
                // counting up. For example, 1 day 2 h 5 min gives TotalHours 26.08, shown as 26 h
                // and 5 min. Seconds are dropped rather than rounded.
                mEta.MajorText = MessagesBundle.GetString("Strings", "gb_time", new HoursMinsValue((int)eta.TotalHours, eta.Minutes));
                mEta.MinorText = distRemaining;

            }
        }

        public void SetUpcomingTurn(NavigationEvent navigationEvent)
        {
            if (mTurn != null)
            {
                mTurn.ControlStyle = InformationStyle;

                // The turn graphic is only shown within 1 km of the event: 0.8 km sets it, while
                // 1.0 km or more clears it. navigationEvent must not be null, because its distance
                // is read before any check.
                if (navigationEvent.GetDistance(DistanceUnit.KILOMETERS) < 1)
                    mTurn.CurrentEvent = navigationEvent;
                else
                    mTurn.CurrentEvent = null;
            }
        }

        #endregion

        /// <summary>
        /// Sets the upper box with the required text
        /// </summary>
        /// <param name="major">Bold text</param>
        /// <param name="minor">Non-bold text</param>
        public void SetStatusMessage(string major, string minor)
        {
            if (mInstructions != null)
            {
                mInstructions.ControlStyle = InformationStyle;
                mInstructions.MajorBrush = mInstructions.MinorBrush = InformationBrush;
                mInstructions.MinorText = minor;
                mInstructions.MajorText = major;
            }
        }

        #endregion

        #region IMapRenderer Members

        /// <summary>
        /// Draws GPS status info
        /// </summary>
        /// <param name="graphics">Graphic context</param>
        /// <param name="rc">Rendering context</param>
        public void Render(Graphics graphics, RenderContext rc)
        {
            // Boxes are drawn in this order, so later ones (instructions, speed, ETA) paint over
            // earlier ones where they overlap. A box is drawn only when the current mode shares at
            // least one flag with the modes it needs.
            if (mAddress != null && RenderAddressBox && (rc.Mode & mAddress.RequiredRendermodes) != 0)
                mAddress.Render(graphics, rc);

            if (mTurn != null && RenderTurnBox && (rc.Mode & mTurn.RequiredRendermodes) != 0)
                mTurn.Render(graphics, rc);

            if (mInstructions != null && RenderInstructionsBox && (rc.Mode & mInstructions.RequiredRendermodes) != 0)
                mInstructions.Render(graphics, rc);

            if (mSpeed != null && RenderSpeedBox && (rc.Mode & mSpeed.RequiredRendermodes) != 0)
                mSpeed.Render(graphics, rc);

            if (mEta != null && RenderEtaBox && (rc.Mode & mEta.RequiredRendermodes) != 0)
                mEta.Render(graphics, rc);
        }

        /// <summary>
        /// Gets the render modes requirered to draw the status
        /// </summary>
        public RenderMode RequiredRendermodes
        {
            get
            {
                // The union of every present box's modes, so the map requests any mode that at
                // least one box can draw in.
                RenderMode ret = RenderMode.None;

                if (mAddress != null)
                    ret |= mAddress.RequiredRendermodes;

                if (mTurn != null)
                    ret |= mTurn.RequiredRendermodes;

                if (mInstructions != null)
                    ret |= mInstructions.RequiredRendermodes;

                if (mSpeed != null)
                    ret |= mSpeed.RequiredRendermodes;

                if (mEta != null)
                    ret |= mEta.RequiredRendermodes;

                return ret;
            }
        }
        #endregion

        /// <summary>
        /// Hides the instructions. Does nothing in this implementation.
        /// </summary>
        public void HideInstructions()
        {
        }

        /// <summary>
        /// Hides the ETA and distance remaining
        /// </summary>
        public void HideEta()
        {
            if (mEta != null)
                mEta.Visible = false;
        }

        /// <summary>
        /// Hides the next turn indicator.
        /// </summary>
        public void HideUpcomingTurn()
        {
            if (mTurn != null)
                mTurn.CurrentEvent = null;
        }

        /// <summary>
        /// Sets the status to off.
        /// </summary>
        public void SetNavigationOff()
        {
            if (mInstructions != null)
            {
                mInstructions.ControlStyle = ButtonStyle;
                // Only the major brush changes to ButtonBrush. The minor line is emptied, so its
                // brush is not needed.
                mInstructions.MajorBrush = ButtonBrush;
                mInstructions.MinorText = string.Empty;
                mInstructions.MajorText = MessagesBundle.GetString("Strings", "gb_get_directions", null); ;
            }
        }

        /// <summary>
        /// Fires when the Get Directions button is clicked
        /// </summary>
        public event EventHandler RequestDirections;

        /// <summary>
        /// Tests if the control is hit at the screen coordinates
        /// </summary>
        /// <param name="x">X coordinate relative to top-left corner of screen.</param>
        /// <param name="y">Y coordinate relative to top-left corner of screen.</param>
        /// <param name="aMap">Map the screen coordinates refer to.</param>
        /// <returns>Returns the instance if hit, or null if miss.</returns>
        public IMapMouseHandler HitTest(int x, int y, IMap aMap)
        {
            IMapMouseHandler result = null;

            // The instructions box is only hit-tested while it carries ButtonStyle, which
            // SetNavigationOff assigns. The check compares references, so replacing ButtonStyle
            // after SetNavigationOff, or showing an instruction or status message, makes the box
            // stop responding to clicks.
            if (mInstructions != null && mInstructions.ControlStyle == ButtonStyle)
            {
                result = mInstructions.HitTest(x, y, aMap);
            }

            if (result != null)
                return result;

            // The address box is tested second, so a click covered by the instructions button is
            // never reported as an address hit.
            if (mAddress != null)
            {
                result = mAddress.HitTest(x, y, aMap);
            }

            if (result != null)
                return result;

            return null;
        }

        /// <summary>
        /// Gets the mouse events handler of the status; always null.
        /// </summary>
        public MapMouseEventsHandler MapMouseEventsHandler
        {
            // No map-wide mouse handling is offered; interaction goes only through HitTest.
            get { return null; }
        }
    }
}

namespace Zennetia.SyraLor.Addresses
{
/// <summary>
/// Each call below is a remote invocation of the named method on "Address.ashx" through the
/// repository. The arguments are passed in the order the method expects.
/// </summary>
public class RemoteAddressFormatter {
  private Zennetia.SyraLor.Repositories.GeoStreamRepository _repository;

  public RemoteAddressFormatter(Zennetia.SyraLor.Repositories.GeoStreamRepository repository) {
    _repository = repository;
  }
  /// <summary>
  /// A null remote result throws NullReferenceException at ToString rather than returning null.
  /// </summary>
  public string GetLongLineForm(Zennetia.SyraLor.Addresses.IAddressData address, string cultureName) => _repository.Invoke("Address.ashx", "GetLongLineForm", new object[] { address, cultureName }).ToString();
  public string GetLongLineFormWithCountry(Zennetia.SyraLor.Addresses.IAddressData address, string cultureName) => _repository.Invoke("Address.ashx", "GetLongLineFormWithCountry", new object[] { address, cultureName }).ToString();
  public string GetShortLineForm(Zennetia.SyraLor.Addresses.IAddressData address, string cultureName) => _repository.Invoke("Address.ashx", "GetShortLineForm", new object[] { address, cultureName }).ToString();
  public string GetShortLineFormWithCity(Zennetia.SyraLor.Addresses.IAddressData address, string cultureName) => _repository.Invoke("Address.ashx", "GetShortLineFormWithCity", new object[] { address, cultureName }).ToString();
  public System.Collections.Generic.IEnumerable<string> GetLines(Zennetia.SyraLor.Addresses.IAddressData address, string cultureName) {
    object target = _repository.Invoke("Address.ashx", "GetLines", new object[] { address, cultureName });
    // The remote result must be an IEnumerable<object>, or this cast throws InvalidCastException.
    // Each element is turned into text with ToString.
    System.Collections.Generic.IEnumerable<object> source = (System.Collections.Generic.IEnumerable<object>)target;
    return ArrayUtils.ConvertAll(source, (f => f.ToString()));
  }
  public System.Collections.Generic.IEnumerable<string> GetLinesWithCountry(Zennetia.SyraLor.Addresses.IAddressData address, string cultureName) {
    object target = _repository.Invoke("Address.ashx", "GetLinesWithCountry", new object[] { address, cultureName });
    System.Collections.Generic.IEnumerable<object> source = (System.Collections.Generic.IEnumerable<object>)target;
    return ArrayUtils.ConvertAll(source, (f => f.ToString()));
  }
  public string GetCountryString(Zennetia.SyraLor.Country country, string cultureName) => _repository.Invoke("Address.ashx", "GetCountryString", new object[] { country, cultureName }).ToString();
  public System.Collections.Generic.IDictionary<string, string> GetLabelNames(string cultureName) {
    System.Collections.Generic.IDictionary<string, string> ret = new System.Collections.Generic.Dictionary<string, string>();
    // The "en-US" call supplies the dictionary keys and is fixed regardless of cultureName, so the
    // keys stay the same across cultures and only the values are localised.
    object keyResult = _repository.Invoke("Address.ashx", "GetLabelNames", new object[] { "en-US" });
    System.Collections.Generic.IEnumerable<object> keyItems = (System.Collections.Generic.IEnumerable<object>)keyResult;
    string[] keys = ArrayUtils.ConvertAll(keyItems, (e => e.ToString()));
    object valueResult = _repository.Invoke("Address.ashx", "GetLabelNames", new object[] { cultureName });
    System.Collections.Generic.IEnumerable<object> valueItems = (System.Collections.Generic.IEnumerable<object>)valueResult;
    string[] values = ArrayUtils.ConvertAll(valueItems, (e => e.ToString()));
    // Labels are paired by position: the first call's names become the keys and the second call's
    // names become the values. Both lists must therefore have the same length and order. For
    // example, if the first call returns ["Street","City"] and the second returns ["Rue","Ville"],
    // the result is Street→Rue and City→Ville. A length mismatch throws instead of returning a
    // partial map. If the first list repeats a name, the later pair overwrites the earlier one
    // through the indexer.
    if (keys.Length != values.Length) throw new System.InvalidOperationException("GetLabelsNames is incorrectly configured on server.");
    for (int i = 0; i < keys.Length; i++) {
      ret[keys[i]] = values[i];
    }
    return ret;
  }
  public System.Collections.Generic.IEnumerable<string> GetOrderedComponents(string cultureName) {
    object target = _repository.Invoke("Address.ashx", "GetOrderedComponents", new object[] { cultureName });
    System.Collections.Generic.IEnumerable<object> source = (System.Collections.Generic.IEnumerable<object>)target;
    return ArrayUtils.ConvertAll(source, (f => f.ToString()));
  }
}
}
