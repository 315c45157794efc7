using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Timers;
using System.Windows.Forms;
using Timer=System.Timers.Timer;

namespace Zennetia.SyraLor.Navigation
{
    public class InteractiveGps : IGps
    {
        /// <summary>
        /// Constructs the InteractiveGps class with an initial position, with logging of the position while powered.
        /// </summary>
        public InteractiveGps(LatLon location)
            : this(location, null)
        {
        }
        public InteractiveGps(LatLon location, StreamWriter log)
        {
            currentLocation = location;
            heading = 0;
            position = new Position(GpsFixType.FixType3d);
            position.heading = 0;
            position.location = location;
            position.quality = new GpsQuality();
            position.quality.indicators = GpsQualityIndicators.NumSats | GpsQualityIndicators.Mode;
            position.quality.Mode = GpsFixType.FixType3d;
            position.quality.NumSats = 8;
            position.speed = 0;
            position.time = DateTime.Now;
            position.units = SpeedUnit.KilometersPerHour;
            this.logWriter = log;

            SpeedMultiplier = 2; // Default
            Speed = 50; // Default
            SpeedUnits = SpeedUnit.KilometersPerHour;
        }

        /// <summary>
        /// Event triggered very tenth of a second when Powered Up.
        /// </summary>
        public event EventHandler Update;

        /// <summary>
        /// The Speed multiplyer to apply when SHIFT key is pressed while stepping.
        /// </summary>
        public int SpeedMultiplier { get; set; }

        /// <summary>
        /// Gets or sets the speed in SpeedUnits.
        /// </summary>
        public double Speed { get; set; }

        /// <summary>
        /// Gets or sets the units that speed is measured in. Default is kilometers per hour.
        /// </summary>
        public SpeedUnit SpeedUnits
        {
            get { return position.units; }
            set { position.units = value; }
        }

        private double heading;
        private Position position;
        private LatLon currentLocation;

        /// <summary>
        /// Gets the current position.
        /// </summary>
        public Position Position
        {
            get { return position; }
        }

        /// <summary>
        ///  Specifies the refresh rate of the interactive GPS.
        ///  This number controls how often the gps moves and triggers the next position.
        /// </summary>
        private const int refreshInMilis = 100; // 100ms
        private Timer powerTimer;
        private StreamWriter logWriter;

        /// <summary>
        /// Powers on the interactiveGps.
        /// This occurs from the call to the function. and ends on PowerDown.
        /// </summary>
        public void PowerUp()
        {
            powerTimer = new Timer(refreshInMilis);
            powerTimer.Elapsed += new ElapsedEventHandler(powerTimer_Elapsed);
            powerTimer.Enabled = true;
            powerTimer.Start();
        }

        private void powerTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Keys are polled on every tick rather than received as key events, so holding a key
            // keeps acting for as long as it is down.
            bool goForward = KeyboardNative.ReadKeyState(Keys.Up).IsDown;
            bool goBackward = KeyboardNative.ReadKeyState(Keys.Down).IsDown;
            bool turnLeft = KeyboardNative.ReadKeyState(Keys.Left).IsDown;
            bool turnRight = KeyboardNative.ReadKeyState(Keys.Right).IsDown;
            // Left and Right held together cancel out. Otherwise the heading turns 15 degrees per
            // tick, so a held key turns 150 degrees per second.
            if (turnLeft != turnRight)
                heading = MathUtil.NormalizeDegrees(heading + (turnLeft ? -1 : 1) * 15);
            position.speed = Speed;
            // Ctrl and Shift combine. With the defaults, Ctrl gives 12.5, Shift gives 100, and
            // both give 25.
            if (KeyboardNative.ReadKeyState(Keys.ControlKey).IsDown)
                position.speed /= 4;
            if (KeyboardNative.ReadKeyState(Keys.ShiftKey).IsDown)
                position.speed *= SpeedMultiplier;

            // Forward wins when Up and Down are both held. Down moves along the reverse heading
            // without changing the stored heading.
            if (goForward)
                position.heading = heading;
            else if (goBackward)
                position.heading = MathUtil.NormalizeDegrees(heading + 180);
            else
            {
                position.heading = heading;
                // With neither Up nor Down held, the speed is zero, so the step below leaves the
                // location unchanged.
                position.speed = 0;
            }

            // Process LatLon calculations
            double stepSize = MathUtil.ConvertUnits(position.speed, SpeedUnit.KilometersPerHour, SpeedUnit.MetersPerSecond) / 10;
            // The step is one tick's distance: speed in metres per second divided by ten, since a
            // tick is 100 ms. At 50 km/h that is 13.89 m/s, or about 1.39 m per tick. The
            // conversion always starts from km/h, whatever SpeedUnits is set to.
            currentLocation = MathUtil.MoveAhead(currentLocation, position.heading, stepSize, DistanceUnit.METERS);
            position.location = currentLocation;

            position.time = DateTime.Now;
            position.TickCount = Environment.TickCount;
            // Elapsed runs on a thread-pool thread, so subscribers are not called on the UI
            // thread. The delegate is copied first so an unsubscribe between the null check and
            // the call cannot leave a null.
            EventHandler handler = Update;
            if (handler != null)
                handler(null, null);
            if (logWriter != null)
            {
                // Each tick writes one comma-separated line: location as Int64, heading, speed,
                // time in ticks. The flush keeps every written line in the file even if PowerDown
                // is never called.
                logWriter.WriteLine("{0},{1},{2},{3}", position.location.AsInt64, position.heading, position.speed, position.time.Ticks);
                logWriter.Flush();
            }
        }

        private static class KeyboardNative
        {
            [DllImport("user32")]
            private static extern short GetKeyState(int virtKey);

            /// <summary>
            /// Returns KeyDown values.
            /// </summary>
            /// <param name="key">The Key you want to check.</param>
            /// <returns>The state of the key.</returns>
            public static KeyState ReadKeyState(Keys key)
            {
                if (PlatformFlags.IsUnix) return new KeyState(key, false, false);
                var val = GetKeyState((int)key);

                var keyToggle = getKeyToggle(val);
                var keyDown = getKeyDown(val);

                var isToggled = keyToggle == 1;
                var isDown = keyDown == 1;

                return new KeyState(key, isDown, isToggled);
            }

            private static int getKeyDown(int value)
            {
                // GetKeyState sets the sign bit of its short result while the key is down. Once
                // widened to int and shifted by 16, that gives 1 for down and 0 for up.
                return value > 0 ? value >> 16 : value >> 16 & 1;
            }

            private static int getKeyToggle(int value)
            {
                return value & 0xffff;
            }
        }

        /// <summary>
        /// Powers down the Interactive Gps.
        /// </summary>
        public void PowerDown()
        {
            // PoweredUp is true exactly while powerTimer is non-null, so clearing it here is what
            // marks the GPS as off.
            if (powerTimer != null)
            {
                powerTimer.Stop();
                powerTimer = null;
            }
            if (logWriter != null)
            {
                // The log writer is closed and dropped, so a later PowerUp runs without logging.
                logWriter.Close();
                logWriter = null;
            }
        }

        /// <summary>
        /// Gets whether the interactive GPS is powered up.
        /// </summary>
        public bool PoweredUp
        {
            get { return powerTimer != null; }
        }

        public event Action<Exception> GPSException;

        private struct KeyState
        {
            private Keys key;
            private bool isDown;
            private bool isToggled;

            public KeyState(Keys key, bool isDown, bool isToggled)
            {
                this.key = key;
                this.isDown = isDown;
                this.isToggled = isToggled;
            }

            public static KeyState Empty
            {
                get { return new KeyState(Keys.None, false, false); }
            }

            public Keys Key
            {
                get { return key; }
            }

            public bool IsDown
            {
                get { return isDown; }
            }

            public bool IsToggled
            {
                get { return isToggled; }
            }
        }
    }
}
