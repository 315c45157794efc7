/*
 * Sets up a native fastest-route strategy behind a lazily created unmanaged handle. The
 * constructor stores the default 80-second U-turn penalty and pushes it to native code, which
 * creates the handle. The crossing-turn penalty and the traffic-signal flag stay in base-class
 * fields that other code reads through the base class's internal accessors. The setters accept 0
 * to 300 seconds, round to whole seconds, and check the license for non-default values. Dispose or
 * the finalizer deletes the handle and zeroes it.
 */
using System;

using Zennetia.SyraLor;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Internal;
using Support;

namespace Zennetia.SyraLor.Routing
{
    /// <summary>
    /// The <see cref="RoutingStrategyFastest" /> class exposes member that control how <see cref="Route" /> objects are
    /// created by a <see cref="Router" /> object. A <see cref="RoutingStrategyFastest" /> object affects the route
    /// resulting from a <see cref="Router" /> object's RouteX() methods.
    /// </summary>
    [JSONSerializable]
    public class RoutingStrategyFastest : RoutingStrategy, IDisposable
    {
        protected const uint DefaultUTurnPenaltySeconds = 80;
        protected const uint UTurnPenaltyFor_3_9_1AndBelow = 20;

        IntPtr unmanagedStrategy = IntPtr.Zero;

        public RoutingStrategyFastest()
        {
            _uTurnPenaltySeconds = DefaultUTurnPenaltySeconds;
            ApplyCurrentUTurnPenalty();
        }

        internal override IntPtr UnmanagedStrategy
        {
            get
            {
                // Any access creates the native strategy on first use, so even reading this
                // property allocates it.
                if (unmanagedStrategy == IntPtr.Zero)
                    unmanagedStrategy = RoutingNativeMethods.UnmanagedStrategyFastest();
                return unmanagedStrategy;
            }
        }

        void ApplyCurrentUTurnPenalty()
        {
            // Native code takes centiseconds, so the default 80 seconds is sent as 8000.
            RoutingNativeMethods.SetUTurnPenalty(UnmanagedStrategy, _uTurnPenaltySeconds * RoutingCostSecondsMultiplier);
        }


        [Serialize, OptionalMember]
        public System.TimeSpan UTurnPenalty
        {
            get { return TimeSpan.FromSeconds(_uTurnPenaltySeconds); }
            set
            {
                // Both ends are inclusive: exactly 300 seconds is accepted, while 300.5 seconds is
                // rejected.
                if (value.TotalSeconds > ConstraintViolationMaxPenaltySeconds || value.TotalSeconds < 0)
                    throw new ArgumentOutOfRangeException(
                        "The timespan supplied should be greater or equal to zero and less than five minutes.");
                // Rounding happens before the license check, so 19.6 seconds becomes 20 and,
                // matching UTurnPenaltyFor_3_9_1AndBelow, skips the check.
                uint newPenalty = (uint)Math.Round(value.TotalSeconds);
                if (newPenalty != DefaultUTurnPenaltySeconds && newPenalty != UTurnPenaltyFor_3_9_1AndBelow)
                    SyraLorLicense.CheckCanUseTurnPenalties();
                _uTurnPenaltySeconds = newPenalty;
                ApplyCurrentUTurnPenalty();
            }
        }

        [Serialize, OptionalMember]
        public TimeSpan CrossingTurnPenalty
        {
            get { return TimeSpan.FromSeconds(crossingTurnPenaltySeconds); }
            set
            {
                if (value.TotalSeconds > ConstraintViolationMaxPenaltySeconds || value.TotalSeconds < 0)
                    throw new ArgumentOutOfRangeException(
                        "The timespan supplied should be greater or equal to zero and less than five minutes.");
                uint penalty = (uint)Math.Round(value.TotalSeconds);
                // Only a value that rounds to zero skips the license check; for example, 0.4
                // seconds rounds to 0.
                if (penalty > 0)
                    SyraLorLicense.CheckCanUseTurnPenalties();
                // The value is only stored here; InternalCrossingTurnPenaltyCentiseconds later
                // reads it as seconds times 100.
                crossingTurnPenaltySeconds = penalty;
            }
        }

        [Serialize, OptionalMember]
        public bool CrossAtTrafficSignalsUnpenalized
        {
            get { return freeTrafficSignalCrossing; }
            set
            {
                // Setting the flag to false, which turns signal penalties on, needs the license
                // check.
                if (!value)
                    SyraLorLicense.CheckCanUseTurnPenalties();
                freeTrafficSignalCrossing = value;
            }
        }

        public override int GetHashCode()
        {
            var h = base.GetHashCode();
            // Extends the base hash with the same multiply-by-17 scheme, so strategies with equal
            // settings hash alike.
            h *= 17; h += UTurnPenalty.TotalSeconds.GetHashCode();
            h *= 17; h += CrossingTurnPenalty.TotalSeconds.GetHashCode();
            h *= 17; h += CrossAtTrafficSignalsUnpenalized.GetHashCode();
            return h;
        }

        void Dispose(bool disposing)
        {
            // Zeroing the handle after deletion makes a second Dispose call do nothing.
            if (unmanagedStrategy != IntPtr.Zero)
            {
                RoutingNativeMethods.DeleteStrategy(unmanagedStrategy);

                unmanagedStrategy = IntPtr.Zero;
            }
            GC.SuppressFinalize(this);
        }

        public override void Dispose() { Dispose(true); }

        ~RoutingStrategyFastest()
        {
            Dispose(false);
        }
    }
}
