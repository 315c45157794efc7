/*
 * Keeps a smoothed heading estimate from sparse fixes and turns navigation events into spoken
 * instructions. AdaptiveTracker must be initialized with Initialize; each Update then moves the
 * estimate forward by dt, widens its covariance, and pulls heading, rate and rate change toward
 * the fix with a gain capped at maxGain. Predict extrapolates from that state and eases toward the
 * last fix. AnnouncementBuilderBase maps each event onto an Instruction; subclasses supply the
 * instruction type and the message bundle section, and Messages must be set before any phrase is
 * resolved.
 */
using System;
using System.Text.RegularExpressions;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Routing;
using Zennetia.SyraLor.Internationalization;
using Zennetia.SyraLor.Navigation;
using Zennetia.SyraLor.Navigation.Announcements;
using static Zennetia.SyraLor.Navigation.Announcements.Announcer;

namespace Support
{
	/// <summary>
	/// Smooths heading over time
	/// Suitable for low rate of GPS fix updates
	/// </summary>
	class AdaptiveTracker
	{
		// smoothing control parameters
		const double RateLookahead = 1.0;  // lookahead_sec for rate estimation
		const double BiasLookahead = 2.0;  // lookahead_sec for heading bias estimation
		/// <summary>
		/// Beyond BiasLookahead this factor bends the extrapolated rate back, so long predictions
		/// curve less than a straight line.
		/// </summary>
		const double RocDecay = 0.25; // roc_decay
		/// <summary>
		/// The blended rate is 0.4 measured plus 0.6 supplied; with no supplied rate both parts are
		/// the measured rate.
		/// </summary>
		const double RateWeight = 0.6;  // weight of the supplied rate, as opposed to the measured rate

		// Kalman process
		double measurementNoise; // measurement noise covariance
		double maxGain; // upper bound of the filter gain
		/// <summary>
		/// Update keeps changing index 2 even when UsesAcceleration is off; only the Acceleration
		/// getter hides it.
		/// </summary>
		double[] state = new double[3]; // state/estimate [heading,hrate,hroc]
		/// <summary>
		/// This 2x2 matrix over heading and rate is stored row by row; Initialize sets only
		/// processNoise entries 0 and 3, so entries 1 and 2 stay zero.
		/// </summary>
		double[] covariance = new double[4]; // covariance estimate [p11,p12,p21,p22]
		double[] processNoise = new double[4]; // process noise covariance

		// sample timing
		double sampleTimeTotal;
		/// <summary>
		/// Initialize starts total and count at 1, giving a one-second prior for AverageSampleTime
		/// that each Update then averages with real intervals.
		/// </summary>
		int sampleCount;
		DateTime lastObservation;

		// heading is copied here whenever it is measured
		double lastMeasuredHeading;
		/// <summary>
		/// Predict blends toward lastMeasuredHeading only after at least one Update has set this.
		/// </summary>
		bool measured;

		public AdaptiveTracker()
		{
			// all included by default
			UsesAcceleration = true;
			UsesSmoothing = true;
		}

		// smoothed heading value
		public double Position { get { return state[0]; } set { state[0] = value; } }

		// smoothed rate of change of heading
		public double Velocity { get { return state[1]; } }

		// smoothed rate of change of rate of change of heading
		public double Acceleration { get { return UsesAcceleration ? state[2] : 0; } }

		// this is the default, toggle if curve drift is too pronounced
		public bool UsesAcceleration { get; set; }

		// switch off when data is too inaccurate
		public bool UsesSmoothing { get; set; }

		public double LastGain { get; protected set; }

		// Prediction
		// Given a time in seconds into the future, predict the heading
		public double Predict(double seconds)
		{
			// Extrapolation runs in phases: full curve up to 1 s, straight line from 1 to 2 s,
			// decaying line from 2 to 6 s, flat after. Example: Position 10, Velocity 2, no
			// acceleration, seconds 3 gives 12, then 14, then plus 2 minus 0.25 for 15.75.
			double t = Math.Min(seconds, RateLookahead);
			double h = Position + t * Velocity + t * t * Acceleration / 2;
			double d = Velocity + Acceleration * RateLookahead;
			if (seconds > RateLookahead)
			{
				double dt = Math.Min(seconds - RateLookahead, RateLookahead);
				h += dt * d;
			}
			if (seconds > BiasLookahead)
			{
				double dt = Math.Min(seconds - BiasLookahead, BiasLookahead * 2);
				h += d * dt - RocDecay * d * dt * dt / 2;
			}
			// At seconds 0 this offset cancels Position, so the result is the last fix; the pull
			// fades linearly to nothing at the average sample interval.
			if (UsesSmoothing && measured && seconds < AverageSampleTime)
			{
				h += (lastMeasuredHeading - Position) * (1 - seconds / AverageSampleTime);
			}
			return h;
		}

		/// <summary>
		/// Gives the same heading variance Update predicts for a step of this length, without
		/// changing any state.
		/// </summary>
		public double ProjectVariance(double seconds)
		{
			return covariance[0] + seconds * (covariance[2] + covariance[1]) + seconds * seconds * covariance[3] + processNoise[0];
		}

		#region Kalman process methods

		/// <summary>
		/// Resets state, covariance and timing; call before the first Update, since
		/// AverageSampleTime relies on the counts set here.
		/// </summary>
		public void Initialize(double processNoise0, double processNoise1, double measurementNoise0, double covariance0, double maxGain0, double heading0)
		{
			processNoise[0] = processNoise0;
			processNoise[3] = processNoise1;
			measurementNoise = measurementNoise0;
			covariance[0] = covariance[3] = covariance0;
			covariance[1] = covariance[2] = 0;
			state[0] = heading0;
			state[1] = 0;
			state[2] = 0;
			maxGain = maxGain0;
			sampleTimeTotal = 1;
			sampleCount = 1;
			lastObservation = DateTime.Now;
		}

		/// <summary>
		/// Uses wall-clock time since the previous Update or Initialize, not the dt passed to
		/// Update.
		/// </summary>
		void incorporateTime()
		{
			// accumulate the time between observations
			DateTime now = DateTime.Now;
			sampleTimeTotal += now.Subtract(lastObservation).TotalSeconds;
			sampleCount++;
			lastObservation = DateTime.Now;
		}

		double AverageSampleTime
		{
			get
			{
				return sampleTimeTotal / sampleCount;
			}
		}

		/// <summary>
		/// Double.MaxValue marks that no rate was supplied; dt must be nonzero because rates are
		/// divided by it.
		/// </summary>
		public double Update(double z, double dt, double rate = Double.MaxValue)
		{
			incorporateTime();
			double lastHeading = state[0];
			// Prediction runs before lastMeasuredHeading is replaced, so its easing term still
			// uses the previous fix.
			state[0] = Predict(dt);
			// Records the measured heading z. Predict later blends toward this value.
			lastMeasuredHeading = z;
			measured = true;
			// cube adjust
			covariance[0] = covariance[0]
			+ dt * (covariance[2] + covariance[1])
			+ dt * dt * covariance[3]
			+ processNoise[0];

			covariance[1] = covariance[1]
			+ dt * covariance[3]
			+ processNoise[1];

			covariance[2] = covariance[2]
			+ dt * covariance[3]
			+ processNoise[2];

			covariance[3] = covariance[3]
			+ processNoise[3];

			double residual = z - state[0];
			// The measured rate uses the previous smoothed heading, not the previous fix. Example:
			// 10 to 14 over dt 2 gives 2; with a supplied rate of 3 the blend is 2.6.
			double measuredRate = (z - lastHeading) / dt;
			double v = rate == Double.MaxValue ? measuredRate : rate;
			double blendedRate = measuredRate * (1 - RateWeight) + v * RateWeight;
			double rateError = blendedRate - state[1];
			double accelError = rateError / dt - state[2];
			double innovationVariance = covariance[0] + measurementNoise;
			// Example: variance 3 and measurement noise 1 give gain 0.75, then cut to maxGain if
			// larger.
			double gain = covariance[0] / innovationVariance;
			if (gain > maxGain)
			{
				gain = maxGain;
			}
			LastGain = gain;
			state[0] += residual * gain;
			state[1] += rateError * gain;
			// Tested after the rate update; when the rate error points against the new rate,
			// acceleration takes the whole error instead of a gain-scaled share.
			bool rateOpposes = rateError * state[1] < 0;
			state[2] += accelError * (rateOpposes ? 1 : gain);
			// Each covariance entry is scaled by (1 - gain).
			for (int i = 0; i < 4; i++)
			{
				covariance[i] = covariance[i] - gain * covariance[i];
			}
			return state[0];
		}
		#endregion
	}

	/// <summary>
	/// Builds the announcements for navigation events
	/// </summary>
	abstract class AnnouncementBuilderBase
	{
		#region Abstract members

		// These are required to build the instructions
		abstract internal LazyString BellCue();
		abstract internal LazyString ClickCue();
		protected abstract LazyString TwoInstructionsMessage(Instruction up);
		abstract internal Instruction CreateInstruction();

		#endregion

		protected AnnouncementBuilderBase()
		{
		}

		/// <summary>
		/// Build the Announcement.
		/// </summary>
		internal PlayItem BuildPlayItem(
			NavigationEvent event1, bool handle_event, NavigationEvent nextEvent,
			bool using_next, int dstThresholdInMeters, UnitSystem units)
		{
			// Either child may be null, for ferry events or when no turn type applies.
			Instruction inst = CreateInstruction();
			inst.FirstChild = BuildInstruction(event1, handle_event, 1, dstThresholdInMeters, units, CreateInstruction());
			inst.SecondChild = BuildInstruction(nextEvent, using_next, 2, dstThresholdInMeters, units, CreateInstruction());

			LazyString txt = TwoInstructionsMessage(inst);
			return new PlayItem { tts = txt };
		}

		internal static Instruction BuildInstruction(
			NavigationEvent event1, bool handle_event, int instruction_number,
			int dstThresholdInMeters, UnitSystem units, Instruction inst)
		{
			// Ferry boarding and leaving produce no instruction at all.
			if (event1.DirectionType == DirectionType.TakeFerry ||
			    event1.DirectionType == DirectionType.DisembarkFerry)
			{
				return null;
			}

			inst.units = units;
			inst.Event = event1;
			inst.InstructionNumber = instruction_number;

			int? dist = null;
			bool short_dist = false;
			if (handle_event)
			{
				// Distance is known only when handle_event is set; short_dist is true when it is
				// beyond the threshold.
				dist = new int?((int) event1.GetDistance(DistanceUnit.METERS));
				short_dist = dist.Value > dstThresholdInMeters;
			}

			if (event1.DirectionType == DirectionType.Destination)
			{
				// A destination beyond the threshold gets Left; otherwise the type depends on
				// whether a turn direction is set.
				inst.type = short_dist
					? TurnType.Left
					: event1.TurnDirection != TurnDirection.None
						  ? TurnType.UTurnLeft
						  : TurnType.SharpLeft;

				if (dist.HasValue && dist.Value > 100)
				{
					inst.dist = dist;
				}
				return inst;
			}
			if (event1.Dir.Dir is DepartureMovementEvent)
			{
				// Departures farther than 30 m get a turn with distance; nearer ones get
				// UTurnRight and no distance.
				if (event1.GetDistance(DistanceUnit.METERS) > 30)
				{
					inst.type = event1.Dir.Dir.LastLink.JustOffStreetAP
						? TurnType.Sharp
						: TurnType.Turn;
					inst.dist = dist;
					return inst;
				}
				inst.type = TurnType.UTurnRight;
				return inst;
			}
			bool blanket = false;
			if (handle_event && dist.HasValue && dist.Value > 0)
			{
				bool announceDistance;
				// Example: 250 m and 15 s with no qualifier passes the second test; 150 m passes
				// only for a turn, bear or sharp event numbered above 1 with no qualifier.
				if (dist.Value > 800 || event1.Time.TotalSeconds > 80)
				{
					announceDistance = true;
				}
				else if ((dist.Value > 200 || event1.Time.TotalSeconds > 20) &&
				         event1.DirectionQualifier == DirectionQualifier.None)
				{
					announceDistance = true;
				}
				else
				{
					announceDistance =
						dist.Value >= 100 &&
						event1.DirectionQualifier == DirectionQualifier.None &&
						event1.Number > 1 &&
						(event1.DirectionType == DirectionType.Turn ||
						 event1.DirectionType == DirectionType.Bear ||
						 event1.DirectionType == DirectionType.Sharp);
				}

				if (announceDistance)
				{
					inst.dist = dist;
					blanket = true;
					// Once a distance is announced, an event beyond the threshold is reduced to
					// Left and returned.
					if (short_dist)
					{
						inst.type = TurnType.Left;
						return inst;
					}
				}
			}
			// End-of-street and traffic-light qualifiers are kept only when no distance was
			// announced and the event is over 100 m away.
			if (!blanket && dist.HasValue && dist.Value > 100)
			{
				switch (event1.DirectionQualifier)
				{
					case DirectionQualifier.EndOfStreet:
						inst.qualifier = DirectionQualifier.EndOfStreet;
						break;

					case DirectionQualifier.TrafficLights:
						inst.qualifier = DirectionQualifier.TrafficLights;
						break;
				}
			}
			// Direction types not listed keep the type already set; if that is None the method
			// returns null.
			switch (event1.DirectionType)
			{
				case DirectionType.Turn:
				case DirectionType.Bear:
				case DirectionType.Sharp:
					inst.type = event1.Dir.Dir.LastLink.JustOffStreetAP
						? TurnType.Sharp
						: TurnType.Turn;
					break;

				case DirectionType.GetInLane:
					inst.type = TurnType.SharpRight;
					break;

				case DirectionType.RbExit:
					inst.type = dist.HasValue && dist.Value <= 100
						? TurnType.Roundabout2
						: TurnType.Roundabout1;
					break;

				case DirectionType.FwEnter:
					inst.type = TurnType.Roundabout4;
					break;

				case DirectionType.FwExit:
					{
						string text;
						// Only success matters here, so both outputs go to one variable.
						if (HasJunctionNo(event1, out text, out text))
						{
							inst.type = TurnType.Roundabout3;
						}
						else
						{
							inst.type = TurnType.Ferry;
						}
						break;
					}

				case DirectionType.FwChange:
					{
						string text;
						if (HasJunctionNo(event1, out text, out text))
						{
							inst.type = TurnType.Roundabout3;
						}
						else
						{
							inst.type = TurnType.Tunnel;
						}
						break;
					}

				case DirectionType.UTurn:
					inst.type = TurnType.Bridge;
					break;
			}
			return inst.type != TurnType.None ? inst : null;
		}

		internal static bool IsDistanceAudible(
			int realDistanceMetres, UnitSystem units)
		{
			if (units == UnitSystem.Metric)
			{
				// Metric distances are rounded to the nearest 10 m first: 14 becomes 10 and is
				// audible, 4 becomes 0 and is not; imperial values are not rounded.
				realDistanceMetres = (realDistanceMetres + 5) / 10 * 10;
			}

			return realDistanceMetres >= 10;
		}

		static bool HasJunctionNo(
			NavigationEvent event1, out string no, out string suffix)
		{
			// Matches digits with an optional single letter, ignoring case: "12a" yields number
			// "12" and suffix "a", while "A1" fails.
			Regex rex = new Regex("^(?<num>[0-9]+)(?<letter>[a-z])?$",
			                      RegexOptions.IgnoreCase);

			Match match = rex.Match(event1.TargetStreet);

			if (match.Success)
			{
				no = match.Groups["num"].Value;
				suffix = match.Groups["letter"].Success ? match.Groups["letter"].Value : null;
			}
			else
			{
				no = null;
				suffix = null;
			}
			return match.Success;
		}

		#region Old Text Bits

		LazyString DoInstruction(
			NavigationEvent event1, bool handle_event, int dstThresholdInMeters, UnitSystem units)
		{
			// Builds one instruction numbered 0; a null result becomes LazyString.Empty.
			Instruction inst = BuildInstruction(event1, handle_event, 0, dstThresholdInMeters, units, CreateInstruction ());
			return inst == null ? LazyString.Empty : inst.InstructionString;
		}

		internal PlayItem BuildPlayItem(
			NavigationEvent event1, bool handle_event, int dstThresholdInMeters, UnitSystem units)
		{
			LazyString txt = DoInstruction(event1, handle_event, dstThresholdInMeters, units);
			return new PlayItem { tts = txt };
		}
		#endregion
	}

	class StandardAnnouncementBuilder : AnnouncementBuilderBase
	{
		/// <summary>
		/// Must be set before any message is resolved; every phrase lookup goes through it.
		/// </summary>
		internal MessagesBundle Messages;

		public StandardAnnouncementBuilder()
		{
		}

		internal override Instruction CreateInstruction()
		{
			// The formatter is bound to GetMessage, so an override of GetMessage also changes the
			// phrases these instructions produce.
			return new XmlInstruction(new PhraseFormatter(GetMessage));
		}

		internal virtual LazyString GetMessage(string messageId, object parameter)
		{
			return Messages.ResolvePhrase("Announcements", messageId, parameter);
		}

		protected override LazyString TwoInstructionsMessage(Instruction up)
		{
			// The whole pair instruction is passed as the phrase parameter.
			return GetMessage("gb_two_instructions", up);
		}

		internal override LazyString BellCue()
		{
			return GetMessage("gb_bell", null);
		}

		internal override LazyString ClickCue()
		{
			return GetMessage("gb_click", null);
		}
	}

	class TtsAnnouncementBuilder : StandardAnnouncementBuilder
	{
		public TtsAnnouncementBuilder()
		{
		}

		internal bool IsTtsSupported
		{
			get
			{
				// Reports whether the bundle has a TTSAnnouncements section, the one this class
				// reads all its phrases from.
				return Messages.SupportsMessageType("TTSAnnouncements");
			}
		}

		internal override LazyString GetMessage(string messageId, object parameter)
		{
			return Messages.ResolvePhrase("TTSAnnouncements", messageId, parameter);
		}

		internal override Instruction CreateInstruction()
		{
			// Pairs the TTS instruction type with the TTS section chosen by the GetMessage
			// override above.
			return new TTSXmlInstruction(new PhraseFormatter(GetMessage));
		}
	}
}
