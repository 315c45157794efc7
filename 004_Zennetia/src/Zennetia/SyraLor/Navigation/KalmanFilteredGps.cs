/*
 * Wraps an inner IGps and smooths its fixes with three AdaptiveTrackers, one each for latitude,
 * longitude and speed. Every inner Update runs Recieve, which accepts a fix only if it is valid
 * and either newer than MinimumUpdatePeriod or reports more satellites. An accepted fix reseeds or
 * updates the trackers and then becomes kalmanPosition. Readers of Position get that last fix with
 * latitude, longitude and speed predicted forward to the current local time. At low speed the
 * heading is derived from movement of at least HeadingUpdateMeters. The locker object guards the
 * filter state shared by Recieve and the Position getter.
 */
using System;
using System.Collections.Generic;

using Support;

namespace Zennetia.SyraLor.Navigation
{
	/// <summary>
	/// This class contains your position estimates.
	/// It is a thin wrapper around a certain Kalman Filter.
	/// </summary>
	public class KalmanFilteredGps : IGpsWrapper, IGps
	{
		/// <summary>
		/// Used as the acceleration limit in SpeedIsLegit, compared after conversion to meters per
		/// second.
		/// </summary>
		private const double SpeedFilterMetersPerSec = 11.11; // 40 kmp/h
		private const double GoodLocationSteadyTimePeriod = 5;

		private const double Q = 10e-5;     // Covariance of process noise
		private const double HorizontalR = 0.4;
		/// <summary>
		/// Default for MinimumUpdatePeriod, so fixes less than half a second apart pass only with
		/// more satellites.
		/// </summary>
		private static readonly TimeSpan ThrottleFixes = TimeSpan.FromSeconds(.5d);

		private readonly object locker = new object();

		private readonly AdaptiveTracker kalmanLat;
		private readonly AdaptiveTracker kalmanLon;
		private readonly AdaptiveTracker kalmanSpeed;
		/// <summary>
		/// The last accepted fix. Its speed and heading may have been replaced by filtered values.
		/// Its time is the reference for throttling and for the time step.
		/// </summary>
		private Position kalmanPosition = new Position();
		/// <summary>
		/// Local clock time of the last acceptance. Prediction in Position measures elapsed time
		/// from here, not from GPS timestamps.
		/// </summary>
		private DateTime kalmanPositionCorrectionTime;
		/// <summary>
		/// False until the first fix is processed. While false, the trackers are reseeded and the
		/// speed check always passes.
		/// </summary>
		private bool firstRecNew;
		private LatLon kl_position = LatLon.Empty;
		private double kl_heading;
		/// <summary>
		/// Time of the last fix whose speed passed SpeedIsLegit.
		/// </summary>
		private DateTime kl_calcTime = DateTime.MinValue;
		/// <summary>
		/// Starting as an empty delegate lets Recieve raise update without a null check.
		/// gpsException starts null, hence the check in InnerExceptionHandler.
		/// </summary>
		private EventHandler update = delegate { };
		private Action<Exception> gpsException;
		private IGps innerGps;


		#region Properties

		public IGps InnerGps
		{
			get { return innerGps; }
			private set { innerGps = value; }
		}

		/// <summary>
		/// Holds the squared distance so it can be compared directly with SquaredApproxDistance.
		/// Setting the property to 100 stores 10000.
		/// </summary>
		private double resetMetersThreshold = 100d;
		/// <summary>
		/// Sets the distance beyond which a new point resets the filter
		/// instead of being smoothed.
		/// </summary>
		public double ResetMetersThreshold
		{
			get { return Math.Sqrt(resetMetersThreshold); }
			set { resetMetersThreshold = value * value; }
		}

		/// <summary>
		/// Sets the max speed in mph that we will calculate heading at.
		/// If going faster than this we will use the heading reported by the GPS.
		/// </summary>
		public double HeadingMphThreshold
		{
			get;
			set;
		}

		/// <summary>
		/// Minimum meters between position updates before we'll calculate heading.
		/// </summary>
		public double HeadingUpdateMeters
		{
			get;
			set;
		}

		public TimeSpan MinimumUpdatePeriod
		{
			get;
			set;
		}

		public bool PoweredUp
		{
			get
			{
				return InnerGps.PoweredUp;
			}
		}

		public Position Position
		{
			get
			{
				Position position;
				lock (locker)
				{
					position = kalmanPosition;
					if (position.IsGoodFix)
					{
						// Seconds since the last correction. A read 1.5 s after a fix predicts
						// each tracker 1.5 s ahead.
						double now = (DateTime.Now - kalmanPositionCorrectionTime).TotalSeconds;
						position.location.Lat = kalmanLat.Predict(now);
						position.location.Lon = kalmanLon.Predict(now);
						position.speed = kalmanSpeed.Predict(now);
					}
				}
				return position;
			}
		}

		#endregion


		#region ctor


		/// <summary>
		/// Defaults are set first. The trackers are created before PowerUp, because PowerUp calls
		/// Recieve straight away and may initialize them.
		/// </summary>
		public KalmanFilteredGps(IGps source)
		{
			HeadingMphThreshold = 5;
			HeadingUpdateMeters = 10;
			ResetMetersThreshold = 100;
			MinimumUpdatePeriod = ThrottleFixes;

			InnerGps = source;
			innerGps.Update += Recieve;
			innerGps.GPSException += InnerExceptionHandler;

			kalmanLat = new AdaptiveTracker();
			kalmanLon = new AdaptiveTracker();
			kalmanSpeed = new AdaptiveTracker();
			PowerUp();
		}

		#endregion

		#region Events

		/// <summary>
		/// Lock-free add: if another thread swapped the delegate between the read and the
		/// CompareExchange, the loop rereads it and retries, so no subscription is lost.
		/// </summary>
		public event EventHandler Update
		{
			add
			{
				EventHandler localUpdate;
				EventHandler localUpdate2;
				do
				{
					localUpdate = update;
					localUpdate2 = (EventHandler)Delegate.Combine(localUpdate, value);
				} while (System.Threading.Interlocked.CompareExchange(ref update, localUpdate2, localUpdate) != localUpdate);
			}
			remove
			{
				EventHandler localUpdate;
				EventHandler localUpdate2;
				do
				{
					localUpdate = update;
					localUpdate2 = (EventHandler)Delegate.Remove(localUpdate, value);
				} while (System.Threading.Interlocked.CompareExchange(ref update, localUpdate2, localUpdate) != localUpdate);
			}
		}

		public event Action<Exception> GPSException
		{
			add
			{
				Action<Exception> localGPSException;
				Action<Exception> localGPSException2;
				do
				{
					localGPSException = gpsException;
					localGPSException2 = (Action<Exception>)Delegate.Combine(localGPSException, value);
				} while (System.Threading.Interlocked.CompareExchange(ref gpsException, localGPSException2, localGPSException) != localGPSException);
			}
			remove
			{
				Action<Exception> localGPSException;
				Action<Exception> localGPSException2;
				do
				{
					localGPSException = gpsException;
					localGPSException2 = (Action<Exception>)Delegate.Remove(localGPSException, value);
				} while (System.Threading.Interlocked.CompareExchange(ref gpsException, localGPSException2, localGPSException) != localGPSException);
			}
		}

		#endregion

		private void InnerExceptionHandler(Exception e)
		{
			if (gpsException != null)
				gpsException(e);
		}

		/// <summary>
		/// The optional parameters let PowerUp call this with no event arguments.
		/// </summary>
		private void Recieve(object sender = null, EventArgs e = null)
		{
			Position p = InnerGps.Position;

			lock (locker)
			{
				// For example, with the last fix at 10.0 s and a new one at 10.3 s, the period is
				// not exceeded, so the fix is taken only if it has more satellites.
				bool lastUpdatedTooLongAgo = p.time - kalmanPosition.time > MinimumUpdatePeriod;
				bool hasAdditionalSatellites = p.quality.NumSats > kalmanPosition.quality.NumSats;
				if (p.location.IsValid &&
					(lastUpdatedTooLongAgo || hasAdditionalSatellites))
				{
					// A jump beyond ResetMetersThreshold reseeds the trackers at the new point
					// rather than smoothing toward it.
					if (!firstRecNew || MathUtil.SquaredApproxDistance(p.location, kalmanPosition.location) > resetMetersThreshold ||
						(!lastUpdatedTooLongAgo && hasAdditionalSatellites))
					{
						// First fix, a jump beyond the reset threshold, or more satellites within this period.
						kalmanLat.Initialize(Q, Q, 0.00001, 0.00001, HorizontalR, p.location.Lat);
						kalmanLon.Initialize(Q, Q, 0.00001, 0.00001, HorizontalR, p.location.Lon);
						kalmanSpeed.Initialize(Q, Q, 0.00001, 0.00001, 1, p.speed);
					}
					ProcessNewFix(p);
				}
			}

			// Raised outside the lock and after every inner update, even when the fix was
			// rejected.
			update(this, null);
		}

		private void ProcessNewFix(Position p)
		{
			// When two GPS timestamps are 0.01 s or less apart, the trackers are not updated, but
			// the fix still sets the heading and replaces kalmanPosition.
			double timeSinceLast = p.time.Subtract(kalmanPosition.time).TotalSeconds;
			bool isBelowHeadingMphThreshold = MathUtil.ConvertUnits(p.speed, p.units, SpeedUnit.MilesPerHour) < HeadingMphThreshold;
			if (timeSinceLast > 0.01)
			{
				bool speedLegit = SpeedIsLegit(p);

				if (speedLegit && (p.HasValidHeading || isBelowHeadingMphThreshold))
				{
					double northSpeed = 0, eastSpeed = 0;

					if (p.HasValidHeading)
					{
						// Speed and Heading are valid.
						// Convert current speed into an N/E diff.

						double headingRadians = Math.PI*p.heading/180f;

						double rads = MathUtil.ConvertUnits(p.speed, p.units,
						                                    SpeedUnit.RadiansPerSecond);
						rads = MathUtil.ToDegrees(rads);

						northSpeed = (rads * Math.Sin(headingRadians)) /
						             Math.Cos(MathUtil.ConvertUnits(p.location.Lat, DistanceUnit.DEGREES, DistanceUnit.RADIANS));
						eastSpeed = rads * Math.Cos(headingRadians);
					}

					// With no valid heading below the mph threshold, both speed terms stay 0.
					kalmanLon.Update(p.location.Lon, timeSinceLast, northSpeed / timeSinceLast);
					kalmanLat.Update(p.location.Lat, timeSinceLast, eastSpeed / timeSinceLast);
					kalmanSpeed.Update(p.speed, timeSinceLast, double.MaxValue);
				}
				else
				{
					// A speed that fails the acceleration check is replaced by the last accepted
					// speed, so it never reaches Position.
					p.speed = kalmanPosition.speed;
					kalmanLon.Update(p.location.Lon, timeSinceLast, double.MaxValue);
					kalmanLat.Update(p.location.Lat, timeSinceLast, double.MaxValue);
				}
			}

			// Below HeadingMphThreshold, heading is only updated every HeadingUpdateMeters meters.
			if (!isBelowHeadingMphThreshold || !kl_position.IsValid)
			{
				// Moving fast, or KL position not initialised.
				kl_position = p.location;
				// At or above HeadingMphThreshold, or before an anchor exists, the GPS heading is
				// kept and the anchor follows every fix.
				kl_heading = p.heading;
			}
			else if (kl_position.DistanceTo(p.location, DistanceUnit.METERS) > HeadingUpdateMeters)
			{
				// Moved enough to update kl.
				//  Update position, heading.
				kl_heading = MathUtil.GetHeading(kl_position, p.location);
				// With HeadingUpdateMeters 10, a fix 12 m from the anchor recomputes the heading
				// from the anchor to the fix and moves the anchor. A fix 8 m away reuses the old
				// heading.
				kl_position = p.location;
				p.heading = kl_heading;
			}
			else
			{
				// Not moved enough to change GPS heading.
				p.heading = kl_heading;
			}
			
			// Set last, so the reseed test and SpeedIsLegit saw the previous fix during this call.
			firstRecNew = true;
			kalmanPosition = p;
			kalmanPositionCorrectionTime = DateTime.Now;
		}

		private bool SpeedIsLegit(Position p)
		{
			if (!firstRecNew)
				return true;

			// Acceleration is measured over the time since the last legitimate speed, not since
			// the previous fix. While kl_calcTime is still DateTime.MinValue, the divisor is huge
			// and the check passes.
			double acceleration = (p.speed - kalmanPosition.speed) / (p.time - kl_calcTime).TotalSeconds;
			
			// Converted using the units of the previous accepted fix.
			acceleration = MathUtil.ConvertUnits(acceleration, kalmanPosition.units, SpeedUnit.MetersPerSecond);

			bool speedGroundTruth = (Math.Abs(acceleration) < SpeedFilterMetersPerSec);

				// Stops it if it changes
				// too bloody fast.
			if (speedGroundTruth)
			{
				kl_calcTime = p.time;
			}

			return speedGroundTruth;
		}

		/// <summary>
		/// After powering the inner GPS, Recieve pulls its current position so the filter can be
		/// seeded without waiting for an inner event.
		/// </summary>
		public void PowerUp()
		{
			InnerGps.PowerUp();
			Recieve();
		}

		/// <summary>
		/// The subscriptions to the inner GPS stay attached after power down.
		/// </summary>
		public void PowerDown()
		{
			InnerGps.PowerDown();
		}
	}
}
